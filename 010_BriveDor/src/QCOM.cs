using ZendaZa;

namespace BriveDor
{
    /// <summary>
    /// The phone's Qualcomm FTM/diag commands, sent through the test command link of the device.
    /// </summary>
    public class QCOM
    {
        private readonly ITestCommand tcmd;

        public QCOM(ITestCommand tcmd)
        {
            this.tcmd = tcmd;
        }
    }
}
