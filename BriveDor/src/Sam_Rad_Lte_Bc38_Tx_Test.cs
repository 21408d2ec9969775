/*
 * Supplies the LTE band 38 setup for the inherited Sam_Rad_Lte_Bc01_Tx_Test flow.
 * SetSpecialParameters fills the inherited channel arrays and parameters object, converts each
 * uplink and downlink channel to a TDD frequency and writes it into lte_final_param.txt under the
 * LTE_BAND38_TEST_PARAM section.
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
    public class Sam_Rad_Lte_Bc38_Tx_Test : Sam_Rad_Lte_Bc01_Tx_Test
    {
        //Notice:
        //The following functions are Mandatory for all tests, 
        //plz implement them as per your protocol requirements

        protected override void SetSpecialParameters(IDevice device, ICache cache)
        {
            try
            {
                // If either model key cannot be read, both lists fall back to the same two
                // channels, because uplink and downlink use one channel set here.
                GetDefault(device, "Lte_Bc38_Uplink_TestChannels", out txTestChannels);
                GetDefault(device, "Lte_Bc38_Downlink_TestChannels", out rxTestChannels);
            }
            catch (Exception)
            {
                Moto.Log.Error(TAG, "Test Channel may not set in Model Info File, build default test channels...");
                txTestChannels = new int[] { 37750, 38249 };  // low and high TX frequency
                rxTestChannels = new int[] { 37750, 38249 };  // low and high RX frequency
            }

            // A new parameter object replaces any earlier one, and only Band is set on it here.
            parameters = new SamsungNonsignalingLteTxParameters();

            parameters.Band = RfBand.LTE_BC38;  //Sets the band we are testing

            for (int i = 0; i < txTestChannels.Length; i++)
            {
                string tempString = String.Empty;
                // The TDD conversion is used; the result is scaled by 1000 and truncated to int,
                // so a returned 1.5 is written as 1500.
                int freqtransfer = (int)(Conversion.ChannelToFrequency(SignalType.LTE_TDD.ToString(), parameters.Band.ToString(), txTestChannels[i], RfDirection.Uplink, out tempString) * 1000);
                // Keys are TXFreq0 plus the index, giving TXFreq00 and TXFreq01 for the two
                // fallback channels.
                Testapplication_NSFT.WritePrivateProfileString("LTE_BAND38_TEST_PARAM", "TXFreq0" + i, freqtransfer.ToString(), Path.Combine(Testapplication_NSFT.ParamFilepath, "lte_final_param.txt"));
            }

            for (int i1 = 0; i1 < rxTestChannels.Length; i1++)
            {
                String tempString = String.Empty;
                // The same channel numbers can appear here as on the uplink side; only the
                // direction argument and the RXFreq0 key prefix differ.
                int freqtransfer = (int)(Conversion.ChannelToFrequency(SignalType.LTE_TDD.ToString(), parameters.Band.ToString(), rxTestChannels[i1], RfDirection.Downlink, out tempString) * 1000);
                Testapplication_NSFT.WritePrivateProfileString("LTE_BAND38_TEST_PARAM", "RXFreq0" + i1, freqtransfer.ToString(), Path.Combine(Testapplication_NSFT.ParamFilepath, "lte_final_param.txt"));
            }
        }

    }
}
