/*
 * Supplies the band-specific setup for the WCDMA 1900 transmit power step on top of its base
 * class. It reads uplink and downlink channel lists from the device settings and falls back to
 * fixed three-channel lists when a read throws. It then selects band WCDMA_BC2 and writes the
 * channels, an open-loop power count and a downlink power level into the HSPA_BAND2_TEST_PARAM
 * section of hspa_final_param.txt under the helper's parameter path.
 */
using System;
using System.IO;
using Moto;
using ZendaZa;
using BriveDor;
using Pritatro.NexTestEquipment.TestSet;
using PnPDeviceManagement;
using MotoCfc;
using testcommandsharp;

namespace BriveDor
{
    public class Sam_Rad_Wcdma_1900_Tx_Power_Test : Sam_Rad_Wcdma_2100_Tx_Base_Test
    {
        protected override void SetSpecialParameters(IDevice device, ICache cache)
        {
            try
            {
                // Both reads share one try, so if the downlink read throws after the uplink read
                // succeeded, both lists are replaced by the fallback values.
                GetDefault(device, "Wcdma_1900_Uplink_TestChannels", out txTestChannels);
                GetDefault(device, "Wcdma_1900_Downlink_TestChannels", out rxTestChannels);
            }
            catch (Exception)
            {
                Log.Error(TAG, "Test Channel may not set in Model Info File, build default test channels...");
                txTestChannels = new int[] { 9262, 9400, 9538 };
                rxTestChannels = new int[] { 9662, 9800, 9938 };
            }

            parameters = new SamsungNonsignalingWcdmaTxParameters();
            // The band must be set before the power-level key is built below, because that key is
            // derived from the band name.
            parameters.Band = RfBand.WCDMA_BC2;
            string TestResult;
            string ResultPath = Path.Combine(Testapplication_NSFT.ParamFilepath, "hspa_final_param.txt");
            string Section = "HSPA_BAND2_TEST_PARAM";
            string Key;

            // Tx 1900 Test Channel
            for (int index = 0; index < txTestChannels.Length; index++)
            {
                TestResult = string.Empty;
                // With three channels the keys are TxCh_0, TxCh_1 and TxCh_2; downlink channels
                // follow the same pattern as RxCh_0 to RxCh_2.
                Key = "TxCh_" + index;
                Testapplication_NSFT.WritePrivateProfileString(Section, Key, txTestChannels[index].ToString(), ResultPath);
            }

            // Rx 1900 Test Channel
            for (int index = 0; index < rxTestChannels.Length; index++)
            {
                TestResult = string.Empty;
                Key = "RxCh_" + index;
                Testapplication_NSFT.WritePrivateProfileString(Section, Key, rxTestChannels[index].ToString(), ResultPath);
            }

            //Open Loop Power Count
            int iParameter = (int)GetDefault(device, "Sm_Wcdma_OpenLoopPower_Count", "5");
            // The count is read with "5" as its default and written under OpenLoopPowerCount.
            Testapplication_NSFT.WritePrivateProfileString(Section, "OpenLoopPowerCount", iParameter.ToString(), ResultPath);

            //Power Level
            double dParameter = GetDefault(device, parameters.Band.ToString() + "_DownlinkPowerForMeasurements", "-106.7");
            // The key read above is the band enum name plus _DownlinkPowerForMeasurements, here
            // WCDMA_BC2_DownlinkPowerForMeasurements, with "-106.7" as its default. The value is
            // stored under BER_Level.
            Testapplication_NSFT.WritePrivateProfileString(Section, "BER_Level", dParameter.ToString(), ResultPath);

        }
    }
}
