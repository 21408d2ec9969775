/*
 * Enables WLAN, starts a scan and polls the scan results for up to 30 seconds until one matches an
 * SSID from the station's cached comma-separated list. WLAN and scanning are turned off in a
 * finally block, so they are shut down even if the wait throws.
 */
namespace RendaVio
{
  using ZendaZa;
  using global::Moto;
  using System;
  using System.Collections.Generic;

  /// <summary>
  /// A Wi-fi scan test.
  /// </summary>
  public class WifiScanCqaApk : CqaTest
  {
    private string TAG { get { return GetType().FullName; } }

    /// <inheritdoc />
    protected override string ActivityName => "WLAN_Utility_NexTest";

    /// <inheritdoc />
    protected override StepResult TestRun(IDevice device,
      ICache cache)
    {
      // The list is lowercased once here, and Scan lowercases both sides again when comparing.
      string wifiSsidList = cache.Read<string>("StationWifiSsidList").ToLowerInvariant();
      string[] wifiSsids = wifiSsidList.Split(',');

      Tell("ENABLE_WLAN");
      Tell("START_WLAN_SCAN");

      bool detected = false;
      try
      {
        Tell("GET_WLAN_SCAN_RESULTS");
        detected = Thread.Wait(TimeSpan.FromSeconds(30), () => { return Scan(device, wifiSsids); });
      }
      finally
      {
        Tell("DISABLE_WLAN");
        Tell("STOP_WLAN_SCAN");
      }

      return ToTestResult(detected);
    }

    /// <summary>
    /// WLAN SCAN NETWORK process.
    /// </summary>
    /// <param name="device">The device being tested.</param>
    /// <param name="ssids">SSIDs to look for.</param>
    /// <returns>True if the process was successful.</returns>
    protected virtual bool Scan(IDevice device,
      string[] ssids)
    {
      SortedList<string, string> response = Tell("GET_WLAN_SCAN_RESULTS");
      // Every value in the response is compared, whatever its key; the first case-insensitive
      // match is recorded with OutputData and ends the wait.
      foreach (string value in response.Values)
      {
        foreach (string ssid in ssids)
        {
          if (value.ToLowerInvariant() == ssid.ToLowerInvariant())
          {
            OutputData("Detected Wifi SSID", value);
            return true;
          }
        }
      }

      // The one-second pause before returning false spaces out the polls within the 30-second
      // wait.
      Thread.Wait(TimeSpan.FromSeconds(1));
      return false;
    }
  }
}
