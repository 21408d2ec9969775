/*
 * Firmware kind selector: Normal is 0 and Test is 1.
 */
namespace BriveDor
{
    public enum BluetoothFirmwareType
    {
        Normal = 0,
        Test = 1
    }
}
