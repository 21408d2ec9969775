namespace BriveDor
{
    /// <summary>
    /// The RF path a Samsung radiated receiver step names to the phone (RxPathUutString).
    /// </summary>
    public enum RfPath
    {
        PRIMARY,
    }
}
