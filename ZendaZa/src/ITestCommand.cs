/*
 * Declares commands sent to a device under test. Most take a data string and return a string
 * reply, covering identity, hardware tests, power, batches and version. Others check the
 * connection, switch mode, pick a network interface, scan WLAN, run fastboot actions, read and
 * write DeviceFlags, and send generic or raw FTM traffic.
 */
using System.Collections.Generic;

namespace ZendaZa
{
    public interface ITestCommand
    {
        bool CheckConnection();
        void SwitchMode(Mode mode);
        void ConnectToNetworkInterface(NetworkInterfaceType networkInterfaceType);
        string AdConv(string data);
        string Imei(string data);
        string Imei2(string data);
        string ImeiSamsung(string data);
        string ImeiMtk(string data);
        string Meid(string data);
        string Invm(string data);
        string IrRc(string data);
        string Nfc(string data);
        string Property(string propertyName);
        string PwrOff(string data);
        string Rdelem(string data);
        string Restart(string data);
        string Rq(string data);
        string Rtcc(string data);
        string Stelem(string data);
        string Suspend(string data);
        string Temp(string data);
        string TouchScreen(string data);
        string TstDisp(string data);
        string TstMsd(string data);
        string Utag(string data);
        string Version(string data);
        string Secure(string data);
        string Battery(string data);
        string BatchWait(string data);
        string Batch(string data);
        string Fsac(string data);
        string AmpsLoopBack();
        List<string> WlanScan();
        void FastBootReboot();
        string FastBootSn();
        string FastBootOem(string command);
        DeviceFlags ReadFlags();
        /// <summary>
        /// Takes a DeviceFlags value of the type that ReadFlags returns.
        /// </summary>
        void WriteFlags(DeviceFlags flags);
        string Send(string opcode, string data);
        /// <summary>
        /// This overload adds send and receive timeouts as integers to the opcode and data form
        /// above.
        /// </summary>
        string Send(string opcode, string data, int SendTimeout, int ReceiveTimeout);
        string SendRawFtm(string data);
        string ReadRawFtm();
        /// <summary>
        /// Unlike SendRawFtm, which returns one string, this call returns its replies as a list of
        /// strings.
        /// </summary>
        List<string> SendRawFtmBuffered(string data);
    }
}
