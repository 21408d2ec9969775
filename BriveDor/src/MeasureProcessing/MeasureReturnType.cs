/*
 * Selects which reading statistic to return; codes 0 to 4 are set explicitly.
 */
namespace MeasureProcessing
{
    public enum MeasureReturnType
    {
        Average = 0,
        LastOne = 4,
        Max = 2,
        Median = 1,
        Min = 3
    }
}
