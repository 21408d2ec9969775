/*
 * Overrides the channel and downlink-level setup of the BC0 CDMA transmitter test for BC2, writing
 * the channels and a BER level into cdma_final_param.txt before the inherited TestRun measures
 * each channel. It reads nsft, which the inherited TestRun creates and flags before calling this
 * override.
 */
using ZendaZa;
using Moto;
using Pritatro.NexTestEquipment.TestSet;
using System;
using System.IO;

namespace BriveDor
{
    public class Sam_Rad_Cdma_1900_Tx_Test : Sam_Rad_Cdma_800_Tx_Test
    {
        //Setting special parameters for this test here
        protected override void SetSpecialParameters(IDevice device, ICache cache)
        {
            //uplink/downlink setting          
            try
            {
                GetDefault(device, "CDMA_1900_TestChannels", out this.txTestChannels);
                // The receive list is the same array object as the transmit list, not a copy.
                this.rxTestChannels = this.txTestChannels;
            }
            catch (Exception)
            {
                Log.Error(this.TAG, "Test Channel may not set in Model Info File, build default test channels...");
                this.txTestChannels = new int[] { 50, 650, 1175 };
                this.rxTestChannels = this.txTestChannels;
            }

            parameters = new SamsungNonsignalingCdmaTxParameters();
            parameters.Band = RfBand.CELLULAR_BC2;
            //WriteParam test channel
            for (int i = 0; i < txTestChannels.Length; i++)
            {
                Testapplication_NSFT.WritePrivateProfileString("CDMA_BAND1_TEST_PARAM", "TestChannel_" + i, txTestChannels[i].ToString(), Path.Combine(Testapplication_NSFT.ParamFilepath, "cdma_final_param.txt"));
            }

            // nsft must already be assigned; called before TestRun creates it, this line throws
            // NullReferenceException.
            if (nsft.RunningCalibration)
            {
                // Calibration runs take the level from Sm_Cdma_RxCal_DL_Level with -80.0 as the
                // default; normal runs use CDMA_1900_DownlinkPowerForBerMeasurements with -100.0.
                // Both write the same BER_Level key.
                double pwr = GetDefault(device, "Sm_Cdma_RxCal_DL_Level", "-80.0");
                Testapplication_NSFT.WritePrivateProfileString("CDMA_BAND1_TEST_PARAM", "BER_Level", pwr.ToString(), Path.Combine(Testapplication_NSFT.ParamFilepath, "cdma_final_param.txt"));
            }
            else
            {

                double pwr = GetDefault(device, "CDMA_1900_DownlinkPowerForBerMeasurements", "-100.0");
                Testapplication_NSFT.WritePrivateProfileString("CDMA_BAND1_TEST_PARAM", "BER_Level", pwr.ToString(), Path.Combine(Testapplication_NSFT.ParamFilepath, "cdma_final_param.txt"));
            }
        } //end method SetSpecialParameters
    } //end Class
}
