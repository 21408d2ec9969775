/*
 * Supplies the BC2 channel list and a fresh receive parameter object for the inherited CDMA
 * receiver test. Only the channel source, the default channels, the band and the parameter-file
 * keys differ from the BC0 version.
 */
using ZendaZa;
using Moto;
using Pritatro.NexTestEquipment.TestSet;
using System;
using System.IO;

namespace BriveDor
{
    public class Sam_Rad_Cdma_1900_Rx_Test : Sam_Rad_Cdma_800_Rx_Test
    {
        //Setting special parameters for this test here
        protected override void SetSpecialParameters(IDevice device, ICache cache)
        {
            //uplink/downlink setting                
            try
            {
                GetDefault(device, "CDMA_1900_TestChannels", out this.txTestChannels);
                // Both fields now refer to one array, so the receive loop reads the same channels
                // as the transmit list.
                this.rxTestChannels = this.txTestChannels;
            }
            catch (Exception)
            {
                Log.Error(this.TAG, "Test Channel may not set in Model Info File, build default test channels...");
                this.txTestChannels = new int[] { 50, 650, 1175 };
                this.rxTestChannels = this.txTestChannels;
            }

            parameters = new SamsungNonsignalingCdmaRxParameters();
            parameters.Band = RfBand.CELLULAR_BC2;

            //WriteParam test channel
            for (int i = 0; i < txTestChannels.Length; i++)
            {
                // Keys run TestChannel_0, TestChannel_1 and so on; the default list writes 50, 650
                // and 1175.
                Testapplication_NSFT.WritePrivateProfileString("CDMA_BAND1_TEST_PARAM", "TestChannel_" + i, txTestChannels[i].ToString(), Path.Combine(Testapplication_NSFT.ParamFilepath, "cdma_final_param.txt"));
            }
        }//SetSpecialParameters
    }
}
