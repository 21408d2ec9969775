/*
 * Carries Samsung-style AT command text to the phone inside a test command with opcode "0F01" and
 * returns the reply as ASCII. Sending is split in two: SendData only stores the command and
 * timeout, and ReceiveData does the whole round trip, so SendData must come first. Send wraps the
 * text into a hex payload and builds and executes a testcommandclass. It turns a non-zero status
 * or an exception into NotSupportedException and converts the hex reply to ASCII. The format
 * properties only affect how the optional enter key is encoded.
 */
using System;
using System.Text;
using System.Linq;

using Moto;
using Pritatro.DraleBex.Conversions;

using testcommandsharp;

namespace BriveDor
{
    public class SatViaUsbNetDataTransport : testcommandclass
    {
        private string TAG
        {
            get
            {
                return this.GetType().FullName;
            }
        }

        public DataFormatType SendDataFormat { get; set; }
        public DataFormatType ReceiveDataFormat { get; set; }
        public byte SendEnterKey { get; set; }
        public byte ReceiveStopByte { get; set; }


     public PnPDeviceManagement.InterfaceDescriptorTypeHelper.INTERFACE_DESCRIPTOR_TYPE InterfaceType = PnPDeviceManagement.InterfaceDescriptorTypeHelper.INTERFACE_DESCRIPTOR_TYPE.MOTO_INTERFACE;


        /// <summary>
        /// Opcode put on every command sent through the three-argument text Send.
        /// </summary>
        public string OpCode = "0F01";


        /// <summary>
        /// Command held between SendData and ReceiveData; it starts empty, which ReceiveData
        /// rejects with an exception.
        /// </summary>
        public string Ascii_Cmd_To_Send_Wo_OpCode = String.Empty;
        public int SendTimeout = 5 * 1000;
        public int ReceiveTimeout = 5 * 1000;




        public SatViaUsbNetDataTransport()
        {
        }


        public string SendData(string ascii_at_cmd_wo_opcode)
        {
            return SendData(ascii_at_cmd_wo_opcode, SendTimeout);
        }
        /// <summary>
        /// Nothing reaches the device here and null is returned; a second SendData before
        /// ReceiveData replaces the stored command.
        /// </summary>
        public string SendData(string ascii_at_cmd_wo_opcode, int sendTimeout)
        {
            Ascii_Cmd_To_Send_Wo_OpCode = ascii_at_cmd_wo_opcode;
            SendTimeout = sendTimeout;

            return null; // directly return, postpone the read action until called via ReceiveData
        }
        /// <summary>
        /// Runs the stored command with the last SendData timeout and the given receive timeout;
        /// the stored command is kept, so calling again resends it.
        /// </summary>
        public string ReceiveData(int number_of_bytes_to_read, int receiveTimeout)
        {
            if (Ascii_Cmd_To_Send_Wo_OpCode.Length == 0)
                throw new Exception("Ascii Cmd to send is empty");

            ReceiveTimeout = receiveTimeout;
            return Send(Ascii_Cmd_To_Send_Wo_OpCode, SendTimeout, ReceiveTimeout);
        }



        /// <summary>
        /// A null or empty hex reply becomes String.Empty, so callers get text rather than null.
        /// </summary>
        public string Send(string ascii_at_cmd_wo_opcode, int sendTimeout, int receiveTimeout)
        {
            Log.Verbose(TAG, "At cmd to be sent:" + Ascii_Cmd_To_Send_Wo_OpCode);

            string tcmdResp = Send(this.OpCode, ascii_at_cmd_wo_opcode, sendTimeout, receiveTimeout);
            if (String.IsNullOrEmpty(tcmdResp))
            {
                tcmdResp = String.Empty;
            }
            else
            {
                tcmdResp = Conversion.HexStringToAsciiString(tcmdResp);
            }
            return tcmdResp;
        }


        /// <summary>
        /// The AT text is wrapped into the payload first, then a new testcommandclass is built from
        /// the opcode and that payload.
        /// </summary>
        public string Send(string opcode, string ascii_at_cmd, int sendTimeout, int receiveTimeout)
        {
            // wrap samsung AT cmd into a tcmd and send through testcommandsharp dll
            string cmd_to_send = WrapSamsungATCmdToMotoTcmdWoOpCode(ascii_at_cmd);
            Log.Verbose(TAG, String.Format("Sending TCMD: {0} - {1}", opcode ?? "NULL", cmd_to_send ?? String.Empty));
            if (opcode == null)
            {
                throw new NotSupportedException("Opcode cannot be null");
            }

            testcommandclass tcmd = new testcommandclass();
            tcmd.Build(opcode, cmd_to_send);

            // Send via testcommandsharp.dll
            return Send(tcmd, sendTimeout, receiveTimeout);
        }

        /// <summary>
        /// Forwards to the core executor with no custom execute function, so testCommand.Execute is
        /// used.
        /// </summary>
        private string Send(testcommandclass testCommand, int sendTimeout, int receiveTimeout)
        {
            return Send(testCommand, null, SendTimeout, ReceiveTimeout);

        }

        /// <summary>
        /// Core executor: status 0 means success. Any other status, or an exception from the
        /// execute call, is rethrown as NotSupportedException carrying a message, so callers see a
        /// single exception type. A supplied customExecute replaces Execute.
        /// </summary>
        private string Send(testcommandclass testCommand, Func<testcommandclass, int> customExecute, int SendTimeout, int ReceiveTimeout)
        {
            bool success = false;
            string error = String.Empty;
            try
            {
                int result = -1;
                if (customExecute == null)
                {
                    // Set on the class as a whole and not reset afterwards.
                    testcommandclass.IgnoreStaticPortNumber = true;  // allow specifying own port number below

                    result = testCommand.Execute();
                }
                else
                {
                     result = customExecute(testCommand);
                }

                if (result == 0)
                {
                    success = true;
                }
                else
                {
                    error = "Command failed with status " + result.ToString();
                    Log.Verbose(TAG, error);
                }
            }
            catch (Exception e)
            {
                Log.Verbose(TAG, e.ToString());
                error = "Error sending command: " + e.Message;
            }

            if (!success)
            {
                throw new NotSupportedException(error);
            }

            // Hex text of the command's returned data; it's only logged here, and the public Send
            // converts it to ASCII.
            string output = testCommand.GetTestCommandDataStringHex();
            if (output != null && output.Trim() != String.Empty)
            {
                Log.Verbose(TAG, "TCMD response: " + output);
                Log.Verbose(TAG, "TCMD response in ASCII format:" + Conversion.HexStringToAsciiString(output));
            }
            else
            {
                Log.Verbose(TAG, "TCMD response is empty");
            }
            return output;
        }


        /// <summary>
        /// Payload as built: one header byte in hex, the hex of the full command text, the optional
        /// enter key, then "00". Example: "SAT+CPVERSION" has no '=', so the header is its length
        /// 13, written "0D", and with SendEnterKey 0 no enter key is added.
        /// </summary>
        private string WrapSamsungATCmdToMotoTcmdWoOpCode(string at_command)
        {
            // Samsung's implementation:
            // Enter Key + 00 + ATCmdByateLength (D0) + ATCmdAscii (at+wifitest=1,7,1 AscII)

            string sendEnterKey = "";

            //1. EnterKey, 1byte, 00
            if (SendEnterKey > 0)
            {
                // SendEnterKey 0, the default for a byte, leaves the key out; otherwise ASCII
                // gives the single character, HEX two hex digits and CDATA_STYLE the base64 of
                // that one byte.
                if (SendDataFormat == DataFormatType.ASCII)
                {
                    sendEnterKey = Conversion.HexStringToAsciiString(SendEnterKey.ToString("X2"));
                }
                else if (SendDataFormat == DataFormatType.HEX)
                {
                    sendEnterKey = SendEnterKey.ToString("X2");
                }
                else if (SendDataFormat == DataFormatType.CDATA_STYLE)
                {
                    sendEnterKey = Convert.ToBase64String(new byte[] { SendEnterKey });
                }
            }


            //2. Pass 1, 1byte, 00
            string OctetTwo = "00";


            //3. Byte header, 1byte, byte length of at command
            int ByteHeader = 0;          
            // The header counts the characters before the first '=', or the whole text when there
            // is none; for "AT+X=1" it is 4, written "04".
            if (at_command.Contains("="))
                ByteHeader = at_command.IndexOf("=");
            else
                ByteHeader = at_command.Length;



            //4. AT Cmd
            byte[] at_cmd_ascii_bytes = Encoding.ASCII.GetBytes(at_command);
            return ByteHeader.ToString("X2") + Conversion.AsciiBytesToHexString(at_cmd_ascii_bytes, at_cmd_ascii_bytes.Length) + sendEnterKey + OctetTwo;
        }

    }
}
