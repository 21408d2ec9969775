namespace GarteRel
{
    /*
     * Callback functions from dll
     */
    public delegate void GetLogLineDelegate(string Line);
    /// <summary>
    /// String parameters marshal to and from native code as strings; callers must keep the delegate
    /// referenced while native code can call it.
    /// </summary>
    public delegate void GetReportLineDelegate(string Line);
}
