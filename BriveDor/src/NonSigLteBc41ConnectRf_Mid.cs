/*
 * Builds the settings for a band 41 LTE TDD non-signaling step that sets up the connection on the
 * mid channel, with the band 38 connect step as its base. Only the mid channel pair goes into the
 * channel arrays, and no measurement is switched on. EstablishConnection is Yes and
 * TerminateConnection is No. The layout matches the band 40 terminate step except for the band,
 * channels, connection flags and CellId. EnableCalibration is not set, so it keeps the value the
 * new parameters object starts with.
 */
using ZendaZa;
using Pritatro.NexTestEquipment.TestSet;
using System;

namespace BriveDor
{
    public class NonSigLteBc41ConnectRf_Mid : NonSigLteBc38ConnectRf_Mid
    {
        #region Overrides
		/// <summary>
		/// Overrides... 
		/// </summary>
		/// <param name="device"></param>
		protected override void Lte_Set_Parameters(IDevice device)
		{
            // The band 41 fallbacks are low 40290, mid 40620 and high 41190, the same for downlink
            // and uplink. Only the mid pair is used below.
            int lowDownlinkChannel = GetDefault(device, "Lte_Bc41_Low_Channel_Downlink", 40290);
            int lowUplinkChannel = GetDefault(device, "Lte_Bc41_Low_Channel_Uplink", 40290);
            int midDownlinkChannel = GetDefault(device, "Lte_Bc41_Mid_Channel_Downlink", 40620);
            int midUplinkChannel = GetDefault(device, "Lte_Bc41_Mid_Channel_Uplink", 40620);
            int highDownlinkChannel = GetDefault(device, "Lte_Bc41_High_Channel_Downlink", 41190);
            int highUplinkChannel = GetDefault(device, "Lte_Bc41_High_Channel_Uplink", 41190);

			// Set parameters.
			parameters = new QualcommLteNonsignalingParameters();

			//Band and channel parameters
			parameters.Band                                   =  RfBand.LTE_BC41;
            parameters.Bler95PctConfidenceState               =  OnOffState.Off;       
            parameters.BlerBlocksToMeasure                    =  700;                  
            parameters.CaSccBand                              =  RfBand.NONE;  
            // 65535 is the same value as the 0xFFFF written for CaSccDownlinkChannel in the band
            // 40 tests.
            parameters.CaSccDownlinkChannel                   =  65535;
            parameters.CellId                                 =  1;                    
            parameters.DownlinkARBFile                        =  "LTETDD_downlink_BW10MHz_50RB_ALLUP_QC";
            // UInt16 is the same type as the ushort used in the band 40 files, so the arrays match
            // theirs.
            parameters.DownlinkChannels                       =  new UInt16[]{Convert.ToUInt16(midDownlinkChannel)};    
            parameters.DownlinkPowerForConnection             =  -65;             
            parameters.DownlinkPowersForMeasurements          =  new double[1];   
            // One fixed downlink level of -85 is used for the measurement array, separate from the
            // -65 connection level above.
            parameters.DownlinkPowersForMeasurements[0]       = -85;
            parameters.EnableVfs                              =  YesNoParameter.No;          
            parameters.EstablishConnection                    =  YesNoParameter.Yes;
            parameters.EvaluateAndLogResults                  =  YesNoParameter.Yes;
            parameters.MeasureAclr                            =  YesNoParameter.No;        
            parameters.MeasureBler                            =  YesNoParameter.No;        
            parameters.MeasureEvm                             =  YesNoParameter.No;        
            parameters.MeasureFreqError                       =  YesNoParameter.No;        
            parameters.MeasureIqOriginOffset                  =  YesNoParameter.No;        
            parameters.MeasureRssi                            =  YesNoParameter.No;        
            parameters.MeasureSpectrumFlatness                =  YesNoParameter.No;        
            parameters.MeasureThroughput                      =  YesNoParameter.No;        
            parameters.MeasureTxCurrent                       =  YesNoParameter.No;        
            parameters.MeasureTxPower                         =  YesNoParameter.No;        
            parameters.ReceiverPath                           =  ReceiverPath.Main;    
            parameters.SignalType                             =  SignalType.LTE_TDD;
            parameters.SpecialSubframeConfiguration           =  LteTddSpecialSubframeConfiguration.LTE_TDD_SPL_SUB_FRAME_CONFIG_4;
            parameters.TerminateConnection                    =  YesNoParameter.No;    
            parameters.TransmitterPath                        =  TransmitterPath.Tx0;  
			parameters.TriggerCurrent                         =  400;        
            parameters.UplinkActiveResourceBlockStartIndexes  =  new int[] { 0 };    
            parameters.UplinkBandwidths                       =  new LteBandwidth[]{LteBandwidth.Bw10MHz}; 
            parameters.UplinkChannels                         = new UInt16[]{Convert.ToUInt16(midUplinkChannel)};
            parameters.UplinkDownlinkConfiguration            =  LteTddUplinkDownlinkConfiguration.LTE_TDD_UL_DL_CONFIG_1;    
			parameters.UplinkExpectedPowers                  = new double[] { Convert.ToDouble(23.0) };
            parameters.UplinkModulations                      = new LteModulation[] { LteModulation.QPSK };
            // Uplink power control is on, with one 10 MHz QPSK allocation of 50 blocks and 23.0
            // expected power, matching the band 40 sensitivity and terminate steps.
            parameters.UplinkPowerControlState                = OnOffState.On;         
            parameters.UplinkTotalActiveResourceBlocksArray   = new int[] { Convert.ToInt32(50) };
            parameters.VfsConfigFile                          = "";           

		}
        #endregion
    }
}
