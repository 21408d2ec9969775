/*
 * Criteria codes 0 to 5 are set explicitly and declared out of numeric order.
 */
namespace MeasureProcessing
{
    public enum MeasureCriteria
    {
        InSpec = 1,
        ReadingCount = 4,
        Stable = 0,
        StableFromAverage = 2,
        StableInSpec = 3,
        Timer = 5
    }
}
