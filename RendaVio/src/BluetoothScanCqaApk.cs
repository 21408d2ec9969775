/*
 * Checks that the device can find one of the station's Bluetooth dongles and connect to it.
 * TestRun validates the comma-separated dongle list from the cache, enables Bluetooth and checks
 * the device's own MAC. It then polls Scan for up to 30 seconds. Scan stores the match in
 * foundAddress, which TestRun uses for the connect test.
 */
using ZendaZa;
using Moto;
using System;
using System.Text.RegularExpressions;
using System.Threading;

namespace RendaVio
{
    public class BluetoothScanCqaApk : CqaTest
    {
        private string TAG { get { return GetType().FullName; } }

        protected override string ActivityName
        {
            get { return "Bluetooth_Utility_NexTest"; }
        }

        /// <summary>
        /// Holds the dongle address Scan matched and stays empty until a match is found.
        /// </summary>
        protected string foundAddress = string.Empty;

        protected override StepResult TestRun(IDevice device, ICache cache)
        {
            // Matches six pairs of uppercase hex digits, each followed by a colon or the end of
            // the string, so lowercase digits or other separators fail.
            var regex = @"^([0-9A-F]{2}(:|$)){6}$";
            // The whole list is upper-cased before splitting, so both the format check and the
            // comparison in Scan see uppercase.
            var stationBtDongleMacAddresses = cache.Read<string>("StationBluetoothDongleMacAddress").ToUpperInvariant();
            var bluetoothMacAddresses = stationBtDongleMacAddresses.Split(',');
            foreach (var btAddress in bluetoothMacAddresses)
            {
                // Blank entries, such as the empty one after a trailing comma, skip the format
                // check but stay in the array passed to Scan.
                if (btAddress.Trim() == string.Empty)
                {
                    continue;
                }
                // A format error is thrown before Bluetooth is enabled, so there is nothing to
                // undo.
                if (!Regex.IsMatch(btAddress, regex))
                {
                    throw new NotSupportedException("Bluetooth dongle MAC address is not in the correct format: " + btAddress);
                }
            }
			
            Tell("ENABLE_BLUETOOTH");
            try
            {
                Moto.Thread.Wait(TimeSpan.FromMilliseconds(500));
                var result = Tell("GET_BLUETOOTH_MAC");
                if (!result.ContainsKey("MAC_ADDRESS"))
                {
                    throw new NotSupportedException("Could not read Bluetooth address");
                }
                var mac = result["MAC_ADDRESS"].ToUpperInvariant();
                if (!Regex.IsMatch(mac, regex))
                {
                    throw new NotSupportedException("Device Bluetooth MAC address is not in the correct format: " + mac);
                }
                Tell("CLEAR_SCAN_RESULTS");
                Moto.Thread.Wait(TimeSpan.FromMilliseconds(100));
                Tell("START_BLUETOOTH_SCAN");
                // Scan is the condition polled within the 30-second span, and it pauses one second
                // after each miss.
                var found = Moto.Thread.Wait(TimeSpan.FromSeconds(30), () => Scan(device, bluetoothMacAddresses));
                Tell("STOP_BLUETOOTH_SCAN");
                if (found)
                {
                    Log.Info(TAG, "Initial bluetooth scan successful");
                    Log.Info(TAG, "Connecting to " + foundAddress);
                    Moto.Log.Assert(TAG, foundAddress.Trim() != string.Empty, "Found bluetooth address should be set");
                    try
                    {
                        Tell("BLUETOOTH_CONNECT_TEST", foundAddress);
                    }
                    catch (ArgumentOutOfRangeException e)
                    {
                        // A connect failure that throws ArgumentOutOfRangeException is asserted to
                        // mention NACK and becomes a fail instead of an error.
                        Log.Assert(TAG, e.Message.Contains("NACK"), "Should be NACK exception");
                        found = false;
                    }
                }
                return ToTestResult(found);
            }
            finally
            {
                // Runs on every exit after ENABLE_BLUETOOTH, including the exceptions from the MAC
                // checks.
                Tell("DISABLE_BLUETOOTH");
            }
        }

        /// <summary>
        /// Returns true at the first upper-cased scan result equal to a dongle address, and records
        /// that address in foundAddress.
        /// </summary>
        protected virtual bool Scan(IDevice device, string[] dongleAddresses)
        {
            var results = Tell("GET_BLUETOOTH_SCAN_RESULTS");
            foreach (var deviceAddress in results.Values)
            {
                foreach (string dongleAddress in dongleAddresses)
                {
                    if (deviceAddress.ToUpperInvariant() == dongleAddress)
                    {
                        OutputData("Bluetooth Device Detected", dongleAddress);
                        foundAddress = dongleAddress;
                        return true;
                    }
                }
            }
            // The wait happens only on a miss, which paces the polling; a hit returns at once.
            Moto.Thread.Wait(TimeSpan.FromSeconds(1));
            return false;
        }
    }
}
