/*
 * Runs device-under-test steps: sending a data stream and checking typed fields in the reply,
 * opening a connection, polling a power-up checkpoint, and disconnecting with retries. Each _TEST
 * method follows the same shape. It logs a header, keeps an int result that starts as PassResult,
 * and turns any exception into a code and message through ExceptionHandler. It then evaluates that
 * code against StatusSpec, logs a footer and returns the evaluated code. The static field
 * dutDataTransportPreviousResponse carries the last received reply from one data-transport call to
 * the next. A call with a blank send string therefore reads whatever an earlier call received.
 * Expected-string checks pass through a chain: CheckAndReadUnitTrackID, then
 * CheckAndReadModlefileColumn, then CheckAndGrabDataUsingRegularExpression, which together produce
 * the expected and response strings that get compared.
 */
using System;
using System.Xml.XPath;
using System.Reflection;
using System.Diagnostics;
using System.Collections.Generic;

using testapplication;
using testcommandsharp;

namespace BriveDor
{
    public partial class Testapplication_NSFT
    {
        /// <summary>
        /// Holds the most recent reply across calls because it is static. Only
        /// DutDataTransportCheckVariableResponses_TEST writes it, after each receive, and reads it
        /// when nothing is to be sent.
        /// </summary>
        private static string dutDataTransportPreviousResponse = string.Empty;

        /// <summary>
        /// Sends the optional stream, reads one reply, then walks the parallel arrays inDataType,
        /// inOffsetResp, inLengthResp, inExpectedStr and outDataResult with one index i. Each entry
        /// cuts a field out of the reply, converts it to a number or a compare result, and
        /// evaluates it against outDataResult[i]. Any exception, such as an out-of-range Substring
        /// or bad hex, stops the loop, and the remaining entries are not checked.
        /// </summary>
        public static int DutDataTransportCheckVariableResponses_TEST(DutDataTransportCheckVariableResponsesParameters parameters)
        {
            // Starts as pass and changes only when an item fails or the exception handler supplies
            // a code.
            int error = (int)TestAppErrorCode.PassResult;
            string errorMessage = string.Empty;
            string responseString = string.Empty;
            Testapplication.Logger.LogHeader(TestParameters.pCDM, Testapplication.EQUIP_NAME_FOR_LOGGING, parameters.TestName);

            try
            {
                // A new transport object is made on each call, and the interface, format and stop
                // bytes are copied onto it before any send.
                DataTransport dt = new DataTransport();
                dt.InterfaceType = parameters.InterfaceType;
                dt.DataFormat = parameters.DataFormat;
                dt.SendStopByte = parameters.SendStopByte;
                dt.ReceiveStopByte = parameters.ReceiveStopByte;
                errorMessage = string.Empty;

                // A blank send string does no I/O, which lets several steps check different fields
                // of one reply.
                if (!string.IsNullOrEmpty(parameters.SendDataStreams))
                {
                    // Markers are substituted before sending, so the logged and transmitted text
                    // holds the real track ID.
                    string SendDataStreamsString = ReplaceTextStreamVariableMarkersWithAssociatedValues(parameters.SendDataStreams);
                    Testapplication.Logger.LogMessage(Testapplication.EQUIP_NAME_FOR_LOGGING, "", string.Format("Sending data stream '{0}'", SendDataStreamsString), TraceEventType.Information);
                    dt.SendData(SendDataStreamsString, parameters.Timeout);

                    // Zero or a negative delay reads straight after the send.
                    if (parameters.DelayBetweenWriteAndRead > 0)
                    {
                        WaitMonitor.Wait(parameters.DelayBetweenWriteAndRead, "Delay between write and read.");
                    }
                    responseString = dt.ReceiveData(0, parameters.Timeout);
                    // Stored before any field is parsed, so a later blank-send step still sees
                    // this reply even if parsing below throws.
                    dutDataTransportPreviousResponse = responseString;
                    Testapplication.Logger.LogMessage(Testapplication.EQUIP_NAME_FOR_LOGGING, "", string.Format("Response '{0}'", responseString), TraceEventType.Information);
                }
                else
                {
                    // If no earlier call has received anything, this is string.Empty and every
                    // extraction below works on an empty string.
                    responseString = dutDataTransportPreviousResponse;
                    Testapplication.Logger.LogMessage(Testapplication.EQUIP_NAME_FOR_LOGGING, "", string.Format("Command to send is blank so use previous response data stream '{0}'", responseString), TraceEventType.Information);
                }

                // The loop bound comes from inDataType only, so the other per-item arrays must be
                // at least as long or indexing throws.
                int num_inData = parameters.inDataType.Length;
                for (int i = 0; i < num_inData; i++)
                {
                    int eval_result = (int)TestAppErrorCode.PassResult;
                    // The fixed-size integer branches read 2*size hex characters starting at
                    // character 2*offset, parse them as hex, and reinterpret the value with the
                    // cast.
                    if (GeneralDataType.Int8 == parameters.inDataType[i])
                    {
                        int size = 1;//int8
                        int offset = parameters.inOffsetResp[i];
                        int temp_value = GetResponseDataByte(responseString, offset, size);
                        // The unchecked narrowing cast gives the signed view. For example, byte
                        // "FF" parses to 255 and becomes -1 as SByte.
                        SByte data = (SByte)temp_value;
                        Testapplication.Logger.LogMessage(Testapplication.EQUIP_NAME_FOR_LOGGING, "", "int8 data from response is " + data, TraceEventType.Verbose);
                        EvalAndLogResults(parameters.TestName, parameters.outDataResult[i], data, out eval_result, null, errorMessage);
                    }
                    else if (GeneralDataType.UInt8 == parameters.inDataType[i])
                    {
                        int size = 1;//uint8
                        int offset = parameters.inOffsetResp[i];
                        int temp_value = GetResponseDataByte(responseString, offset, size);
                        Byte data = (Byte)temp_value;
                        Testapplication.Logger.LogMessage(Testapplication.EQUIP_NAME_FOR_LOGGING, "", "uint8 data from response is " + data, TraceEventType.Verbose);
                        EvalAndLogResults(parameters.TestName, parameters.outDataResult[i], data, out eval_result, null, errorMessage);
                    }
                    else if (GeneralDataType.Int16 == parameters.inDataType[i])
                    {
                        int size = 2;//int16
                        int offset = parameters.inOffsetResp[i];
                        int temp_value = GetResponseDataByte(responseString, offset, size);
                        // Example: "8000" parses to 32768 and the Int16 cast yields -32768.
                        Int16 data = (Int16)temp_value;
                        Testapplication.Logger.LogMessage(Testapplication.EQUIP_NAME_FOR_LOGGING, "", "int16 data from response is " + data, TraceEventType.Verbose);
                        EvalAndLogResults(parameters.TestName, parameters.outDataResult[i], data, out eval_result, null, errorMessage);
                    }
                    else if (GeneralDataType.UInt16 == parameters.inDataType[i])
                    {
                        int size = 2;//uint16
                        int offset = parameters.inOffsetResp[i];
                        int temp_value = GetResponseDataByte(responseString, offset, size);
                        UInt16 data = (UInt16)temp_value;
                        Testapplication.Logger.LogMessage(Testapplication.EQUIP_NAME_FOR_LOGGING, "", "uint16 data from response is " + data, TraceEventType.Verbose);
                        EvalAndLogResults(parameters.TestName, parameters.outDataResult[i], data, out eval_result, null, errorMessage);
                    }
                    else if (GeneralDataType.Int32 == parameters.inDataType[i])
                    {
                        int size = 4;//int32
                        int offset = parameters.inOffsetResp[i];
                        // No cast is needed because Convert.ToInt32 with base 16 already reads
                        // eight hex digits as two's complement, so "FFFFFFFF" gives -1.
                        Int32 data = GetResponseDataByte(responseString, offset, size);
                        Testapplication.Logger.LogMessage(Testapplication.EQUIP_NAME_FOR_LOGGING, "", "int32 data from response is " + data, TraceEventType.Verbose);
                        EvalAndLogResults(parameters.TestName, parameters.outDataResult[i], data, out eval_result, null, errorMessage);
                    }
                    else if (GeneralDataType.UInt32 == parameters.inDataType[i])
                    {
                        int size = 4;//uint32
                        int offset = parameters.inOffsetResp[i];
                        // Reinterprets the signed parse, so "FFFFFFFF" gives -1 and then
                        // 4294967295.
                        uint data = (uint)GetResponseDataByte(responseString, offset, size);
                        Testapplication.Logger.LogMessage(Testapplication.EQUIP_NAME_FOR_LOGGING, "", "uint32 data from response is " + data, TraceEventType.Verbose);
                        EvalAndLogResults(parameters.TestName, parameters.outDataResult[i], data, out eval_result, null, errorMessage);
                    }
                    else if (GeneralDataType.UsAsciiVar == parameters.inDataType[i])
                    {
                        // In this branch offset and size count characters, not bytes.
                        int size = parameters.inLengthResp[i];
                        int offset = parameters.inOffsetResp[i];
                        int length = responseString.Length;
                        // The negative offset is measured against the raw reply length, before
                        // '\0' trimming. For example, length 10 and offset -3 give 7.
                        if (offset < 0) { offset += length; } //Get respone byte from the end of string if offset is negative integer

                        string data = string.Empty;
                        // A positive size takes exactly size characters. Zero or a negative size
                        // takes everything from the offset to the end.
                        if (size > 0)
                        {
                            data = responseString.Trim(new char[] { '\0' }).Substring(offset, size);
                        }
                        else
                        {
                            data = responseString.Trim(new char[] { '\0' }).Substring(offset);
                        }
                        Testapplication.Logger.LogMessage(Testapplication.EQUIP_NAME_FOR_LOGGING, "", "Ascii string from " + offset + " of response with length " + size + " is '" + data + "'", TraceEventType.Verbose);

                        // An empty slice is reported by throwing DataLengthIsInvalid rather than
                        // by evaluating a result.
                        if (data.Length == 0)
                        {
                            Testapplication.Logger.LogMessage(Testapplication.EQUIP_NAME_FOR_LOGGING, "", "Ascii string has a length of zero and cannot be evaluated", TraceEventType.Information);
                            throw new TestApplicationException(TestAppErrorCode.DataLengthIsInvalid, errorMessage, TraceEventType.Error);
                        }

                        if (parameters.inExpectedStr[i].Length == 0)
                        {
                            Testapplication.Logger.LogMessage(Testapplication.EQUIP_NAME_FOR_LOGGING, "", "Expected string has a length of zero and cannot be compared", TraceEventType.Information);
                            throw new TestApplicationException(TestAppErrorCode.DataLengthIsInvalid, errorMessage, TraceEventType.Error);
                        }

                        // compare_rlt is 0 for a match, and the outDataResult[i] limit decides
                        // pass or fail. The "*" wildcard skips the comparison and leaves it at 0.
                        int compare_rlt = 0;
                        if (0 == String.Compare(parameters.inExpectedStr[i], "*"))
                        {
                            Testapplication.Logger.LogMessage(Testapplication.EQUIP_NAME_FOR_LOGGING, "", "Expected string is '*', it can match any response", TraceEventType.Information);
                        }
                        else
                        {
                            compare_rlt = CompareInputExpectedStringWithResponse(parameters.inExpectedStr[i], data, ref errorMessage);
                        }
                        EvalAndLogResults(parameters.TestName, parameters.outDataResult[i], compare_rlt, out eval_result, null, errorMessage);
                    }
                    else if (GeneralDataType.HexAsciiVar == parameters.inDataType[i])
                    {
                        // In this branch offset and size count bytes, two hex characters each, so
                        // the character positions below are doubled.
                        int size = parameters.inLengthResp[i];
                        int offset = parameters.inOffsetResp[i];
                        int length = responseString.Length;
                        // Half the raw length gives the byte count. For example, a 20-character
                        // reply (10 bytes) with offset -2 gives byte 8, which is character 16.
                        if (offset < 0) { offset += length / 2; } //Get respone byte from the end of string if offset is negative integer

                        string data = string.Empty;
                        if (size > 0)
                        {
                            data = responseString.Trim(new char[] { '\0' }).Substring(offset * 2, size * 2);
                        }
                        else
                        {
                            data = responseString.Trim(new char[] { '\0' }).Substring(offset * 2);
                        }
                        Testapplication.Logger.LogMessage(Testapplication.EQUIP_NAME_FOR_LOGGING, "", "Hex string from " + offset + " of response with length " + size + " is '" + data + "'", TraceEventType.Verbose);

                        if (data.Length == 0)
                        {
                            Testapplication.Logger.LogMessage(Testapplication.EQUIP_NAME_FOR_LOGGING, "", "Hex string has a length of zero and cannot be evaluated", TraceEventType.Information);
                            throw new TestApplicationException(TestAppErrorCode.DataLengthIsInvalid, errorMessage, TraceEventType.Error);
                        }

                        if (parameters.inExpectedStr[i].Length == 0)
                        {
                            Testapplication.Logger.LogMessage(Testapplication.EQUIP_NAME_FOR_LOGGING, "", "Expected string has a length of zero and cannot be compared", TraceEventType.Information);
                            throw new TestApplicationException(TestAppErrorCode.DataLengthIsInvalid, errorMessage, TraceEventType.Error);
                        }

                        int compare_rlt = 0;
                        if (0 == String.Compare(parameters.inExpectedStr[i], "*"))
                        {
                            Testapplication.Logger.LogMessage(Testapplication.EQUIP_NAME_FOR_LOGGING, "", "Expected string is '*', it can match any response", TraceEventType.Information);
                        }
                        else
                        {
                            compare_rlt = CompareInputExpectedStringWithResponse(parameters.inExpectedStr[i], data, ref errorMessage);
                        }
                        EvalAndLogResults(parameters.TestName, parameters.outDataResult[i], compare_rlt, out eval_result, null, errorMessage);
                    }
                    else if (GeneralDataType.SignMagInt32 == parameters.inDataType[i])
                    {
                        // Always reads eight hex characters at byte offset*2. Negative offsets are
                        // not adjusted here, unlike the variable-length branches.
                        int size = 4;//int32SM
                        int offset = parameters.inOffsetResp[i];
                        string hex_str = responseString.Trim(new char[] { '\0' }).Substring(offset * 2, size * 2);
                        // Bit 31 is the sign and the rest is the magnitude, so "80000005" gives
                        // -5.
                        int data = convertSignMagintudeHexToDecimal(hex_str);
                        Testapplication.Logger.LogMessage(Testapplication.EQUIP_NAME_FOR_LOGGING, "", "int32 sign-magnitude data from response is " + data, TraceEventType.Verbose);
                        EvalAndLogResults(parameters.TestName, parameters.outDataResult[i], data, out eval_result, null, errorMessage);
                    }
                    else if (GeneralDataType.Int32_2sComp == parameters.inDataType[i])
                    {
                        int size = 4;//int32
                        int offset = parameters.inOffsetResp[i];
                        string hex_str = responseString.Trim(new char[] { '\0' }).Substring(offset * 2, size * 2);
                        // max_val is 2^32 = 4294967296. Parsed values above 2^31 wrap negative, so
                        // "FFFFFFFE" (4294967294) becomes -2. Because the test is strictly
                        // greater, "80000000" stays 2147483648.
                        long max_val = (long)Math.Pow(2, size * 8);
                        long data = System.Convert.ToInt64(hex_str, 16);
                        if (data > max_val / 2)
                        {
                            data = data - max_val;
                        }
                        Testapplication.Logger.LogMessage(Testapplication.EQUIP_NAME_FOR_LOGGING, "", "int32 2's complement data from response is " + data, TraceEventType.Verbose);
                        EvalAndLogResults(parameters.TestName, parameters.outDataResult[i], data, out eval_result, null, errorMessage);
                    }
                    else if (GeneralDataType.TwosCompRS16 == parameters.inDataType[i])
                    {
                        int size = 2;   //16 bits of data
                        int offset = parameters.inOffsetResp[i];
                        string hex_str = responseString.Trim(new char[] { '\0' }).Substring(offset * 2, size * 2);
                        // max_val is 65536. Values above 32768 are shifted down by 65536 to get
                        // the signed 16-bit value.
                        int max_val = (int)Math.Pow(2, size * 8);
                        int data16 = System.Convert.ToInt32(hex_str, 16);
                        if (data16 > max_val / 2)
                        {
                            data16 = data16 - max_val;
                        }

                        // Dividing by 256 treats the low 8 bits as a fraction. For example, "0180"
                        // (384) gives 1.5 and "FF00" gives -256 and then -1.0.
                        double fullData = data16 / Math.Pow(2, 8);//divide by 2^F      
                        Testapplication.Logger.LogMessage(Testapplication.EQUIP_NAME_FOR_LOGGING, "", "float data <16,7,t> from response is " + fullData, TraceEventType.Verbose);
                        EvalAndLogResults(parameters.TestName, parameters.outDataResult[i], fullData, out eval_result, null, errorMessage);
                    }
                    else if (GeneralDataType.UInt8Var == parameters.inDataType[i] || GeneralDataType.UInt32Var == parameters.inDataType[i])
                    {
                        // Takes a character slice like the ASCII branch, optionally narrows it
                        // with a REGEX marker from inExpectedStr, and then parses the text as a
                        // decimal number.
                        int size = parameters.inLengthResp[i];
                        int offset = parameters.inOffsetResp[i];
                        int length = responseString.Length;
                        if (offset < 0) { offset += length; } //Get respone byte from the end of string if offset is negative integer

                        string data = string.Empty;
                        if (size > 0)
                        {
                            data = responseString.Trim(new char[] { '\0' }).Substring(offset, size);
                        }
                        else
                        {
                            data = responseString.Trim(new char[] { '\0' }).Substring(offset);
                        }
                        Testapplication.Logger.LogMessage(Testapplication.EQUIP_NAME_FOR_LOGGING, "", "Ascii string from " + offset + " of response with length " + size + " is '" + data + "'", TraceEventType.Verbose);

                        if (data.Length == 0)
                        {
                            Testapplication.Logger.LogMessage(Testapplication.EQUIP_NAME_FOR_LOGGING, "", "Ascii string has a length of zero and cannot be evaluated", TraceEventType.Information);
                            throw new TestApplicationException(TestAppErrorCode.DataLengthIsInvalid, errorMessage, TraceEventType.Error);
                        }

                        double outData = 0;
                        string regular_str = string.Empty;
                        string string_to_eval = string.Empty;
                        if (parameters.inExpectedStr[i].Length == 0)
                        {
                            string_to_eval = data;
                        }
                        else
                        {
                            // regular_str is passed as exp_str while empty, so the
                            // marker-stripping step in the helper never fires here. Input without
                            // a REGEX marker leaves string_to_eval equal to the whole slice.
                            CheckAndGrabDataUsingRegularExpression(parameters.inExpectedStr[i], data, ref errorMessage, ref regular_str, ref string_to_eval);
                        }
                        outData = System.Convert.ToDouble(string_to_eval);

                        EvalAndLogResults(parameters.TestName, parameters.outDataResult[i], outData, out eval_result, null, errorMessage);
                    }
                    else if (GeneralDataType.HexVar == parameters.inDataType[i])
                    {
                        int size = parameters.inLengthResp[i];
                        int offset = parameters.inOffsetResp[i];
                        int length = responseString.Length;
                        // Same byte-based offset rule as HexAsciiVar: a negative value counts back
                        // from half the raw character length.
                        if (offset < 0) { offset += length / 2; } //Get respone byte from the end of string if offset is negative integer

                        string data = string.Empty;
                        if (size > 0)
                        {
                            data = responseString.Trim(new char[] { '\0' }).Substring(offset * 2, size * 2);
                        }
                        else
                        {
                            data = responseString.Trim(new char[] { '\0' }).Substring(offset * 2);
                        }
                        Testapplication.Logger.LogMessage(Testapplication.EQUIP_NAME_FOR_LOGGING, "", "Hex string from " + offset + " of response with length " + size + " is '" + data + "'", TraceEventType.Verbose);

                        if (data.Length == 0)
                        {
                            Testapplication.Logger.LogMessage(Testapplication.EQUIP_NAME_FOR_LOGGING, "", "Hex string has a length of zero and cannot be evaluated", TraceEventType.Information);
                            throw new TestApplicationException(TestAppErrorCode.DataLengthIsInvalid, errorMessage, TraceEventType.Error);
                        }

                        double outData = 0;
                        string regular_str = string.Empty;
                        string string_to_eval = string.Empty;
                        if (parameters.inExpectedStr[i].Length == 0)
                        {
                            string_to_eval = data;
                        }
                        else
                        {
                            // With a REGEX marker, only the selected capture group is parsed as
                            // hex. Without one, the whole slice is parsed.
                            CheckAndGrabDataUsingRegularExpression(parameters.inExpectedStr[i], data, ref errorMessage, ref regular_str, ref string_to_eval);
                        }
                        // Parses base-16 text into an Int32 and widens it to double. For example,
                        // "1A" gives 26.0, and eight digits with the top bit set give a negative
                        // value.
                        outData = System.Convert.ToInt32(string_to_eval, 16);

                        EvalAndLogResults(parameters.TestName, parameters.outDataResult[i], outData, out eval_result, null, errorMessage);
                    }
                    else
                    {
                        // An unknown type stops the whole step with ArgumentNotValid, so later
                        // items are not checked.
                        errorMessage = "Not support data type of " + parameters.inDataType[i].ToString();
                        throw new TestApplicationException(TestAppErrorCode.ArgumentNotValid, errorMessage, TraceEventType.Error);
                    }

                    // A passing item never clears an earlier failure. When several items fail, the
                    // last failing code is kept.
                    if ((int)TestAppErrorCode.PassResult != eval_result)
                    {
                        error = eval_result;
                    }
                }
            }
            catch (Exception exception)
            {
                // ExceptionHandler turns the exception into both the returned code and the message
                // used in the final evaluation.
                error = ExceptionHandler(exception, out errorMessage);
            }

            if (null != parameters)
            {
                // The out argument replaces error with the result of checking it against
                // StatusSpec, and that result is what the method returns.
                EvalAndLogResults(parameters.TestName, parameters.StatusSpec, error, out error, null, errorMessage);
            }

            Testapplication.Logger.LogFooter(Testapplication.EQUIP_NAME_FOR_LOGGING, parameters.TestName, error.ToString());

            return error;
        }

        //The offset start from zero
        private static int GetResponseDataByte(string response, int Byte, int ByteLength)
        {
            // Byte is a byte offset into a hex-text reply, two characters per byte. For example,
            // "01A2FF" with Byte 1 and ByteLength 2 parses "A2FF" to 41727. The reply is not
            // trimmed of '\0' here, unlike the slicing branches.
            int data = 0;

            if (!string.IsNullOrEmpty(response))
            {
                // With ByteLength 4, a value whose top bit is set comes back negative, because
                // base-16 ToInt32 reads two's complement. Text that is too short or not hex
                // throws.
                return System.Convert.ToInt32(response.Substring(Byte * 2, ByteLength * 2), 16);
            }
            else
            {
                // A null or empty reply yields -1 instead of an exception. After the callers'
                // casts this shows up as -1 for int8 and 255 for uint8.
                data = -1;
            }
            return data;
        }

        private static int convertSignMagintudeHexToDecimal(string SMHex)
        {
            // Expects at most eight hex digits. Anything wider than 32 bits throws
            // OverflowException.
            UInt32 u_val = Convert.ToUInt32(SMHex, 16);
            // For example, "00000005" gives 5, "80000005" gives -5, and "80000000" gives 0.
            if ((u_val >> 31) == 1)    //Msb=1
            {
                u_val = u_val & 0x7FFFFFFF; //Msb=0
                return (int)u_val * (-1);   //Get magnitude and apply sign
            }
            return (int)u_val;  //Positive value
        }

        public static string ReplaceTextStreamVariableMarkersWithAssociatedValues(string textStreamWithVariableMarkers)
        {
            // Inserts the unit track ID for <TrackId> and removes the station markers entirely by
            // replacing them with empty text.
            return textStreamWithVariableMarkers.Replace("<TrackId>", Testapplication.UnitTrackId)
                                                .Replace("<StationNumber>", "")
                                                .Replace("<StationType>", "");
        }

        /// <summary>
        /// Returns 0 when the response matches the expected value and non-zero otherwise. The
        /// expected value comes from the track-ID or model-file markers, or the input as given. The
        /// response value is either a regex-selected capture from the response or the whole
        /// response.
        /// </summary>
        private static int CompareInputExpectedStringWithResponse(string input_string, string response, ref string errorMessage)
        {
            string exp_str = string.Empty;
            string rsp_str = string.Empty;
            // The -1 default matters in the software-list branch, where the result stays -1 unless
            // a listed version equals the response.
            int ret = -1;

            Testapplication.Logger.LogMessage(Testapplication.EQUIP_NAME_FOR_LOGGING, "", "Input expected string is '" + input_string + "'", TraceEventType.Information);

            //Check input string contains <<UnitTrackID>>, then read Unit_TrackID to exp_str
            //Otherwise parse input string to exp_str
            if (!CheckAndReadUnitTrackID(input_string, ref errorMessage, ref exp_str))
            {
                //Check input string contains <<MODELFILE@@SOFTWARE>>, then read model file column "SOFTWARE" to exp_str
                //Otherwise parse input string to exp_str
                CheckAndReadModlefileColumn(input_string, ref errorMessage, ref exp_str);
            }

            //Check input string contains <<REGEX@@index@@Regular_express>>, then search response with Regular_express
            //Otherwise parse response to rsp_str
            CheckAndGrabDataUsingRegularExpression(input_string, response, ref errorMessage, ref exp_str, ref rsp_str);

            //Compare SW column contents to response string
            if (input_string.Contains("MODELFILE@@SOFTWARE"))
            {
                // The expected text is split into candidate versions, and the response passes if
                // it equals any one of them.
                string[] str_array = null;
                int num_string;
                int i;
                string reported_sw_version = string.Empty;
                CommaDelimitedStringToArray<string>(exp_str, ref str_array, out num_string);
                
                //There are quotation marks around the SW column cell. The speadsheet editor adds these marks
                if (num_string > 1)
                {
                    // Quotes are stripped only when there are at least two entries, and only from
                    // the first entry's start and the last entry's end. For example, "\"1.0,2.0\""
                    // becomes 1.0 and 2.0, while a single quoted entry keeps its quotes.
                    if (str_array[0].Substring(0,1) == "\"")
                    {
                        str_array[0] = str_array[0].Substring(1);
                    }
                    if (str_array[num_string - 1].Substring(str_array[num_string - 1].Length-1) == "\"")
                    {
                        str_array[num_string - 1] = str_array[num_string - 1].Substring(0,str_array[num_string - 1].Length-1);
                    }
                }
                // Joins the candidates for the log only, for example "1.0 OR 2.0".
                for (i = 0; i < num_string; i++)
                {
                    reported_sw_version = reported_sw_version + str_array[i];
                    if (i < num_string - 1)
                    {
                        reported_sw_version = reported_sw_version + " OR ";
                    }
                }
                Testapplication.Logger.LogMessage(Testapplication.EQUIP_NAME_FOR_LOGGING, "", "Software version string(s) read from model file = " + reported_sw_version, TraceEventType.Information);

                // Stops at the first candidate that is equal. The == operator is an exact,
                // case-sensitive ordinal match.
                for (i = 0; i < num_string && -1 == ret; i++)
                {
                    if (rsp_str == str_array[i])
                    {
                        ret = 0;
                    }
                }
            }
            else
            {
                // A culture-aware comparison that returns 0 when equal and a signed non-zero value
                // otherwise, which the caller evaluates against its limit.
                ret = String.Compare(rsp_str, exp_str);
            }
            Testapplication.Logger.LogMessage(Testapplication.EQUIP_NAME_FOR_LOGGING, "", "Result of compare '" + rsp_str + "' with '" + exp_str + "' is " + ret, TraceEventType.Information);

            return ret;
        }

        /// <summary>
        /// The pattern is a literal with no groups, so a match has exactly one group. On a match
        /// exp_str becomes only the track ID, and any other text around the marker is dropped. For
        /// example, "SN&lt;&lt;UnitTrackID&gt;&gt;" gives just the ID. Without a match exp_str is
        /// the input unchanged and the method returns false, which lets the caller try the
        /// model-file marker.
        /// </summary>
        private static bool CheckAndReadUnitTrackID(string input_string, ref string errorMessage, ref string exp_str)
        {
            //Check input string contains <<UnitTrackID>>, then read Unit_TrackID
            //Otherwise return false
            string regular_str = "<<UnitTrackID>>";
            System.Text.RegularExpressions.Regex regex = new System.Text.RegularExpressions.Regex(regular_str);
            System.Text.RegularExpressions.Match match = regex.Match(input_string);
            Testapplication.Logger.LogMessage(Testapplication.EQUIP_NAME_FOR_LOGGING, "", "Input expected string match " + match.Success.ToString() + " with  '" + regular_str + "', match groups count is " + match.Groups.Count, TraceEventType.Information);
            if (match.Success && (1 == match.Groups.Count))
            {
                exp_str = Testapplication.UnitTrackId;

                Testapplication.Logger.LogMessage(Testapplication.EQUIP_NAME_FOR_LOGGING, "", "Get UnitTrackID '" + exp_str + "'", TraceEventType.Information);

                return true;
            }
            else
            {
                exp_str = input_string;
            }

            return false;
        }

        private static void CheckAndReadModlefileColumn(string input_string, ref string errorMessage, ref string exp_str)
        {
            //Check input string contains <<MODELFILE@@Column_name>>, then read Column_name
            //Otherwise return
            string regular_str = @"<<MODELFILE@@(([^@]|[^@]@)+)>>";
            System.Text.RegularExpressions.Regex regex = new System.Text.RegularExpressions.Regex(regular_str);
            System.Text.RegularExpressions.Match match = regex.Match(input_string);
            Testapplication.Logger.LogMessage(Testapplication.EQUIP_NAME_FOR_LOGGING, "", "Input expected string match " + match.Success.ToString() + " with  '" + regular_str + "', match groups count is " + match.Groups.Count, TraceEventType.Information);
            if (match.Success && (3 == match.Groups.Count))
            {
                string column_name = match.Groups[1].Value;
                throw new Exception(MethodBase.GetCurrentMethod().Name + " not implemented yet.");
            }
            else
            {
                // Without a model-file marker the input text itself becomes the expected value.
                exp_str = input_string;
            }
        }

        /// <summary>
        /// Splits on commas and newlines and keeps empty entries. Each entry is converted with
        /// Enum.Parse (case-insensitive) for enum types, or with Convert.ChangeType using invariant
        /// culture otherwise. For example, "1,2\n3" as int gives [1,2,3] and a count of 3.
        /// </summary>
        public static int CommaDelimitedStringToArray<T>(string szNonParsedData, ref T[] passedArray, out int nNumberOfElement) where T: IConvertible
        {
            try
            {
                nNumberOfElement = 0;

                // Null, empty or the undefined placeholder returns pass with a count of 0, before
                // the array is touched, so the caller's array stays as it was (null in the
                // software branch).
                if (String.IsNullOrEmpty(szNonParsedData) || szNonParsedData == "*** Undefined ***")
                {
                    return (int)TestAppErrorCode.PassResult;
                }
                string[] delimiter = { ",", "\n" };
                string[] kaArray = szNonParsedData.Split(delimiter, System.StringSplitOptions.None);

                if (kaArray == null)
                {
                    throw new TestApplicationException(TestAppErrorCode.CommaDelimitedStringToArrayCanNotParseData, "", TraceEventType.Critical);
                }

                // The array is sized to the split count, so an empty entry such as in "a,,b" still
                // takes a slot. For non-string T that entry throws FormatException, which is not
                // an ArgumentException and so is not caught below.
                passedArray = new T[kaArray.Length];
                int offset = 0;

                foreach (string s in kaArray)
                {
                    if (typeof(T).IsEnum)
                    {
                        passedArray[offset++] = (T)Enum.Parse(typeof(T), s, true);
                    }
                    else
                    {
                        passedArray[offset++] = (T)System.Convert.ChangeType(s, typeof(T), System.Globalization.CultureInfo.InvariantCulture);
                    }
                }
                nNumberOfElement = passedArray.Length;
            }
            catch (System.ArgumentException exception)
            {
                // Catches bad values, such as an unknown enum name, and rethrows them as
                // TestParameterIsInvalid with a list of the enum's valid names.
                string errorMessage = "CommaDelimitedStringToArray error: A value in string list '" + szNonParsedData + "' is invalid for the return array type of '" + typeof(T).Name + ".  " + exception.Message + "\nPossible values are:\n";

                foreach (string value in Enum.GetNames(typeof(T)))
                {
                    errorMessage += value + "\n";
                }

                throw new TestApplicationException(TestAppErrorCode.TestParameterIsInvalid, errorMessage, TraceEventType.Critical);
            }
            return (int)TestAppErrorCode.PassResult;

        }

        private static void CheckAndGrabDataUsingRegularExpression(string input_string, string response, ref string errorMessage, ref string exp_str, ref string rsp_str)
        {
            //example: input_string = "<<REGEX@@1@@.\\w+>>CR,, response = "+cachevalues:"MXTPRVAR":0.00,<special string with allowed control characters CR 
            //and allowed extended escape characters >\r \n"
            string regular_str = @"<<REGEX@@(\S+)@@(\S+)>>";
            System.Text.RegularExpressions.Regex regex = new System.Text.RegularExpressions.Regex(regular_str);
            System.Text.RegularExpressions.Match match = regex.Match(input_string);
            Testapplication.Logger.LogMessage(Testapplication.EQUIP_NAME_FOR_LOGGING, "", "Input expected string match " + match.Success.ToString() + " with  '" + regular_str + "', match groups count is " + match.Groups.Count, TraceEventType.Information);
            if (match.Success && (3 == match.Groups.Count))
            {
                // The marker is removed from exp_str only while exp_str still equals the raw
                // input. When a track ID replaced it earlier, it is left alone.
                if (0 == String.Compare(exp_str, input_string))
                {
                    exp_str = System.Text.RegularExpressions.Regex.Replace(exp_str, regular_str, "");
                    Testapplication.Logger.LogMessage(Testapplication.EQUIP_NAME_FOR_LOGGING, "", "Input expected string is changed from '" + input_string + "' to '" + exp_str + "'", TraceEventType.Information);
                }
                string index_grp_str = match.Groups[1].Value;
                regular_str = match.Groups[2].Value;
                Testapplication.Logger.LogMessage(Testapplication.EQUIP_NAME_FOR_LOGGING, "", "Matched index_grp_str is '" + index_grp_str + "' and reg_str is '" + regular_str + "'", TraceEventType.Information);

                // A non-numeric index throws FormatException. Index 0 selects the whole regex
                // match.
                int index = System.Convert.ToInt32(index_grp_str);
                regex = new System.Text.RegularExpressions.Regex(regular_str);
                match = regex.Match(response);
                Testapplication.Logger.LogMessage(Testapplication.EQUIP_NAME_FOR_LOGGING, "", "Try to match '" + response + "' with regular expression '" + regular_str + "'", TraceEventType.Information);
                // Groups.Count includes group 0, so the index must be below it. For example,
                // pattern "(\d+)" has a count of 2, so index 1 is valid and index 2 throws.
                if (match.Success && match.Groups.Count > index)
                {
                    rsp_str = match.Groups[index].Value;
                    Testapplication.Logger.LogMessage(Testapplication.EQUIP_NAME_FOR_LOGGING, "", "Match success and index #" + index + " of match groups is '" + rsp_str + "'", TraceEventType.Information);
                }
                else
                {
                    errorMessage = string.Format("Match failed, result has {0} groups but excpected index {1}", match.Groups.Count, index);
                    Testapplication.Logger.LogMessage(Testapplication.EQUIP_NAME_FOR_LOGGING, "", errorMessage, TraceEventType.Information);
                    throw new TestApplicationException(TestAppErrorCode.ArgumentNotValid, errorMessage, TraceEventType.Error);
                }
            }
            else
            {
                // Without a marker the whole response becomes the compare value.
                rsp_str = response;
            }
        }

        /// <summary>
        /// Builds a string-keyed options dictionary and hands it to ConnectToDevice.Execute. On
        /// failure the same dictionary is read back for ErrorMessage and ErrorCode entries.
        /// </summary>
        public static int ConnectToDevice_TEST(ConnectToDeviceParameters parameters)
        {
            int status = (int)TestAppErrorCode.PassResult;
            ConnectToDevice connect = new ConnectToDevice();
            string error_message = string.Empty;
            // The capacity of 5 is only a starting size, and the dictionary grows as more keys are
            // added.
            Dictionary<string, string> options = new Dictionary<string, string>(5);

            Testapplication.Logger.LogHeader(TestParameters.pCDM, Testapplication.EQUIP_NAME_FOR_LOGGING, parameters.TestName);

            try
            {
                options.Add("PortNumber", parameters.SocketNumber.ToString());
                options.Add("Timeout", parameters.Timeout.ToString());

                // A negative TimeoutAfterFailure leaves the key out entirely.
                if (parameters.TimeoutAfterFailure >= 0)
                {
                    options.Add("TimeoutAfterFailure", parameters.TimeoutAfterFailure.ToString());
                }

                // Retries count extra tries, so 0 retries means one attempt and 2 retries means
                // three.
                options.Add("Attempts", (parameters.ConnectRetries + 1).ToString());
                options.Add("DelayBetweenAttempts", parameters.DelayBetweenAttempts.ToString());
                options.Add("Coordination", parameters.Coordination.ToString());

                // Both NIGPIB-only options require the flag to be true. A false flag adds no key.
                if ((PnPDeviceManagement.InterfaceDescriptorTypeHelper.INTERFACE_DESCRIPTOR_TYPE)parameters.InterfaceType == PnPDeviceManagement.InterfaceDescriptorTypeHelper.INTERFACE_DESCRIPTOR_TYPE.NIGPIB && parameters.KillServerIfOffline == true)
                {
                    options.Add("KillServerIfOffline", parameters.KillServerIfOffline.ToString());
                }

                if ((PnPDeviceManagement.InterfaceDescriptorTypeHelper.INTERFACE_DESCRIPTOR_TYPE)parameters.InterfaceType == PnPDeviceManagement.InterfaceDescriptorTypeHelper.INTERFACE_DESCRIPTOR_TYPE.NIGPIB && parameters.overrideserial == true)
                {
                    options.Add("UsbSerialNumber", Testapplication.UnitTrackId);
                }

                // Serial port settings are sent only for SERIAL or NONE interface types.
                if ((PnPDeviceManagement.InterfaceDescriptorTypeHelper.INTERFACE_DESCRIPTOR_TYPE)parameters.InterfaceType == PnPDeviceManagement.InterfaceDescriptorTypeHelper.INTERFACE_DESCRIPTOR_TYPE.SERIAL || (PnPDeviceManagement.InterfaceDescriptorTypeHelper.INTERFACE_DESCRIPTOR_TYPE)parameters.InterfaceType == PnPDeviceManagement.InterfaceDescriptorTypeHelper.INTERFACE_DESCRIPTOR_TYPE.NONE)
                {
                    options.Add("Encoding", parameters.SerialPortEncoding.ToString());
                    options.Add("ComPort", parameters.SerialComPort.ToString());
                    options.Add("BaudRate", parameters.SerialPortBaudRate.ToString());
                    options.Add("Parity", parameters.SerialPortParity.ToString());
                    options.Add("DataBits", parameters.SerialPortDataBitsPerByte.ToString());
                    options.Add("StopBits", parameters.SerialPortStopBits.ToString());
                }

                status = connect.Execute(parameters.DeviceAssignedUsbPortNumber, parameters.InterfaceType, options);

                if (status != (int)TestAppErrorCode.PassResult)
                {
                    // If no ErrorMessage key is present, TryGetValue sets error_message to null.
                    options.TryGetValue("ErrorMessage", out error_message);
                    string errorCode;
                    if (options.TryGetValue("ErrorCode", out errorCode))
                    {
                        // An ErrorCode entry overrides the status returned by Execute. Non-numeric
                        // text throws, and the catch handles it.
                        status = Convert.ToInt32(errorCode);
                    }
                }
            }
            catch (Exception caught)
            {
                status = ExceptionHandler(caught, out error_message);
            }

            if (parameters != null)
            {
                EvalAndLogResults(parameters.TestName, parameters.StatusSpec, status, out status, null, error_message);
            }
            Testapplication.Logger.LogFooter(Testapplication.EQUIP_NAME_FOR_LOGGING, parameters.TestName, status.ToString());
            return status;
        }

        /// <summary>
        /// Builds one QUERY command, then repeats Execute until the reported status differs from
        /// NOT_REACHED or MaximumTimeToQuerry milliseconds have passed. For example, with a 1000 ms
        /// maximum and a 300 ms delay, queries run at about 0, 300, 600 and 900 ms. The check after
        /// the sleep at about 1200 ms then ends the loop.
        /// </summary>
        public static int powerUpCheckpointQuery_TEST(powerUpCheckpointQueryParameters parameters)
        {
            int error = (int)TestAppErrorCode.PassResult;
            string errorMessage = string.Empty;
            // This local is never reassigned, so it serves as the NOT_REACHED value each response
            // is compared with.
            PWR_UP_CHK.Power_Up_Checkpoint_Status Power_Up_Checkpoint_Status = PWR_UP_CHK.Power_Up_Checkpoint_Status.NOT_REACHED;
            PWR_UP_CHK PowerUpCheckpointQueryInstance = new PWR_UP_CHK();
            Stopwatch sw = new Stopwatch();
            Testapplication.Logger.LogHeader(TestParameters.pCDM, Testapplication.EQUIP_NAME_FOR_LOGGING, parameters.TestName);

            try
            {
                PowerUpCheckpointQueryInstance.PWR_UP_CHKAction = PWR_UP_CHK.Action.QUERY;
                PowerUpCheckpointQueryInstance.Build();

                sw.Start();
                // The do-while always sends at least one query, even when the maximum time is 0.
                do
                {
                    PowerUpCheckpointQueryInstance.Execute(parameters.DeviceAssignedUsbPortNumber, parameters.InterfaceType);
                    if (Power_Up_Checkpoint_Status == PowerUpCheckpointQueryInstance.Power_Up_Checkpoint_Response_Status)
                    {
                        // The sleep happens only while the checkpoint is still not reached, so a
                        // success ends the loop without waiting.
                        System.Threading.Thread.Sleep(parameters.DelayBetweenQueries);
                    }
                } while (parameters.MaximumTimeToQuerry > sw.ElapsedMilliseconds && Power_Up_Checkpoint_Status == PowerUpCheckpointQueryInstance.Power_Up_Checkpoint_Response_Status);
                sw.Stop();
                sw.Reset();

                // Any status other than NOT_REACHED counts as success. Still being unreached when
                // time runs out becomes PowerUpCheckpointNotReached through the catch.
                if (Power_Up_Checkpoint_Status == PowerUpCheckpointQueryInstance.Power_Up_Checkpoint_Response_Status)
                {
                    throw new TestApplicationException(TestAppErrorCode.PowerUpCheckpointNotReached, errorMessage, TraceEventType.Error);
                }
            }
            catch (Exception exception)
            {
                error = ExceptionHandler(exception, out errorMessage);
            }
            
            if (null != parameters)
            {
                EvalAndLogResults(parameters.TestName, parameters.StatusSpec, error, out error, null, errorMessage);
            }

            Testapplication.Logger.LogFooter(Testapplication.EQUIP_NAME_FOR_LOGGING, parameters.TestName, error.ToString());

            return error;
        }

        /// <summary>
        /// Repeats Execute until it returns PassResult or the attempt count reaches Retries,
        /// keeping the last returned code.
        /// </summary>
        public static int DisconnectFromDevice_TEST(DisconnectFromDeviceParameters parameters)
        {
            int error = (int)TestAppErrorCode.PassResult;
            string errorMessage = string.Empty;
            int attempt_number = 0;
            testcommandsharp.DisconnectFromDevice DisconnectFromDeviceInstance = null;
            Testapplication.Logger.LogHeader(TestParameters.pCDM, Testapplication.EQUIP_NAME_FOR_LOGGING, parameters.TestName);

            try
            {
                DisconnectFromDeviceInstance = new DisconnectFromDevice();
                // The do-while always runs once, even when Retries is 0 or negative. Retries 3
                // gives at most three attempts, not four as in the connect step's Attempts. An
                // exception from Execute skips any remaining attempts.
                do
                {
                    error = DisconnectFromDeviceInstance.Execute(parameters.DeviceAssignedUsbPortNumber, parameters.InterfaceType);
                } while (++attempt_number < parameters.Retries && error != (int)TestAppErrorCode.PassResult);
            }
            catch (Exception exception)
            {
                error = ExceptionHandler(exception, out errorMessage);
            }

            if (null != parameters)
            {
                EvalAndLogResults(parameters.TestName, parameters.StatusSpec, error, out error, null, errorMessage);
            }

            Testapplication.Logger.LogFooter(Testapplication.EQUIP_NAME_FOR_LOGGING, parameters.TestName, error.ToString());

            return error;
        }
    }
}
