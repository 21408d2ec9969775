using ZendaZa_WCDMA;

namespace ZendaZa
{
    // The result types IRfSignalAnalyzer returns, over the ZendaZa_WCDMA result classes.
    public partial class CdmaSignalQualityResultsStruct : CdmaSignalQualityResults { }
    public partial class LteSignalQualityResultsStruct : LteSignalQualityResults { }
}

namespace ZendaZa_WCDMA
{
    public partial class TdscdmaSignalQualityResults : SignalQualityResults { }
}
