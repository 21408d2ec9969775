/*
 * Drives a Qualcomm WLAN radio through routed test commands for a radiated transmit power
 * measurement read from a power meter. InitRfAnalyzer sets up the meter, creating a default -30
 * cal entry when the cal table has none for the channel. EnableModule, TxOn and TxOff each build a
 * hex command into the shared FTM_COMMAND field, copy it into their own TCMD_ROUTE object, send it
 * to the device port and then wait. The transmit commands patch six parameter values into fixed
 * templates and add a 16-bit XOR checksum. MeasurePower loops meter readings until the measurement
 * process reports done.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using ZendaZa;
using testcommandsharp;


namespace BriveDor
{
      public class QualcommWlanRadiatedTxOpenLoopTCMDRoute : RadiatedTx
    {
          /// <summary>
          /// Declaration order matters: buildFTMcommand walks these in enum order, so the Nth
          /// member's value is placed in front of template string N+3, with Frequency before index
          /// 3 and Output_Power before index 8. Reordering members moves values to different
          /// positions in the command.
          /// </summary>
          private enum TxRxParams
          {
              Frequency,
              Mode,
              Rate,
              Packet_Size,
              Path,
              Output_Power,
          }

        protected QualcommWlanRadiatedTxOpenLoopTCMDRouteParameters parameters;
        private string TAG { get { return this.GetType().FullName; } }
        protected TCMD_ROUTE enableWLANcmd = new TCMD_ROUTE();
        protected TCMD_ROUTE sendTxWLANcmd = new TCMD_ROUTE();
        protected TCMD_ROUTE stopTxWLANcmd = new TCMD_ROUTE();
        protected WLAN disableWLANcmd = new WLAN();
        /// <summary>
        /// Scratch output of both buildFTMcommand overloads, and each call overwrites it. A
        /// command's FTM_Command must therefore be set right after its own build call, before any
        /// other build runs.
        /// </summary>
        private string FTM_COMMAND = "";

        public QualcommWlanRadiatedTxOpenLoopTCMDRoute(QualcommWlanRadiatedTxOpenLoopTCMDRouteParameters inputParameters)
            : base(inputParameters)
        {
            Moto.Log.Info("WLAN TCMD_ROUTE Radiated TX Constructor", "Building test object");
            this.parameters = inputParameters;
        }

        public override void InitRfAnalyzer()
        {
            string error = String.Empty;

            Moto.Log.Info("WLAN", "Setting up the RF analyzer to power meter...");
            PowerMeter.PowerMeterSetSignalType(SignalType.WLAN.ToString());

            //load wifi cal factor for current band and channel
            double calFactor = double.MinValue;
            // Loads the uplink factor for this band and channel. If the cal table has no entry,
            // loadRfCorrections first stores a -30 default and then reads it back.
            LoadCalFactorForCurrentChannel(ZendaZa.SignalType.WLAN, parameters.WlanBand.ToString(), parameters.WlanChannel.ToString(), ZendaZa.RfDirection.Uplink, ref calFactor);            
            PowerMeter.PowerMeterSetBandAndCalFactor(parameters.WlanBand.ToString(), parameters.WlanChannel.ToString(), ZendaZa.RfDirection.Uplink, calFactor);

            // Only bands whose enum name contains "WLAN_80211" are accepted; anything else throws
            // InvalidParameterValue.
            if (!parameters.WlanBand.ToString().Contains("WLAN_80211"))
            {
                throw new TestApplicationException(TestAppErrorCode.InvalidParameterValue,
                    parameters.WlanBand + " is an invalid band for WLAN testing", TraceEventType.Error);
            }

            double freq_Hz = Pritatro.DraleBex.Conversions.Conversion.ChannelToFrequency(
                ZendaZa.SignalType.WLAN.ToString(), parameters.WlanBand.ToString(),
            this.parameters.WlanChannel, ZendaZa.RfDirection.Uplink, out error);

            // ChannelToFrequency reports failure through the out string rather than an exception,
            // so a non-empty message is turned into a thrown error here.
            if (!String.IsNullOrEmpty(error))
            {
                throw new TestApplicationException(TestAppErrorCode.InvalidParameterValue,
                    error, TraceEventType.Error);
            }

            Moto.Log.Info("WLAN", "Setting up freq and the expected power to power meter)...");
            PowerMeter.PowerMeterSetFrequency(freq_Hz);
            // The expected level is the requested OutputPower, the same value TxOn encodes,
            // doubled, into its command.
            PowerMeter.PowerMeterSetExpectedPower((double)this.parameters.OutputPower);
        }//end of InitRfAnalyzer

        /// <summary>
        /// Passes an empty path and the channel converted to int. Convert.ToInt32 throws
        /// FormatException on non-numeric channel text.
        /// </summary>
        private void LoadCalFactorForCurrentChannel(ZendaZa.SignalType signalType, string band, string channel, RfDirection rfDirection, ref double factor)
        {
            //factor for RF
            factor = loadRfCorrections(signalType.ToString(), band, "", rfDirection, Convert.ToInt32(channel));
            Moto.Log.Info(TAG, "Loaded cal factor :" + factor);
        }

        /// <summary>
        /// Reads the cal entries for model, technology, band, direction and channel. The first
        /// lookup only tests presence: if it throws, a default entry is written. In either case the
        /// table is queried again, and that second result is the one used.
        /// </summary>
        private double loadRfCorrections(string technology, string band,string rfPath, RfDirection rfDirection, int channel)
        {
            List<string> calFactors = new List<string>();
            try
            {
                calFactors = rfCalTable.GetAllCalFactorForSpecifiedTechAndBandAndChannel(strModel,
                    technology.ToString(), band, (ZendaZa.RfDirection)Enum.Parse(typeof(ZendaZa.RfDirection), rfDirection.ToString()),
                    channel.ToString());
            }
            catch (Exception ex)
            {
                // Both defaults are -30; only the one matching rfDirection is stored by the
                // builder.
                double defaultTxCalFactor = -30d;
                double defaultRxCalFactor = -30d;

                Moto.Log.Error(TAG, ex.Message);
                Moto.Log.Info(TAG, "No cal factor available in cal file, build default cal factor to set up connection. " + "defaultTxCalFactor:" + defaultTxCalFactor + ",defaultRxCalFactor:" + defaultRxCalFactor);

                BuildInitCalFactorForCurrentChannelAndSaveToCalFile(strModel, technology, band, channel, rfDirection,
                    defaultTxCalFactor, defaultRxCalFactor);
            }
            calFactors.Clear();
            calFactors = rfCalTable.GetAllCalFactorForSpecifiedTechAndBandAndChannel(strModel,
                technology.ToString(), band, (ZendaZa.RfDirection)Enum.Parse(typeof(ZendaZa.RfDirection), rfDirection.ToString()),
                channel.ToString());
            foreach (var item in calFactors)
            {
                Moto.Log.Info(TAG, "Loaded cal factors from cal table for " + band + " " + channel + " is " + item);
            }
            // The factor is the second comma-separated field of the first returned entry. Later
            // entries are only logged, and an empty list makes this index throw
            // ArgumentOutOfRangeException.
            double factor = Convert.ToDouble(calFactors[0].Split(',')[1]);
            Moto.Log.Info(TAG, "First loaded cal factor is " + factor);
            return factor;
        }

        /// <summary>
        /// Appends one record "model,band,direction,channel,factor" with the factor at two
        /// decimals, so -30 becomes "-30.00", and logs the same text under RF_CAL. Downlink records
        /// take the Rx default and Uplink records the Tx default; any other direction writes
        /// nothing.
        /// </summary>
        private void BuildInitCalFactorForCurrentChannelAndSaveToCalFile(string strModel, string technology, string band, int channel, RfDirection rfDirection,
                        double defaultTxCalFactor, double defaultRxCalFactor)
        {
            Moto.Log.Info(TAG, "In method " + System.Reflection.MethodBase.GetCurrentMethod().Name);
            if (rfDirection == RfDirection.Downlink)
            {
                testapplication.Testapplication.Logger.LogMessage(logEquipName,
                        "RF_CAL",
                        strModel + ","
                        + band + ","
                        + rfDirection.ToString() + ","
                        + channel + "," + String.Format("{0:0.00}", defaultRxCalFactor),
                        System.Diagnostics.TraceEventType.Information);

                rfCalTable.StoreCalFactor(strModel + ","
                        + band + ","
                        + rfDirection.ToString() + ","
                        + channel + "," + String.Format("{0:0.00}", defaultRxCalFactor));
            }
            else if (rfDirection == RfDirection.Uplink)
            {
                testapplication.Testapplication.Logger.LogMessage(logEquipName,
                        "RF_CAL",
                        strModel + ","
                        + band + ",Uplink,"
                        + channel + "," + String.Format("{0:0.00}", defaultTxCalFactor),
                        System.Diagnostics.TraceEventType.Information);

                rfCalTable.StoreCalFactor(strModel + ","
                        + band + ",Uplink,"
                        + channel + "," + String.Format("{0:0.00}", defaultTxCalFactor));
            }
            Moto.Log.Info(TAG, "End method " + System.Reflection.MethodBase.GetCurrentMethod().Name);
        }


        public override double MeasurePower()
        {
            Moto.Log.Info("WLAN", "Starting the WLAN Tx power measurement...");

            double rxPowerDbm = double.NaN;

            // A new MeasureProcess is built on each call from the caller's MeasureProcessTxPower
            // settings.
            MeasureProcessing.MeasureProcess measureProcess = new MeasureProcessing.MeasureProcess(parameters.MeasureProcessTxPower);

            // The loop has no exit of its own: it ends only when the process reports
            // MeasurementDone, so the process settings govern how long it runs.
            do
            {
                rxPowerDbm=PowerMeter.PowerMeterMeasureChannelPower();
                measureProcess.ProcessNextReading(rxPowerDbm);

            } while (!measureProcess.MeasurementDone);
            // The returned value is the process's FinalMeasurement, not the last raw reading.
            rxPowerDbm = measureProcess.FinalMeasurement;
            
            // An unstable result throws instead of returning, so callers never receive a value the
            // process flagged.
            if (measureProcess.ReadingsUnstable)
            {
                throw new TestApplicationException(TestAppErrorCode.PowerMeasurementIsUnstable, "Power measurement is unstable", TraceEventType.Error);
            }

            Moto.Log.Info("WLAN", "WLAN Tx power measurement completed.");
            return rxPowerDbm;
        }//end of Measure

        public override void EnableModule()
        {
            // The 84-byte command starts as 168 '0' characters. The 18 columns of the table below
            // are then applied: row 0 holds each byte value and row 1 its byte offset. noOfData
            // must not exceed the column count.
            int datalength=84;
            int noOfData=18;

            string[,] ftmDataStrings = { 
                                   {"4B","0B","16","54","01","05","01","28","24","FD","08","02","03","04","01","03","F8","02"}, //Data values
                                   {"0","1","2","6","10","16","20","28","32","33","44","48","56","64","68","72","80","81"},     //Byte Positions
                                   };

            buildFTMcommand(datalength,noOfData,ftmDataStrings);

            enableWLANcmd.TCMD_ROUTEAction = TCMD_ROUTE.Action.Run;
            enableWLANcmd.FTM_Command = FTM_COMMAND;

            enableWLANcmd.Build();

            testapplication.Testapplication.Logger.LogMessage(logEquipName, "WLAN TCMD_ROUTE Radiated Enable Module", 
                                                                "Sending Enabling Command",TraceEventType.Information);
            enableWLANcmd.Execute(devicePortNumber, deviceInterfaceType);
            enableWLANcmd.Execute(devicePortNumber, deviceInterfaceType);
            testapplication.Testapplication.Logger.LogMessage(logEquipName, "WLAN TCMD_ROUTE Radiated Enable Module",
                                                                "WLAN Module has enabled", TraceEventType.Information);
            // Delay 1000ms for the WLAN module to come up
            System.Threading.Thread.Sleep(1000);
        }//end of EnableModule
       

        public override void DisableModule()
        {
        }//end of DisableModule


        public override void TxOn()
        {
             // The nine strings form a template for buildFTMcommand. String 0 becomes a prefix,
             // strings 1 and 2 are copied as is, and one parameter value is inserted before each
             // of strings 3 to 8, followed by a checksum written into the body.
             List<String> ftmCommandParameters = new List<String>();

            //Create Tx parameters
            ftmCommandParameters.Add("4B0B1600000024010000010000000000");
            ftmCommandParameters.Add("050000000100000000000000F80000000000");
            ftmCommandParameters.Add("00000000000000000000010000000F000000000000000300000000000000");
            ftmCommandParameters.Add("00004400000003000000000000000000000046000000010000005055555555050000470000000100000020222222220200004800000001000000FFFFFFFFFFFF0000420000000300000000000000180000003C0000000300000000000000");
            ftmCommandParameters.Add("00000001000000030000000000000003000000370000000300000000000000010000004E00000002000000");
            ftmCommandParameters.Add("000000000000005E00000002000000");
            ftmCommandParameters.Add("0000000000003D0000000300000000000000");
            ftmCommandParameters.Add("0000006E0000000300000000000000010000005600000002000000");
            ftmCommandParameters.Add("0000000000000092000000020000000000000000000000");

            buildFTMcommand(ftmCommandParameters);
            
            sendTxWLANcmd.TCMD_ROUTEAction = TCMD_ROUTE.Action.Run;
            sendTxWLANcmd.FTM_Command = FTM_COMMAND;

            sendTxWLANcmd.Build();

            testapplication.Testapplication.Logger.LogMessage(logEquipName, "WLAN TCMD_ROUTE Radiated TX On",
                                                                "Start TX command is being sent + ",TraceEventType.Information);
            sendTxWLANcmd.Execute(devicePortNumber, deviceInterfaceType);
            testapplication.Testapplication.Logger.LogMessage(logEquipName, "WLAN TCMD_ROUTE Radiated TX On", "TX has been started + ",TraceEventType.Information);
            // Delay 500ms for WLAN TCMD_ROUTE to start the transmit
            System.Threading.Thread.Sleep(500);

        }//end of TxOn

        public override void TxOff()
        {
            // Built the same way as TxOn from a different template, with the current parameters
            // patched in at the same slots.
            List<String> ftmCommandParameters = new List<String>();

            //Create Tx parameters
            ftmCommandParameters.Add("4B0B1600000024010000010000000000");
            ftmCommandParameters.Add("050000000100000000000000F80000000000");
            ftmCommandParameters.Add("00000000000000000000010000000F000000000000000300000000000000");
            ftmCommandParameters.Add("000046000000010000005055555555050000470000000100000020222222220200004800000001000000FFFFFFFFFFFF0000420000000300000000000000180000003C0000000300000000000000");
            ftmCommandParameters.Add("0000000100000003000000000000000000000039000000030000000000000004000000370000000300000000000000010000004E00000002000000");
            ftmCommandParameters.Add("000000000000005E00000002000000");
            ftmCommandParameters.Add("0000000000003D0000000300000000000000");
            ftmCommandParameters.Add("0000006E0000000300000000000000010000005600000002000000");
            ftmCommandParameters.Add("FF00000000000092000000020000000000000000000000");

            buildFTMcommand(ftmCommandParameters);

            stopTxWLANcmd.TCMD_ROUTEAction = TCMD_ROUTE.Action.Run;
            stopTxWLANcmd.FTM_Command = FTM_COMMAND;

            stopTxWLANcmd.Build();

            testapplication.Testapplication.Logger.LogMessage(logEquipName, "WLAN TCMD_ROUTE Radiated TX Off", 
            "Tx Off command is being sent", TraceEventType.Information);
            stopTxWLANcmd.Execute(devicePortNumber, deviceInterfaceType);
            testapplication.Testapplication.Logger.LogMessage(logEquipName, "WLAN TCMD_ROUTE Radiated TX Off", 
                "Tx has been turned off", System.Diagnostics.TraceEventType.Information);

            // Delay 500ms for WLAN TCMD_ROUTE to stop the transmit
            System.Threading.Thread.Sleep(500);
        }//end of TxOff


        /// <summary>
        /// Places each row 0 value at its row 1 byte offset in a zero-filled string of dataLength
        /// bytes, two hex characters per byte. For example, with dataLength 84, "05" at offset 16
        /// replaces characters 32 and 33. A value longer than two characters lengthens the string,
        /// and an offset at or past dataLength throws.
        /// </summary>
        private void buildFTMcommand(int dataLength, int noOfDataBytes, string[,] ftmDataStrings)
        {
            string ftmCommand = new string('0', dataLength * 2);

            for (int ii = 0; ii < noOfDataBytes; ii++)
            {
                string dataHex = ftmDataStrings[0, ii];
                int insertPosition = Convert.ToInt32(ftmDataStrings[1, ii]);
                ftmCommand = ftmCommand.Remove(insertPosition * 2, 2).Insert(insertPosition * 2, dataHex);
            }

            this.FTM_COMMAND = (String.Copy(ftmCommand));
        }

        /// <summary>
        /// Converts the six parameters to hex text in TxRxParams order, splices them into the
        /// template, checksums the body and prepends the first template string.
        /// </summary>
        private void buildFTMcommand(List<String> ftmCommandStrings)
        {
            List<String> ftmDataList = new List<String>();

            foreach (TxRxParams txRxParam in Enum.GetValues(typeof(TxRxParams)))
            {
                string stringValue = "";
                switch (txRxParam)
                {
                    case TxRxParams.Frequency:
                        string freq_errorMsg = string.Empty;
                        UInt16 freq_uint16 = Convert.ToUInt16(Pritatro.DraleBex.Conversions.Conversion.ChannelToFrequency(
                                                ZendaZa.SignalType.WLAN.ToString(),
                                                parameters.WlanBand.ToString(),
                                                this.parameters.WlanChannel,
                                                ZendaZa.RfDirection.Uplink, out freq_errorMsg));
                                                    
                        if (!String.IsNullOrEmpty(freq_errorMsg))
                        {
                            throw new TestApplicationException(TestAppErrorCode.InvalidParameterValue,
                                freq_errorMsg, TraceEventType.Error);
                        }
                        // Swaps the two bytes of the 16-bit value, so 0x1234 becomes "3412".
                        // Convert.ToUInt16 rounds the double and throws OverflowException above
                        // 65535.
                        stringValue = (freq_uint16.ToString("X4").Substring(2, 2)) + (freq_uint16.ToString("X4").Substring(0, 2));
                        break;
                    case TxRxParams.Mode:
                        stringValue = ((int)this.parameters.modeOfTx).ToString("X2");
                        break;
                    case TxRxParams.Rate:
                        stringValue = parameters.DataRate.ToString("X2");
                        break;
                    case TxRxParams.Packet_Size:
                        // Same byte swap as the frequency: 1500 is 0x05DC and becomes "DC05".
                        stringValue = (parameters.packetSize.ToString("X4").Substring(2, 2)) + (parameters.packetSize.ToString("X4").Substring(0, 2));
                        break;
                    case TxRxParams.Path:
                        stringValue = ((int)this.parameters.Path).ToString("X2");
                        break;
                    case TxRxParams.Output_Power:
                        // Doubled before encoding, so 15 becomes 30, hex "1E". A doubled value
                        // above 255 produces three digits and lengthens the command.
                        stringValue = (parameters.OutputPower * 2).ToString("X2");
                        break;
                }//end of switch

                ftmDataList.Add(stringValue);

            }//end of foreach

            string modifiedFtmCommand = "";
            // Starts at 1 because string 0 is added only after the checksum and so is never
            // covered by it. From index 3 on, ftmDataList[ii - 3] precedes each string, so nine
            // strings use exactly the six values.
            for (int ii = 1; ii < ftmCommandStrings.Count; ii++)
            {
                if (ii < 3)
                {
                    modifiedFtmCommand = modifiedFtmCommand + ftmCommandStrings[ii];
                }
                else
                {
                    modifiedFtmCommand = modifiedFtmCommand + ftmDataList[ii - 3] + ftmCommandStrings[ii];
                }
            }

            // The checksum is computed over the body while the template's own bytes still occupy
            // the checksum position.
            string calculatedCheckSum = calculateCheckSum(modifiedFtmCommand);

            // Overwrites 4 hex characters at character 32 of the body, that is body bytes 16 and
            // 17, with the checksum. The body must be at least 36 characters long.
            modifiedFtmCommand = modifiedFtmCommand.Remove(32, 4).Insert(32, calculatedCheckSum);
            modifiedFtmCommand = ftmCommandStrings[0] + modifiedFtmCommand;

            this.FTM_COMMAND = (String.Copy(modifiedFtmCommand));
        }

        /// <summary>
        /// XORs the message as big-endian 16-bit words, inverts all bits and returns four uppercase
        /// hex digits. For example, "00010002" gives 0x0001 ^ 0x0002 = 0x0003, which inverts to
        /// "FFFC". The message must hold an even number of bytes, since each pass reads two.
        /// </summary>
        private string calculateCheckSum(string msg)
        {
            UInt16 temp;
            UInt16 csum = 0;
            UInt16 i = 0;
            int len = (msg.Length) / 2;
            List<byte> ascNum = new List<byte>(len);

            for (int ii = 0; ii < msg.Length; ii += 2)
            {
                ascNum.Add(Convert.ToByte(msg.Substring(ii, 2), 16));
            }

            while (len > 0)
            {
                temp = Convert.ToUInt16((ascNum[i] << 8) | (ascNum[i + 1]));
                csum = Convert.ToUInt16(csum ^ temp);
                temp <<= 16;
                i += 2;
                len -= 2;
            }
            return (csum ^ 65535).ToString("X4");
        }

    }
}
