/*
 * Feature indexes 0x00 to 0x05: five colour entries, then FEATURE_PN_1.
 */
namespace BriveDor
{
    public enum DeviceFeature
    {
        POWER_KEY_COLOR = 0x00,
        VOLUME_KEY_COLOR = 0x01,
        FRONT_HOUSING_COLOR = 0x02,
        REAR_HOUSING_COLOR = 0x03,
        CAMERA_BEZEL_COLOR = 0x04,
        FEATURE_PN_1 = 0x05
    }
}
