/*
 * Looks up the cached serial number with a warranty web request. When the response carries a
 * non-blank dual_mode_serial_no, it records that number as step data and stores it in the cache as
 * dualSerialNumber. The step always passes; a missing dual number is only logged.
 */
using System;
using System.Collections.Generic;
using ZendaZa;

namespace RendaVio
{
    public class DualSerialLookupManual : ManualTest
    {
        string TAG { get { return GetType().FullName; } }

        protected override StepResult TestRun(IDevice device, ICache cache)
        {
            string sn = cache.Read("serialNumber", device.SerialNumber);
            string dualSerial = string.Empty;

            SortedDictionary<String, String> warrantyResponse = Moto.Web.WarrantyRequest(sn);
            // All three checks are needed: the key may be absent, null or whitespace, and any of
            // these leaves dualSerial empty.
            if ((warrantyResponse.ContainsKey("dual_mode_serial_no"))
                && (warrantyResponse["dual_mode_serial_no"] != null)
                && (warrantyResponse["dual_mode_serial_no"].Trim() != string.Empty))
            {
                dualSerial = warrantyResponse["dual_mode_serial_no"];
                this.Data.Add(new KeyValuePair<string, string>("WarrantyDualModeSerialNumber", dualSerial));
            }


            if (dualSerial == string.Empty)
            {
                Moto.Log.Debug(TAG, "No dual SN found for" + sn);
            }
            else
            {
                cache.Store<string>("dualSerialNumber", dualSerial);
            }

            return StepResult.Passed;
        }

    }
}
