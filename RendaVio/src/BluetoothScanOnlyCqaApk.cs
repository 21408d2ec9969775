using System;  // Object

namespace RendaVio {

  /// <summary>
  /// 
  /// CQA Bluetooth Scan and Receive Only List
  /// 
  /// </summary>
  public class BluetoothScanOnlyCqaApk : CqaTest {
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


    protected override string ActivityName {
      get {
        return "Bluetooth_Utility_NexTest";
      }//ActivityName
    }//ActivityName


    protected override ZendaZa.StepResult TestRun( ZendaZa.IDevice device, ZendaZa.ICache cache ) {

      // Step 1: enable BT radio
      Tell( "ENABLE_BLUETOOTH" );
      try {
        // Short wait so the radio is up before its address is read.
        Moto.Thread.Wait( TimeSpan.FromMilliseconds( 500 ) );
        // Step 2: find bluetooth addr
        var macResults = Tell( "GET_BLUETOOTH_MAC" );
        // No address means the radio did not come up, so the test aborts rather than scans.
        if ( !macResults.ContainsKey( "MAC_ADDRESS" ) ) {
          throw new NotSupportedException( "Could not read Bluetooth address" );
        }
        // Step 3: Clear any previous scan results
        macResults [ "MAC_ADDRESS" ].ToUpperInvariant();
        // Clear old results so only devices seen in this scan count.
        Tell( "CLEAR_SCAN_RESULTS" );
        Moto.Thread.Wait( TimeSpan.FromMilliseconds( 100 ) );

        // Step 4: start bluetooth scan
        Tell( "START_BLUETOOTH_SCAN" );

        // Step 5: check if we found what we want
        bool found = Moto.Thread.Wait( TimeSpan.FromSeconds( 30 ), () => Scan( device ) );

        Tell( "STOP_BLUETOOTH_SCAN" );

        return ToTestResult( found );
      }
      finally {
        Tell( "DISABLE_BLUETOOTH" );
      }
    }//TestRun


    /// <summary>
    /// Subclasses override this to require particular devices; here any result passes.
    /// </summary>
    protected virtual bool Scan( ZendaZa.IDevice device ) {
      var results = Tell( "GET_BLUETOOTH_SCAN_RESULTS" );
      return results.Count > 0;
    }//Scan


  }//class BluetoothScanOnlyCqaApk


}//namespace
