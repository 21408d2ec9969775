namespace ZendaZa
{
    // BriveDor also takes the test sets the facade hands out as its power meter
    // (AutoDetectTestEquipment, DetectPowerMeter: pm = Moto.TestSetCMW500).
    public partial interface ITestSetCMW500 : IPowerMeter { }
    public partial interface ITestSetAgilent8960 : IPowerMeter { }
}
