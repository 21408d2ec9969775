/*
 * Measures radiated WLAN transmit power: TestRun fixes the transmit settings, tunes the power
 * meter to 2412 and clears its uplink corrections, then enables the module and starts transmission
 * over TCMD_ROUTE. It averages five readings and hands the average to the virtual ProcessReadings
 * for calibration and limit checks. EnableModule, TxOn and TxOff each fill the shared FTM_COMMAND
 * field through a buildFTMcommand overload and copy it into their own command object before
 * sending, so the three must run one at a time. TxOn and TxOff read the parameters field to fill
 * five value slots and add an XOR checksum.
 */
using System;
using System.Collections.Generic;
using ZendaZa;
using Pritatro.NexTestEquipment.TestSet;

namespace BriveDor
{

    public class WlanTcmdRadiatedTestRf : RfTest
    {
        /// <summary>
        /// These settings are read only by buildFTMcommand(List) when TxOn or TxOff build a
        /// command; as a struct field, the assignments in TestRun change it in place.
        /// </summary>
        protected struct MyParameters
        {
            public enum txMode
            {
                no_HT = 0,
                HT_20 = 2,
                CCK = 4,
                HT_80 = 8,
            }

            /// <summary>
            /// Only channels 1, 6, 13, 36, 149 and 165 map to a frequency; any other channel leaves
            /// the encoded frequency at 0000.
            /// </summary>
            public int Channel { get; set; }
            /// <summary>
            /// Doubled before encoding, so 15 is sent as 1E; doubled values of 256 or more yield
            /// three hex digits and lengthen the command.
            /// </summary>
            public int OutputPower { get; set; }
            public ushort DataRate { get; set; }
            public txMode modeOfTx { get; set; }
            /// <summary>
            /// Sent little-endian in four hex digits: 1500 is 0x05DC, written DC05.
            /// </summary>
            public ushort packetSize { get; set; }
        }

        protected ZendaZa.ICitUser citUser;
        protected MyParameters parameters;

        protected testcommandsharp.TCMD_ROUTE enableWLANcmd = new testcommandsharp.TCMD_ROUTE();
        protected testcommandsharp.TCMD_ROUTE sendTxWLANcmd = new testcommandsharp.TCMD_ROUTE();
        protected testcommandsharp.TCMD_ROUTE stopTxWLANcmd = new testcommandsharp.TCMD_ROUTE();
        protected testcommandsharp.WLAN disableWLANcmd = new testcommandsharp.WLAN();

        private string TAG
        {
            get
            {
                return this.GetType().FullName;
            }
        }


        /// <summary>
        /// Output of both buildFTMcommand overloads; each call replaces the whole value, and the
        /// caller copies it into a command object straight after.
        /// </summary>
        private string FTM_COMMAND = "";
        /// <summary>
        /// The result starts as Failed, and any exception, including one from TxOff after
        /// ProcessReadings, leaves it Failed; otherwise the result is whatever ProcessReadings
        /// returns.
        /// </summary>
        protected override ZendaZa.StepResult TestRun(ZendaZa.IDevice device, ZendaZa.ICache cache)
        {
            ZendaZa.StepResult functionResult = ZendaZa.StepResult.Failed;
            try
            {
                // Channel 1 matches the 2412 used for the meter and for the cal-table lookup;
                // these values reach the device only through TxOn and TxOff.
                parameters.Channel = 1;
                parameters.modeOfTx = MyParameters.txMode.CCK;
                parameters.DataRate = 5;
                parameters.packetSize = 1500;
                parameters.OutputPower = 15;
                double measurement = -99.9;
                double sum = 0;

                powerMeter.PowerMeterSetFrequency(Convert.ToDouble("2412"));
                // Removes uplink corrections held by the meter; the only correction applied to the
                // average is the cal-table factor in ProcessReadings.
                powerMeter.PowerMeterClearRfCorrections("", RfDirection.Uplink.ToString());

                // The module is enabled before TX starts. EnableModule already waits 1 s and TxOn
                // waits 0.5 s, and then one more second passes before reading.
                EnableModule();
                TxOn();
                System.Threading.Thread.Sleep(1000);

                sum = 0;
                // Five readings taken in a row, for example 14.8, 15.0, 15.2, 15.1 and 14.9, sum
                // to 75.0 and average to 15.0.
                for (int i = 0; i < 5; i++)
                {
                    measurement = powerMeter.PowerMeterReadPower();
                    Torlalio.Log.Debug(TAG, "WLAN Measurement [" + i + "]= " + measurement);
                    sum += measurement;
                }

                // Skipping the division for a zero sum changes nothing, since 0 / 5 is also 0.
                if (sum != 0)
                    sum = sum / 5;

                Torlalio.Log.Debug(TAG, "WLAN Avg Measurement " + sum);

                functionResult = ProcessReadings(sum, device);

                TxOff();
            }
            catch (Exception e)
            {
                // Every exception makes the step fail; the three checks below add operator dialogs
                // based on the message text.
                Torlalio.Log.Debug(TAG, " Exception found during WlanRadiatedRf " + e.Message);
                functionResult = ZendaZa.StepResult.Failed;
                // Matched by substring of the exception text, so the raising code must keep these
                // phrases; the checks are independent, so one message can trigger more than one
                // dialog.
                if (e.Message.Contains("BLANK SERIAL NUMBER"))
                {
                    citUser = cache.Read<ZendaZa.ICitUser>("citUser", null);

                    string tmpInstructions = "1.Select Options Menu.";
                    tmpInstructions += "\n2.Select Use Case tab.";
                    tmpInstructions += "\n3.Type Power Meter serial number on 'Power Meter Serial Number' box using only digits 0-9, no letters";
                    tmpInstructions += "\n";

                    citUser.Ok(tmpInstructions, "Power Meter Setup");

                    tmpInstructions = "1.Select Options Menu.";

                    citUser.Info(tmpInstructions, "Power Meter Setup");
                }

                if (e.Message.Contains("ALPHANUMERIC SERIAL NUMBER"))
                {
                    citUser = cache.Read<ZendaZa.ICitUser>("citUser", null);

                    string tmpInstructions = "1.Select Options Menu.";
                    tmpInstructions += "\n2.Select Use Case tab.";
                    tmpInstructions += "\n3.Type Power Meter serial number on 'Power Meter Serial Number' box using only digits 0-9, no letters";
                    tmpInstructions += "\n";

                    citUser.Ok(tmpInstructions, "Power Meter Setup");

                    tmpInstructions = "1.Select Options Menu.";

                    citUser.Info(tmpInstructions, "Power Meter Setup");
                }
                if (e.Message.Contains("NOT AVAILABLE"))
                {
                    citUser = cache.Read<ZendaZa.ICitUser>("citUser", null);

                    string tmpInstructions = "POWER METER not Available";

                    tmpInstructions += "\n1.The power meter has not been detected.";
                    tmpInstructions += "\n2.Please restart the computer and start BelreLio again";
                    tmpInstructions += "\n";
                    tmpInstructions += "\nError: " + e.Message;

                    citUser.Ok(tmpInstructions, "Power Meter not available");
                }
            }

            return functionResult;
        }



        /// <summary>
        /// WXRadCalRf stores the factor as reading minus target under the same model, WLAN24 and
        /// 2412 keys used here. A reading of 12.5 against a target of 15.0 stores -2.5, and a later
        /// reading of 12.5 becomes 12.5 - (-2.5) = 15.0 before the WLAN_2.4GHZ limit check.
        /// </summary>
        protected virtual ZendaZa.StepResult ProcessReadings(double TxPower, ZendaZa.IDevice device)
       {
           double calTxPower = -99.9;
           double nomCalFactor = -99.9;


           rfCalTable.GetWLANCalFactor(device.Model, "WLAN24", 2412, ref nomCalFactor);
           calTxPower = TxPower - nomCalFactor;
           
           ZendaZa.StepResult functionResult = CheckLimits(device, "WLAN_2.4GHZ", calTxPower);
           
           Torlalio.Log.Debug(TAG, "WLAN Cal Factor " + nomCalFactor);
           Torlalio.Log.Debug(TAG, "WLAN Calibrated TX Power " + calTxPower);
           return functionResult;
       }

        /// <summary>
        ///  Enable Module
        /// </summary>
        public void EnableModule()
        {
            // The payload is 84 bytes of zeros without the command header; 18 of those bytes are
            // then set from the table below.
            int dataLength = 84;
            int noOfDataBytes = 18;

            // Row 0 holds hex byte values and row 1 their decimal byte offsets, column by column;
            // for example, the first column puts 4B at offset 0. noOfDataBytes must not exceed the
            // 18 columns.
            string[,] ftmDataStrings = {{"4B","0B","16","54","01","05","01","28","24","FD","08","02","03","04","01","03","F8","02"},
                                        {"0","1","2","6","10","16","20","28","32","33","44","48","56","64","68","72","80","81"}};

            // Fill FTM_COMMAND with the ftmDataStrings
            buildFTMcommand(dataLength, noOfDataBytes, ftmDataStrings);

            enableWLANcmd.TCMD_ROUTEAction = testcommandsharp.TCMD_ROUTE.Action.Production;
            enableWLANcmd.FTM_Command = FTM_COMMAND;
            enableWLANcmd.Build();
            Torlalio.Log.Debug(TAG, "WLAN TCMD_ROUTE Radiated Enable Module, Sending Enabling Command:" + FTM_COMMAND);

            enableWLANcmd.Execute(devicePortNumber, deviceInterfaceType);
            enableWLANcmd.Execute(devicePortNumber, deviceInterfaceType);
            Torlalio.Log.Debug(TAG, "WLAN TCMD_ROUTE Radiated Enable Module, WLAN Module has enabled");
            System.Threading.Thread.Sleep(1000);
        }

        /// <summary>
        /// Send TX Command through TCMD_ROUTE
        /// </summary>
        public void TxOn()
        {
            // Final FTM Command is constructed from 8 strings; the 5 parameter values are inserted in front of the last 5 strings
            List<string> ftmCommandStrings = new List<string>();
            // Element 0 is prepended unchanged and left out of the checksum; elements 1 and 2 are
            // joined without parameter values.
            ftmCommandStrings.Add("4B0B1600000024010000010000000000");
            // Hex characters 32 to 35 of the body are the last four characters of this element;
            // their 0000 is replaced by the checksum.
            ftmCommandStrings.Add("050000000100000000000000F80000000000");
            ftmCommandStrings.Add("00000000000000000000010000000F000000000000000300000000000000");
            // The Frequency value goes in front of this element; elements 4 to 7 receive Mode,
            // Rate, Packet_Size and Output_Power in TxRxParams order.
            ftmCommandStrings.Add("00004400000003000000000000000000000046000000010000005055555555050000470000000100000020222222220200004800000001000000FFFFFFFFFFFF0000420000000300000000000000180000003C0000000300000000000000");
            ftmCommandStrings.Add("00000001000000030000000000000003000000370000000300000000000000010000004E00000002000000");
            ftmCommandStrings.Add("000000000000005E00000002000000");
            ftmCommandStrings.Add("0000000000003D0000000300000000000000010000006E0000000300000000000000010000005600000002000000");
            ftmCommandStrings.Add("0000000000000092000000020000000000000000000000");

            // Copies each wlan parameter into its position in the list
            //Contructs FTM_COMMAND from the ftmCommandStrings list
            buildFTMcommand(ftmCommandStrings);

            sendTxWLANcmd.TCMD_ROUTEAction = testcommandsharp.TCMD_ROUTE.Action.Production;
            sendTxWLANcmd.FTM_Command = FTM_COMMAND;
            sendTxWLANcmd.Build();
            Torlalio.Log.Debug(TAG, "WLAN TCMD_ROUTE Radiated TX On, Start TX command is being sent:" + FTM_COMMAND);

            sendTxWLANcmd.Execute(devicePortNumber, deviceInterfaceType);
            Torlalio.Log.Debug(TAG, "WLAN TCMD_ROUTE Radiated TX On, TX has been started");
            System.Threading.Thread.Sleep(500);
        }

        /// <summary>
        /// Builds its command the same way as TxOn, with the same parameter values in the same five
        /// slots; only the fixed strings differ.
        /// </summary>
        public void TxOff()
        {
            // Final FTM Command is constructed from 8 strings; the 5 parameter values are inserted in front of the last 5 strings
            List<string> ftmCommandStrings = new List<string>();
            ftmCommandStrings.Add("4B0B1600000024010000010000000000");
            ftmCommandStrings.Add("050000000100000000000000F80000000000");
            ftmCommandStrings.Add("00000000000000000000010000000F000000000000000300000000000000");
            ftmCommandStrings.Add("000046000000010000005055555555050000470000000100000020222222220200004800000001000000FFFFFFFFFFFF0000420000000300000000000000180000003C0000000300000000000000");
            ftmCommandStrings.Add("0000000100000003000000000000000000000039000000030000000000000004000000370000000300000000000000010000004E00000002000000");
            ftmCommandStrings.Add("000000000000005E00000002000000");
            ftmCommandStrings.Add("0000000000003D0000000300000000000000010000006E0000000300000000000000010000005600000002000000");
            ftmCommandStrings.Add("FF00000000000092000000020000000000000000000000");

            // Copies each wlan parameter into its position in the list
            //Contructs FTM_COMMAND from the ftmCommandStrings list
            buildFTMcommand(ftmCommandStrings);
            stopTxWLANcmd.TCMD_ROUTEAction = testcommandsharp.TCMD_ROUTE.Action.Production;
            stopTxWLANcmd.FTM_Command = FTM_COMMAND;
            stopTxWLANcmd.Build();//Coding raw data payload

            Torlalio.Log.Debug(TAG, "WLAN TCMD_ROUTE Radiated TX Off, Tx Off command is being sent:" + FTM_COMMAND);

            stopTxWLANcmd.Execute(devicePortNumber, deviceInterfaceType);
            Torlalio.Log.Debug(TAG, "WLAN TCMD_ROUTE Radiated TX Off, Tx has been turned off");
            System.Threading.Thread.Sleep(500);

        }

        /// <summary>
        /// Clears the FTM_COMMAND and replaces all parameters in the command string with new data
        /// </summary>
        /// <param name="dataLength"> Total Length of the FTM_COMMAND not including the Tcmd header </param>
        /// <param name="noOfDataBytes"> The number of data parameters to replace </param>
        /// <param name="ftmDataStrings"> list of data parameters to replace </param>
        private void buildFTMcommand(int dataLength, int noOfDataBytes, string[,] ftmDataStrings)
        {

            // Two hex characters per byte, so 84 bytes give 168 zeros; byte n occupies characters
            // 2n and 2n+1.
            string tempFTM_COMMAND = new string('0', dataLength * 2);//create strying 0 not including command header 
            //tempFTM_COMMAND DOES NOT contain Command Header
            for (int noOfByte = 0; noOfByte < noOfDataBytes; noOfByte++)
            {
                string dataByte = ftmDataStrings[0, noOfByte];
                int bytePosition = Convert.ToInt32(ftmDataStrings[1, noOfByte]);
                // Each value must be exactly two characters, or the string length changes and
                // later offsets shift; an offset of dataLength or more makes Remove throw, and a
                // repeated offset keeps the later value.
                tempFTM_COMMAND = tempFTM_COMMAND.Remove(bytePosition * 2, 2).Insert(bytePosition * 2, dataByte);
            }
            FTM_COMMAND = string.Copy(tempFTM_COMMAND);
        }

        /// <summary>
        /// Convertes a list of strings to FTM_COMMAND.
        /// Calculates checksum
        /// </summary>
        /// <param name="ftmCommandStrings"></param>
        private void buildFTMcommand(List<string> ftmCommandStrings)
        {
            // One hex string per TxRxParams member, added in the enum's declaration order.
            List<string> txParamStrings = new List<string>();


            foreach (TxRxParams param in (TxRxParams[])Enum.GetValues(typeof(TxRxParams)))
            {
                string valueString = "";
                switch (param)
                {
                case TxRxParams.Frequency:
                    UInt16 frequencyValue = 0;
                    switch (parameters.Channel)
                    {
                    case 1:
                        frequencyValue = 2412;
                        break;
                    case 6:
                        frequencyValue = 2437;
                        break;
                    case 13:
                        frequencyValue = 2472;
                        break;
                    case 36:
                        frequencyValue = 5180;
                        break;
                    case 149:
                        frequencyValue = 5745;
                        break;
                    case 165:
                        frequencyValue = 5825;
                        break;
                    }
                    // Little-endian: 2412 is 0x096C, so the two byte pairs are swapped to give
                    // 6C09.
                    valueString = frequencyValue.ToString("X4").Substring(2, 2) + frequencyValue.ToString("X4").Substring(0, 2);
                    break;
                case TxRxParams.Mode:
                    int modeValue = (int)parameters.modeOfTx;
                    valueString = modeValue.ToString("X2");
                    break;
                case TxRxParams.Rate:
                    valueString = parameters.DataRate.ToString("X2");
                    break;
                case TxRxParams.Packet_Size:
                    valueString = parameters.packetSize.ToString("X4").Substring(2, 2) + parameters.packetSize.ToString("X4").Substring(0, 2);
                    break;
                case TxRxParams.Output_Power:
                    int powerValue = parameters.OutputPower * 0x2;
                    valueString = powerValue.ToString("X2");
                    break;
                }
                txParamStrings.Add(valueString);

            }


            string tempFTM_COMMAND = "";

            // Starts at 1 so element 0 stays out of the checksum; each element from index 3 on is
            // preceded by parameter index minus 3, so a list longer than eight entries would read
            // past the five parameters and throw.
            for (int count = 1; count < ftmCommandStrings.Count; count++)
            {
                if (count < 3)
                    tempFTM_COMMAND += ftmCommandStrings[count];
                else
                    tempFTM_COMMAND += txParamStrings[count-3] + ftmCommandStrings[count];

            }


            // The checksum covers the whole body, including characters 32 to 35; both callers
            // leave these as 0000, so they add nothing to the XOR before being replaced by the
            // result.
            string checkSum = calculateCheckSum(tempFTM_COMMAND);
            tempFTM_COMMAND = tempFTM_COMMAND.Remove(32, 4).Insert(32, checkSum);

            tempFTM_COMMAND = ftmCommandStrings[0] + tempFTM_COMMAND;
            FTM_COMMAND = string.Copy(tempFTM_COMMAND);
            

        }

        /// <summary>
        /// Calculates the checksum for a msg (string in hexadecimal format) - XOR all the bytes
        /// </summary>
        /// <param name="msg"> String in hexadecimal format</param>
        /// <returns>xorChecksum as a 4-digit hex string </returns>
        private string calculateCheckSum(string msg)
        {
            // XORs the bytes as big-endian 16-bit words, then inverts the result: for 0102FF00,
            // 0x0102 XOR 0xFF00 gives 0xFE02, which inverts to 01FD. An empty string returns FFFF,
            // and an odd byte count throws.
            ushort ret = 0;
            ushort xorChecksum = 0x0000;
            ushort msgIndex = 0x0000;
            int msgLen = msg.Length / 2;


            List<byte> msgBytes = new List<byte>(msgLen);
            for (int j = 0; j < msg.Length; j += 2)
            {
                msgBytes.Add(Convert.ToByte(msg.Substring(j, 2), 16));
            }

            while (msgLen > 0)
            {
                ret = (UInt16)(msgBytes[msgIndex] << 8 | msgBytes[msgIndex + 1]);
                xorChecksum ^= ret;
                ret = (ushort)(ret << 16);
                msgIndex = (ushort)(msgIndex + 2);
                msgLen -= 2;
            }

            xorChecksum = (ushort)(xorChecksum ^ 0xFFFF);
            
            return xorChecksum.ToString("X4");
        }


        /// <summary>
        /// Declaration order sets the order of the parameter values and so which fixed string each
        /// one precedes; reordering the members moves values within the command.
        /// </summary>
        private enum TxRxParams
         {
             Frequency, 
             Mode,
             Rate,
             Packet_Size,
             Output_Power
         }
    }

   
}
