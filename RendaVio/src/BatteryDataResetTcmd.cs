using System.Windows.Forms;
using System.Xml.Serialization;
using ZendaZa;


namespace RendaVio
{
    /// <summary>
    /// Always passes, because the command's response is not checked.
    /// </summary>
    public class BatteryDataResetTcmd : TcmdTest
    {
        string TAG { get { return GetType().FullName; } }

        protected override StepResult TestRun(IDevice device, ICache cache)
        {
            // Reset Fuel Gauge through TCMD
            // AP_CMD       : 0x0085
            // Payload      : 0F
            // Payload len. : 1
            string fgRestData = "0F";
            // Command 0085 with the one-byte payload 0F, as the comment above describes.
            tcmd.Send("0085", fgRestData);
            return StepResult.Passed;
        }
    }
}
