/*
 * Holds the TDSCDMA band 34 transmit step. Its channel setup reads the test channel list from the
 * device settings and uses two fixed channels when that read throws. It then creates a transmit
 * parameter object for band 34 and writes each channel into the TDSCDMA_BAND34_TEST_PARAM section
 * of tdscdma_final_param.txt, the same section and file the receive step writes.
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
    public class Sam_Rad_Tdscdma_B34_Tx_Test : RfTest
    {
        SamsungNonsignalingTdscdmaTxParameters parameters;

        protected int[] txTestChannels;
        protected int[] rxTestChannels;
        protected string TAG { get { return GetType().FullName; } }

        protected override StepResult TestRun(IDevice device, ICache cache)
        {
            throw new System.Exception("Not implemented yet, SMTM dll don't return any TDSCDMA test item name!");
        }

        /// <summary>
        /// Virtual, so a derived step can change the channel source or the band.
        /// </summary>
        protected virtual void SetSpecialParameters(IDevice device, ICache cache)
        {
            try
            {
                GetDefault(device, "Tdscdma_B34_TestChannels", out txTestChannels);
                // Both fields refer to one shared array, not to copies.
                rxTestChannels = txTestChannels;
            }
            catch (Exception)
            {
                Log.Error(TAG, "Test Channel may not set in Model Info File, build default test channels...");
                txTestChannels = new int[] { 10054, 10121 };
                rxTestChannels = txTestChannels;
            }

            parameters = new SamsungNonsignalingTdscdmaTxParameters();
            parameters.Band = RfBand.TDSCDMA_BC34;
            string TestResult;
            string ResultPath = Path.Combine(Testapplication_NSFT.ParamFilepath, "tdscdma_final_param.txt");
            string Section = "TDSCDMA_BAND34_TEST_PARAM";
            string Key;

            // Tx Test Channel
            for (int index = 0; index < txTestChannels.Length; index++)
            {
                TestResult = string.Empty;
                // Keys are Test_Channel_ plus the index, so two channels become Test_Channel_0 and
                // Test_Channel_1, the same keys the receive step writes.
                Key = "Test_Channel_" + index;
                Testapplication_NSFT.WritePrivateProfileString(Section, Key, txTestChannels[index].ToString(), ResultPath);
            }

        }

    }
}
