/*
 * The text modes a progress bar can draw.
 */
namespace PrilaNor._0
{
    public enum ProgressBarDisplayText
    {
        Percentage,
        CustomText,
        AlignLeftText,
    }
}
