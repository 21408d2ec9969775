using System;
using System.Collections.Generic;

namespace ZendaZa
{
    /// <summary>
    /// Value conversions shared by the station's parts.
    /// </summary>
    public partial interface IConvert
    {
        string CalculateCheckDigit(string serialNumber);
        string GenerateCode(string serialNumber);
        string HexToOddOrEven(string hex, bool odd);
        string TimeSpanToDisplay(TimeSpan span);
        string ToCommaSeparated(List<string> values);
        List<EnumType> EnumToValues<EnumType>();
    }
}
