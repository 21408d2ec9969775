namespace testcommandsharp
{
    /// <summary>A switch of a test command.</summary>
    public enum OnOff
    {
        Off,
        On,
    }

    /// <summary>Starts or stops what a test command drives.</summary>
    public enum StartStop
    {
        Stop,
        Start,
    }
}
