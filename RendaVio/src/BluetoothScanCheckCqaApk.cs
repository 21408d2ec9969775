/*
 * Asks the user whether the device screen lists found Bluetooth devices, and the result comes from
 * the yes/no answer alone.
 */
using ZendaZa;
using Moto;

namespace RendaVio
{
    public class BluetoothScanCheckCqaApk : CqaTest
    {
        private string TAG { get { return GetType().FullName; } }

        protected override string ActivityName
        {
            get { return "Bluetooth_Scan"; }
        }
        
        protected override StepResult TestRun(IDevice device, ICache cache)
        {
            var prompt = Locale.Xlate("Check device main display. It should be scanning for valid bluetooth.");
            prompt += "\n" + Locale.Xlate("Do you see a list of valid bluetooth displayed?");
            // No Tell command and no AuditCheck step are used in this TestRun.
            var result = citUser.YesNo(prompt, PromptTitle);
            return ToTestResult(result);
        }
    }
}
