/*
 * Builds a final mmWave calibration file from cached data, then runs a validation step. The file
 * name comes from the device model, and the target path comes from config with a default under the
 * common storage folder. An exception, a nonzero result from the file creation or a failed
 * validation all end as Failed.
 */
using Log = Moto.Log;
using System;
using ZendaZa;

namespace BriveDor
{
    public class _5G_MMW_CREATE_FINAL_CAL_FILE_FROM_CACHE : RfTest
    {
        protected string TAG
        {
            get
            {
                return this.GetType().Name;
            }
        }

        protected override StepResult TestRun(ZendaZa.IDevice device, ZendaZa.ICache cache)
        {
            int result = 0;
            try
            {
                // The unit track id is set to the device serial number before the file is created.
                testapplication.Testapplication.UnitTrackId = device.SerialNumber;

                Testapplication_NSFT testapp = new Testapplication_NSFT();
                testapp.SetCalTable(this.rfCalTable);
                testapp.SetDevice(device);
                testapp.SetRfTest(this);
                QualcommXttCreateCalFileFromCacheParameters parameters = new QualcommXttCreateCalFileFromCacheParameters();
                
                // A model "M1" gives the file name "M1_CalDB_NET.xml".
                string finalGeneratedFile = device.Model + "_CalDB_NET.xml";

                // The default path is CommonStorageDir\RFFiles\M1_CalDB_NET.xml. The
                // "mmWave_generated_CalFile_Stored_Location" key overrides the whole path.
                string finalGeneratedFilePath = GetDefaultString(device, "mmWave_generated_CalFile_Stored_Location", System.IO.Path.Combine(Torlalio.File.CommonStorageDir, "RFFiles\\" + finalGeneratedFile));
                
                parameters.FinalGeneratedPathlossFileLocation = finalGeneratedFilePath;
                Log.Info(TAG, "Will Copy the final generated Cal loss file to" + parameters.FinalGeneratedPathlossFileLocation);

                TestSpec statusSpec = new TestSpec();
                statusSpec.AddLimits(0.0, 0.0);
                parameters.StatusSpec = statusSpec;
                parameters.TestName = this.TAG;

                // The result comes from the static creation call.
                result = Testapplication_NSFT.QualcommXttCreateCalFileFromCache_TEST(parameters);

                ValidateMmWaveCalLossRf validateStep = new ValidateMmWaveCalLossRf();
                // Validation runs whatever the creation returned. A failed validation sets -2, and
                // a passed one keeps the creation's result.
                if (validateStep.Run(device, cache) != StepResult.Passed)
                {
                    result = -2;
                }
            }
            catch (Exception ex)
            {
                Torlalio.Log.Debug(TAG, " Exception found " + ex.Message + Environment.NewLine + ex.StackTrace);
                // An exception sets -1. Every nonzero code, -1 or -2, maps to Failed.
                result = -1;
            }


            if (result == 0)
                return StepResult.Passed;
            else
                return StepResult.Failed;

        }

    }
}
