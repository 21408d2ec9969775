namespace BriveDor
{
    /// <summary>
    /// The values are explicit, with None as 0.
    /// </summary>
    public enum DataContainerSource : int
    {
        None = 0x00, // added in Jelly V3.0
        Database = 0x01,
        Cache = 0x02,
        XmlFile = 0x03,
        BinaryFile = 0x04, // added in Jelly V3.0
        Web = 0x05, // added in Jelly V3.0
        DataGridView = 0x06, // added in Jelly V3.0
        // Indexes of the test UI's DataGridView[] the test parameters are shown in (compared as int).
        TestParametersGlobal = 0x00, TestParametersTestSpec = 0x01, TestParametersMeasureProcess = 0x02, TestParametersTestLogging = 0x03
    }
}
