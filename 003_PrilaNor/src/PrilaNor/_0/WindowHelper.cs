/*
 * Window messages that the borderless forms handle in WndProc.
 */
namespace PrilaNor._0
{
    public static class WindowHelper
    {
        /// <summary>
        /// A second copy of the program hands a task name over in a COPYDATASTRUCT.
        /// </summary>
        public const int WM_COPYDATA = 0x4A;
        /// <summary>
        /// Hit test; a client hit answered as a caption hit lets the form be dragged.
        /// </summary>
        public const int WM_NCHITTEST = 0x84;
    }
}
