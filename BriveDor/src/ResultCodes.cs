namespace BriveDor
{
    /// <summary>
    /// Status codes the test application's MediaTek and Samsung parts return; 0 is a pass, as the
    /// steps' 0..0 status limits expect.
    /// </summary>
    public enum TestApplicationConstants
    {
        TEST_PASS = 0,
    }

    public enum eResultCode
    {
        No_Err = 0,
        Error,
        TestFail,
        Skipped,
    }

    public static class Enums
    {
        public enum DoneResult
        {
            DONE_SUCCESS = 0,
            DONE_EXCEPTION = -1,
        }
    }
}
