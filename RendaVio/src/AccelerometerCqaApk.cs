/*
 * Asks the operator whether the accelerometer's x, y, z readings on the main display are changing,
 * and turns the yes/no answer into a step result.
 */
using Moto;
using ZendaZa;

namespace RendaVio
{
    public class AccelerometerCqaApk : CqaTest
    {
        #region Properties
        private string TAG { get { return GetType().FullName; } }
        protected override string ActivityName
        {
            get { return "Sensor_Accelerometer"; }
        }
        #endregion

        #region Methods

        protected override StepResult TestRun(IDevice device, ICache cache)
        {
            string prompt = Locale.Xlate("Does the device main display show the x, y, z reading changing?");

            prompt = AuditCheck(prompt);

            // The GET_READING reply is not inspected here, but Tell still records it, so it is
            // output after the run.
            Tell("GET_READING");

            var result =  citUser.YesNo(prompt, PromptTitle);
            return ToTestResult(result);
        }
        #endregion
    }
}
