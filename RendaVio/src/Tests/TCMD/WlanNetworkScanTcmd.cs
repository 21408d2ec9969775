namespace RendaVio.Tests.TCMD {

    using System;
    using System.Collections.Generic;
    using global::Moto;

    ///-------------------------------------------------------------------------------------------------
    /// <summary>   A wlan network scan tcmd. </summary>
    /// <seealso cref="TcmdTest"/>
    ///-------------------------------------------------------------------------------------------------
    public class WlanNetworkScanTcmd : TcmdTest {

        ///-------------------------------------------------------------------------------------------------
        /// <summary>   The tag. </summary>
        ///-------------------------------------------------------------------------------------------------
        private string TAG => GetType().FullName;

        ///-------------------------------------------------------------------------------------------------
        /// <summary>   The test run. </summary>
        /// <param name="device">   The device. </param>
        /// <param name="cache">    The cache. </param>
        /// <returns>   An ZendaZa.StepResult. </returns>
        ///-------------------------------------------------------------------------------------------------
        protected override ZendaZa.StepResult TestRun(ZendaZa.IDevice device, ZendaZa.ICache cache) {

            // The station list is lower-cased here and is compared case-insensitively again in
            // Scan; entries are split on commas with no trimming, so a space after a comma becomes
            // part of that name.
            var scanForSsids = cache.Read<string>("StationWifiSsidList").ToLowerInvariant();
            string[] ssids = scanForSsids.Split(',');

            // activate wifi scan
            tcmd.Send("0C1F", "00010000");

            // Scan is repeated until it returns true or 30 seconds pass; each failed scan waits
            // one second itself, which sets the polling rate.
            bool scanSsidsPresent = Thread.Wait(TimeSpan.FromSeconds(30), () => {
                return Scan(device, ssids);
            });

            // The step passes if any configured SSID was seen within the timeout.
            return ToTestResult(scanSsidsPresent);
        }

        ///-------------------------------------------------------------------------------------------------
        /// <summary>   Wlan network scan tcmd. </summary>
        /// <param name="device">   The device. </param>
        /// <param name="ssids">    The ssids. </param>
        /// <returns>   True if it succeeds, false if it fails. </returns>
        ///-------------------------------------------------------------------------------------------------
        protected virtual bool Scan(ZendaZa.IDevice device, string[] ssids) {
            // Each entry is a hex-encoded SSID and is decoded to ASCII before it is compared.
            List<string> responseSsids = tcmd.WlanScan();

            foreach (var responseSsidHex in responseSsids) {
                var responseSsid = Moto.Convert.BytesToAscii(Moto.Convert.HexToBytes(responseSsidHex));

                // IndexOf gives the first position of that hex string, so duplicate SSIDs in one
                // scan are logged under the same key.
                OutputData("FoundSSID" + responseSsids.IndexOf(responseSsidHex), responseSsid);

                foreach (var testssid in ssids) {
                    // The first match returns at once, so SSIDs later in the list are not logged.
                    if (responseSsid.ToLowerInvariant() == testssid.ToLowerInvariant()) {
                        OutputData("Detected Wifi SSID", responseSsid);
                        return true;
                    }
                }
            }

            // This pause happens only after a scan with no match, which paces the retries inside
            // the 30 second wait.
            Thread.Wait(TimeSpan.FromSeconds(1));
            return false;
        }
    }
}
