namespace BriveDor
{
    // Defines the method used to query the Advanced Dynamic Backlight Status
    public enum AdbEnabledDisabledQueryMethod
    {
        TCMD, // uses FTM Command
        COMPUTER // uses command from computer, e.g. adb command
    }
}
