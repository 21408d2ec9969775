/*
 * Creates a default 5G mmWave calibration file in four steps. It sets the unit track id to the
 * device serial number, wires a new Testapplication_NSFT instance to this step's cal table, device
 * and test, and then calls QualcommXttCreateDefault5GCalFile_TEST with the default loss and the
 * CalDB_NET.xml path. A return of 0 passes; anything else, or an exception, fails.
 */
using System;
using ZendaZa;
using testapplication;

namespace BriveDor
{
    public class _5G_MMW_CREATE_DEFAULT_CAL_FILE : RfTest
    {
        protected string TAG
        {
            get
            {
                return GetType().Name;
            }
        }
        protected override StepResult TestRun(IDevice device, ICache cache)
        {
            int result = 0;

            try
            {
                // Set first, before the instance is built and any parameters are read, so the
                // device serial is in place for the rest of this run.
                testapplication.Testapplication.UnitTrackId = device.SerialNumber;
                Testapplication_NSFT testApp = new Testapplication_NSFT();
                testApp.SetCalTable(rfCalTable);
                testApp.SetDevice(device);
                testApp.SetRfTest(this);

                // The loss comes from "5G_mmWave_RadCal_DefaultLoss", with "39.5" when that
                // setting is unset.
                QualcommXttCreateDefault5GCalFileParameters qualcommXttCreateDefaultCalFileParameters = new QualcommXttCreateDefault5GCalFileParameters()
                {
                    DefaultLoss = GetDefault(device, "5G_mmWave_RadCal_DefaultLoss", "39.5"),
                    SavedCalDbFileFullPath = System.IO.Path.Combine(Testapplication_NSFT.DefaultDatabaseLocationInFactoryTestPlan, "CalDB_NET.xml")
                };

                TestSpec ts = new TestSpec();
                ts.AddLimits(0.0, 0.0);
                qualcommXttCreateDefaultCalFileParameters.StatusSpec = ts;
                qualcommXttCreateDefaultCalFileParameters.TestName = TAG;

                result = Testapplication_NSFT.QualcommXttCreateDefault5GCalFile_TEST(qualcommXttCreateDefaultCalFileParameters);
            }
            catch (Exception e)
            {
                Torlalio.Log.Debug(TAG, " Exception found " + e.Message + Environment.NewLine + e.StackTrace);
                result = -1;
            }

            if (result != 0)
            {
                return StepResult.Failed;
            }

            return StepResult.Passed;
        }
    }
}
