/*
 * Int-backed limit behaviour: Limit is 0 and Trip is 1.
 */
namespace BriveDor
{
    public enum CurrentLimitType : int
    {
        Limit = 0x00,
        Trip = 0x01
    }
}
