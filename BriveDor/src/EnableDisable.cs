/*
 * ENABLE is 0 and DISABLE is 1, so an unset value defaults to ENABLE.
 */
namespace BriveDor
{
    public enum EnableDisable
    {
        ENABLE,
        DISABLE
    }
}
