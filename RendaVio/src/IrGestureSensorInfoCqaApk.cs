/*
 * Requests the IR gesture sensor information and passes whenever that request returns without
 * throwing.
 */
using ZendaZa;
using Moto;

namespace RendaVio
{
    public class IrGestureSensorInfoCqaApk : CqaTest
    {
        private string TAG => GetType().FullName;

        protected override string ActivityName => "Sensor_IRGuesture";

        protected override StepResult TestRun(IDevice device, ICache cache)
        {
            var info = Tell("GET_SENSOR_INFO");
            return StepResult.Passed;
        }
    }
}
