/*
 * Queries several battery properties, but the pass or fail rests on the battery level alone.
 */
using ZendaZa;
using Moto;

namespace RendaVio
{
    public class BatteryInfoCqaApk : CqaTest
    {
        private string TAG { get { return GetType().FullName; } }
        
        protected override string ActivityName
        {
            get { return "BatteryInfo"; }
        }
        
        protected override StepResult TestRun(IDevice device, ICache cache)
        {
            // Only this reply is kept and then checked against the BATTERY_LEVEL limits; the
            // replies to the queries that follow are not inspected.
            var result = Tell("GET_BATTERY_LEVEL");
            Tell("GET_BATTERY_VOLTAGE");
            Tell("GET_BATTERY_HEALTH");
            Tell("GET_PLUGGED_STATE");
            Tell("GET_BATTERY_PRESENT");
            Tell("GET_BATTERY_STATUS");
            Tell("GET_BATTERY_TECHNOLOGY");
            Tell("GET_BATTERY_TEMPERATURE");
            return CheckLimits(device, "BATTERY_LEVEL", result);
        }
    }
}
