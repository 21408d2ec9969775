using System;
using System.IO;
using System.Diagnostics;

using Calc;
using ZendaZa;
using testapplication;
using static BriveDor.Testapplication_NSFT;

#pragma warning disable 420,1591

namespace BriveDor
{
    /// <summary>
    /// Converts the calibration info file into the calibration database, first deleting any
    /// database left over from an earlier run.
    /// </summary>
    public class QC_WRITE_QIA_CalInfo_To_calDB : RfTest
    {
        protected string TAG
        {
            get { return this.GetType().FullName; }
        }

        protected override StepResult TestRun(ZendaZa.IDevice device, ZendaZa.ICache cache)
        {
            int status = 0;
            
            try
            {
                CalinfoToCalDBParameters calinfoToCalDBParams = new CalinfoToCalDBParameters();
                string pathOfUnZippedQcomQiaTemp = GetUnzippedQcomQiaPath();
                // A configured "CalinfoPath" takes priority; otherwise the file name is joined to
                // the unzipped temporary folder.
                calinfoToCalDBParams.CalinfoPath = GetDefaultString(device, "CalinfoPath", Path.Combine(pathOfUnZippedQcomQiaTemp, "calinfo_2010.cfg"));
                calinfoToCalDBParams.QcCalDBPath = Testapplication_NSFT.DefaultDatabaseLocationInFactoryTestPlan + "\\calDB_NET.xml";

                // A stale database from an earlier attempt on the same fixture can hold only part
                // of the bands or outdated values. It is deleted so the conversion always writes a
                // fresh one.
                try
                {
                    //0x0029 Unknown Error when retrying QIA station after cal failing when load cal db
                    //Because unit is not removed from fixture, in 130.9.p, after QIA at cal failed on LTE1992, continue retesting Cal2010 a second time only includes LTE17, the caldb generated does not include LTE1992-NB RX0,2

                    //In 130.9.p, the tx power changes because the cal db is reused (in 131.1.p, no such issue due to the optimization of TestApplication, cal db is updated every time...)
                    //As the etcal_II_diag method currently works, when the unit does not come out of the fixture between the main QIA_VERIFY_CAL station and the retest at the end macro QIA_VERIFY_CAL_MACRO, it is not possible.
                    if (File.Exists(calinfoToCalDBParams.QcCalDBPath))
                    {
                        File.Delete(calinfoToCalDBParams.QcCalDBPath);
                    }
                }
                catch (Exception ex)
                {
                    // A failed delete is logged but does not stop the step; the conversion still
                    // runs against the path that was not deleted.
                    Moto.Log.Error(TAG, ex.Message);
                }             

                Moto.Log.Debug(TAG, string.Format("Convert calinfo_2010.cfg data from {0} to {1}.", calinfoToCalDBParams.CalinfoPath, calinfoToCalDBParams.QcCalDBPath));
                TestSpec calinfoToCalDBSpec = new TestSpec();
                calinfoToCalDBSpec.AddLimits(0, 0);
                calinfoToCalDBParams.StatusSpec = calinfoToCalDBSpec;
                calinfoToCalDBParams.TestName = TAG;
                status = Testapplication_NSFT.CalinfoToCalDB_TEST(calinfoToCalDBParams);
            }
            catch (Exception ex)
            {
                Moto.Log.Debug(TAG, " Exception found " + ex.Message + Environment.NewLine + ex.StackTrace);
                status = -1;
            }

            if (status == 0)
            {
                return StepResult.Passed;
            }
            else
            {
                return StepResult.Failed;
            }
        }
    }
}
#pragma warning restore
