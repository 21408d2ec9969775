namespace ZendaZa
{
    /// <summary>
    /// The overall result of a use case, as added to the XML log (IRsd.AddRecordToXmlLog).
    /// </summary>
    public class XmlLogRecord
    {
        public string Result { get; private set; }
        public UseCase UseCase { get; private set; }

        public XmlLogRecord(string result, UseCase useCase)
        {
            Result = result;
            UseCase = useCase;
        }
    }
}
