/*
 * Wraps an ITestCommand link with fixed commands for WLAN transmit, GPS test mode and readout,
 * Bluetooth, and several sensor, audio, battery and power actions. Each public command method
 * picks a four-character id and a hex payload, calls Send on the shared tcmd object and returns
 * its reply string. Most methods rethrow failures, but the BT methods return the exception message
 * in place of a reply. GetGPSCN0 is the one reply that is parsed: ParseGPS turns it into three
 * numbers passed back by ref. The static hex helpers do not use the device link.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using ZendaZa;

namespace BriveDor
{
    public class BLAN
    {
        /// <summary>
        /// Shared link used by every command method; the constructor stores whatever is passed
        /// without checking, so a null here only fails once a command is sent.
        /// </summary>
        ZendaZa.ITestCommand tcmd = null;
        /// <summary>
        /// Full type name, used as the log tag in FuelGaugeBatch.
        /// </summary>
        private string TAG { get { return GetType().FullName; } }
        
        public BLAN(ZendaZa.ITestCommand tcmd)
        {
            this.tcmd = tcmd;    
        }

        /// <summary>
        /// Splits a raw command into its 24 character header and payload and
        /// sends the payload with the id taken from the header.
        /// </summary>
        /// <param name="sendCommand">Header followed by the payload.</param>
        public string SendReceiveBLAN(string sendCommand)
        {

            // The first 24 characters are the header and everything after them is the payload. A
            // command shorter than 24 characters makes Substring throw
            // ArgumentOutOfRangeException, and one of exactly 24 characters sends an empty
            // payload.
            string tmpStr = sendCommand.Substring(0, 24);
            string actualMSG = sendCommand.Substring(24);

            // The id is header characters 4 to 7, so a header starting "0000ABCD" sends id "ABCD";
            // the rest of the header is not used.
            string stdid = tmpStr.Substring(4, 4);

            return tcmd.Send(stdid, actualMSG);
        }

        /// <summary>
        /// Converts a byte array to a string.  String ends up being twice as long as
        /// the byte array.  The nLen is used to chop off characters that may not be
        /// needed at the end.
        /// </summary>
        /// <returns>The byte array contents converted to a string.</returns>
        /// <param name="ba">Ba.</param>
        /// <param name="nLen">N length.</param>
        public static string ByteArrayToString(byte[] ba, int nLen)
        {
            // Each byte becomes two uppercase hex digits, so the builder is sized at twice the
            // array length.
            StringBuilder hex = new StringBuilder(ba.Length * 2);
            foreach (byte b in ba)
                hex.AppendFormat("{0:X2}", b);
            // Keeps only the digits for the first nLen bytes: ba {0x0A, 0xFF, 0x01} with nLen 2
            // gives "0AFF01", trimmed to "0AFF". An nLen equal to ba.Length removes nothing, and
            // an nLen above ba.Length or below zero makes Remove throw.
            hex.Remove(nLen * 2, hex.Length - nLen * 2);
            return hex.ToString();
        }

        /// <summary>
        /// Converts a hex string to a byte array.  String must contain an even
        /// number of characters.
        /// </summary>
        /// <returns>The byte array.</returns>
        /// <param name="hex">Hex.</param>
        public static byte[] StringToByteArray(String hex)
        {
            // Odd lengths are rejected before any conversion, since each byte needs a pair of
            // digits.
            if ((hex.Length % 2) == 1)
                throw new Exception("The binary key cannot have an odd number of digits");

            byte[] arr = new byte[hex.Length >> 1];

            for (int i = 0; i < (hex.Length >> 1); ++i)
            {
                // Character 2i gives the high nibble and character 2i+1 the low one, so "1A" gives
                // 1 * 16 + 10 = 26.
                arr[i] = (byte)((GetHexVal(hex[i << 1]) << 4) + (GetHexVal(hex[(i << 1) + 1])));
            }

            return arr;
        }

        public static int GetHexVal(char hex)
        {
            int val = (int)hex;
            // Subtracts 48 from '0' to '9' (codes 48 to 57), 55 from 'A' to 'F' (65 to 70) and 87
            // from 'a' to 'f' (97 to 102), so both letter cases give 10 to 15. Other characters
            // are not checked and give values outside 0 to 15.
            return val - (val < 58 ? 48 : (val < 97 ? 55 : 87));
        }

        public string WLAN_Download_Firmware()
        {
            var retVal = String.Empty;
            try
            {
                string stdid = "0C1F";
                string actualCommand = "00010000";

                // Uses the same id as the transmit methods below; any exception from Send reaches
                // the caller.
                retVal = tcmd.Send(stdid, actualCommand);
            }
            catch (Exception e)
            {
                throw e;
            }
            return retVal;
        }

        /// <summary>
        /// Sends the same payload as WLAN_Start_Tx(false). Payload characters 8 to 11 are "0003"
        /// here, "0001" in the true branch of the overload and "0000" in WLAN_Stop_Tx;
        /// WLAN_Xplay_Tx fills this same slot from TxState.
        /// </summary>
        public string WLAN_Start_Tx()
        {
            var retVal = String.Empty;
            try
            {
                string stdid = "0C1F";
                string actualCommand = "0005000000030000000100000012005A000300000000";

                retVal = tcmd.Send(stdid, actualCommand);
            }
            catch (Exception e)
            {
                throw e;
            }
            return retVal;
        }

        public string WLAN_Start_Tx(bool IsBandAndPathInSendCommand)
        {
            String retVal = null;
            try
            {
                string stdid = "0C1F";
                string actualCommand = String.Empty;
                // true selects the payload with "0001" in the start slot; false selects the
                // payload that the parameterless overload sends.
                if (IsBandAndPathInSendCommand)
                {
                    actualCommand = "0005000000010000000100000012005A000300000000";
                }
                else
                {
                    actualCommand = "0005000000030000000100000012005A000300000000";
                }
                retVal = tcmd.Send(stdid, actualCommand);
            }
            catch (Exception e)
            {
                throw e;
            }
            return retVal;
        }

        /// <summary>
        /// Builds a 50-character payload from, in order: 00050000, TxStart, LoadCH, TxPower, 005A,
        /// Path, ten zeros, WLBand and BdWidth. This is longer than the 44-character fixed payloads
        /// sent by WLAN_Start_Tx and WLAN_Stop_Tx.
        /// </summary>
        public string WLAN_Xplay_Tx(int Channel, int Band, bool TxState)
        {
            String retVal = null;
            string WLBand = null;
            string BdWidth = null;
            string TxPower = null;
            string LoadCH = null;
            string Path = null;
            string TxStart = null;
            try
            {
                // Band 0 selects the 2.4G values; every other value, negative ones included, takes
                // the 5G branch.
                if (Band == 0)
                {
                    //2.4G
                    WLBand = "00";
                    BdWidth = "00";
                    TxPower = "00000010";
                    LoadCH = "00000001";
                    Path = "0003";

                }
                else
                {
                    //5G
                    WLBand = "01";
                    BdWidth = "00";
                    TxPower = "0000000F";
                    LoadCH = "000000A5";
                    Path = "0005";
                }

                // TxState true puts "0003" in the start slot and false puts "0000", the same
                // values as in the fixed start and stop payloads.
                if (TxState)
                {
                    TxStart = "0003";
                }
                else
                {
                    TxStart = "0000";
                }
                string stdid = "0C1F";
                // Band 0 with TxState true gives 00050000, 0003, 00000001, 00000010, 005A, 0003,
                // 0000000000, 00, 00, joined without spaces.
                string actualCommand = "00050000" + TxStart + LoadCH + TxPower + "005A" + Path + "0000000000" + WLBand+BdWidth;

                retVal = tcmd.Send(stdid, actualCommand);
            }
            catch (Exception e)
            {
                throw e;
            }
            return retVal;
        }

        public string WLAN_Stop_Tx()
        {
            var retVal = String.Empty;
            try
            {
                string stdid = "0C1F";
                string actualCommand = "0005000000000000000100000012005A000300000000";

                retVal = tcmd.Send(stdid, actualCommand);
            }
            catch (Exception e)
            {
                throw e;
            }
            return retVal;
        }

        /// <summary>
        /// API 2.3.2 - Enable GPS Test Mode
        /// </summary>
        public string Enter_GPS_Test_Mode()
        {
            string retVal = null;

            try
            {
                string stdid = "0C17";
                string actualCommand = "05";

                retVal = tcmd.Send(stdid, actualCommand);
            }
            catch (Exception e)
            {
                throw e;
            }
            return retVal;
        }

        /// <summary>
        /// API 2.3.3 - Exit GPS Test Mode
        /// </summary>
        public string Exit_GPS_Test_Mode()
        {
            string retVal = null;

            try
            {
                string stdid = "0C17";
                // Differs from Enter_GPS_Test_Mode only in this payload byte; both use the same id
                // as GetGPSCN0.
                string actualCommand = "06";

                retVal = tcmd.Send(stdid, actualCommand);
            }
            catch (Exception e)
            {
                throw e;
            }
            return retVal;
        }

        /// <summary>
        /// Requests one GPS measurement and passes back CN0, frequency offset and jitter through
        /// the ref arguments. The arguments stay unchanged if Send fails or the length check
        /// throws, because ParseGPS is never reached.
        /// </summary>
        public void GetGPSCN0(ref int CN0, ref double FreqOffset, ref int Jitter)
        {
            try
            {
                string stdid = "0C17";
                string actualCommand = "1300";

                string retVal = tcmd.Send(stdid, actualCommand, 45000, 45000);

                // ParseGPS reads fixed positions up to character 20, so any reply other than
                // exactly 30 characters is refused, and its text goes into the exception message.
                if (retVal.Length != 30)
                {
                    throw new Exception("Failed at GetGPSCN0.StartIQTest, received: " + retVal);
                }

                ParseGPS(retVal, ref CN0, ref FreqOffset, ref Jitter);
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        /// <summary>
        /// Reads three hex fields by fixed position and converts each with Convert.ToInt32 in base
        /// 16, taking the digits in the order they appear.
        /// </summary>
        private void ParseGPS(string GPSLogMessage, ref int CN0, ref double FreqOffset, ref int Jitter)
        {
            {
                //08 00 13 C1 80 57 75 00 98 AB A0 3E 36 00 29 00 5E 00 5B 00 20-02 00
                //Log ID can be four bytes.
                //LogID, $PGLOR, PGLMEAS
                //dwLogID in reality is either 57755780 (“$PGLOR”), 9880ABA0 (“$PGLMEAS”) and C180 (“RLOG”) 

                System.Console.WriteLine("Parse GPS Log Message: {0}", GPSLogMessage);
                // Characters 4 to 11 are eight hex digits. Values of 80000000 and above come out
                // negative, because Convert.ToInt32 reads them as two's complement.
                string LogId_Hex = GPSLogMessage.Substring(4, 8);
                int LogId_Int = Convert.ToInt32(LogId_Hex, 16);

                System.Console.WriteLine("LogID Hex: {0}", LogId_Hex);
                System.Console.WriteLine("LogID Int: {0}", LogId_Int);

                const double GPS_L1_FREQUENCY_MHz = 1575.42;
                const double MAX_FREQ_ERR_PPM = 0.1;
                // Dividing by the double 1e6 avoids integer division. The result is compared with
                // 1575.42 + 0.1 = 1575.52 and the difference is scaled by 1000, so 1575530000
                // gives 1000 * (1575.53 - 1575.52) = 10.
                double FreqError_kHz = 1000.0 * ((LogId_Int / 1e6) - (GPS_L1_FREQUENCY_MHz + MAX_FREQ_ERR_PPM));

                System.Console.WriteLine("Freq Error: {0}", FreqError_kHz);

                // returns CN0, value in dB, multiply by 10 to get the order
                FreqOffset = FreqError_kHz;

                // CN0 comes from characters 12 to 15 as four hex digits, so it lies between 0 and
                // 65535 and is never negative.
                string CN0S_Hex = GPSLogMessage.Substring(12, 4);
                int CN0S_Int = Convert.ToInt32(CN0S_Hex, 16);

                System.Console.WriteLine("LogID Hex: {0}", CN0S_Hex);
                System.Console.WriteLine("LogID Int: {0}", CN0S_Int);

                CN0 = CN0S_Int;

                // Jitter's field follows CN0's directly and has the same 0 to 65535 range;
                // characters 20 onward are not read.
                string Jitter_Hex = GPSLogMessage.Substring(16, 4);
                int Jitter_Int = Convert.ToInt32(Jitter_Hex, 16);

                System.Console.WriteLine("LogID Hex: {0}", Jitter_Hex);
                System.Console.WriteLine("LogID Int: {0}", Jitter_Int);
                Jitter = Jitter_Int;
            }
        }

        /// <summary>
        /// Every BT method catches any exception and returns its message as the reply, so a caller
        /// can tell failure from success only by the returned text.
        /// </summary>
        public string BT_Power_Off_IC()
        {
            string retVal = null;
            try
            {
                string stdid = "0042";
                string actualCommand = "96";

                retVal = tcmd.Send(stdid, actualCommand);
            }
            catch (Exception e)
            {
                retVal = e.Message;
            }
            return retVal;
        }

        /// <summary>
        /// Downloads BGBandTest BT firmware.
        /// Mediatek specific.
        /// Requires FTM Bootware to be running.
        /// </summary>
        /// <returns></returns>
        public string BT_Download_Firmware()
        {
            string retVal = null;
            try
            {
                string stdid = "0042";
                string actualCommand = "94";

                // Uses the four-argument Send overload with 30000 for both extra values, as
                // Suspend does.
                retVal = tcmd.Send(stdid, actualCommand, 30000, 30000);
            }
            catch (Exception e)
            {
                retVal = e.Message;
            }
            return retVal;
        }

        public string BT_Start_Tx()
        {
            string retVal = null;
            try
            {
                string stdid = "0042";
                // Same payload as BT_Start_Tx(0), since channel 0 formats to "00".
                string actualCommand = "1200";

                retVal = tcmd.Send(stdid, actualCommand);
            }
            catch (Exception e)
            {
                retVal = e.Message;
            }
            return retVal;
        }

        public string BT_Start_Tx(int channel)
        {
            string retVal = null;
            try
            {
                string stdid = "0042";
                string actualCommand_strt = "12";
                // X2 gives at least two uppercase hex digits: channel 39 gives "27" and payload
                // "1227". Channel 256 gives "100", so channels above 255 make the payload longer,
                // and negative channels give eight digits.
                string actualCommand_chnl = channel.ToString("X2");
                string actualCommand = actualCommand_strt + actualCommand_chnl;

                retVal = tcmd.Send(stdid, actualCommand);
            }
            catch (Exception e)
            {
                retVal = e.Message;
            }
            return retVal;
        }

        /// <summary>
        /// Stops the tx.
        /// Mediatek specific.
        /// Requires BT_Start_Tx.
        /// </summary>
        /// <returns>The tx.</returns>
        public string BT_Stop_Tx()
        {
            string retVal = null;
            try
            {
                string stdid = "0042";
                // Unlike start, the stop payload carries no channel byte.
                string actualCommand = "13";

                retVal = tcmd.Send(stdid, actualCommand);
            }
            catch (Exception e)
            {
                retVal = e.Message;
            }
            return retVal;
        }

        /// <summary>
        /// API 3.4.1 - PowerUpCheckpoint
        /// </summary>
        public string PowerUpCheckpoint()
        {
            string retVal = null;
            try
            {
                string stdid = "009A";
                string actualCommand = "00";

                retVal = tcmd.Send(stdid, actualCommand);
            }
            catch (Exception e)
            {
                throw e;
            }
            return retVal;
        }

        /// <summary>
        /// API 3.4.3 - SampleAudio
        /// </summary>
        public string SampleAudio()
        {
            string retVal = null;
            try
            {
                string stdid = "0079";
                string actualCommand = "00040C00030101";

                retVal = tcmd.Send(stdid, actualCommand);
            }
            catch (Exception e)
            {
                throw e;
            }
            return retVal;
        }

        /// <summary>
        /// API 3.4.4 - Sensor Hub Suspend command
        /// </summary>
        public string SensorHubSuspend()
        {
            // The four sensor hub commands share id 0063 and 22-character payloads that differ
            // only in characters 14 to 17: 0500 for suspend, 0001 for self-test start, 0007 for
            // self-test response and 0501 for resume.
            string retVal = null;
            try
            {
                string stdid = "0063";
                string actualCommand = "0103003900030505000001";

                retVal = tcmd.Send(stdid, actualCommand);
            }
            catch (Exception e)
            {
                throw e;
            }
            return retVal;
        }

        /// <summary>
        /// API 3.4.5 - Accelerometer self-test start
        /// </summary>
        public string AccelerometerSelfTestStart()
        {
            string retVal = null;
            try
            {
                string stdid = "0063";
                string actualCommand = "0103003900030500010001";

                retVal = tcmd.Send(stdid, actualCommand);
            }
            catch (Exception e)
            {
                throw e;
            }
            return retVal;
        }

        /// <summary>
        /// API 3.4.6 - Accelerometer self-test response
        /// </summary>
        public string AccelerometerSelfTestResponse()
        {
            string retVal = null;
            try
            {
                string stdid = "0063";
                string actualCommand = "0103003900030500070001";

                retVal = tcmd.Send(stdid, actualCommand);
            }
            catch (Exception e)
            {
                throw e;
            }
            return retVal;
        }

        /// <summary>
        /// API 3.4.7 - Accelerometer resume sensor hub
        /// </summary>
        public string AccelerometerResumeSensorHub()
        {
            string retVal = null;
            try
            {
                string stdid = "0063";
                string actualCommand = "0103003900030505010001";

                retVal = tcmd.Send(stdid, actualCommand);
            }
            catch (Exception e)
            {
                throw e;
            }
            return retVal;
        }

        /// <summary>
        /// API 3.4.8 - ADC read battery
        /// </summary>
        public string AdcReadBattery()
        {
            string retVal = null;
            try
            {
                string stdid = "0001";
                string actualCommand = "0033";

                retVal = tcmd.Send(stdid, actualCommand);
            }
            catch (Exception e)
            {
                throw e;
            }
            return retVal;
        }

        /// <summary>
        /// API 3.4.9 - Factory kill disable
        /// </summary>
        public string FactoryKillDisable()
        {
            string retVal = null;
            try
            {
                string stdid = "0C25";
                string actualCommand = "01006101";

                retVal = tcmd.Send(stdid, actualCommand);
            }
            catch (Exception e)
            {
                throw e;
            }
            return retVal;
        }

        /// <summary>
        /// API 3.4.10 - Factory kill enable
        /// </summary>
        public string FactoryKillEnable()
        {
            string retVal = null;
            try
            {
                string stdid = "0C25";
                // Same payload as FactoryKillDisable except the last byte, 00 here and 01 there.
                string actualCommand = "01006100";

                retVal = tcmd.Send(stdid, actualCommand);
            }
            catch (Exception e)
            {
                throw e;
            }
            return retVal;
        }

        /// <summary>
        /// API 3.4.11 - Fuel Gauge Batch command
        /// </summary>
        public string FuelGaugeBatch()
        {
            string retVal = null;
            try
            {
                string stdid = "0C2F";
                string actualCommand = "000000000001004600750065006C005F00470061007500670065002E0062006100740000";

                retVal = tcmd.Send(stdid, actualCommand);

                // Get extra unsolicited messages sent by the fuel gauge batch command
                Moto.Log.Debug(TAG, "FuelGaugeBatch response " + retVal);
                // Only the first reply is returned. The six follow-up reads are logged and then
                // dropped, and the count stays six however many messages arrive.
                string unsolicited1 = tcmd.ReadRawFtm();
                Moto.Log.Debug(TAG, "FuelGaugeBatch unsolicited1 " + unsolicited1);
                string unsolicited2 = tcmd.ReadRawFtm();
                Moto.Log.Debug(TAG, "FuelGaugeBatch unsolicited2 " + unsolicited2);
                string unsolicited3 = tcmd.ReadRawFtm();
                Moto.Log.Debug(TAG, "FuelGaugeBatch unsolicited3 " + unsolicited3);
                string unsolicited4 = tcmd.ReadRawFtm();
                Moto.Log.Debug(TAG, "FuelGaugeBatch unsolicited4 " + unsolicited4);
                string unsolicited5 = tcmd.ReadRawFtm();
                Moto.Log.Debug(TAG, "FuelGaugeBatch unsolicited5 " + unsolicited5);
                string unsolicited6 = tcmd.ReadRawFtm();
                Moto.Log.Debug(TAG, "FuelGaugeBatch unsolicited6 " + unsolicited6);
            }
            catch (Exception e)
            {
                throw e;
            }
            return retVal;
        }

        /// <summary>
        /// API 3.4.12 - Suspend command from Load And Debug
        /// </summary>
        public string Suspend()
        {
            string retVal = null;
            try
            {
                string stdid = "0036";
                string actualCommand = "00";

                retVal = tcmd.Send(stdid, actualCommand, 30000, 30000);
            }
            catch (Exception e)
            {
                // Unlike the BT methods, this stores the message and then still rethrows, so the
                // caller gets the exception rather than this return value.
                retVal = e.Message;
                throw e;
            }
            return retVal;
        }
    }
}
