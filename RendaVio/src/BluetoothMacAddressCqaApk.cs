/*
 * Requests the Bluetooth MAC address and returns Passed whatever the reply, unless the Tell call
 * throws.
 */
using ZendaZa;
using Moto;

namespace RendaVio
{
    public class BluetoothMacAddressCqaApk : CqaTest
    {
        private string TAG { get { return GetType().FullName; } }

        protected override string ActivityName
        {
            get { return "Bluetooth_MacAddress"; }
        }
        
        protected override StepResult TestRun(IDevice device, ICache cache)
        {
            Tell("GET_MAC_ADDRESS");
            return StepResult.Passed;
        }
    }
}
