namespace Exocortex.DSP
{
    /// <summary>
    /// The transformation can either be forward transformation or backward transformation
    /// It is normally a forward transformation. Refer to wikipedia
    /// </summary>
    public enum FourierDirection : int
    {
        /// <summary>
        /// Time to frequency
        /// </summary>
        Forward = 1,
        /// <summary>
        /// Frequency to time
        /// </summary>
        Backward = -1
    }
}
