/*
 * Requests customization data for the device using the fetched serial number and fetched dual
 * serial number from the cache, and passes only when the request reports success.
 */
using System.Collections.Generic;
using ZendaZa;

namespace RendaVio
{
    public class CustomizationRequestManual : ManualTest
    {
        string TAG { get { return GetType().FullName; } }

        protected override StepResult TestRun(IDevice device, ICache cache)
        {
            // Falls back to the device's own serial number when no fetched number is cached. The
            // dual number falls back to an empty string, which is still added, so the list always
            // has two entries.
            string serialNumber = cache.Read("fetchedSerialNumber", device.SerialNumber);
            string dualSerialNumber = cache.Read("fetchedDualSerialNumber", string.Empty);
            List<string> serialNumberList = new List<string>();
            serialNumberList.Add(serialNumber);
            serialNumberList.Add(dualSerialNumber);


            bool result = Moto.Rsd.GetCustomizationData(serialNumberList);
            Moto.Log.Info(TAG, string.Format("Request Customization Data for device with serialNumber {0} ...", serialNumber));
            Moto.Log.Info(TAG, string.Format("Request Customization Data for device with dual serialNumber {0} ...", dualSerialNumber));

            if (!result)
            {
                Moto.Log.Error(TAG, "Request failed!");
            }

            return ToTestResult(result);

        }
    }
}
