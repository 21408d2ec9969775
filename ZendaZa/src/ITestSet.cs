/*
 * Combines the analyzer and generator interfaces into one test set. It adds an address, control
 * interface, direct-connection flag, read timeout and expected power, along with reset, raw write
 * and read with optional delay, OPC read, and a nonsignaling handoff check.
 */
namespace ZendaZa
{
    public interface ITestSet: IRfSignalAnalyzer, IRfSignalGenerator
    {
        bool bUseTcpipDirectConnection { get; set; }
        int ReadTimeout { get; set; }
        string InstrumentAddress { get; set; }
        TestSetControlInterfaceType TestSetControlInterfaceType { get; set; }
        TestSetType Type { get; }
        double ExpectedPower { get; set; }

        void ResetTestSet();
        void Write(string output);
        string Read(string output);
        string Read(string strOutput, int delayInMilliSeconds);
        string ReadOPC();
        bool IsNonsignalingHandoffSupported();
    }
}
