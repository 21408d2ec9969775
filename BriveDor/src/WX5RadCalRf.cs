using ZendaZa;
using Pritatro.NexTestEquipment.TestSet;


namespace BriveDor
{
    /// <summary>
    /// Class for performing the loss measurement during Wlan 5 Ghz Radiated tests.
    ///  TX power is measured, the target is retrieved from the test limits and
    /// the loss is calculated and then stored.
    /// </summary>
    public class WX5RadCalRf : WX5RadTestRf
    {
        private string TAG
        {
            get
            {
                return this.GetType().FullName;
            }
        }
        /// <summary>
        /// Overwirtes the baseclass function
        /// which checks measures against limits and chooses the result to return
        /// </summary>
        /// <param name="TxPower">Measurement made during the test</param>
        /// <param name="device">IDevice reference of the device under test</param>
        /// <returns></returns>
        protected override ZendaZa.StepResult ProcessReadings(double TxPower, ZendaZa.IDevice device)
        {

            double lowerLimit = GetLSL(device, "WLAN_5GHZ");
            double upperLimit = GetUSL(device, "WLAN_5GHZ");

            // The target is the midpoint of the WLAN_5GHZ limits. For example, limits of 8 and 16
            // give 12.
            double targetMeasurement = lowerLimit + ((upperLimit - lowerLimit) / 2);
            double calcCalFactor = -99.9;
            double diffMeasured = -99.9;

            diffMeasured = 0;

            Torlalio.Log.Debug(TAG, "Calibrate-TX measurement = " + TxPower);

            calcCalFactor = (TxPower - diffMeasured) - targetMeasurement;

            Torlalio.Log.Debug(TAG, "Calibrate-Target = " + targetMeasurement);
            Torlalio.Log.Debug(TAG, "Calibrate-Calculated loss = " + calcCalFactor);


            rfCalTable.StoreCalFactor(device.Model + ",WLAN5,Uplink,5825," + calcCalFactor);


            return CheckLimits(device, "WLAN_5GHZ_Cal", calcCalFactor);
        }
    }
}
