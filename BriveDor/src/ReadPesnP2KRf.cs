/*
 * Reads the device's pESN with a test command over the DM interface, reorders its hex digits and
 * stores the result in the step cache under readpESN. TestRun relies on ReadSerial returning an
 * empty string on any failure, whether Execute returns non-zero or an exception is thrown.
 */
using System;
using PnPDeviceManagement;
using ZendaZa;
using System.Collections.Generic;
using Moto;

namespace BriveDor
{
    public class ReadPesnP2KRf : RfTest
    {
        private string TAG
        {
            get
            {

                string methodName;
                methodName = this.GetType().FullName;
                return (methodName);

            }
        }
        /// <summary>
        /// Number of hex characters taken from the response and reordered; the pair-swapping loop
        /// in ReadSerial needs it to be even.
        /// </summary>
        public static readonly int PESN_LENGTH = 8 ;
        protected override StepResult TestRun(IDevice device, ICache cache)
        {
            string pesn = ReadSerial();
            // ReadSerial returns an empty string on any failure, so an empty value is not stored.
            if (string.IsNullOrEmpty(pesn))
            {
                Log.Debug("ESN", "Read pESN (from unit) failed");
                return StepResult.Failed;
            }
            cache.Store<string>("readpESN", pesn);
            Log.Debug("ESN", string.Format("Read pESN (from unit): {0}", pesn));
            return StepResult.Passed;

        }

        public string ReadSerial()
        {
            testcommandsharp.Rdelem qcomTestCommand = new testcommandsharp.Rdelem();
            string serialNumber = string.Empty;
            // 30000 is passed to Execute both as the timeout and as the response data size.
            int responseDataSize = 30000;
            int timeout = 30000;
            try
            {
                qcomTestCommand.Build("0000000100000004");
                // Only a return of 0 counts as success; any other value leaves serialNumber empty.
                if (qcomTestCommand.Execute(devicePortNumber, PnPDeviceManagement.InterfaceDescriptorTypeHelper.INTERFACE_DESCRIPTOR_TYPE.DM, timeout, responseDataSize) == 0)
                {
                    // Takes the first 8 hex characters of the string from
                    // GetTestCommandDataStringHex(2). A shorter string makes Substring throw,
                    // which the catches below turn into an empty result.
                    char[] SerialNumberAscii = (qcomTestCommand.GetTestCommandDataStringHex(2).Substring(0, 8)).ToCharArray();
                    char[] ESNSwapped = new char[PESN_LENGTH];
                    int indexAscii = 0;
                    //For Loop to swap adjacent char pairs
                    for (int i = PESN_LENGTH; i > 0; i = i - 2)
                    {
                        // Copies two-character pairs from the end backwards, reversing byte order
                        // while keeping each pair intact. Example: 12345678 becomes 78563412,
                        // since i = 8 takes 78, then 56, 34 and 12.
                        ESNSwapped[indexAscii++] = SerialNumberAscii[i - 2];
                        ESNSwapped[indexAscii++] = SerialNumberAscii[i - 1];
                    }
                    serialNumber = new string(ESNSwapped);
                }
            }
            catch (testcommandsharp.TestCommandException TcmdExc)
            {
                string.Format("TestCommandException ErrorCode {0}, Message {1}, Stack Trace {2}", TcmdExc.ErrorCode, TcmdExc.Message, TcmdExc.StackTrace);
            }
            catch (Exception Exc)
            {
                string.Format("Exception Message {0}, Stack Trace {1}", Exc.Message, Exc.StackTrace);
            }
            // Either catch leaves serialNumber as string.Empty.
            return serialNumber;
        }
    }
}
