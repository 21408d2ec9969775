namespace BriveDor
{
    public partial class Testapplication_NSFT
    {
        /// <summary>
        /// Result codes of the test routines (ConfigurePowerSupply_TEST, the current tests): 0 is
        /// success, any other value the error code of the failure.
        /// </summary>
        public enum GlobalErrorCodes
        {
            NoError = 0,
        }
    }
}
