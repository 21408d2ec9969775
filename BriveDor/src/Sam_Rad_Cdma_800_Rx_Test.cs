/*
 * Runs a non-signalling CDMA receive test on each configured channel by filling one shared
 * parameter object and handing it to a Testapplication_NSFT instance, retrying each channel a
 * configurable number of times. TestRun prepares the test application and returns Skipped when it
 * reports the test should not run. Otherwise it records the calibration state and calls
 * SetSpecialParameters, which subclasses override to change band, channel source and
 * parameter-file keys. The channel arrays and the parameters object are filled by that call, so
 * the channel loop depends on it running first.
 */
using ZendaZa;
using Moto;
using Pritatro.NexTestEquipment.TestSet;
using System;
using System.IO;

namespace BriveDor
{
    /// <summary>
    /// Non-signalling CDMA receiver test on BC0. The same channel number is used for uplink and
    /// downlink. Overall failure is set only by a channel that fails
    /// every attempt.
    /// </summary>
    public class Sam_Rad_Cdma_800_Rx_Test : RfTest
    {
        /// <summary>
        /// Created anew by each SetSpecialParameters call, then reused with its fields overwritten
        /// for every channel and attempt.
        /// </summary>
        protected SamsungNonsignalingCdmaRxParameters parameters;

        /// <summary>
        /// Set together by SetSpecialParameters; in this class both refer to one array.
        /// </summary>
        protected int[] txTestChannels;
        protected int[] rxTestChannels;
        /// <summary>
        /// Uses the runtime type, so a subclass instance logs and names its results with its own
        /// full class name.
        /// </summary>
        protected string TAG { get { return this.GetType().FullName; } }

        protected override StepResult TestRun(IDevice device, ICache cache)
        {
            StepResult final_results = StepResult.Passed;

            testapplication.Testapplication.UnitTrackId = device.SerialNumber;
            Testapplication_NSFT testapplication_nsft = new Testapplication_NSFT();
            testapplication_nsft.SetCalTable(this.rfCalTable);
            testapplication_nsft.SetDevice(device);
            testapplication_nsft.SetRfTest(this);
            testapplication_nsft.ClearTestItem_TestResult_Dictionary();
            
            // A skipped test returns before any parameters or parameter files are written.
            if (!testapplication_nsft.IsTestShouldRun(this.TAG, device, cache)) return StepResult.Skipped;
            if (testapplication_nsft.IsRunningCalibration(cache))
                testapplication_nsft.RunningCalibration = true;
            else
                testapplication_nsft.RunningCalibration = false;

            //Set parameters default value and write parameter files
            SetSpecialParameters(device ,cache);
            // Attempts per channel, default 2; a value of 0 or less skips the attempt loop, so no
            // channel can fail.
            int retry = GetDefault(device, "Samsung_Cdma_Retry_Times", 2);
            // Loops over the receive list but reads txTestChannels at the same index; here both
            // name one array.
            for (int i = 0; i < rxTestChannels.Length; i++)
            {
                    Log.Debug(TAG, "Start test for channel:" + rxTestChannels[i].ToString());
                    // Return code of the test call: 0 means success, and -1 marks a caught
                    // exception.
                    int exception = 0;     

                    if (testapplication_nsft.RunningCalibration)
                    {
                        parameters.b_fer = true;
                        parameters.b_loopRssi = false;
                        parameters.b_rssi1 = false;
                        parameters.b_rssi2 = false;
                    }
                    else
                    {
                        parameters.b_fer = true;
                        parameters.b_loopRssi = false;
                        parameters.b_rssi1 = false;
                        parameters.b_rssi2 = false;                                            
                    }
                    // The ushort cast keeps the low 16 bits of the channel number; uplink and
                    // downlink get the same value.
                    parameters.TxChannel = (ushort)txTestChannels[i];
                    parameters.RxChannel = parameters.TxChannel;

                    //please use object initializer to initialize test spec, otherwise parameter will not be configurables in technician run.
                    TestSpec statusSpec = new TestSpec()
                    {
                        Measurements = { }
                    };
                    statusSpec.AddLimits(0, 0);
                    parameters.StatusSpec = statusSpec;
                    parameters.TestName = TAG; 
                    //Execute actual test
                    
                    for (int j = 0; j < retry; j++)
                    {
                        try
                        {
                            // Runs the receive measurement for the current channel; a non-zero
                            // return or an exception counts as a failed attempt.
                            exception = testapplication_nsft.SamsungNonsignalingCdmaRx_TEST(parameters);
                            if(testapplication_nsft.RunningCalibration)
                            {
                                testapplication_nsft.SamsungNonsignalingCdmaRx_TEST(parameters);
                            }                            
                        }                    
                        catch (Exception ex)
                        {
                            Log.Debug(TAG, " Exception found " + ex.Message + Environment.NewLine + ex.StackTrace);
                            // Setting -1 sends a thrown exception through the same retry check as
                            // a non-zero return code.
                            exception = -1;
                        }
                        // Example with retry 2: a failure then a pass breaks at j 1 and leaves the
                        // result alone, while two failures set Failed at j 1.
                        if (exception == 0)
                            break;
                        // Set only when the last attempt on the channel has also failed.
                        if (j == retry - 1)
                            final_results = StepResult.Failed;
                    }//end retry CDMA system lock                        
            } //end for channel testing
            // Passed unless some channel failed every attempt; channels after a failed one are
            // still tested.
            return final_results;
        }

        //Setting special parameters for this test here
        protected virtual void SetSpecialParameters(IDevice device, ICache cache)
        {
            //uplink/downlink setting
            try
            {
                // If reading the model setting throws, the catch below supplies 25, 358 and 722.
                GetDefault(device, "CDMA_800_TestChannels", out this.txTestChannels);
                this.rxTestChannels = this.txTestChannels;
            }
            catch (Exception)
            {
                Log.Error(this.TAG, "Test Channel may not set in Model Info File, build default test channels...");
                this.txTestChannels = new int[] { 25,358,722 };
                this.rxTestChannels = this.txTestChannels;
            }

            // A new object per call, so values set on a previous run's parameters do not carry
            // over.
            parameters = new SamsungNonsignalingCdmaRxParameters();
            parameters.Band = RfBand.CELLULAR_BC0;

            //WriteParam test channel
            for (int i = 0; i < txTestChannels.Length; i++)
            {
                // Writes keys TestChannel_0 upward under CDMA_BAND0_TEST_PARAM in
                // cdma_final_param.txt, one per channel.
                Testapplication_NSFT.WritePrivateProfileString("CDMA_BAND0_TEST_PARAM", "TestChannel_" + i, txTestChannels[i].ToString(), Path.Combine(Testapplication_NSFT.ParamFilepath, "cdma_final_param.txt"));
            }
        }//SetSpecialParameters
    }
}
