using System;
using System.Diagnostics;
using System.IO;
using System.Windows.Forms;
using ZendaZa;
using Pritatro.Parameters.Test;
using Moto;
using BriveDor;
using testapplication;

namespace BriveDor
{
    [Serializable]
    public class NV_MANAGER_INIT_5GFR2_SelfCal : RfTest
    {
        #region User Code - DO NOT EDIT ANYTHING BELOW THIS LINE.

        protected string TAG
        {
            get { return this.GetType().Name; }
        }

        protected override StepResult TestRun(IDevice device, ICache cache)
        {
            int result = 0;

            try
            {
                // 判断，已成功的初始化过，则直接跳过后续task，不需要重头尝试

                string myname = device.Model + "_UniqueKey_" + this.TAG;
                if (Testapplication.GlobalDataBankPreserved.ContainsKey(myname))
                {
                    Moto.Log.Debug(TAG, "NV_MANAGER_INIT_5GFR2_SelfCal already done in last test, skipped.");
                }
                else
                {
                    var dir = Testapplication_NSFT.GetUnzippedQcomQiaPath();
                    NvManagerInitParameters nvManagerInitParameters = new NvManagerInitParameters();

                    nvManagerInitParameters.RfDefaultFileName = GetDefaultString(device, TAG + "_Rf_Default_File_Name", "");
                    if (String.IsNullOrEmpty(nvManagerInitParameters.RfDefaultFileName))
                    {
                        Moto.Log.Debug(TAG, "Rf default file name not config in model info file, check whether there is *.def_zip under " + dir);

                        DirectoryInfo di = new DirectoryInfo(dir);
                        FileInfo[] fileArray = di.GetFiles("*.def_zip");
                        if (fileArray.Length > 1)
                        {
                            foreach (var oneF in fileArray)
                            {
                                Moto.Log.Debug(TAG, "Found Rf default file:" + oneF.FullName);
                            }
                            nvManagerInitParameters.RfDefaultFileName = fileArray[0].FullName;
                            Moto.Log.Warning(TAG, string.Format("{0} *.def_zip files found, use 1st one as Rf default file {1}.", fileArray.Length, nvManagerInitParameters.RfDefaultFileName));
                        }
                        else if (fileArray.Length == 1)
                        {
                            nvManagerInitParameters.RfDefaultFileName = fileArray[0].FullName;
                            Moto.Log.Debug(TAG, string.Format("One *.def_zip files found, use it as Rf default file {0}", nvManagerInitParameters.RfDefaultFileName));
                        }
                        else
                        {
                            Moto.Log.Debug(TAG, string.Format("No *.def_zip files found under {0}", dir));
                            return StepResult.Failed;
                        }
                    }

                    if (!Path.IsPathRooted(nvManagerInitParameters.RfDefaultFileName))
                    {
                        nvManagerInitParameters.RfDefaultFileName = Path.Combine(dir, nvManagerInitParameters.RfDefaultFileName);
                    }

                    Moto.Log.Debug(TAG, "Actual Rf default file will be used:" + nvManagerInitParameters.RfDefaultFileName);
                    nvManagerInitParameters.promptToOverrideDefault = false;
                    string sType = GetDefaultString(device, "Default_5GFR2_SelfCal_Sub_Sys_Dll_Type", "Cal5gSubSysDll");
                    nvManagerInitParameters.GetSubSysDllType = (NvManagerInitParameters.SubSysDllType)Enum.Parse(typeof(NvManagerInitParameters.SubSysDllType), sType);
                    var qsprExecuteLocation = GetDefaultString(device, "Qspr_Executable_Dll_Location", Application.StartupPath);
                    Moto.Log.Info(TAG, "will rewrite required dll to " + qsprExecuteLocation);
                    nvManagerInitParameters.QsprRuntimeDllLocation = qsprExecuteLocation;

                    TestSpec mySpec = new TestSpec();
                    mySpec.AddLimits(0.0, 0.0);
                    nvManagerInitParameters.StatusSpec = mySpec;
                    nvManagerInitParameters.TestName = this.TAG;

                    result = Testapplication_NSFT.NvManagerInit_TEST(nvManagerInitParameters);

                    if (result == 0)
                    {
                        Testapplication.GlobalDataBankPreserved.Deposit(myname, "");
                    }
                }

            }
            catch (Exception ex)
            {
                Moto.Log.Debug(TAG, " Exception found " + ex.Message + Environment.NewLine + ex.StackTrace);
                result = -1;
            }


            if (result == (int)TestAppErrorCode.NoError)
                return StepResult.Passed;
            else
                return StepResult.Failed;
        }
        #endregion
    }
}
