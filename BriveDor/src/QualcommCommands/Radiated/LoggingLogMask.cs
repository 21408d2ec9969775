namespace QualcommCommands
{
    public partial class LoggingConfiguration
    {
        /// <summary>The diagnostic log codes the radiated Bluetooth and WLAN steps turn on and off.</summary>
        public static class LoggingLogMask
        {
            public const uint WLAN = 0x1480;
        }
    }
}
