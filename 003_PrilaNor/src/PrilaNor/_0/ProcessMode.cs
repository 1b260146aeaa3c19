/*
 * Values for ProcessForm's int type that RestoreTask passes by name.
 */
namespace PrilaNor._0
{
    public static class ProcessMode
    {
        public const int BACKUP = 3;
        public const int RESTORE = 4;
    }
}
