/*
 * Supplies the LTE band 13 setup for the inherited Sam_Rad_Lte_Bc01_Tx_Test flow.
 * SetSpecialParameters fills the inherited channel arrays and parameters object, converts each
 * uplink and downlink channel to an FDD frequency and writes it into lte_final_param.txt under the
 * LTE_BAND13_TEST_PARAM section.
 */
using System;
using System.IO;
using ZendaZa;
using Moto;
using Pritatro.NexTestEquipment.TestSet;
using testcommandsharp;
using Pritatro.DraleBex.Conversions;
using PnPDeviceManagement;
using MeasureProcessing;
using testapplication;



namespace BriveDor
{
    public class Sam_Rad_Lte_Bc13_Tx_Test : Sam_Rad_Lte_Bc01_Tx_Test
    {
        //Notice:
        //The following functions are Mandatory for all tests, 
        //plz implement them as per your protocol requirements
       
        protected override void SetSpecialParameters(IDevice device, ICache cache)
        {
            try
            {
                // If either model key cannot be read, a single uplink channel and a single
                // downlink channel are used instead.
                GetDefault(device, "Lte_Bc13_Uplink_TestChannels", out txTestChannels);
                GetDefault(device, "Lte_Bc13_Downlink_TestChannels", out rxTestChannels);
            }
            catch (Exception)
            {
                Moto.Log.Error(TAG, "Test Channel may not set in Model Info File, build default test channels...");
                txTestChannels = new int[] { 23230 };
                rxTestChannels = new int[] { 5230 };
            }

            // A new parameter object replaces any earlier one, and only Band is set on it here.
            parameters = new SamsungNonsignalingLteTxParameters();

            parameters.Band = RfBand.LTE_BC13;  //Sets the band we are testing

            for (int i = 0; i < txTestChannels.Length; i++)
            {
                string tempString = String.Empty;
                // The frequency is scaled by 1000 and truncated to int, so a returned 1.5 becomes
                // 1500 and any fraction left after scaling is dropped.
                int freqtransfer = (int)(Conversion.ChannelToFrequency(SignalType.LTE_FDD.ToString(), parameters.Band.ToString(), txTestChannels[i], RfDirection.Uplink, out tempString) * 1000);
                // The key is TXFreq0 followed by the index: index 0 gives TXFreq00, index 1 gives
                // TXFreq01 and index 10 gives TXFreq010.
                Testapplication_NSFT.WritePrivateProfileString("LTE_BAND13_TEST_PARAM", "TXFreq0" + i, freqtransfer.ToString(), Path.Combine(Testapplication_NSFT.ParamFilepath, "lte_final_param.txt"));
            }

            for (int i1 = 0; i1 < rxTestChannels.Length; i1++)
            {
                String tempString = String.Empty;
                // Downlink channels are converted the same way and stored under RXFreq0 plus the
                // index, in the same section and file.
                int freqtransfer = (int)(Conversion.ChannelToFrequency(SignalType.LTE_FDD.ToString(), parameters.Band.ToString(), rxTestChannels[i1], RfDirection.Downlink, out tempString) * 1000);
                Testapplication_NSFT.WritePrivateProfileString("LTE_BAND13_TEST_PARAM", "RXFreq0" + i1, freqtransfer.ToString(), Path.Combine(Testapplication_NSFT.ParamFilepath, "lte_final_param.txt"));
            }
        }

    }
}
