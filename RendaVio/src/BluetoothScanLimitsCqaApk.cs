/*
 * Replaces the scan check of BluetoothScanCqaApk so that a result counts only when a scanned
 * address matches a dongle address and that device's RSSI reading is within the BLUETOOTH_RSSI
 * limit.
 */
using System;  // Object

namespace RendaVio {

  /// <summary>
  /// 
  /// CQA Bluetooth Scan With Limits
  /// 
  /// </summary>
  public class BluetoothScanLimitsCqaApk : BluetoothScanCqaApk {
    // --------------------------------------------------------
    // Members
    // --------------------------------------------------------


    private string TAG {
      get {
        return GetType().FullName;  // Class name including namespace
      }
    }


    // --------------------------------------------------------
    // Overrides
    // --------------------------------------------------------


    protected override bool Scan( ZendaZa.IDevice device, string[] dongleAddresses ) {
      var results = Tell( "GET_BLUETOOTH_SCAN_RESULTS" );

      // Each result value is upper-cased and then compared with each dongle address as given, so
      // only upper-case entries in dongleAddresses can match.
      foreach ( var key in results.Keys ) {
        string mac = results [ key ];
        foreach ( string addr in dongleAddresses ) {
          if ( mac.ToUpperInvariant() == addr ) {
            OutputData( "Bluetooth Device Detected", addr );
            foundAddress = addr;
            // The RSSI key uses the suffix from the last underscore, underscore included. For
            // example, key DEV_3 gives _3 and then RSSI_3. A key with no underscore makes
            // Substring throw ArgumentOutOfRangeException.
            int lastUnderscore = key.LastIndexOf( '_' );
            string rssiKey = key.Substring( lastUnderscore );
            rssiKey = "RSSI" + rssiKey;
            if ( !results.ContainsKey( rssiKey ) ) {
              Moto.Log.Warning( TAG, "Could not find RSSI reading: " + rssiKey );
              continue;
            }
            // Int32.Parse throws FormatException on a non-numeric reading instead of failing the
            // limit.
            int rssi = Int32.Parse( results [ rssiKey ] );
            // A match whose RSSI misses the limit does not end the search; later addresses and
            // keys are still tried.
            if ( ZendaZa.StepResult.Passed == CheckLimits( device, "BLUETOOTH_RSSI", rssi ) ) {
              return true;
            }
          }
        }
      }
      // The one-second pause runs only on the no-match path; a passing match returns at once.
      Moto.Thread.Wait( TimeSpan.FromSeconds( 1 ) );
      return false;
    }//Scan


  }//class BluetoothScanLimitsCqaApk


}//namespace
