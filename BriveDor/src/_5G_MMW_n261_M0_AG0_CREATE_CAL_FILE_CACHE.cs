/*
 * Computes an mmWave module label from the runtime class name, builds calibration-file parameters
 * with that label, and runs the static QualcommXttCreateCalFile_TEST with results cached to a
 * shared CalDB_NET.xml. Testapplication_NSFT is first given the unit serial, the cal table, the
 * device and this step. A return code of 0 passes, and anything else fails, including -1 from an
 * exception. The eight classes share the one TestRun, and the seven empty subclasses differ only
 * by name.
 */
using Log = Moto.Log;
using System;
using System.Linq;
using ZendaZa;

namespace BriveDor
{
    public class _5G_MMW_n261_M0_AG0_CREATE_CAL_FILE_CACHE : RfTest
    {
        /// <summary>
        /// Because this uses the runtime type, a subclass gets its own name here, which is used for
        /// logging, for the TestName and for the module lookup.
        /// </summary>
        protected string TAG
        {
            get
            {
                return this.GetType().Name;
            }
        }

        /// <summary>
        /// Subclasses share this body; the module is chosen from the runtime class name, so a new
        /// subclass needs a matching name pattern.
        /// </summary>
        protected override StepResult TestRun(ZendaZa.IDevice device, ZendaZa.ICache cache)
        {
            int result = 0;
            try
            {
                testapplication.Testapplication.UnitTrackId = device.SerialNumber;

                // The testapp setup runs before the static create call further down, so it comes
                // first.
                Testapplication_NSFT testapp = new Testapplication_NSFT();
                testapp.SetCalTable(this.rfCalTable);
                testapp.SetDevice(device);
                testapp.SetRfTest(this);

                // For "_5G_MMW_n261_M0_AG0_CREATE_CAL_FILE_CACHE" the split gives ["", "5G",
                // "MMW", "n261", "M0", "AG0", ...], so tmpStr is "n261_M0_AG0". A name with fewer
                // parts throws IndexOutOfRangeException, and the step fails.
                string[] test_name = this.GetType().Name.Split('_');
                // Index 0 is empty because every class name here starts with an underscore, so the
                // band, module and antenna group are at indexes 3, 4 and 5.
                string tmpStr = test_name[3] + "_" + test_name[4] + "_" + test_name[5];
                string mmWaveModuleName = string.Empty;

                // The comparison ignores case because both sides are upper-cased.
                if (tmpStr.ToUpper().Contains("n261_M0_AG0".ToUpper()))
                {
                    mmWaveModuleName = "Module0_n261_AG0";
                }
                else if (tmpStr.ToUpper().Contains("n261_M0_AG1".ToUpper()))
                {
                    mmWaveModuleName = "Module0_n261_AG1";
                }
                else if (tmpStr.ToUpper().Contains("n261_M1_AG0".ToUpper()))
                {
                    mmWaveModuleName = "Module1_n261_AG0";
                }
                else if (tmpStr.ToUpper().Contains("n261_M1_AG1".ToUpper()))
                {
                    mmWaveModuleName = "Module1_n261_AG1";
                }
                else if (tmpStr.ToUpper().Contains("n260_M0_AG0".ToUpper()))
                {
                    mmWaveModuleName = "Module0_n260_AG0";
                }
                else if (tmpStr.ToUpper().Contains("n260_M0_AG1".ToUpper()))
                {
                    mmWaveModuleName = "Module0_n260_AG1";
                }
                else if (tmpStr.ToUpper().Contains("n260_M1_AG0".ToUpper()))
                {
                    mmWaveModuleName = "Module1_n260_AG0";
                }
                else if (tmpStr.ToUpper().Contains("n260_M1_AG1".ToUpper()))
                {
                    mmWaveModuleName = "Module1_n260_AG1";
                }
                else
                {
                    // This is caught below, so an unmatched name logs the stack trace and returns
                    // Failed with result -1.
                    throw new Exception("Not supported class name to determine module name.");
                }

                // The prefix key is the config-name prefix plus "_Cal_Config_Name_Prefix". With no
                // entry, module 0 AG1 of n261 gets "RACER_TURBO_Module0_n261_AG1".
                QualcommXttCreateCalFileParameters parameters = new QualcommXttCreateCalFileParameters()
                {
                    CacheResults = true,
                    CalFilePrefix = GetDefaultString(device, Testapplication_NSFT.GetCfgNamePrefix(device, cache) + "_Cal_Config_Name_Prefix", "RACER_TURBO")+"_"+mmWaveModuleName,
                    UpdateCurrent = YesNoParameter.Yes
                };

                // Every module writes its cached loss to the same CalDB_NET.xml, which the
                // final-file step later reads from the cache.
                string finalCalDbNetfile = System.IO.Path.Combine(Testapplication_NSFT.DefaultDatabaseLocationInFactoryTestPlan, "CalDB_NET.xml");
                Log.Info(TAG, "Will update cached Cal loss to:" + finalCalDbNetfile);
                parameters.CalDbNetFileToCacheCalLoss = finalCalDbNetfile;

                TestSpec statusSpec = new TestSpec();
                statusSpec.AddLimits(0.0, 0.0);
                parameters.StatusSpec = statusSpec;
                parameters.TestName = this.TAG;

                // The returned code is kept as the step result, so a nonzero status from the
                // create call fails the step without an exception.
                result = Testapplication_NSFT.QualcommXttCreateCalFile_TEST(parameters);
                
            }
            catch (Exception ex)
            {
                Torlalio.Log.Debug(TAG, " Exception found " + ex.Message + Environment.NewLine + ex.StackTrace);
                result = -1;
            }


            if (result == 0)
                return StepResult.Passed;
            else
                return StepResult.Failed;

        }
        


    }
	
    /// <summary>
    /// Empty subclass: only its name differs, and that name selects the module in TestRun.
    /// </summary>
    public class _5G_MMW_n261_M0_AG1_CREATE_CAL_FILE_CACHE : _5G_MMW_n261_M0_AG0_CREATE_CAL_FILE_CACHE
    {
    }
	
	/// <summary>
	/// Band n260 subclasses map to the "Module0_n260_..." and "Module1_n260_..." labels through the
	/// same name lookup.
	/// </summary>
	public class _5G_MMW_n260_M0_AG0_CREATE_CAL_FILE_CACHE : _5G_MMW_n261_M0_AG0_CREATE_CAL_FILE_CACHE
    {
    }
	 public class _5G_MMW_n260_M0_AG1_CREATE_CAL_FILE_CACHE : _5G_MMW_n261_M0_AG0_CREATE_CAL_FILE_CACHE
    {
    }
	 
	/// <summary>
	/// Module 1 subclasses are selected by "M1" at split index 4.
	/// </summary>
	public class _5G_MMW_n261_M1_AG0_CREATE_CAL_FILE_CACHE : _5G_MMW_n261_M0_AG0_CREATE_CAL_FILE_CACHE
    {
    }
	public class _5G_MMW_n261_M1_AG1_CREATE_CAL_FILE_CACHE : _5G_MMW_n261_M0_AG0_CREATE_CAL_FILE_CACHE
    {
    }
	
	public class _5G_MMW_n260_M1_AG0_CREATE_CAL_FILE_CACHE : _5G_MMW_n261_M0_AG0_CREATE_CAL_FILE_CACHE
    {
    }
	 public class _5G_MMW_n260_M1_AG1_CREATE_CAL_FILE_CACHE : _5G_MMW_n261_M0_AG0_CREATE_CAL_FILE_CACHE
    {
    }
}
