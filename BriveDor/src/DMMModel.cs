namespace BriveDor
{
    /// <summary>
    /// There is a single model at value 0.
    /// </summary>
    public enum DMMModel
    {
        KeySight34972A_34901A = 0x00 // available in Jelly-1.8.0.0
    }
}
