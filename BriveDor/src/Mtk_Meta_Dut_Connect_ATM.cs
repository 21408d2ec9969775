/*
 * A test step that connects to the device over MTK META. It builds a Testapplication_NSFT helper,
 * fills a connection parameter set with boot-META mode, port filters and log settings, and makes
 * sure the log folder exists. It tells the command manager which device port to monitor before
 * calling the connect command. A non-zero return or any exception marks the step Failed.
 */
using System;
using ZendaZa;
using CSharpMtkMeta;

namespace BriveDor
{
    public class Mtk_Meta_Dut_Connect_ATM : RfTest
    {
        protected Testapplication_NSFT nsft;

        protected string TAG
        {
            get { return (GetType().FullName); }
        }

        protected override StepResult TestRun(IDevice device, ICache cache)
        {
            StepResult retValue = StepResult.Passed;
            int retString = 0;
            testapplication.Testapplication.UnitTrackId = device.SerialNumber;

            nsft = new Testapplication_NSFT();
            nsft.SetCalTable(rfCalTable);
            nsft.SetDevice(device);
            nsft.SetRfTest(this);        

            MtkMetaDutConnectParameters param = new MtkMetaDutConnectParameters();
            param.TestName = TAG;

            TestSpec tSpec = new TestSpec();
            tSpec.AddLimits(0, 0);
            param.StatusSpec = tSpec;
            

            // Device-ID filter strings for the BROM, preloader and VCOM ports; the preloader
            // filter holds two space-separated entries.
            param.MtkBromPortFilter = "VID_0E8D&PID_0003";
            param.MtkConnectMode = MtkMetaDriver.METAAPP_CONN_MODE_E.BOOT_META_MODE;
            param.MtkDlLogEnable = true;                
            // Logs go to an MtkRfMetaLog folder under the common storage directory, and that
            // folder is created first if it does not exist.
            param.MtkLogSavePath = System.IO.Path.Combine(Moto.File.CommonStorageDir, "MtkRfMetaLog");

            if (!System.IO.Directory.Exists(param.MtkLogSavePath))
            {
                System.IO.Directory.CreateDirectory(param.MtkLogSavePath);
            }
            
            param.MtkMobileLogEnable = 1;
            param.MtkMDLogEnable = 1;
            param.MtkPcUsbDriverLogEnable = false;
            param.MtkPreloaderPortFilter = "VID_0E8D&PID_2000 VID_22D9&PID_0006";                    
            param.MtkUartLogEnable = false;
            param.MtkVcomPortFilter = "VID_22B8&PID_2E2D&MI_02";
            
            // The monitored port is set before the connect call so that the command manager
            // watches this device's port while it connects.
            testcommandsharp.testcommandclass.MyManager.PortNumberToMonitor = device.PortNumber;

            try
            {
                retString = nsft.MtkMetaDutConnect_TEST(param);
            }
            catch (Exception e)
            {
                Moto.Log.Debug(TAG, " Exception found " + e.Message + System.Environment.NewLine + e.StackTrace);
                retString = -1;
            }

            if (retString != 0)
            {
                retValue = StepResult.Failed;
            }

            return retValue;
        }
    }
}
