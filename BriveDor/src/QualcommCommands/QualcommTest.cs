using System;
using PnPDeviceManagement;
using QualcommCommands;

namespace BriveDor
{
    /// <summary>
    /// The phone's logs switched on and off on the port and interface the Nonsignaling runner set
    /// (SetDevice copies them here).
    /// </summary>
    public class QualcommTest
    {
        public static int devicePortNumber = 1;
        public static InterfaceDescriptorTypeHelper.INTERFACE_DESCRIPTOR_TYPE deviceInterfaceType = InterfaceDescriptorTypeHelper.INTERFACE_DESCRIPTOR_TYPE.USONMUSB;

        public int PortNumber { get; private set; }
        public InterfaceDescriptorTypeHelper.INTERFACE_DESCRIPTOR_TYPE InterfaceType { get; private set; }

        public QualcommTest(int portNumber, InterfaceDescriptorTypeHelper.INTERFACE_DESCRIPTOR_TYPE interfaceType)
        {
            PortNumber = portNumber;
            InterfaceType = interfaceType;
        }

        public static void EnableFtmLogging(log_FTM2_id_enum logId, LoggingConfiguration loggingConfig)
        {
            Configure(loggingConfig, (uint)logId, false, true, true);
        }

        public static void DisableFtmLogging(log_FTM2_id_enum logId, LoggingConfiguration loggingConfig)
        {
            Configure(loggingConfig, (uint)logId, false, false, true);
        }

        /// <summary>A failure throws only when throwOnFailure is set (clean-up passes false).</summary>
        public static void EnableDiagnosticLogging(LoggingConfiguration loggingConfig, uint logCode, bool throwOnFailure)
        {
            Configure(loggingConfig, logCode, true, true, throwOnFailure);
        }

        public static void DisableDiagnosticLogging(LoggingConfiguration loggingConfig, uint logCode, bool throwOnFailure)
        {
            Configure(loggingConfig, logCode, true, false, throwOnFailure);
        }

        private static void Configure(LoggingConfiguration loggingConfig, uint logCode, bool diagnostic, bool enable, bool throwOnFailure)
        {
            loggingConfig.LogCode = logCode;
            loggingConfig.Diagnostic = diagnostic;
            loggingConfig.Enable = enable;
            try
            {
                loggingConfig.Execute(devicePortNumber, deviceInterfaceType);
            }
            catch (Exception)
            {
                if (throwOnFailure)
                    throw;
            }
        }
    }

    /// <summary>Sections of the diagnostic log the RF steps write under.</summary>
    public static class DiagLogSection
    {
        public const string RF_CAL = "RF_CAL";
    }

    /// <summary>How the QMSL library connects to the phone.</summary>
    public class QMSL_Interfacing
    {
        public enum ConnectionType
        {
            ConnectToFirstPhoneFound,
            ComPort,
            QmUsbComportName,
            UserDefinedTransport,
        }
    }
}
