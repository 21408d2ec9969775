/*
 * Checks the IR gesture sensor by asking the operator to wave a hand over the display until any
 * reading is returned. The sensor's max/min readings are cleared both before and after the prompt.
 */
using ZendaZa;
using Moto;

namespace RendaVio
{
    public class IrGestureCqaApk : CqaTest
    {
        private string TAG => GetType().FullName;

        protected override string ActivityName => "Sensor_IRGuesture";

        protected override StepResult TestRun(IDevice device, ICache cache)
        {
            Tell("CLEAR_MAX_MIN_READINGS");

            // The finally block clears the readings even when the prompt or a check throws, so a
            // later run starts from cleared values.
            try
            {
                string message = Locale.Xlate("Wave your hand one to three inches over the display.");
                DialogResult result = citUser.WaitFail(message, PromptTitle, () => CheckResult(device));
                return ToTestResult(result);
            }
            finally
            {
                Tell("CLEAR_MAX_MIN_READINGS");
            }
        }
        private bool CheckResult(IDevice device)
        {
            var results = Tell("GET_READING");
            // Any non-empty reading counts as a detected gesture; the values themselves are not
            // inspected.
            return results.Count > 0;
        }
    }
}
