/*
 * Builds the settings for a band 40 LTE TDD non-signaling receiver sensitivity test on the high,
 * mid and low channels, with BLER as the only measurement switched on. The downlink level for the
 * BLER measurement is read under a name derived from the band, so Band has to be assigned before
 * that lookup. The rest of the method fills single-entry uplink arrays. It also sets up
 * measurement processes and fixed limit specs for TX power, ACLR, EVM, BLER and RSSI, and each
 * process sends its log output to the application logger.
 */
using ZendaZa;
using Pritatro.NexTestEquipment.TestSet;
using System;
using System.Threading;

namespace BriveDor
{
    public class NonSigLteBc40RxSensitivityRf : NonSigLteBc38RxSensitivityRf
    {
        #region Overrides
		/// <summary>
		/// Implementation of Template Methods from base class
		/// </summary>
		protected override void Lte_Set_Parameters(IDevice device)
		{
			// These are the same channel names and fallbacks as in the open-loop band 40 test, but
			// here the arrays list the channels high, mid, low.
			int lowDownlinkChannel     = GetDefault(device, "Lte_Bc40_Low_Channel_Downlink",  38700);   
			int lowUplinkChannel       = GetDefault(device, "Lte_Bc40_Low_Channel_Uplink",    38700);
			int midDownlinkChannel     = GetDefault(device, "Lte_Bc40_Mid_Channel_Downlink",  39150);   
			int midUplinkChannel       = GetDefault(device, "Lte_Bc40_Mid_Channel_Uplink",    39150);
			int highDownlinkChannel    = GetDefault(device, "Lte_Bc40_High_Channel_Downlink", 39600);   
			int highUplinkChannel      = GetDefault(device, "Lte_Bc40_High_Channel_Uplink",   39600);

			// Set parameters. 			
			parameters = new QualcommLteNonsignalingParameters();    

			//Band and channel parameters
			parameters.Band                                   = RfBand.LTE_BC40;
            parameters.Bler95PctConfidenceState               = OnOffState.Off;
            parameters.BlerBlocksToMeasure                    = 700;
            parameters.CaSccBand                              = RfBand.NONE;
            parameters.CaSccDownlinkChannel                   = 0xFFFF;           
            parameters.CellId                                 = 1;
            parameters.DownlinkARBFile                        = "LTETDD_downlink_BW10MHz_50RB_ALLUP_QC";
			// Uplink channels are listed in the same high, mid, low order, so matching indexes
			// name matching channel pairs.
			parameters.DownlinkChannels                       = new ushort[] { Convert.ToUInt16(highDownlinkChannel), Convert.ToUInt16(midDownlinkChannel), Convert.ToUInt16(lowDownlinkChannel) };       

			//RSSI/TxPower/PER parameters
            parameters.DownlinkPowerForConnection = -65;
            // Only one downlink level is used here, unlike the per-level list of the open-loop
            // test.
            parameters.DownlinkPowersForMeasurements = new double[1];
            // The key is built from the Band enum name, so with LTE_BC40 it reads
            // "LTE_BC40_DownlinkPowerForBerMeasurements", with -95 as the fallback. Moving this
            // above the Band assignment would build the key from whatever Band the new object
            // starts with. The result is cast to double to fit the array.
            double dblDlPower = (double)GetDefault(device, parameters.Band.ToString() + "_DownlinkPowerForBerMeasurements", -95);
            parameters.DownlinkPowersForMeasurements[0] = dblDlPower;   
    			
            parameters.EnableVfs                              = YesNoParameter.No;
            parameters.EstablishConnection                    = YesNoParameter.No;
            parameters.EvaluateAndLogResults                  = YesNoParameter.Yes;
            parameters.MeasureAclr                            = YesNoParameter.No;
            // BLER is the only Measure flag set to Yes in this block.
            parameters.MeasureBler                            = YesNoParameter.Yes;
            parameters.MeasureEvm                             = YesNoParameter.No;
            parameters.MeasureFreqError                       = YesNoParameter.No;
            parameters.MeasureIqOriginOffset                  = YesNoParameter.No;
            parameters.MeasureRssi                            = YesNoParameter.No;
            parameters.MeasureSpectrumFlatness                = YesNoParameter.No;
            parameters.MeasureThroughput                      = YesNoParameter.No;
            parameters.MeasureTxCurrent                       = YesNoParameter.No;
            parameters.MeasureTxPower                         = YesNoParameter.No;
            parameters.ReceiverPath                           = ReceiverPath.Main;   
            parameters.SignalType                             = SignalType.LTE_TDD;
            parameters.SpecialSubframeConfiguration           = LteTddSpecialSubframeConfiguration.LTE_TDD_SPL_SUB_FRAME_CONFIG_4;
            parameters.TerminateConnection                    = YesNoParameter.No;
            parameters.TransmitterPath                        = TransmitterPath.Tx0;    
			parameters.TriggerCurrent                         = 400;

            // Each uplink array holds one entry: 10 MHz, QPSK, 50 resource blocks from index 0 and
            // 23.0 expected power. Uplink power control is on, whereas the open-loop test uses
            // per-level arrays with power control off.
            parameters.UplinkActiveResourceBlockStartIndexes  = new int[] { 0 };
            parameters.UplinkBandwidths                       = new LteBandwidth[] { LteBandwidth.Bw10MHz };
			parameters.UplinkChannels                         = new ushort[]{ Convert.ToUInt16(highUplinkChannel), Convert.ToUInt16(midUplinkChannel), Convert.ToUInt16(lowUplinkChannel) }; 
            parameters.UplinkDownlinkConfiguration            = LteTddUplinkDownlinkConfiguration.LTE_TDD_UL_DL_CONFIG_1;
			parameters.UplinkExpectedPowers                   = new double[]{ Convert.ToDouble(23.0) } ;    
			parameters.UplinkModulations                      = new LteModulation[]{ LteModulation.QPSK };
			parameters.UplinkPowerControlState                = OnOffState.On;
			parameters.UplinkTotalActiveResourceBlocksArray   = new int[]   { Convert.ToInt32(50) }; 
            parameters.VfsConfigFile                          = "";
            parameters.EnableCalibration = YesNoParameter.No;

            // TX Power Measurement Process parameters
            MeasureProcessing.MeasureProcessParameters txPowerMeasurementParameters = new MeasureProcessing.MeasureProcessParameters();
            // ALCR Measurement Process parameters
            MeasureProcessing.MeasureProcessParameters aclrMeasurementParameters = new MeasureProcessing.MeasureProcessParameters();
            // EVM Measurement Process parameters
            MeasureProcessing.MeasureProcessParameters evmMeasurementParameters = new MeasureProcessing.MeasureProcessParameters();
            // RSSI Measurement Process parameters
            MeasureProcessing.MeasureProcessParameters rssiMeasurementParameters = new MeasureProcessing.MeasureProcessParameters();

            // TX power uses the plain Stable criterion with no high or low limit set, three
            // readings, a stability delta of 0.4, and a timeout of 20, four times the open-loop
            // test's 5.0.
            txPowerMeasurementParameters.MeasureCriteria = MeasureProcessing.MeasureCriteria.Stable;
            txPowerMeasurementParameters.MeasureReturnType = MeasureProcessing.MeasureReturnType.Average;
            txPowerMeasurementParameters.ProcessName = "TX_POWER";
            txPowerMeasurementParameters.ReadingsToMeetCriteria = 3;
            txPowerMeasurementParameters.StabilityMaxDeltaAllowed = 0.4;
            txPowerMeasurementParameters.Resolution = 0.1;
            txPowerMeasurementParameters.Timeout = 20;
            // The handler wraps the application logger's LogMessage method. The same kind of
            // delegate is given to all four processes here, while the open-loop test sets none.
            txPowerMeasurementParameters.LoggingHandler = new MeasureProcessing.MeasLoggingHandler(testapplication.Testapplication.Logger.LogMessage);
            parameters.TxPowerMeasureProcess = txPowerMeasurementParameters;
            
            TestSpec txPowerTestSpec = new TestSpec();
                                            
            // The upper limit is 25 and the lower 20, bracketing the 23.0 expected uplink power
            // set above.
            txPowerTestSpec.AddLimits(25, 20);
            parameters.TxPowerSpec = new TestSpec[] { txPowerTestSpec };

            // ACLR uses the ReadingCount criterion with one reading and returns the last reading
            // rather than an average.
            aclrMeasurementParameters.MeasureCriteria = MeasureProcessing.MeasureCriteria.ReadingCount;
            aclrMeasurementParameters.MeasureReturnType = MeasureProcessing.MeasureReturnType.LastOne;
            aclrMeasurementParameters.ProcessName = "ACLR";
            aclrMeasurementParameters.ReadingsToMeetCriteria = 1;
            aclrMeasurementParameters.StabilityMaxDeltaAllowed = 0;
            aclrMeasurementParameters.Resolution = 0.1;
            aclrMeasurementParameters.Timeout = 20;
            aclrMeasurementParameters.LoggingHandler = new MeasureProcessing.MeasLoggingHandler(testapplication.Testapplication.Logger.LogMessage);
            parameters.AlcrMeasureProcess = aclrMeasurementParameters;
            
            TestSpec alcrLeftAdjChannelTestSpec = new TestSpec();
            // Every ACLR spec has a lower limit of -100. Upper limits are -33 for both E-UTRA
            // specs and -36 for the UTRA ones, except lower UTRA2, which uses -39.
            alcrLeftAdjChannelTestSpec.AddLimits(-33, -100);           
            parameters.AclrLowerEutra1Spec = new TestSpec[] { alcrLeftAdjChannelTestSpec };
                 
            TestSpec alcrLeftByOneChannelTestSpec = new TestSpec();
            alcrLeftByOneChannelTestSpec.AddLimits(-36, -100);
            parameters.AclrLowerUtra1Spec = new TestSpec[] { alcrLeftByOneChannelTestSpec };
                 
            TestSpec alcrLeftByTwoChannelTestSpec = new TestSpec();
            alcrLeftByTwoChannelTestSpec.AddLimits(-39, -100);
            parameters.AclrLowerUtra2Spec = new TestSpec[] { alcrLeftByTwoChannelTestSpec };
                        
            TestSpec alcrRightAdjChannelTestSpec = new TestSpec();
            alcrRightAdjChannelTestSpec.AddLimits(-33, -100);        
            parameters.AclrUpperEutra1Spec = new TestSpec[] { alcrRightAdjChannelTestSpec };

            TestSpec alcrRightByOneChannelTestSpec = new TestSpec();
            alcrRightByOneChannelTestSpec.AddLimits(-36, -100);    
            parameters.AclrUpperUtra1Spec = new TestSpec[] { alcrRightByOneChannelTestSpec };

            TestSpec alcrRightByTwoChannelTestSpec = new TestSpec();
            alcrRightByTwoChannelTestSpec.AddLimits(-36, -100);    
            parameters.AclrUpperUtra2Spec = new TestSpec[] { alcrRightByTwoChannelTestSpec };
                      
            // EVM uses two readings with a stability delta of 3.0, and its spec below runs from 0
            // to 12.5.
            evmMeasurementParameters.MeasureCriteria = MeasureProcessing.MeasureCriteria.Stable;
            evmMeasurementParameters.MeasureReturnType = MeasureProcessing.MeasureReturnType.Average;
            evmMeasurementParameters.ProcessName = "EVM";
            evmMeasurementParameters.ReadingsToMeetCriteria = 2;
            evmMeasurementParameters.StabilityMaxDeltaAllowed = 3.0;
            evmMeasurementParameters.Resolution = 0.1;
            evmMeasurementParameters.Timeout = 20.0;
            evmMeasurementParameters.LoggingHandler = new MeasureProcessing.MeasLoggingHandler(testapplication.Testapplication.Logger.LogMessage);
            parameters.EvmMeasureProcess = evmMeasurementParameters;
            
            TestSpec evmTestSpec = new TestSpec();
            evmTestSpec.AddLimits(12.5, 0);
            parameters.EvmSpec = new TestSpec[] { evmTestSpec }; 

            TestSpec blerTestSpec = new TestSpec();
            // BLER limits run from 0 up to 5.
            blerTestSpec.AddLimits(5, 0);
            parameters.BlerSpec = new TestSpec[] {blerTestSpec};
				
            // The RSSI process matches the open-loop test's RSSI process except for the logging
            // handler.
            rssiMeasurementParameters.MeasureCriteria = MeasureProcessing.MeasureCriteria.StableInSpec;
            rssiMeasurementParameters.MeasureReturnType = MeasureProcessing.MeasureReturnType.Average;
            rssiMeasurementParameters.HighLimit = -10;
            rssiMeasurementParameters.LowLimit = -110;
            rssiMeasurementParameters.ProcessName = "RSSI";
            rssiMeasurementParameters.ReadingsToMeetCriteria = 3;
            rssiMeasurementParameters.StabilityMaxDeltaAllowed = 1.0;
            rssiMeasurementParameters.Resolution = 0.1;
            rssiMeasurementParameters.Timeout = 5.0;
            rssiMeasurementParameters.LoggingHandler = new MeasureProcessing.MeasLoggingHandler(testapplication.Testapplication.Logger.LogMessage);
            parameters.RssiMeasureProcess = rssiMeasurementParameters;
              
            TestSpec RssiTestSpec = new TestSpec();
            // A single RSSI spec from -73 to -67 is used here, instead of the per-level lookups of
            // the open-loop test.
            RssiTestSpec.AddLimits(-67, -73);  
            parameters.RssiSpec = new TestSpec[] { RssiTestSpec };
        }
        #endregion
    }
}
