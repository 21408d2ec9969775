namespace ZendaZa_WCDMA
{
    // The results of the radiated WLAN and Bluetooth transmitter steps: the power and
    // frequency error the base class holds.
    public class WlanSignalQualityResults : SignalQualityResults { }

    public class BluetoothSignalQualityResults : SignalQualityResults { }
}
