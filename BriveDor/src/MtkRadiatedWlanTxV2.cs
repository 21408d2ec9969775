/*
 * Runs a radiated WLAN transmit test: the device is driven through the MTK META driver and a power
 * meter measures what it radiates. InitRfAnalyzer loads the uplink cal factor for the selected
 * band and channel, writing a default first if none exists, then tunes the meter. EnableModule
 * opens the device's WLAN and puts it in test mode, and TxOn sets channel, rate, bandwidth and
 * mode before starting packet transmission. MeasurePower reads the meter until the measurement
 * processor settles, and TxOff and DisableModule stop it again. Every driver call goes through the
 * shared static handle MtkMetaDrivers.m_hMeta, and most are retried once before a
 * TestApplicationException is thrown.
 */
using System;
using System.Collections.Generic;
using ZendaZa;
using System.Threading;
using Pritatro.DraleBex.Conversions;
using Pritatro.NexTestEquipment.TestSet;
using System.Windows.Forms.DataVisualization.Charting;
using MeasureProcessing;
namespace BriveDor
{
    /// <summary>
    /// Specialises RadiatedTx for MTK WLAN hardware, taking its settings from the Mtk* properties
    /// of the parameter object.
    /// </summary>
    public class MtkRadiatedWlanTxV2 : RadiatedTx
    {
        /// <summary>
        /// Kept as the derived parameter type so the Mtk-specific properties can be read without
        /// casting the base class's copy.
        /// </summary>
        protected MtkRadiatedWlanTxV2Parameters parameters;
        protected bool TestSetInitiated;

        /// <summary>
        /// The same parameter object is handed to the base constructor and stored here, so both see
        /// the same settings.
        /// </summary>
        public MtkRadiatedWlanTxV2(MtkRadiatedWlanTxV2Parameters inputParameters)
            : base(inputParameters)
        {
            this.parameters = inputParameters;
            TestSetInitiated = false;
        }
        /// <summary>
        /// Prepares the power meter for a continuous-wave WLAN uplink measurement on the selected
        /// band and channel; a bad band or channel throws TestApplicationException with
        /// InvalidParameterValue.
        /// </summary>
        public override void InitRfAnalyzer()
        {
            string errMessage = String.Empty;
            testapplication.Testapplication.Logger.LogMessage(logEquipName, "WLAN CW Radiated Init RF Analyzer", "Initializing RF Analyzer", System.Diagnostics.TraceEventType.Information);
            this.PowerMeter.PowerMeterSetSignalType(ZendaZa.SignalType.WLAN.ToString());
            // Only a placeholder; LoadCalFactorForCurrentChannel always overwrites it through the
            // ref parameter or throws.
            double calFactor = Double.MinValue;
            // The cal table lookup runs before the band check below, so an unsupported band can
            // still trigger a lookup and, if that fails, a default cal record written for it.
            LoadCalFactorForCurrentChannel(ZendaZa.SignalType.WLAN, parameters.MtkSelectedBand.ToString(), parameters.MtkSelectedChannel.ToString(), ZendaZa.RfDirection.Uplink, ref calFactor);
            this.PowerMeter.PowerMeterSetBandAndCalFactor(parameters.MtkSelectedBand.ToString(), parameters.MtkSelectedChannel.ToString(), ZendaZa.RfDirection.Uplink, calFactor);

            // Matches on the enum name's text; this is stricter than the parameter validation,
            // which accepts any band name containing "WLAN".
            if (!parameters.MtkSelectedBand.ToString().Contains("WLAN_80211"))
            {
                throw new TestApplicationException(TestAppErrorCode.InvalidParameterValue, parameters.MtkSelectedBand + " is an invalid band for WLAN testing", System.Diagnostics.TraceEventType.Error);
            }
              
            // The conversion reports failure through errMessage rather than by throwing, so the
            // string check below is what stops a bad channel.
            double frequencyInMHz = Pritatro.DraleBex.Conversions.Conversion.ChannelToFrequency(ZendaZa.SignalType.WLAN.ToString(), parameters.MtkSelectedBand.ToString(), parameters.MtkSelectedChannel, ZendaZa.RfDirection.Uplink, out errMessage);
            if (!String.IsNullOrEmpty(errMessage))
                throw new TestApplicationException(TestAppErrorCode.InvalidParameterValue, errMessage, System.Diagnostics.TraceEventType.Error);

            // The configured offset is added to the channel frequency, e.g. a 2412 MHz channel
            // with the default offset of -30 tunes the meter to 2382 MHz.
            this.PowerMeter.PowerMeterSetFrequency(frequencyInMHz + parameters.MtkWlanOffset);
            // The meter's expected level comes from the high limit of the measured-power spec.
            this.PowerMeter.PowerMeterSetExpectedPower(parameters.MeasuredPower.HighLimit);
            this.PowerMeter.PowerMeterSetMeasurementCoordination(ZendaZa.MeasurementCoordinationType.Asynchronous.ToString());
            this.PowerMeter.PowerMeterSetModulation(ZendaZa.Modulation.CW.ToString());
            this.PowerMeter.PowerMeterSetSignalBurstingState(ZendaZa.SignalBurstingStateType.Off.ToString());
        }

        /// <summary>
        /// Turns the channel back into an int and reads its cal factor with an empty RF path; the
        /// result comes back through factor.
        /// </summary>
        private void LoadCalFactorForCurrentChannel(ZendaZa.SignalType signalType, string band, string channel, ZendaZa.RfDirection rfDirection, ref double factor)
        {
            factor = this.loadRfCorrections(signalType.ToString(), band, "", rfDirection, Convert.ToInt32(channel));
            Moto.Log.Info(TAG, "Loaded cal factor :" + factor);
        }

        /// <summary>
        /// Returns the first cal factor stored for the model, technology, band, direction and
        /// channel. If the first lookup throws, a default record is written and the lookup is run
        /// again. That second lookup sits outside the try, so any failure there reaches the caller.
        /// </summary>
        private double loadRfCorrections(string technology, string band, string rfPath, ZendaZa.RfDirection rfDirection, int channel)
        {
            List<string> calFactors = new List<string>();
            try
            {
                calFactors = rfCalTable.GetAllCalFactorForSpecifiedTechAndBandAndChannel(
                    strModel, technology.ToString(), band, (ZendaZa.RfDirection)Enum.Parse(typeof(ZendaZa.RfDirection), rfDirection.ToString()), channel.ToString(), null);
            }
            catch (Exception ex)
            {
                // Both defaults are the same, and only the one matching rfDirection is stored.
                double defaultTxCalFactor = -30.0;
                double defaultRxCalFactor = -30.0;
                Moto.Log.Error(TAG, ex.Message);
                Moto.Log.Info(TAG, "No cal factor available in cal file, build default cal factor to set up connection. defaultTxCalFactor:" + defaultTxCalFactor + 
                    ",defaultRxCalFactor:" + defaultRxCalFactor);
                // Seeding the cal file here is what lets the repeated lookup below find an entry.
                this.BuildInitCalFactorForCurrentChannelAndSaveToCalFile(strModel, technology, band, channel, rfDirection, defaultTxCalFactor, defaultRxCalFactor);
            }
            calFactors.Clear();
            calFactors = rfCalTable.GetAllCalFactorForSpecifiedTechAndBandAndChannel(strModel, technology.ToString(), band,
                   (ZendaZa.RfDirection)Enum.Parse(typeof(ZendaZa.RfDirection), rfDirection.ToString()), channel.ToString(), null);

            foreach (string tempFactor in calFactors)
            {
                Moto.Log.Info(TAG, "Loaded cal factors from cal table for " + band + " " + channel + " is " + tempFactor);
            }
            // Uses only the first entry's second comma-separated field, e.g. an entry "a,-30.00"
            // gives -30.0. An empty list throws ArgumentOutOfRangeException, and an entry with no
            // comma throws IndexOutOfRangeException.
            double factor = Convert.ToDouble(calFactors[0].Split(',')[1]);
            Moto.Log.Info(TAG, "First loaded cal factor is " + factor);

            return factor;
        }

        /// <summary>
        /// Writes one default cal record for a channel, logging it under "RF_CAL" and then storing
        /// it. The record has the form model,band,direction,channel,factor, with the factor at two
        /// decimals (e.g. -30.0 becomes "-30.00"). Downlink stores the Rx default and Uplink the Tx
        /// default; any other direction stores nothing.
        /// </summary>
        private void BuildInitCalFactorForCurrentChannelAndSaveToCalFile(string strModel, string technology, string band, int channel, ZendaZa.RfDirection rfDirection, double defaultTxCalFactor, double defaultRxCalFactor)
        {
            Moto.Log.Info(TAG, "In method " + System.Reflection.MethodInfo.GetCurrentMethod().Name);

            if (rfDirection == ZendaZa.RfDirection.Downlink)
            {
                testapplication.Testapplication.Logger.LogMessage(logEquipName, "RF_CAL", strModel + "," + band + "," + rfDirection.ToString() + "," + channel + "," + string.Format("{0:0.00}", defaultRxCalFactor), System.Diagnostics.TraceEventType.Information);
                rfCalTable.StoreCalFactor(strModel + "," + band + "," + rfDirection.ToString() + "," + channel + "," + string.Format("{0:0.00}", defaultRxCalFactor));
            }
            else if (rfDirection == ZendaZa.RfDirection.Uplink)
            {
                testapplication.Testapplication.Logger.LogMessage(logEquipName, "RF_CAL", strModel + "," + band + "," + "Uplink"+ "," + channel + "," + string.Format("{0:0.00}", defaultTxCalFactor), System.Diagnostics.TraceEventType.Information);
                rfCalTable.StoreCalFactor(strModel + "," + band + "," + "Uplink" + "," + channel + "," + string.Format("{0:0.00}", defaultTxCalFactor));
            }

            Moto.Log.Info(TAG, "End method " + System.Reflection.MethodInfo.GetCurrentMethod().Name);
        }
        #region "Test Methods"

        /// <summary>
        /// Takes meter readings until the measurement processor, configured from
        /// MeasureProcessTxPower, reports it is done. It then returns the processor's final value,
        /// not the last raw reading.
        /// </summary>
        public override double MeasurePower()
        {            
            double measuredPwr = double.NaN;            
            MeasureProcessing.MeasureProcess measProcessor = new MeasureProcessing.MeasureProcess(parameters.MeasureProcessTxPower);
            testapplication.Testapplication.Logger.LogMessage(logEquipName, "WLAN CW Radiated Measure Power", "Beginning power measurements", System.Diagnostics.TraceEventType.Information);
            // A do-while loop, so at least one reading is always taken, whatever the processor's
            // settings.
            do
			{
                measuredPwr = this.PowerMeter.PowerMeterMeasureChannelPower();				
                measProcessor.ProcessNextReading(measuredPwr);  
			} while (!measProcessor.MeasurementDone);

            measuredPwr = measProcessor.FinalMeasurement;

            // Instability is checked only after the loop ends, and it throws rather than returning
            // the final value.
            if (measProcessor.ReadingsUnstable)
                throw new TestApplicationException(TestAppErrorCode.PowerMeasurementIsUnstable, "Power measurement is unstable", System.Diagnostics.TraceEventType.Error);
           
            return measuredPwr;
        }
       
        /// <summary>
        /// Opens WLAN on the device, reads the chip identifier and, for two chip values only,
        /// writes two bytes into WLAN NVRAM. It then queries the configuration source, enters test
        /// mode and selects antenna 0, pausing 50 ms before test mode and again at the end.
        /// </summary>
        public override void EnableModule()
        {
            CSharpMtkMeta.MtkMetaDriver.META_RESULT result = CSharpMtkMeta.MtkMetaDriver.META_RESULT.META_SUCCESS;

            ulong ChipID = 0;
            UInt32 dwAddr = 0;
            ulong ChipID_MSB = 0;
            CSharpMtkMeta.MtkMetaDriver.NVRAM_ACCESS_STRUCT nvitem = new CSharpMtkMeta.MtkMetaDriver.NVRAM_ACCESS_STRUCT();
            CSharpMtkMeta.MtkMetaDriver.ENUM_CFG_SRC_TYPE_T cfg_source = CSharpMtkMeta.MtkMetaDriver.ENUM_CFG_SRC_TYPE_T.CFG_SRC_TYPE_EEPROM;

            testapplication.Testapplication.Logger.LogMessage(logEquipName, "Switch to WLAN test mode", "WLAN test mode", System.Diagnostics.TraceEventType.Information);

            // Opens WLAN, then asks for the chip version; the result of the chip-version call
            // decides whether setup continues.
            result = CSharpMtkMeta.MtkMetaDriver.SP_META_WIFI_OPEN_r(Testapplication_NSFT.MtkMetaDrivers.m_hMeta, 15000);
            result = CSharpMtkMeta.MtkMetaDriver.SP_META_WiFi_GetChipVersion_r(Testapplication_NSFT.MtkMetaDrivers.m_hMeta, 18000, ref ChipID);

            if (result != CSharpMtkMeta.MtkMetaDriver.META_RESULT.META_SUCCESS)
            {
                throw new TestApplicationException(TestAppErrorCode.Mtk_RF_Setup_Error, String.Format("Error Get wlan chip version test mode: {0}", result), System.Diagnostics.TraceEventType.Error);
            }

            // Reads the 32-bit register at address 0 (dwAddr) into ChipID_MSB, with one retry
            // before throwing.
            result = CSharpMtkMeta.MtkMetaDriver.SP_META_WiFi_readMCR32_r(Testapplication_NSFT.MtkMetaDrivers.m_hMeta, 1200, dwAddr, ref ChipID_MSB);
            if (result != CSharpMtkMeta.MtkMetaDriver.META_RESULT.META_SUCCESS)
            {
                result = CSharpMtkMeta.MtkMetaDriver.SP_META_WiFi_readMCR32_r(Testapplication_NSFT.MtkMetaDrivers.m_hMeta, 1200, dwAddr, ref ChipID_MSB);
                if (result != CSharpMtkMeta.MtkMetaDriver.META_RESULT.META_SUCCESS)
                {
                    throw new TestApplicationException(TestAppErrorCode.Mtk_RF_Setup_Error, String.Format("Error Get wlan chip version test mode: {0}", result), System.Diagnostics.TraceEventType.Error);
                }
            }       
            
            // Keeps the low 16 bits, e.g. 0x12346630 & 0xFFFF gives 0x6630, which takes the NVRAM
            // branch.
            ulong ChipID_LSB = ChipID_MSB & 0xFFFF;
            if (0x6620 == ChipID_LSB || 0x6630 == ChipID_LSB)
            {
                // The array is pinned so its address stays fixed while the native driver reads it.
                // The handle is freed as soon as the write returns, before its result is checked.
                System.Runtime.InteropServices.GCHandle nvdata = System.Runtime.InteropServices.GCHandle.Alloc(new byte[] { 0x66, 0x28 }, System.Runtime.InteropServices.GCHandleType.Pinned);
                nvitem.data = nvdata.AddrOfPinnedObject();
                nvitem.dataLen = 2;
                // The two bytes go to NVRAM offset 0x3C.
                nvitem.dataOffset = 0x3C;
                result = CSharpMtkMeta.MtkMetaDriver.SP_META_WiFi_WriteNVRAM_r(Testapplication_NSFT.MtkMetaDrivers.m_hMeta, 1200, ref nvitem);
                nvdata.Free();
                if (result != CSharpMtkMeta.MtkMetaDriver.META_RESULT.META_SUCCESS)
                {
                    throw new TestApplicationException(TestAppErrorCode.Mtk_RF_Setup_Error, String.Format("Error write wlan NV: {0}", result), System.Diagnostics.TraceEventType.Error);
                }
            }

            // cfg_source starts as EEPROM and is filled in by the driver; the query gets one
            // retry.
            result = CSharpMtkMeta.MtkMetaDriver.SP_META_WiFi_QueryConfig_r(Testapplication_NSFT.MtkMetaDrivers.m_hMeta, 5000, ref cfg_source);
            if (result != CSharpMtkMeta.MtkMetaDriver.META_RESULT.META_SUCCESS)
            {
                result = CSharpMtkMeta.MtkMetaDriver.SP_META_WiFi_QueryConfig_r(Testapplication_NSFT.MtkMetaDrivers.m_hMeta, 5000, ref cfg_source);
                if (result != CSharpMtkMeta.MtkMetaDriver.META_RESULT.META_SUCCESS)
                {
                    throw new TestApplicationException(TestAppErrorCode.Mtk_RF_Setup_Error, String.Format("Error wlan query config{0}", result), System.Diagnostics.TraceEventType.Error);
                }
            }
            Thread.Sleep(50);
            result = CSharpMtkMeta.MtkMetaDriver.SP_META_WiFi_setTestMode_r(Testapplication_NSFT.MtkMetaDrivers.m_hMeta, 5000);
            if (result != CSharpMtkMeta.MtkMetaDriver.META_RESULT.META_SUCCESS)
            {
                result = CSharpMtkMeta.MtkMetaDriver.SP_META_WiFi_setTestMode_r(Testapplication_NSFT.MtkMetaDrivers.m_hMeta, 5000);
                if (result != CSharpMtkMeta.MtkMetaDriver.META_RESULT.META_SUCCESS)
                {
                    throw new TestApplicationException(TestAppErrorCode.Mtk_RF_Setup_Error, String.Format("Error set wlan test mode: {0}", result), System.Diagnostics.TraceEventType.Error);
                }
            }
            // The antenna index is fixed at 0 here, whatever MtkAntenna is set to.
            result = CSharpMtkMeta.MtkMetaDriver.SP_META_WiFi_switchAntenna_r(Testapplication_NSFT.MtkMetaDrivers.m_hMeta, 5000, 0);
            if (result != CSharpMtkMeta.MtkMetaDriver.META_RESULT.META_SUCCESS)
            {
                result = CSharpMtkMeta.MtkMetaDriver.SP_META_WiFi_switchAntenna_r(Testapplication_NSFT.MtkMetaDrivers.m_hMeta, 5000, 0);
                if (result != CSharpMtkMeta.MtkMetaDriver.META_RESULT.META_SUCCESS)
                {
                    throw new TestApplicationException(TestAppErrorCode.Mtk_RF_Setup_Error, String.Format("Error set wifi antenna fail: {0}", result), System.Diagnostics.TraceEventType.Error);
                }
            }
            Thread.Sleep(50);

        }
        /// <summary>
        /// Closes WLAN only when the DisableModule parameter is Yes; a failed close is logged with
        /// the driver's error text and then thrown with error code -1.
        /// </summary>
        public override void DisableModule()
        {
            CSharpMtkMeta.MtkMetaDriver.META_RESULT result = CSharpMtkMeta.MtkMetaDriver.META_RESULT.META_SUCCESS;
            if (YesNoParameter.Yes == parameters.DisableModule)
            {
                result = CSharpMtkMeta.MtkMetaDriver.SP_META_WIFI_CLOSE_r(Testapplication_NSFT.MtkMetaDrivers.m_hMeta, 5000);
                if (result != CSharpMtkMeta.MtkMetaDriver.META_RESULT.META_SUCCESS)
                {
                    testapplication.Testapplication.Logger.LogMessage(logEquipName, "", "Close WIFI Failed, Result:" + CSharpMtkMeta.MtkMetaDriver.SP_META_GetErrorString(result), System.Diagnostics.TraceEventType.Information);
                    throw new TestApplicationException(-1, String.Format("Close WIFI Failed, Error: {0}", CSharpMtkMeta.MtkMetaDriver.SP_META_GetErrorString(result)), System.Diagnostics.TraceEventType.Error);
                }
                testapplication.Testapplication.Logger.LogMessage(logEquipName, "", "Close WLAN success.", System.Diagnostics.TraceEventType.Information);
            }
            // Logged after a skipped close and after a successful one; a failed close throws
            // before reaching it.
            testapplication.Testapplication.Logger.LogMessage(logEquipName, "", "Skip UnLoad WLAN Firmware.", System.Diagnostics.TraceEventType.Information);
        }
        /// <summary>
        /// Sets the radio up for transmission in order: channel, rate, extended bandwidth, guard
        /// interval, bandwidth, mode select 3, and finally packet transmission built from the rate
        /// and power-level parameters. Each step except the extended bandwidth call is retried
        /// once, then throws Mtk_RF_Setup_Error.
        /// </summary>
        public override void TxOn()
        {           
            CSharpMtkMeta.MtkMetaDriver.META_RESULT result = CSharpMtkMeta.MtkMetaDriver.META_RESULT.META_SUCCESS;
            // Placeholders, replaced straight away by MtkWlanRate and MtkPcl.
            int TxWlanRate = Int32.MinValue;
            int TxWlanPowerLevel = Int32.MinValue;
            string errMessage = string.Empty;
            
            TxWlanRate = parameters.MtkWlanRate;
            TxWlanPowerLevel = parameters.MtkPcl;
         
            double frequencyInMHz = Pritatro.DraleBex.Conversions.Conversion.ChannelToFrequency(ZendaZa.SignalType.WLAN.ToString(), parameters.MtkSelectedBand.ToString(), parameters.MtkSelectedChannel, ZendaZa.RfDirection.Uplink, out errMessage);

           // The driver takes the frequency times 1000 as an int, e.g. 2412 MHz is passed as
           // 2412000; the cast truncates any fractional part.
           result = CSharpMtkMeta.MtkMetaDriver.SP_META_WiFi_setChannel_r(Testapplication_NSFT.MtkMetaDrivers.m_hMeta, 1200, (int)(frequencyInMHz * 1000));
            if (result != CSharpMtkMeta.MtkMetaDriver.META_RESULT.META_SUCCESS)
            {
                result = CSharpMtkMeta.MtkMetaDriver.SP_META_WiFi_setChannel_r(Testapplication_NSFT.MtkMetaDrivers.m_hMeta, 1200, (int)(frequencyInMHz * 1000));
                if (result != CSharpMtkMeta.MtkMetaDriver.META_RESULT.META_SUCCESS)
                {
                    throw new TestApplicationException(TestAppErrorCode.Mtk_RF_Setup_Error, String.Format("MTK Select wlan channel fail {0}", result), System.Diagnostics.TraceEventType.Error);
                }
            }
            Thread.Sleep(50);   

            //TxRate
            ulong wlanRate = 0;

            // Maps MtkWlanRate to a driver rate code, e.g. 54 gives 11. Only 11, 54, 500 and 507
            // are mapped, and any other value falls back to code 3, the same as 11.
            if (TxWlanRate == 11)
            {
                wlanRate = Convert.ToUInt64(3);
            }
            else if (TxWlanRate == 54)
            {
                wlanRate = Convert.ToUInt64(11);
            }
            else if (TxWlanRate == 500)
            {
                wlanRate = Convert.ToUInt64(2147483648);
            }
            else if (TxWlanRate == 507)
            {
                wlanRate = Convert.ToUInt64(2147483655);
            }
            else
            {
                wlanRate =Convert.ToUInt64(3);
            }


            result = CSharpMtkMeta.MtkMetaDriver.SP_META_WiFi_setRate_r(Testapplication_NSFT.MtkMetaDrivers.m_hMeta, 1200, wlanRate);
            if (result != CSharpMtkMeta.MtkMetaDriver.META_RESULT.META_SUCCESS)
            {
                result = CSharpMtkMeta.MtkMetaDriver.SP_META_WiFi_setRate_r(Testapplication_NSFT.MtkMetaDrivers.m_hMeta, 1200, wlanRate);
                if (result != CSharpMtkMeta.MtkMetaDriver.META_RESULT.META_SUCCESS)
                {
                    throw new TestApplicationException(TestAppErrorCode.Mtk_RF_Setup_Error, String.Format("MTK Set wlan rate fail {0}", result), System.Diagnostics.TraceEventType.Error);
                }
            }

            Thread.Sleep(50);  

            // Extended bandwidth, guard interval and bandwidth are all set with zero arguments
            // before mode select.
            result = CSharpMtkMeta.MtkMetaDriver.SP_META_WiFi_setBandwidthEx_r(Testapplication_NSFT.MtkMetaDrivers.m_hMeta, 2000, 0, 0, 0);
            result = CSharpMtkMeta.MtkMetaDriver.SP_META_WiFi_setGuardinterval_r(Testapplication_NSFT.MtkMetaDrivers.m_hMeta, 1200, 0);
            if (result != CSharpMtkMeta.MtkMetaDriver.META_RESULT.META_SUCCESS)
            {
                result = CSharpMtkMeta.MtkMetaDriver.SP_META_WiFi_setGuardinterval_r(Testapplication_NSFT.MtkMetaDrivers.m_hMeta, 1200, 0);
                if (result != CSharpMtkMeta.MtkMetaDriver.META_RESULT.META_SUCCESS)
                {
                    throw new TestApplicationException(TestAppErrorCode.Mtk_RF_Setup_Error, String.Format("MTK Set wlan guardinterval fail {0}", result), System.Diagnostics.TraceEventType.Error);
                }
            }
            result = CSharpMtkMeta.MtkMetaDriver.SP_META_WiFi_setBandwidth_r(Testapplication_NSFT.MtkMetaDrivers.m_hMeta, 1200, 0);
            if (result != CSharpMtkMeta.MtkMetaDriver.META_RESULT.META_SUCCESS)
            {
                result = CSharpMtkMeta.MtkMetaDriver.SP_META_WiFi_setBandwidth_r(Testapplication_NSFT.MtkMetaDrivers.m_hMeta, 1200, 0);
                if (result != CSharpMtkMeta.MtkMetaDriver.META_RESULT.META_SUCCESS)
                {
                    throw new TestApplicationException(TestAppErrorCode.Mtk_RF_Setup_Error, String.Format("MTK Set wlan mix mode fail {0}", result), System.Diagnostics.TraceEventType.Error);
                }
            }
            result = CSharpMtkMeta.MtkMetaDriver.SP_META_WiFi_setModeSelect_r(Testapplication_NSFT.MtkMetaDrivers.m_hMeta, 1200, 3);
            if (result != CSharpMtkMeta.MtkMetaDriver.META_RESULT.META_SUCCESS)
            {
                result = CSharpMtkMeta.MtkMetaDriver.SP_META_WiFi_setModeSelect_r(Testapplication_NSFT.MtkMetaDrivers.m_hMeta, 1200, 3);
                if (result != CSharpMtkMeta.MtkMetaDriver.META_RESULT.META_SUCCESS)
                {
                    throw new TestApplicationException(TestAppErrorCode.Mtk_RF_Setup_Error, String.Format("MTK Set wlan mix mode fail {0}", result), System.Diagnostics.TraceEventType.Error);
                }
            }

            // Packet settings for the transmit call: a 1024 buffer, short preamble, pktCount 0,
            // pktInterval 50 and antenna 0.
            CSharpMtkMeta.MtkMetaDriver.WIFI_TX_PARAM_T Packet = new CSharpMtkMeta.MtkMetaDriver.WIFI_TX_PARAM_T();
            Packet.bufSize = 1024;
            Packet.bLongPreamble = 0;

            // The packet rate uses the same driver rate code that was mapped from MtkWlanRate.
            // Casting it to int wraps codes above Int32.MaxValue to a negative value.
            ulong rate = wlanRate;
            Packet.txRate = (int)rate;
            Packet.pktCount = 0;
            Packet.pktInterval = 50;
            // Gain control is switched on so that gainControl below takes effect.
            Packet.bGainControl = 1;
            // The driver gain is twice the configured power level, e.g. MtkPcl 15 gives
            // gainControl 30.
            Packet.gainControl = TxWlanPowerLevel * 2;
            Packet.txAntenna = 0;
            Thread.Sleep(50);  

            result = CSharpMtkMeta.MtkMetaDriver.SP_META_WiFi_setPacketTxEx_r(Testapplication_NSFT.MtkMetaDrivers.m_hMeta, 1200, ref Packet);
            if (result != CSharpMtkMeta.MtkMetaDriver.META_RESULT.META_SUCCESS)
            {
                result = CSharpMtkMeta.MtkMetaDriver.SP_META_WiFi_setPacketTxEx_r(Testapplication_NSFT.MtkMetaDrivers.m_hMeta, 1200, ref Packet);
                if (result != CSharpMtkMeta.MtkMetaDriver.META_RESULT.META_SUCCESS)
                {
                    throw new TestApplicationException(TestAppErrorCode.Mtk_RF_Setup_Error, String.Format("MTK Set wlan tx on fail {0}", result), System.Diagnostics.TraceEventType.Error);
                }
            }
            Thread.Sleep(50);  
        }
               
         /// <summary>
         /// Puts WLAN into standby to stop transmission; unlike the TxOn steps it is not retried,
         /// and a failure throws at once.
         /// </summary>
         public override void TxOff()
        {
            CSharpMtkMeta.MtkMetaDriver.META_RESULT result = CSharpMtkMeta.MtkMetaDriver.META_RESULT.META_SUCCESS;
 
            result = CSharpMtkMeta.MtkMetaDriver.SP_META_WiFi_setStandBy_r(Testapplication_NSFT.MtkMetaDrivers.m_hMeta, 1200);
            if (result != CSharpMtkMeta.MtkMetaDriver.META_RESULT.META_SUCCESS)
            {
              throw new TestApplicationException(TestAppErrorCode.Mtk_RF_Setup_Error, String.Format("Error turning WLAN off: {0}", result), System.Diagnostics.TraceEventType.Error);
            }
            testapplication.Testapplication.Logger.LogMessage(logEquipName, "", "WLAN Signal Stopped successfully.", System.Diagnostics.TraceEventType.Information);
        }

        /// <summary>
        /// The transmit path name this test reports is always "PRIMARY".
        /// </summary>
        public override string TxPathUutString() { return "PRIMARY"; }        

      #endregion
    }
}
