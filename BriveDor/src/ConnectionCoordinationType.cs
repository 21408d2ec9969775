/*
 * Coordination choice: Asynchronous is 0 and Synchronous is 1.
 */
namespace BriveDor
{
    public enum ConnectionCoordinationType
    {
        Asynchronous = 0,
        Synchronous = 1
    }
}
