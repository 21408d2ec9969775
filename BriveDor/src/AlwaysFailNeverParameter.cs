/*
 * A three-valued setting with implicit values 0, 1 and 2, in declared order.
 */
namespace BriveDor
{
    public enum AlwaysFailNeverParameter
    {
        Always,
        Fail,
        Never
    }
}
