/*
 * Asks the user to confirm that the barometer application is on the device screen, and the yes/no
 * answer decides the result through ToTestResult.
 */
using ZendaZa;
using Moto;

namespace RendaVio
{
    public class BarometerCheckCqaApk : CqaTest
    {
        private string TAG { get { return GetType().FullName; } }

        protected override string ActivityName
        {
            get { return "Sensor_Barometer"; }
        }
        
        protected override StepResult TestRun(IDevice device, ICache cache)
        {
            var prompt = Locale.Xlate("Does the device main display show the Barometer Sensor application?");
            prompt = AuditCheck(prompt, DefaultAuditSetup, DefaultAuditTeardown);
            // The GET_READING reply is not inspected here.
            Tell("GET_READING");
            var result = citUser.YesNo(prompt, PromptTitle);
            return ToTestResult(result);
        }
    }
}
