/*
 * Supplies the band 8 uplink and downlink channel lists and a fresh receive parameter object for
 * the inherited WCDMA receiver test. It also writes both lists into the HSPA_BAND8_TEST_PARAM
 * section of hspa_final_param.txt.
 */
using ZendaZa;
using Moto;
using Pritatro.NexTestEquipment.TestSet;
using System;
using System.IO;

namespace BriveDor
{
    public class Sam_Rad_Wcdma_900_Rx_Test : Sam_Rad_Wcdma_2100_Rx_Test
    {
        //Setting special parameters for this test here
        protected override void SetSpecialParameters(IDevice device, ICache cache)
        {
            try
            {
                GetDefault(device, "Wcdma_900_Uplink_TestChannels", out this.txTestChannels);
                // If either read throws, both lists are replaced by the defaults below, even one
                // that was already read.
                GetDefault(device, "Wcdma_900_Downlink_TestChannels", out this.rxTestChannels);
            }
            catch (Exception)
            {
                Log.Error(this.TAG, "Test Channel may not set in Model Info File, build default test channels...");
                this.txTestChannels = new int[] { 2712, 2788, 2863 };
                // Both defaults have three entries, so in normal runs the middle pair 2788/3013
                // gets the extra RSSI and RSCP measurements.
                this.rxTestChannels = new int[] { 2937, 3013, 3088 };
            }

            parameters = new SamsungNonsignalingWcdmaRxParameters();
            parameters.Band = RfBand.WCDMA_BC8;

            //WriteParam test channel
            for (int i = 0; i < txTestChannels.Length; i++)
            {
                // Uplink entries go to keys TxCh_0 upward and downlink entries to RxCh_0 upward,
                // each list by its own length.
                Testapplication_NSFT.WritePrivateProfileString("HSPA_BAND8_TEST_PARAM", "TxCh_" + i, txTestChannels[i].ToString(), Path.Combine(Testapplication_NSFT.ParamFilepath, "hspa_final_param.txt"));
            }
            for (int i = 0; i < rxTestChannels.Length; i++)
            {
                Testapplication_NSFT.WritePrivateProfileString("HSPA_BAND8_TEST_PARAM", "RxCh_" + i, rxTestChannels[i].ToString(), Path.Combine(Testapplication_NSFT.ParamFilepath, "hspa_final_param.txt"));
            }
        }//end method SetSpecialParameters
    }
}
