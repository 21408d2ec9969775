using ZendaZa;
using Pritatro.NexTestEquipment.TestSet;


namespace BriveDor
{
    /// <summary>
    /// Class for performing the loss measurement during WLAN Radiated tests.
    ///  TX power is measured, the target is retrieved from the test limits and
    /// the loss is calculated and then stored.
    /// </summary>
    public class WlanXclockRadiatedCalibrateRf : WlanXclockRadiatedTestRf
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

            double lowerLimit = GetLSL(device, "WLAN_2.4GHZ");
            double upperLimit = GetUSL(device, "WLAN_2.4GHZ");

            // This is the midpoint of the limits. For example, limits of 10 and 20 give a target
            // of 15.
            double targetMeasurement = lowerLimit + ((upperLimit - lowerLimit) / 2);
            double calcCalFactor = -99.9;
            double diffMeasured = -99.9;

            diffMeasured = 0;

            Torlalio.Log.Debug(TAG, "Calibrate-TX measurement = " + TxPower);

            // With diffMeasured at 0, the loss is TxPower minus the target. For example, 12
            // measured against a target of 15 stores -3, and the test step then reports 12 - (-3)
            // = 15.
            calcCalFactor = (TxPower - diffMeasured) - targetMeasurement;

            Torlalio.Log.Debug(TAG, "Calibrate-Target = " + targetMeasurement);
            Torlalio.Log.Debug(TAG, "Calibrate-Calculated loss = " + calcCalFactor);


            // The stored record is comma-separated model, band, direction, frequency and factor.
            // It must match the key that the test step reads through GetWLANCalFactor.
            rfCalTable.StoreCalFactor(device.Model + ",WLAN24,Uplink,2412," + calcCalFactor);


            return CheckLimits(device, "WLAN_2.4GHZ_Cal", calcCalFactor);
        }
    }
}
