using System;
using System.Text;
using testcommandsharp;

namespace BriveDor
{
    /// <summary>The phone's identifiers a read fills in.</summary>
    public class PhoneIdentifiers
    {
        public string PhoneImei = string.Empty;
        public string PhoneContextIMEI2 = string.Empty;
    }

    /// <summary>Unit and order data kept beside a read (none of it is read back by the steps).</summary>
    public class NexTestCfcDataToolkit
    {
    }

    /// <summary>The result of one read: its text value.</summary>
    public struct ParametricDataStruct
    {
        public string TestTextValue;
    }

    // The reads are internal: the step factory (RfTest.CreateTest) looks steps up among the public
    // types by name, whatever its case, and the steps that run these reads have the same names.

    /// <summary>Reads the phone's track id (its serial number property) through its test command link.</summary>
    internal class QMSLReadTrackid : CfcNexTest.Tests.CfcTest
    {
        protected override string Read(int portNumber, testcommandclass testCommand)
        {
            return Property(portNumber, testCommand, "ro.serialno");
        }
    }

    /// <summary>Reads the phone's IMEI (imeiIndex 0) or second IMEI (1) through its test command link.</summary>
    internal class QMSLReadIMEI : CfcNexTest.Tests.CfcTest
    {
        public const string ImeiOpcode = "0003", Imei2Opcode = "0004";

        public int imeiIndex;
        public string IMEI = string.Empty;

        protected override string Read(int portNumber, testcommandclass testCommand)
        {
            testCommand.Build(imeiIndex == 0 ? ImeiOpcode : Imei2Opcode, string.Empty);
            testCommand.Execute(portNumber, testcommandclass.InterfaceType);
            IMEI = Ascii(testCommand.GetTestCommandDataStringHex());
            if (imeiIndex == 0)
            {
                CurrentPhoneIdentifiers.PhoneImei = IMEI;
            }
            else
            {
                CurrentPhoneIdentifiers.PhoneContextIMEI2 = IMEI;
            }
            return IMEI;
        }
    }

    /// <summary>Reads the phone's software version (its build fingerprint) through its test command link.</summary>
    internal class QMSLReadSWVersion : CfcNexTest.Tests.CfcTest
    {
        protected override string Read(int portNumber, testcommandclass testCommand)
        {
            return Property(portNumber, testCommand, "ro.build.fingerprint");
        }
    }

    /// <summary>Reads the phone's build fingerprint with adb.</summary>
    internal class ReadSwVersionADB : CfcNexTest.Tests.CfcTest
    {
        protected override string Read(int portNumber, testcommandclass testCommand)
        {
            return AdbShell(portNumber, "getprop ro.build.fingerprint");
        }
    }
}

namespace CfcNexTest.Tests
{
    public delegate void TestProgress(string message);

    /// <summary>
    /// A read of the phone at a test position: Execute returns 0 and the value in the data's text
    /// when the phone gave a value, else 1 (the reason is told to UpdateTestProgress).
    /// </summary>
    public abstract class CfcTest
    {
        public TestProgress UpdateTestProgress;
        public BriveDor.PhoneIdentifiers CurrentPhoneIdentifiers = new BriveDor.PhoneIdentifiers();
        public BriveDor.NexTestCfcDataToolkit CurrentPhoneUnitData = new BriveDor.NexTestCfcDataToolkit();
        public BriveDor.NexTestCfcDataToolkit CurrentOrderData = new BriveDor.NexTestCfcDataToolkit();

        protected abstract string Read(int portNumber, testcommandclass testCommand);

        public int Execute(string testName, int portNumber, testcommandclass testCommand, ref BriveDor.ParametricDataStruct data)
        {
            try
            {
                Tell(testName + ": reading");
                data.TestTextValue = Read(portNumber, testCommand);
            }
            catch (Exception e)
            {
                Tell(testName + ": " + e.Message);
                return 1;
            }
            if (string.IsNullOrEmpty(data.TestTextValue))
            {
                Tell(testName + ": the phone gave no value");
                return 1;
            }
            Tell(testName + ": " + data.TestTextValue);
            return 0;
        }

        private void Tell(string message)
        {
            if (UpdateTestProgress != null)
            {
                UpdateTestProgress(message);
            }
        }

        /// <summary>A property of the phone through the test command link (opcode 000B, name in ASCII).</summary>
        protected static string Property(int portNumber, testcommandclass testCommand, string name)
        {
            testCommand.Build("000B", BitConverter.ToString(Encoding.ASCII.GetBytes(name)).Replace("-", string.Empty));
            testCommand.Execute(portNumber, testcommandclass.InterfaceType);
            return Ascii(testCommand.GetTestCommandDataStringHex());
        }

        protected static string Ascii(string hex)
        {
            byte[] bytes = new byte[hex.Length / 2];
            for (int i = 0; i < bytes.Length; i++)
            {
                bytes[i] = Convert.ToByte(hex.Substring(i * 2, 2), 16);
            }
            return Encoding.ASCII.GetString(bytes).Trim();
        }

        /// <summary>The first line adb's shell prints for the phone at the position.</summary>
        protected static string AdbShell(int portNumber, string command)
        {
            ZendaZa.IDevice device = PnPDeviceManagement.PnPDeviceManager.FindPhone(portNumber);
            if (device == null)
            {
                throw new InvalidOperationException("No phone on port " + portNumber);
            }
            BriveDor.ExecuteShell shell = new BriveDor.ExecuteShell { ProcessStartInfoFileName = "adb.exe", ProcessStartInfoArguments = "-s " + device.PnpSerialNumber + " shell " + command, WaitTimeoutInMilliSeconds = 10000 };
            shell.Run();
            return shell.standardOutputString.Split(new[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries).Length > 0
                ? shell.standardOutputString.Split(new[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries)[0].Trim() : string.Empty;
        }
    }

    /// <summary>Reads both IMEIs of the phone with adb (gsm.imei1, gsm.imei2).</summary>
    internal class ReadDualImeiADB : CfcTest
    {
        protected override string Read(int portNumber, testcommandclass testCommand)
        {
            CurrentPhoneIdentifiers.PhoneImei = AdbShell(portNumber, "getprop gsm.imei1");
            CurrentPhoneIdentifiers.PhoneContextIMEI2 = AdbShell(portNumber, "getprop gsm.imei2");
            return CurrentPhoneIdentifiers.PhoneImei;
        }
    }
}
