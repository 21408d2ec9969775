namespace ZendaZa_WCDMA
{
    // The TD-SCDMA results BriveDor's CMW500 driver fills: modulation, ACLR and power versus time.
    public partial class TdscdmaSignalQualityResults
    {
        public double RmsEvm { get; set; }
        public double PeakEvm { get; set; }
        public double PhaseError { get; set; }
        public double IqOriginOffset { get; set; }
        public double IqImbalance { get; set; }
        public double PeakCodeDomainPowerError { get; set; }
        public AclrResults Aclr { get; set; }
        public ZendaZa.MeasurementStatus PowerVsTimeStatus { get; set; }
        public double PowerVsTimeMaxChipPowerInLeadingTransmitOffRegion { get; set; }
        public double PowerVsTimeMaxChipPowerInLeadingRampingRegion { get; set; }
        public double PowerVsTimeMaxChipPowerInTrailingTransmitOffRegion { get; set; }
    }
}
