/*
 * Fills a share-library start parameter object and passes it to MtkMetaShareLibraryStartV2_TEST.
 * It walks the object's public properties by reflection and sets each test item whose attribute
 * units are "T/F" to true or false, based on five local per-technology flags. With the flags as
 * written, WCDMA items and most LTE items containing "NSFT" are switched on, and C2K, TDS and GGE
 * items are switched off. Every T/F item whose name lacks "NSFT" is switched off. The cal config
 * and ini file names are set afterwards. A nonzero return, or any exception (including one thrown
 * by the reflection setters), fails the step.
 */
using System;
using System.Reflection;
using System.Windows.Forms;
using ZendaZa;
using MeasureProcessing;
using Pritatro.NexTestEquipment.TestSet;
using testcommandsharp;
using PnPDeviceManagement;
using testapplication;
namespace BriveDor
{
    public class Mtk_Meta_ShareLib_Internal_Start_V2 : RfTest
    {
        protected Testapplication_NSFT nsft;
        protected String TAG
        {
            get
            {
                return this.GetType().FullName;
            }
        }
        protected override StepResult TestRun(IDevice device, ICache cache)
        {
            StepResult result = StepResult.Passed;
            int returnCode;

            Testapplication.UnitTrackId = device.SerialNumber;
            nsft = new Testapplication_NSFT();
            nsft.SetCalTable(rfCalTable);

            nsft.SetDevice(device);
            nsft.SetRfTest(this);

            // These local switches are the only input the loop below uses to turn each
            // technology's NSFT items on or off. Changing one changes which items run.
            bool is_TRAD_NSFT_C2K = false;
            bool is_TRAD_NSFT_WCDMA = true;
            bool is_TRAD_NSFT_LTE = true;
            bool is_TRAD_NSFT_TDS = false;
            bool is_TRAD_NSFT_GGE = false;
            
            try
            {
                MtkMetaShareLibraryStartV2Parameters parameters = new MtkMetaShareLibraryStartV2Parameters();
                parameters.TestName = TAG;
                TestSpec testSpec = new TestSpec();
                testSpec.AddLimits(0.0, 0.0);
                parameters.StatusSpec = testSpec;

                Moto.Log.Info(TAG, "Start to set test item for test parameters.");
                foreach (var t in parameters.GetType().GetProperties())
                {
                    // A property carrying several TestParameterAttribute instances is visited once
                    // per attribute, so the value written by the last one visited is the one that
                    // stays.
                    foreach (TestParameterAttribute attribute in t.GetCustomAttributes(typeof(TestParameterAttribute), false))
                    {
                        // TestItem attribute.
                        if (attribute.Units == "T/F")
                        {
                            // NSFT Test Item                       
                            if (attribute.Name.Contains("NSFT"))
                            {
                                // Printing the value before and after shows on the console what
                                // the flags changed.
                                Console.WriteLine("Before Set:" + t.GetValue(parameters));

                                // The name checks run in the order C2K, LTE, GGE, TDS, WCDMA. A
                                // name holding two technology words follows the first match. An
                                // NSFT name with none of these words keeps its value, but is still
                                // printed.
                                if (attribute.Name.Contains("C2K"))
                                {
                                    if (is_TRAD_NSFT_C2K)                                
                                        t.SetValue(parameters, true);                                
                                    else                                
                                        t.SetValue(parameters, false);                                

                                }
                                else if (attribute.Name.Contains("LTE"))
                                {
                                    if (is_TRAD_NSFT_LTE)
                                    {
                                        // Even with LTE enabled, LTE items whose names contain
                                        // ANOTHER or TRADITIONAL are cleared. An NSFT LTE name
                                        // without either word becomes true.
                                        if (attribute.Name.Contains("ANOTHER") || attribute.Name.Contains("TRADITIONAL"))                                    
                                            t.SetValue(parameters, false);
                                        else                                    
                                            t.SetValue(parameters, true);
                                        
                                    }                                
                                    else                                
                                        t.SetValue(parameters, false);                    
                                }
                                else if (attribute.Name.Contains("GGE"))
                                {
                                    if (is_TRAD_NSFT_GGE)
                                        t.SetValue(parameters, true);                                
                                    else                                
                                        t.SetValue(parameters, false);                                
                                }
                                else if (attribute.Name.Contains("TDS"))
                                {
                                    if (is_TRAD_NSFT_TDS)
                                        t.SetValue(parameters, true);
                                    else
                                        t.SetValue(parameters, false);
                                }
                                else if (attribute.Name.Contains("WCDMA"))
                                {
                                    if (is_TRAD_NSFT_WCDMA)
                                        t.SetValue(parameters, true);
                                    else
                                        t.SetValue(parameters, false);
                                }

                                Console.WriteLine("After Set:" + t.GetValue(parameters));
                            }
                            else
                            {
                                // SHAREDLIB_*
                                t.SetValue(parameters, false);
                            }
                                
                        }
                    }
                }
                // The file names are set after the loop, which writes only boolean values to T/F
                // items.
                parameters.mtk_cal_cfg_file_name = "MTK_RF_CFG_FILE.cfg";
                parameters.mtk_cal_ini_file_name = "MTK_RF_INI_FILE.ini";
                returnCode = nsft.MtkMetaShareLibraryStartV2_TEST(parameters);
            }
            catch (Exception e)
            {
                Moto.Log.Debug(TAG, " Exception found " + e.Message + System.Environment.NewLine + e.StackTrace);
                // This catch covers failures in the reflection loop as well as in the NSFT call.
                returnCode = -1;
            }

            if (returnCode != 0)
            {
                result = StepResult.Failed;
            }

            return result;
        }
    }
}
