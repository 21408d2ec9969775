/*
 * Reads the battery ID stored in a device UTAG and shows it to the user. If the user chooses to
 * enter a new one, it accepts up to three scans, writes the first ID that starts with SNN and
 * reads it back to confirm. A confirmed write is added to the device data as ProgrammedBatteryId.
 * The result starts as true, so declining the prompt passes. An empty scan, three invalid scans, a
 * failed read-back or any exception fails the step, and exceptions are caught and logged.
 */
using System;
using ZendaZa;

namespace RendaVio
{
    public class ProgramBatterySerialNumberTcmd : TcmdTest
    {
        string TAG { get { return GetType().FullName; } }

        protected override StepResult TestRun(IDevice device, ICache cache)
        {
            // There are times during NPI when the DAF will be not allowed to re-program the battery.
            // The default should be to allow.
            // The USF, defaults to false in TMO builds, will have to invoke this TCMD.
            bool result = true;
            // Suffix used in prompts and captions; for example, device index 2 gives " #2".
            string deviceIndex = " #" + device.DeviceIndex.ToString();

            try
            {
                // Get cuttent battery serial number programmed in UTAG
                string response = tcmd.Utag("000012");
                // The first 4 hex characters decode to the ID length in bytes, and the ID follows
                // as ASCII hex.
                ushort batteryIdLength = Moto.Convert.BytesToUShort(Moto.Convert.HexToBytes(response.Substring(0, 4)));
                string promptString;

                // A zero length means no ID has been programmed yet, so the prompt says so instead
                // of showing an ID.
                if (batteryIdLength > 0)
                {
                    // Each byte is two hex characters, so the length is doubled; a length of 8
                    // takes the next 16 characters.
                    string batteryIdStr = response.Substring(4, batteryIdLength * 2);
                    string batteryId = Moto.Convert.BytesToAscii(Moto.Convert.HexToBytes(batteryIdStr));
                    Moto.Log.Info(TAG, string.Format("Device #{0} current battery Id is {1}", device.DeviceIndex, batteryId));

                    promptString = Moto.Locale.Xlate("The current battery ID of device");
                    promptString = promptString + deviceIndex + " " + Moto.Locale.Xlate("is") + " " + batteryId;
                }
                else
                {
                    promptString = Moto.Locale.Xlate("The battery ID of device");
                    promptString = promptString + deviceIndex + " " + Moto.Locale.Xlate("has not been programmed yet.");
                }
                promptString = promptString + "\n" + Moto.Locale.Xlate("Would you like to enter a new battery ID?");

                //Prompt to program new battery ID
                if (citUser.YesNo(promptString, PromptTitle) == DialogResult.Yes)
                {
                    string msg = string.Empty, captionMessage = string.Empty, batteryIdFinal = string.Empty, scannedBatteryId = string.Empty;
                    // Allows at most three attempts; the loop ends early on an empty entry or on
                    // an ID that starts with SNN.
                    for (int i = 0; i < 3; i++)
                    {
                        // The first attempt shows the plain request, and later attempts show the
                        // rejected entry back to the user.
                        if (i == 0)
                        {
                            msg = Moto.Locale.Xlate("Please scan or type the new battery ID (SNN*****)");
                        }
                        else
                        {
                            msg = scannedBatteryId + " " + Moto.Locale.Xlate("is not a valid battery ID");
                            msg = msg + "\r\n" + Moto.Locale.Xlate("Please scan or type a valid battery ID (SNN*****)");
                        }
                        captionMessage = Moto.Locale.Xlate("Battery ID scan for device") + deviceIndex;

                        scannedBatteryId = Moto.User.Input(msg, captionMessage).Trim();
                        Moto.Log.Info(TAG, string.Format("Device #{0} scanned battery ID is {1}", device.DeviceIndex, scannedBatteryId));

                        // Empty input skips programming but still fails the step, because result
                        // is set to false and nothing is written.
                        if (scannedBatteryId == string.Empty)  // User might have skipped this step if it is not applicable
                        {
                            Moto.Log.Info(TAG, string.Format("Device #{0} scanned battery ID is empty", device.DeviceIndex));
                            result = false;
                            break;
                        }
                        else if (scannedBatteryId.IndexOf("SNN") == 0)
                        {
                            // Only the SNN prefix at position 0 is checked; the rest of the
                            // trimmed entry is accepted as typed.
                            batteryIdFinal = scannedBatteryId;
                            result = true;
                            break;
                        }
                        else
                        {
                            // If all three attempts end here, batteryIdFinal stays empty, nothing
                            // is written and the step fails.
                            result = false;
                            Moto.Log.Info(TAG, string.Format("Device #{0} scanned battery ID {1} is not valid", device.DeviceIndex, scannedBatteryId));
                        }
                    }

                    // Write new battery serial number.
                    if (batteryIdFinal != string.Empty)
                    {
                        // The write payload is the prefix 010012, then the 2-byte ID length as
                        // hex, then the ID's ASCII bytes as hex, which matches the layout parsed
                        // on read.
                        string idLengthStr = Moto.Convert.BytesToHex(Moto.Convert.UShortToBytes((ushort)batteryIdFinal.Length));
                        string batteryIdBytes = Moto.Convert.BytesToHex(Moto.Convert.AsciiToBytes(batteryIdFinal));
                        tcmd.Utag("010012" + idLengthStr + batteryIdBytes);

                        // Read back the new battery serial number to confirm write is successful
                        response = tcmd.Utag("000012");
                        // The read-back is parsed the same way as the first read and compared with
                        // the entered ID as text.
                        batteryIdLength = Moto.Convert.BytesToUShort(Moto.Convert.HexToBytes(response.Substring(0, 4)));
                        if (batteryIdLength > 0)
                        {
                            string batteryIdStr = response.Substring(4, batteryIdLength * 2);
                            string batteryId = Moto.Convert.BytesToAscii(Moto.Convert.HexToBytes(batteryIdStr));
                            Moto.Log.Info(TAG, string.Format("Read back battery ID {0} of device #{1}", batteryIdFinal, device.DeviceIndex));

                            // Only an exact match records the ID in the device data; a mismatch or
                            // an empty read-back sets result to false.
                            if (batteryId == batteryIdFinal)
                            {
                                //Write battery serial number to MES file
                                device.AddData(DeviceDataType.ProgrammedBatteryId, batteryIdFinal);
                                Moto.Log.Info(TAG, string.Format("Write battery ID {0} to UTAG of device #{1} successfully", batteryIdFinal, device.DeviceIndex));
                            }
                            else
                            {
                                result = false;
                                Moto.Log.Info(TAG, string.Format("Write battery ID {0} to UTAG of device #{1} failed", batteryIdFinal, device.DeviceIndex));
                            }
                        }
                        else
                        {
                            result = false;
                            Moto.Log.Info(TAG, string.Format("Read back empty battery ID of device #{0}", device.DeviceIndex));
                            Moto.Log.Info(TAG, string.Format("Write battery ID {0} to UTAG of device #{1} failed", batteryIdFinal, device.DeviceIndex));
                        }
                    }//Write new battery serial number.
                }
            }   //Prompt for new battery ID
            catch (Exception e)
            {
                // Any exception, including Substring throwing on a response too short for the
                // stated length, ends with a failed result instead of an error.
                result = false;
                Moto.Log.Error(TAG, "Exception in BatteryLink - error message: " + e.Message);
            }


            return ToTestResult(result);
        }
    }
}
