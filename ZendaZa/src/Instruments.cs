namespace ZendaZa
{
    // The instruments the facade hands out by model (MotoLink.powerMeterV3500 ...). Their drivers
    // (SoltaRa, BriveDor) implement them and may add members here or in new partial files.
    public partial interface IPowerMeterV3500 : IPowerMeter { }
    public partial interface ITestSetCMW500 : ITestSet { }
    public partial interface ITestSetAgilent8960 : ITestSet { }
    public partial interface IPowerSupply_Agilent : IPowerSupply { }
    public partial interface IPowerSupply_Keithley : IPowerSupply { }
    public partial interface IDMM_34972A_34901A : IDMM { }
}
