/*
 * Asks the operator to scan or type a serial number for one device and stores the result in the
 * shared cache for later steps. Input that is empty after trimming cancels the run. Input of
 * exactly 10 characters is also stored as a scanned track id. Any other input goes through a
 * check-digit calculation, and that result replaces the input when it differs. Every accepted
 * value is recorded in the step's Data list and written to the cache under both serialNumber and
 * scannedSerialNumber.
 */
using System;
using System.Collections.Generic;
using testapplication;
using Log = Moto.Log;

namespace BriveDor
{
    public class ScanSerialNumberManual : RfTest
    {
        #region Member Data

        private string TAG
        {
            get { return this.GetType().FullName; }
        }

        #endregion

        #region Methods

        protected override ZendaZa.StepResult TestRun(ZendaZa.IDevice device, ZendaZa.ICache cache)
        {
            
            string sn = string.Empty;

            string promptString = Torlalio.Locale.Xlate("Please scan or type the Serial Number for this device");
            string dialogTitle = "Enter Serial Number for Device " + device.DeviceIndex.ToString();
            string scanResult = Torlalio.User.Input(promptString, dialogTitle);

            // Whitespace-only input counts as a cancel and throws instead of returning a failed
            // result.
            if (scanResult.Trim() == string.Empty)
            {
                throw new OperationCanceledException("User canceled process");
            }

            sn = scanResult.Trim();
            // The length alone picks the path. A 10-character value is stored both as a track id
            // and as the serial number, with no check digit added.
            if (sn.Length == 10) //Manual track_id input
            {
                cache.Store<string>("scannedTrackId", sn); 
                Data.Add(new KeyValuePair<string, string>("ScannedTrackId", sn));
                Log.Info(TAG, "Scanned Track ID: " + sn);

            }
            else // Possible manual SN input
            {
                // When CalculateCheckDigit returns the input unchanged, it is kept as typed.
                // Otherwise the returned value replaces it.
                string snWithCheckDigit = Torlalio.Convert.CalculateCheckDigit(sn);
                if (snWithCheckDigit != sn) 
                {
                    Log.Info(TAG, "Added check digit to scanned SN " + sn);
                    sn = snWithCheckDigit;
                }
            }

            Data.Add(new KeyValuePair<string, string>("ScannedSerialNumber", sn));
            Log.Info(TAG, "Scanned serial number: " + sn);
            
            cache.Store<string>("serialNumber", sn);
            cache.Store<string>("scannedSerialNumber", sn);
            return ZendaZa.StepResult.Passed;
        }

        #endregion
    }

}
