/*
 * Collects a scanned MSN and a scanned HSN from the user and compares them with the MSN read from
 * the device and the HSN from a warranty lookup. It calls the UPD web service only when at least
 * one of them differs. Each scan loops until the entry is valid and of the right serial number
 * type, and an empty entry cancels the step with an exception. The warranty lookup uses the
 * scanned MSN, and a missing or blank hsn in its response throws. When both values already match,
 * the step passes without any web call.
 */
using System;
using System.Collections.Generic;
using ZendaZa;

namespace RendaVio
{
    public class MsnHsnUpdateManual : ManualTest
    {
        string TAG { get { return GetType().FullName; } }

        protected override StepResult TestRun(IDevice device, ICache cache)
        {
            // Get the MSN from the device
            if (!device.Data.ContainsKey(DeviceDataType.Msn))
            {
                throw new NotSupportedException("MSN could not be read from the device");
            }
            string msnDevice = device.Data[DeviceDataType.Msn];

            // Get the scanned MSN from the user
            string msnScanned = "Unknown";
            bool validEntry = false;
            do
            {
                string message = Moto.Locale.Xlate("Please scan or type the original MSN of the device being programmed");
                string caption = "Enter MSN";
                msnScanned = Moto.User.Input(message, caption);
                // Blank input is treated as a cancel rather than as an invalid scan, so it ends
                // the step with an exception instead of prompting again.
                if (msnScanned.Trim() == string.Empty)
                {
                    throw new OperationCanceledException("User canceled MSN scan");
                }
                // Every attempt is recorded as output before validation, invalid ones included.
                OutputData("ScannedSerialNumber", msnScanned);
                Moto.Log.Info(TAG, "Scanned MSN: " + msnScanned);

                // Check the scanned serial number
                validEntry = Moto.Convert.IsSerialNumberValid(msnScanned) &&
                    (Moto.Convert.ToSerialNumberType(msnScanned) == SerialNumberType.Msn);


                if (validEntry)
                {
                    break;
                }

                Moto.Log.Error(TAG, "Scanned MSN is not valid: " + msnScanned);
                message = Moto.Locale.Xlate("Entered serial number is not valid, please re-scan");
                caption = "Invalid MSN";
                Moto.User.Ok(message, caption);

            } while (validEntry == false);


            // Does the phone's MSN differ from the scanned MSN
            bool msnProgramming = (msnDevice.ToLowerInvariant().Trim() != msnScanned.ToLowerInvariant().Trim());


            // Check WARRANTY for the legacy HSN
            SortedDictionary<string, string> warrantyRspData = Moto.Web.WarrantyRequest(msnScanned);
            if ((warrantyRspData.ContainsKey("hsn") == false)
                || (warrantyRspData["hsn"] == null)
                || (warrantyRspData["hsn"].Trim() == string.Empty))
            {
                throw new NotSupportedException("Existing HSN could not be found");
            }
            string hsnExisting = warrantyRspData["hsn"];


            // Get the scanned serial number from the user
            string hsnScanned = "Unknown";
            validEntry = false;
            do
            {
                string message = Moto.Locale.Xlate("Please scan or type the current HSN of the device being programmed");
                string caption = "Enter HSN";
                hsnScanned = Moto.User.Input(message, caption);
                if (hsnScanned.Trim() == string.Empty)
                {
                    throw new OperationCanceledException("User canceled HSN scan");
                }
                OutputData("ScannedHsn", hsnScanned);
                Moto.Log.Info(TAG, "Scanned HSN: " + hsnScanned);

                // Check the scanned serial number
                validEntry = Moto.Convert.IsSerialNumberValid(hsnScanned) &&
                    (Moto.Convert.ToSerialNumberType(hsnScanned) == SerialNumberType.Hsn);


                if (validEntry)
                {
                    break;
                }

                Moto.Log.Error(TAG, "Scanned HSN is not valid: " + hsnScanned);
                message = Moto.Locale.Xlate("Entered serial number is not valid, please re-scan");
                caption = "Invalid HSN";
                Moto.User.Ok(message, caption);

            } while (validEntry == false);


            // Does the HSN need to be programmed
            bool hsnProgramming = (hsnExisting.ToLowerInvariant().Trim() != hsnScanned.ToLowerInvariant().Trim());


            if ((msnProgramming == false) && (hsnProgramming == false))
            {
                //Both MSN and HSN are already correct, no need to update.
                Moto.Log.Info(TAG, "No new MSN or HSN, skipping update");
                return StepResult.Passed;
            }


            // Something needs to be programmed
            // Build the parameters needed to perform the UPD Web service call
            SortedList<UpdDataType, string> updParams = new SortedList<UpdDataType, string>();
            // These defaults cover the case where the MSN changed: the scanned MSN is the
            // identifier, and the device's MSN is sent under the Hsn key.
            string identifier = msnScanned;

            updParams[UpdDataType.Hsn] = msnDevice;

            // When only the HSN changed, the existing warranty HSN becomes the identifier and the
            // scanned HSN is sent under the Hsn key.
            if (msnProgramming == false)
            {
                identifier = hsnExisting;
                updParams[UpdDataType.Hsn] = hsnScanned;
            }
            else if (hsnProgramming == true)
            {
                // When both changed, the scanned HSN is also sent under the Truffle key, alongside
                // the device MSN under Hsn.
                updParams[UpdDataType.Truffle] = hsnScanned;
            }

            // Attempt to perform the Web service call
            Moto.Web.UpdUpdate(identifier, updParams);
            return StepResult.Passed;
        }
    }
}
