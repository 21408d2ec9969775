namespace ZendaZa
{
    /// <summary>
    /// Checks BriveDor makes on the instrument addresses of its options.
    /// </summary>
    public partial interface IConvert
    {
        /// <summary>True when the text is a dotted IPv4 address (four numbers 0-255).</summary>
        bool IsCorrectIP(string address);
        /// <summary>True when the text is a whole number without sign (a GPIB primary address).</summary>
        bool IsUnsignInt(string text);
    }
}
