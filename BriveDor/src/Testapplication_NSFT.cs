/*
 * Static test steps for a production test sequencer that drive a handset over its Qualcomm diag
 * port, a MediaTek META link, a positioner and a set of calibration files. Every step follows one
 * shape: it logs a header, does its work inside a try block where any failure becomes an
 * exception, lets ExceptionHandler turn that exception into a result code and message, passes both
 * to EvalAndLogResults to judge against the step's spec, then logs a footer and returns the judged
 * code. Shared state lives in the static fields below and in the global data banks. The QPST
 * session is created by the diag-connect step and reused by later calls. The run counter and the
 * default 5G cal file path are kept in the preserved data bank so they carry between calls.
 */
using Calc;
using CSharpMtkMeta;
using ZendaZa;
using Pritatro.NexTestEquipment;
using Pritatro.NexTestEquipment.QualcommQIA;
using Pritatro.NexTestEquipment.Positioner.KeysightPavePositioner;
using MotoCfc;
using BriveDor;
using PnPDeviceManagement;
using QualcommCommands;
using DalbeVan;
using System;
using Exception = System.Exception;
using System.IO;
using System.Runtime.InteropServices;
using System.Runtime.Serialization.Formatters.Binary;
using System.Text;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using static Pritatro.NexTestEquipment.QualcommQIA.QualcommQiaInterface;
using static testapplication.Testapplication;
namespace BriveDor
{
    public partial class Testapplication_NSFT
    {
        /// <summary>
        /// Key under which the preserved data bank records the path of the default 5G cal file, so
        /// that the file is created only once.
        /// </summary>
        const string tag_5G_cal = "5G_DEFAULT_CAL_CREATED";

        public static QuadaRio.UUT_Driver _MtkDriver;
        /// <summary>
        /// Qualcomm interface used by the subsystem unload step and the XTT parameter update step;
        /// it must be set before either runs.
        /// </summary>
        public static QualcommQiaInterface QiaInterface = null;
        /// <summary>
        /// Positioner used by PositionerMoveXYRoll_TEST; it must be set before that step runs.
        /// </summary>
        public static KeysightPavePositioner Positioner = null;

        public Dictionary<string, string> TotalTestItem;

        /// <summary>
        /// Windows INI-file write API from kernel32, exposed for callers that keep settings in
        /// private profile files.
        /// </summary>
        [DllImport("kernel32")]
        public static extern long WritePrivateProfileString(string section, string key, string val, string filePath);

        /// <summary>
        /// Windows INI-file read API; the value is copied into retVal, holding at most size
        /// characters, and def is returned when the key is missing.
        /// </summary>
        [DllImport("kernel32")]
        public static extern int GetPrivateProfileString(string section, string key, string def, StringBuilder retVal, int size, string filePath);

        /// <summary>
        /// Native call that writes the connected instrument string into the caller's StringBuilder
        /// as an ANSI string, so the builder needs enough capacity before the call.
        /// </summary>
        [DllImport("AgilentpsuWorker.dll", EntryPoint = "get_Connected_INSTR", CallingConvention = CallingConvention.StdCall)]
        public static extern int get_AgilentIO_Connected_INSTR([MarshalAs(UnmanagedType.LPStr)] StringBuilder strConnectedInstrument);

        /// <summary>
        /// META driver whose m_nDutID identifies the handset for the AP-to-modem switch below.
        /// </summary>
        public static MtkMetaDriver MtkMetaDrivers;

        /// <summary>
        /// QPST session shared across calls: created lazily by the diag-connect step, and quit and
        /// cleared there when a restart is requested.
        /// </summary>
        public static QPSTAutomation QPSTAutomation = null;

        #region PNP
        /// <summary>
        /// Finds the handset's diag COM port and its USB description, makes sure a QPST session
        /// exists (restarting it on request), connects QPST to that port, and stores the
        /// description under QPST_DEVICE_DESCRIPTION for later steps.
        /// </summary>
        public static int QualcommQpstConnectDiag_TEST(QualcommQpstConnectDiagParameters parameters)
        {
            int ret = TEST_RESULT_PASS;
            string resultStr = string.Empty;
            bool isComPortAlreadyConnected = false;
            string portDescription = string.Empty;
            string diagPortName = string.Empty;

            Logger.LogHeader(TestParameters.pCDM, EQUIP_NAME_FOR_LOGGING, parameters.TestName);

            try
            {
                // The diag port is searched as a QUSB_DIAG (also the MSM diag port's) or CDC_ACM_SERIAL interface.
                // Any other type leaves the description and port name empty, so the check below throws.
                if (parameters.InterfaceType == InterfaceDescriptorTypeHelper.INTERFACE_DESCRIPTOR_TYPE.QUSB_DIAG_INTERFACE
                    || parameters.InterfaceType == InterfaceDescriptorTypeHelper.INTERFACE_DESCRIPTOR_TYPE.DM_QC_DIAG_0_ON_MSM2_INTERFACE)
                {
                    PnPDeviceInterface deviceInterface = testcommandsharp.testcommandclass.GetDeviceInterface(InterfaceDescriptorTypeHelper.INTERFACE_DESCRIPTOR_TYPE.QUSB_DIAG_INTERFACE);

                    if (deviceInterface != null)
                    {
                        portDescription = deviceInterface.UsbConfiguration.Description;
                        diagPortName = deviceInterface.SerialConfiguration.PortName;
                    }
                }
                else if (parameters.InterfaceType == InterfaceDescriptorTypeHelper.INTERFACE_DESCRIPTOR_TYPE.CDC_ACM_SERIAL_INTERFACE)   // if not QUSB_DIAG_INTERFACE, look for CDC ACM DIAG port
                {
                    PnPDeviceInterface deviceInterface = testcommandsharp.testcommandclass.GetDeviceInterface(InterfaceDescriptorTypeHelper.INTERFACE_DESCRIPTOR_TYPE.CDC_ACM_SERIAL_INTERFACE);

                    if (deviceInterface != null)
                    {
                        portDescription = deviceInterface.UsbConfiguration.Description;
                        diagPortName = deviceInterface.SerialConfiguration.PortName;
                    }
                }

                // Both values must be present: a missing interface, or an interface type outside
                // the two branches above, reaches this check and fails the step.
                if (string.IsNullOrEmpty(portDescription) || string.IsNullOrEmpty(diagPortName))
                {
                    throw new TestApplicationException(TestAppErrorCode.CannotRetrieveDiagPortNameForDut, "call to 'testcommandclass.GetDeviceInterface()' returned either null or empty", TraceEventType.Error);
                }

                // Restart path: the old session is quit and cleared first, so the null check below
                // builds a fresh one; the delay gives the server time to shut down.
                if ((QPSTAutomation != null) && (parameters.RestartQPST == true))
                {
                    QPSTAutomation.quit(out resultStr);
                    QPSTAutomation = null;
                    testapplication.WaitMonitor.Wait(parameters.DelayAfterStoppingQPST, $"Waiting in {parameters.TestName} for QPST to stop");
                }

                if (QPSTAutomation == null)
                {
                    bool IsQpstOpen = Process.GetProcessesByName("QPSTServer").Length != 0;
                    QPSTAutomation = new QPSTAutomation();
                    // The new session gets a fixed settling time before its COM port list is read.
                    testapplication.WaitMonitor.Wait(parameters.DelayAfterStartingQPST, $"Waiting in {parameters.TestName} for QPST to start.");
                }

                //Get list of com port
                if (QPSTAutomation.getComPortList(out resultStr) != 0)
                {
                    throw new TestApplicationException(TestAppErrorCode.QMSL_FailedIsPhoneConnected, $"QPSTAutomation.getComPortList returned a failure.  Message: {resultStr}", TraceEventType.Error);
                }

                // Check if DIAG port is available. If so, port is already connected.
                if (QPSTAutomation.ComPortList != null && QPSTAutomation.ComPortList.Count > 0)
                {
                    List<string> comPortNames = new List<string>();
                    // When the diag port is already in QPST's list it is connected once here and
                    // the loop stops; the flag then keeps the block below from connecting a second
                    // time.
                    foreach (ComPortData item in QPSTAutomation.ComPortList)
                    {
                        if (diagPortName == item.PortName)
                        {
                            isComPortAlreadyConnected = true;

                            int connectResult = QPSTAutomation.connectDIAGport(diagPortName, diagPortName, out resultStr);
                            if (connectResult != 0)
                            {
                                throw new TestApplicationException(TestAppErrorCode.FailedToConnectToOutgoingIP, $"Failed to connect to Diag port, error message follows: {resultStr}", TraceEventType.Error);
                            }
                            else
                            {
                                testapplication.WaitMonitor.Wait(1.5, $"Waiting in {parameters.TestName} for QPST after connect DIAG port");
                                break;
                            }
                        }
                    }
                }

                // Port not in QPST's list yet, so it is connected here; either path ends with a
                // connect call and the same 1.5 second settle wait.
                if (!isComPortAlreadyConnected)
                {
                    //connect to port
                    if (QPSTAutomation.connectDIAGport(diagPortName, diagPortName, out resultStr) != 0)
                    {
                        throw new TestApplicationException(TestAppErrorCode.FailedToConnectToOutgoingIP, $"Failed to connect to Diag port, error message follows: {resultStr}", TraceEventType.Error);
                    }
                    else
                    {
                        testapplication.WaitMonitor.Wait(1.5, $"Waiting in {parameters.TestName} for QPST after connect DIAG port");
                    }
                }

                // Any earlier description is removed before depositing, so the bank holds the
                // value from this call.
                if (GlobalDataBank.ContainsKey("QPST_DEVICE_DESCRIPTION")) { GlobalDataBank.Remove("QPST_DEVICE_DESCRIPTION"); }
                GlobalDataBank.Deposit("QPST_DEVICE_DESCRIPTION", portDescription);
            }
            catch (Exception ex)
            {
                ret = ExceptionHandler(ex, out resultStr);
            }           

            if (parameters != null)
            {
                EvalAndLogResults(parameters.TestName/*testApplicationVariable_Name*/, parameters.StatusSpec, ret, out ret, null /*currentRow*/, resultStr);
            }

            Logger.LogFooter(EQUIP_NAME_FOR_LOGGING, parameters.TestName, ret.ToString());

            return ret;
        }

        /// <summary>
        /// Unloads the Qualcomm subsystem RF cal library only once every
        /// NumberOfRunsBeforeUnloadDll calls, counting the calls in the preserved data bank. With N
        /// = 3 the stored counter goes 0 to 1, then 1 to 2, and on the third call 2 meets the
        /// threshold 3 - 1, so the library is unloaded and the counter reset to 0. With N of 1 or
        /// less the threshold is 0 or below, so every call unloads.
        /// </summary>
        public static int QualcommUnloadSubSysRFCal_NET_TEST(QualcommUnloadSubSysRFCal_NETParameters parameters)
        {
            int ret = TEST_RESULT_PASS;
            string resultStr = string.Empty;
            int _numberOfRunsSoFar = Int32.MinValue;

            Logger.LogHeader(TestParameters.pCDM, EQUIP_NAME_FOR_LOGGING, parameters.TestName);

            try
            {
                // No stored counter yet is treated as zero previous runs.
                if (!GlobalDataBankPreserved.Withdrawl<int>("QualcommSubSysNumberOfRuns", out _numberOfRunsSoFar))
                {
                    _numberOfRunsSoFar = 0;
                }

                Logger.LogMessage(EQUIP_NAME_FOR_LOGGING, "QualcommSubSysNumberOfRuns Global Data Bank", "Number of previous runs retrieved from global databank = " + _numberOfRunsSoFar.ToString(), TraceEventType.Information);

                if (_numberOfRunsSoFar >= parameters.NumberOfRunsBeforeUnloadDll - 1)
                {
                    // The counter is reset only after the unload call returns; if the unload
                    // throws, the counter stays as it was and the next call tries again.
                    QiaInterface.UnloadSubSysRFCal_NET();


                    GlobalDataBankPreserved.Deposit("QualcommSubSysNumberOfRuns", 0);
                    Logger.LogMessage(EQUIP_NAME_FOR_LOGGING, "QualcommSubSysNumberOfRuns Global Data Bank", "Reset Global Databank Counter to 0", TraceEventType.Information);

                }
                else
                {
                    _numberOfRunsSoFar++;

                    GlobalDataBankPreserved.Deposit("QualcommSubSysNumberOfRuns", _numberOfRunsSoFar);
                    Logger.LogMessage(EQUIP_NAME_FOR_LOGGING, "QualcommSubSysNumberOfRuns Global Data Bank", "Number of Runs required to unload dll has not been met so incremented counter in global databank to = " + _numberOfRunsSoFar.ToString(), TraceEventType.Information);
                }
            }
            catch (Exception ex)
            {
                ret = ExceptionHandler(ex, out resultStr);
            }              

            if (parameters != null)
            {
                EvalAndLogResults(parameters.TestName/*testApplicationVariable_Name*/, parameters.StatusSpec, ret, out ret, null /*currentRow*/, resultStr);
            }
    
            Logger.LogFooter(EQUIP_NAME_FOR_LOGGING, parameters.TestName, ret.ToString());
    
            return ret;
        }

        /// <summary>
        /// Writes the cached cal data to a fixed intermediate XML file, copies it to
        /// FinalGeneratedPathlossFileLocation, and then deletes the intermediate. It depends on an
        /// earlier QualcommXttCreateCalFile_TEST call having filled the cache.
        /// </summary>
        public static int QualcommXttCreateCalFileFromCache_TEST(QualcommXttCreateCalFileFromCacheParameters parameters)
        {
            int ret = TEST_RESULT_PASS;
            string resultStr = string.Empty;

            Logger.LogHeader(TestParameters.pCDM, EQUIP_NAME_FOR_LOGGING, parameters.TestName);

            try
            {
                Logger.LogMessage(EQUIP_NAME_FOR_LOGGING, "", "Write cached data to c:\\prod\\temp\\Qualcomm\\Cal\\CalDB_NET.xml", TraceEventType.Information);

                if (!ConvertCSVToCalDB.WriteCache(out resultStr))
                {
                    throw new TestApplicationException(TestAppErrorCode.QualcommXmlFileParserError, resultStr, TraceEventType.Error);
                }

                Logger.LogMessage(EQUIP_NAME_FOR_LOGGING, "File Handling", $"Source File Created From QC tool: {"c:\\prod\\temp\\Qualcomm\\Cal\\CalDB_NET.xml"}", TraceEventType.Information);
                Logger.LogMessage(EQUIP_NAME_FOR_LOGGING, "", $"Copy generated xml loss file from {"c:\\prod\\temp\\Qualcomm\\Cal\\CalDB_NET.xml"} to {parameters.FinalGeneratedPathlossFileLocation}", TraceEventType.Information);
                
                // A failed copy throws before the delete below, so the intermediate file stays on
                // disk.
                if (!FileCopy(FixedPath.Local("c:\\prod\\temp\\Qualcomm\\Cal\\CalDB_NET.xml"), parameters.FinalGeneratedPathlossFileLocation, out resultStr))
                {
                    throw new TestApplicationException(TestAppErrorCode.ErrorCopyingFiles, resultStr, TraceEventType.Error);
                }

                File.Delete(FixedPath.Local("c:\\prod\\temp\\Qualcomm\\Cal\\CalDB_NET.xml"));
            }
            catch (Exception ex)
            {
                ret = ExceptionHandler(ex, out resultStr);
            }
            
            if (parameters != null)
            {
                EvalAndLogResults(parameters.TestName/*testApplicationVariable_Name*/, parameters.StatusSpec, ret, out ret, null, resultStr);
            }
    
            Logger.LogFooter(EQUIP_NAME_FOR_LOGGING, parameters.TestName, ret.ToString());
    
            return ret;
        }

        /// <summary>
        /// Converts the CSV results with the given prefix into CalDB data held in the cache, and
        /// can merge them into a cached cal file. For prefix ANT1 the intermediate file is
        /// c:\prod\temp\Qualcomm\Cal\ANT1_CalDB_NET.xml and the cached entry is NR5G_ANT1 under
        /// NR5G.
        /// </summary>
        public static int QualcommXttCreateCalFile_TEST(QualcommXttCreateCalFileParameters parameters)
        {
            int ret = TEST_RESULT_PASS;
            string resultStr = string.Empty;

            string filenameCalDbNet = FixedPath.Local($"c:\\prod\\temp\\Qualcomm\\Cal\\{parameters.CalFilePrefix}_CalDB_NET.xml");

            Logger.LogHeader(TestParameters.pCDM, EQUIP_NAME_FOR_LOGGING, parameters.TestName);

            try
            {
                // A leftover intermediate from an earlier run is removed so the conversion starts
                // from an empty file.
                if (File.Exists(filenameCalDbNet))
                {
                    Logger.LogMessage(EQUIP_NAME_FOR_LOGGING, "Create Cal File", $"CalDb intermediate file ({filenameCalDbNet}) exists, deleting before conversion.", TraceEventType.Information);
                    File.Delete(filenameCalDbNet);
                }

                Logger.LogMessage(EQUIP_NAME_FOR_LOGGING, "Create Cal File", "Converting Csv files to CalDb files", TraceEventType.Information);

                if (!ConvertCSVToCalDB.Convert(parameters.CalFilePrefix, out resultStr, parameters.CacheResults))
                {
                    throw new TestApplicationException(TestAppErrorCode.QualcommXmlFileParserError, $"Error converting CSV File: {resultStr}", TraceEventType.Error);
                }

                // This check runs after the conversion, so with CacheResults off the conversion
                // still happens but the step fails; later steps read only the cached copy.
                if (!parameters.CacheResults)
                {
                    throw new Exception("Must cach result!");
                }

                // The update touches only the cached copy named by CalDbNetFileToCacheCalLoss; the
                // file on disk is written later by QualcommXttCreateCalFileFromCache_TEST.
                if (parameters.UpdateCurrent == YesNoParameter.Yes)
                {
                    Logger.LogMessage(EQUIP_NAME_FOR_LOGGING, "Create Cal File", "Updating current cal file in cache with new cal data.", TraceEventType.Information);
                    if (!ConvertCSVToCalDB.updateCached(parameters.CalDbNetFileToCacheCalLoss, "NR5G", $"NR5G_{parameters.CalFilePrefix}", out resultStr))
                    {
                        throw new TestApplicationException(TestAppErrorCode.QualcommXmlFileParserError, resultStr, TraceEventType.Error);
                    }

                    Logger.LogMessage(EQUIP_NAME_FOR_LOGGING, "Create Cal File", "Cached file updated", TraceEventType.Information);
                }

            }
            catch (Exception ex)
            {
                ret = ExceptionHandler(ex, out resultStr);
            }


            if (parameters != null)
            {
                EvalAndLogResults(parameters.TestName/*testApplicationVariable_Name*/, parameters.StatusSpec, ret, out ret, null, resultStr);
            }
    
            Logger.LogFooter(EQUIP_NAME_FOR_LOGGING, parameters.TestName, ret.ToString());
    
            return ret;
        }

        /// <summary>
        /// Makes sure a default 5G cal file exists, creating it with DefaultLoss on the first call
        /// and only checking that it still exists on later calls.
        /// </summary>
        public static int QualcommXttCreateDefault5GCalFile_TEST(QualcommXttCreateDefault5GCalFileParameters parameters)
        {
            int ret = TEST_RESULT_PASS;
            string resultStr = string.Empty;
            string cal5GFilename = string.Empty;

            Logger.LogHeader(TestParameters.pCDM, EQUIP_NAME_FOR_LOGGING, parameters.TestName);

            try
            {
                // only run ONCE per run regardless of net or comp run

                // Use preserved global data bank so that comp & net runs both see that a
                // default 5G cal file has already been created.

                if (GlobalDataBankPreserved.TryGetValue<string>(tag_5G_cal, out cal5GFilename))
                {
                    // The recorded file must still exist; if it has been deleted the step fails
                    // rather than creating it again.
                    if (!File.Exists(cal5GFilename))
                    {
                        throw new TestApplicationException(TestAppErrorCode.FileDoesNotExist, $"{cal5GFilename} file does not exist.", TraceEventType.Error);
                    }
                }
                else
                {
                    cal5GFilename = parameters.SavedCalDbFileFullPath;

                    // The path is recorded only after a successful create, so a failed create
                    // leaves no entry and the next call tries again.
                    if( !ConvertCSVToCalDB.CreateDefault(cal5GFilename, parameters.DefaultLoss, out resultStr))
                    {
                        throw new TestApplicationException(TestAppErrorCode.QualcommXmlFileParserError, resultStr, TraceEventType.Error);
                    }

                    GlobalDataBankPreserved.Add(tag_5G_cal, cal5GFilename);
                }


            }
            catch (Exception ex)
            {
                ret = ExceptionHandler(ex, out resultStr);
            }


            if (parameters != null)
            {
                EvalAndLogResults(parameters.TestName/*testApplicationVariable_Name*/, parameters.StatusSpec, ret, out ret, null, resultStr);
            }
    
            Logger.LogFooter(EQUIP_NAME_FOR_LOGGING, parameters.TestName, ret.ToString());
    
            return ret;
        }

        /// <summary>
        /// Moves the positioner to the given X, Y and roll. It can replace the status spec with one
        /// built from those coordinates, so each position gets its own logged measurement.
        /// </summary>
        public static int PositionerMoveXYRoll_TEST(PositionerMoveXYRollParameters parameters)
        {

            int ret = TEST_RESULT_PASS;
            string resultStr = string.Empty;
            TestSpec overRideSpec = null;

            Logger.LogHeader(TestParameters.pCDM, EQUIP_NAME_FOR_LOGGING, parameters.TestName);

            try
            {

                if (parameters.OverrideStatusSpec == YesNoParameter.Yes)
                {
                    overRideSpec = new TestSpec();
                    // Formats the constant 1 as four hex digits, so the code is always POSM0001
                    // whatever the position; the description carries the coordinates, for example
                    // POS_MOVE_XY_R_10_20_90.
                    overRideSpec.MeasCode = $"POSM{1:X4}";
                    overRideSpec.MeasCodeDescription = "POS_MOVE_XY_R_" + parameters.x+ "_" + parameters.y+ "_" + parameters.roll; ;
                    // Both limits are 0 for the override spec.
                    overRideSpec.AddLimits(0, 0);

                }
                Positioner.moveToX_Y_Roll(parameters.x, parameters.y, parameters.roll);
            }
            catch (Exception ex)
            {
                ret = ExceptionHandler(ex, out resultStr);
            }



            if (parameters != null)
            {
                // The override spec is used only when it was built and has both a code and a
                // description; otherwise the step's own StatusSpec judges the result.
                if (overRideSpec != null && !string.IsNullOrEmpty(overRideSpec.MeasCode) &&
                    !string.IsNullOrEmpty(overRideSpec.MeasCodeDescription))
                {
                    EvalAndLogResults(parameters.TestName/*testApplicationVariable_Name*/, overRideSpec, ret, out ret, null, resultStr);
                }
                else
                {
                    EvalAndLogResults(parameters.TestName/*testApplicationVariable_Name*/, parameters.StatusSpec, ret, out ret, null, resultStr);
                }
            }

            Logger.LogFooter(EQUIP_NAME_FOR_LOGGING, parameters.TestName, ret.ToString());

            return ret;
        }

        /// <summary>
        /// Sends each raw data stream in turn and checks each response against the expected
        /// response at the same index. ExpectedResponses and ResponseValidationCriterias, and for
        /// substring checks the start index and length arrays, must be at least as long as
        /// SendDataStreams. With ThrowExceptionOnStatusFail the first failed check throws. Without
        /// it, processing stops at the first failed check and the method returns -9039980 in place
        /// of the pass code.
        /// </summary>
        public static int QualcomSendCommand(QualcommSendCommandParameters TestParametersObject, bool ThrowExceptionOnStatusFail)
        {
            string resultStr = string.Empty;
            string actualResponse = string.Empty;
            // One command object is reused for every stream; ResponseData is read straight after
            // each Execute, before the next stream replaces it.
            QualcommRawCommand rawCommand = new QualcommRawCommand();
            bool validResponse = false;
            int ret = TEST_RESULT_PASS;
            for (int i = 0; i < TestParametersObject.SendDataStreams.Length; i++)
            {
                // Cleared at the top of each pass; the SuccessOnly check below reads it as it
                // stands at that point.
                resultStr = string.Empty;

                Logger.LogMessage(EQUIP_NAME_FOR_LOGGING, "", $"Sending data stream '{TestParametersObject.SendDataStreams[i]}'", TraceEventType.Information);

                // The same Timeout value is passed for both timeout arguments.
                rawCommand.Execute(TestParametersObject.SendDataStreams[i], TestParametersObject.Timeout, TestParametersObject.Timeout);
                actualResponse = rawCommand.ResponseData;

                Logger.LogMessage(EQUIP_NAME_FOR_LOGGING, "", $"Response '{actualResponse}'", TraceEventType.Information);

                validResponse = false;
                if (TestParametersObject.ResponseValidationCriterias[i] == ValidationCriteria.ExactMatch)
                {
                    if (actualResponse == TestParametersObject.ExpectedResponses[i])
                    {
                        validResponse = true;
                    }
                }
                else if (TestParametersObject.ResponseValidationCriterias[i] == ValidationCriteria.Contains)
                {
                    if (actualResponse.Contains(TestParametersObject.ExpectedResponses[i]))
                    {
                        validResponse = true;
                    }
                }
                else if (TestParametersObject.ResponseValidationCriterias[i] == ValidationCriteria.SubstringExactMatch)
                {
                    // Compares only the slice at the given start index and length; for example,
                    // start 4 and length 2 on the response 0A0B0C01 compares 0C with the expected
                    // string. A slice that runs past the end of the response makes Substring
                    // throw, which leaves this method as an exception.
                    if (actualResponse.Substring(TestParametersObject.ResponseValidationSubstringStartIndex[i], TestParametersObject.ResponseValidationSubstringLength[i]) == TestParametersObject.ExpectedResponses[i])
                    {
                        validResponse = true;
                    }
                }
                else if (TestParametersObject.ResponseValidationCriterias[i] == ValidationCriteria.SuccessOnly)
                {
                    // Passes when resultStr is still empty; nothing in this pass sets it before
                    // this check.
                    if (string.IsNullOrEmpty(resultStr))
                        validResponse = true;
                }

                // A criterion that matches none of the branches above leaves validResponse false,
                // so the stream counts as failed.
                if (validResponse)
                {
                    Logger.LogMessage(EQUIP_NAME_FOR_LOGGING, "", $"Command response is OK since the response PASSED validation criteria '{TestParametersObject.ResponseValidationCriterias[i]}' against the expected response of '{TestParametersObject.ExpectedResponses[i]}'", TraceEventType.Information);
                }
                else
                {
                    resultStr = $"Command response is INVALID since the response FAILED validation criteria '{TestParametersObject.ResponseValidationCriterias[i]}' against the expected response of '{TestParametersObject.ExpectedResponses[i]}'";
                    Logger.LogMessage(EQUIP_NAME_FOR_LOGGING, "", resultStr, TraceEventType.Error);
                    if (ThrowExceptionOnStatusFail)
                    {
                        throw new TestApplicationException(TestAppErrorCode.TestCommandResponseDoesNotMatchExpectedResponse, resultStr, TraceEventType.Error);
                    }
                    else
                    {
                        ret = -9039980;
                        break;
                    }
                }

                Logger.LogMessage(EQUIP_NAME_FOR_LOGGING, "", $"Sent data stream '{TestParametersObject.SendDataStreams[i]}'", TraceEventType.Stop);
            }
            return ret;
        }

        /// <summary>
        /// Runs the send-command sequence in throwing mode, so the first failed response becomes an
        /// exception and is judged through the usual handler; the returned code is not used.
        /// </summary>
        public static int QualcommSendCommand_TEST(QualcommSendCommandParameters parameters)
        {
            int ret = TEST_RESULT_PASS;
            string resultStr = string.Empty;

            Logger.LogHeader(TestParameters.pCDM, EQUIP_NAME_FOR_LOGGING, parameters.TestName);
 
            try
            {
                QualcomSendCommand(parameters, true);
            }
            catch (Exception ex)
            {
                ret = ExceptionHandler(ex, out resultStr);
            }


            if (parameters != null)
            {
                EvalAndLogResults(parameters.TestName/*testApplicationVariable_Name*/, parameters.StatusSpec, ret, out ret, null, resultStr);
            }

            Logger.LogFooter(EQUIP_NAME_FOR_LOGGING, parameters.TestName, ret.ToString());
    
            return ret;
        }
        #endregion

        /// <summary>
        /// Converts the text value to the .NET type named by QcParameterType and writes it into an
        /// XTT test parameter, with or without low and high limits. A value that is not valid for
        /// its type, such as 300 for Byte, throws from Convert and fails the step. UInt and UInt32
        /// both give a 32-bit unsigned value, and Int and Int32 both give a 32-bit signed one. A
        /// type not listed in the switch leaves the value null, and null is what gets passed on.
        /// </summary>
        public static int QualcommUpdateXttParameter_TEST(QualcommUpdateXttParameterParameters parameters)
        {
            int ret = TEST_RESULT_PASS;
            string resultStr = string.Empty;
            bool qiaReturn = false;

            Logger.LogHeader(TestParameters.pCDM, EQUIP_NAME_FOR_LOGGING, parameters.TestName);
            try
            {
                object xttPropertyObj = null;
                switch (parameters.QcParameterType)
                {
                    case XttParameterTypes.String: xttPropertyObj = parameters.QcParameterValue; break;
                    case XttParameterTypes.Byte: xttPropertyObj = Convert.ToByte(parameters.QcParameterValue); break;
                    case XttParameterTypes.UInt16: xttPropertyObj = Convert.ToUInt16(parameters.QcParameterValue); break;
                    case XttParameterTypes.UInt32:
                    case XttParameterTypes.UInt:
                        xttPropertyObj = Convert.ToUInt32(parameters.QcParameterValue);
                        break;
                    case XttParameterTypes.UInt64: xttPropertyObj = Convert.ToUInt64(parameters.QcParameterValue); break;
                    case XttParameterTypes.SByte: xttPropertyObj = Convert.ToSByte(parameters.QcParameterValue); break;
                    case XttParameterTypes.Int16: xttPropertyObj = Convert.ToInt16(parameters.QcParameterValue); break;
                    case XttParameterTypes.Int32:
                    case XttParameterTypes.Int:
                        xttPropertyObj = Convert.ToInt32(parameters.QcParameterValue);
                        break;
                    case XttParameterTypes.Int64: xttPropertyObj = Convert.ToInt64(parameters.QcParameterValue); break;
                    case XttParameterTypes.Double: xttPropertyObj = Convert.ToDouble(parameters.QcParameterValue); break;
                }

                if (parameters.QcParameterContainsLimits)
                {
                    // The limits are passed to the interface as their string forms.
                    qiaReturn = QiaInterface.UpdateTestParameterWithLimits(parameters.QcTestName, parameters.QcParameterName, xttPropertyObj, parameters.QcParamLimits.LowLimit.ToString(), parameters.QcParamLimits.HighLimit.ToString());
                }
                else
                {
                    qiaReturn = QiaInterface.UpdateTestParameter(parameters.QcTestName, parameters.QcParameterName, xttPropertyObj);
                }

                // The update calls report failure through a false return, not an exception, so it
                // is turned into one here to reach the shared handler.
                if (!qiaReturn)
                {
                    throw new TestApplicationException(TestAppErrorCode.InvalidParameterValue, "Failed to update XTT Parameter", TraceEventType.Error);
                }
            }
            catch (Exception ex)
            {
                ret = ExceptionHandler(ex, out resultStr);
            }

            if (parameters != null)
            {
                EvalAndLogResults(parameters.TestName/*testApplicationVariable_Name*/, parameters.StatusSpec, ret, out ret, null, resultStr);
            }

            Logger.LogFooter(EQUIP_NAME_FOR_LOGGING, parameters.TestName, ret.ToString());

            return ret;
        }

        /// <summary>
        /// Builds a Qualcomm test command either by its registered name or from a raw opcode, runs
        /// it on the given USB port and interface, and can compare the response with an expected
        /// hex string. It is judged against OverallStatusSpec rather than StatusSpec.
        /// </summary>
        public static int sendTestCommand_TEST(sendTestCommandParameters parameters)
        {
            int ret = TEST_RESULT_PASS;
            testcommandsharp.testcommandclass qcTestCommand = null;
            string logMsg = "";
            string failureInfo = string.Empty;
            string sTestName = parameters.TestName;

            Logger.LogHeader(TestParameters.pCDM, EQUIP_NAME_FOR_LOGGING, sTestName);

            try
            {
                if (parameters.CommandNameType == TestCommandNameVariableType.TcmdName)
                {
                    // Lookup by name returns null for an unknown command, which is reported as a
                    // critical failure.
                    qcTestCommand = testcommandsharp.testcommandclass.CreateTestCommand(parameters.Command);
                    if (qcTestCommand == null)
                    {
                        logMsg = "Test command '" + parameters.Command + "' does not exist in test command assembly";
                        throw new TestApplicationException(TestAppErrorCode.TestCommandDoesNotExist, logMsg, TraceEventType.Critical);
                    }
                    qcTestCommand.Build(parameters.SendData);
                }
                else if (parameters.CommandNameType == TestCommandNameVariableType.OpCode)
                {
                    qcTestCommand = new testcommandsharp.testcommandclass();
                    qcTestCommand.Build(parameters.Command, parameters.SendData);
                }

                // Timeout is in seconds and the command takes milliseconds, so 5 becomes 5000;
                // zero or a negative value uses the command's own default timeout.
                if (parameters.Timeout > 0)
                {
                    qcTestCommand.Execute(parameters.UsbPortNumber, parameters.InterfaceType, parameters.Timeout * 1000);
                }
                else
                {
                    qcTestCommand.Execute(parameters.UsbPortNumber, parameters.InterfaceType);
                }


                // The response is checked only when an expected value is given; the hex comparison
                // ignores case, so 0a1B matches 0A1b.
                if (!String.IsNullOrEmpty(parameters.ResponseData))
                {
                    if (!parameters.ResponseData.Equals(qcTestCommand.GetTestCommandDataStringHex(), StringComparison.OrdinalIgnoreCase))
                    {
                        logMsg = "Actual test command response of '" + qcTestCommand.GetTestCommandDataStringHex() + "' does not match expected response of '" + parameters.ResponseData + "'";
                        throw new TestApplicationException(TestAppErrorCode.TestCommandResponseDoesNotMatchExpectedResponse, logMsg, TraceEventType.Error);
                    }
                }
            }
            catch (Exception ex)
            {
                ret = ExceptionHandler(ex, out failureInfo);
            }

            if (parameters != null)
            {
                EvalAndLogResults(parameters.TestName/*testApplicationVariable_Name*/, parameters.OverallStatusSpec, ret, out ret, null, failureInfo);
            }

            Logger.LogFooter(EQUIP_NAME_FOR_LOGGING, sTestName, ret.ToString());

            return ret;
        }

        /// <summary>
        /// Switches the handset from AP mode to modem mode through the META driver, using the DUT
        /// id held by MtkMetaDrivers. Unlike the other steps this one is an instance method.
        /// </summary>
        public int MtkMetaDutAPToModemMode_TEST(MtkMetaDutAPToModemModeParameters parameters)
        {
            int ret = TEST_RESULT_PASS;
            string resultStr = string.Empty;

            Logger.LogHeader(TestParameters.pCDM, EQUIP_NAME_FOR_LOGGING, parameters.TestName);

            try
            {
                Logger.LogMessage(EQUIP_NAME_FOR_LOGGING, "", "Dut AP Mode Switch To Modem Mode...", TraceEventType.Information);
                MtkMetaDriver.METAAPP_HIGH_LEVEL_RESULT nStatus = MtkMetaDriver.METAAPP_ApToModemAllInOne_r(MtkMetaDrivers.m_nDutID);
                switch (nStatus) //0:Success  14:CONNTED  15:MODEM
                {
                    case 0:
                    // Database mismatches on the AP or modem side are treated as a successful
                    // switch; every other result fails the step.
                    case MtkMetaDriver.METAAPP_HIGH_LEVEL_RESULT.AP_DATABASE_NOT_MATCH:
                    case MtkMetaDriver.METAAPP_HIGH_LEVEL_RESULT.MD_DATABASE_NOT_MATCH:
                        break;
                    default:
                        Logger.LogMessage(EQUIP_NAME_FOR_LOGGING, "", "Dut AP Mode Switch To Modem Mode Failed, Error " + nStatus.ToString(), TraceEventType.Information);
                        throw new TestApplicationException(-1, $"Dut AP Mode Switch To Modem Mode Failed, Error: {nStatus.ToString()}", TraceEventType.Error);
                }
                Logger.LogMessage(EQUIP_NAME_FOR_LOGGING, "", "Dut AP Mode Switch To Modem Mode Success", TraceEventType.Information);
            }
            catch (Exception ex)
            {
                ret = ExceptionHandler(ex, out resultStr);
            }

            if (parameters != null)
            {
                EvalAndLogResults(parameters.TestName/*testApplicationVariable_Name*/, parameters.StatusSpec, ret, out ret, null, resultStr);
            }

            Logger.LogFooter(EQUIP_NAME_FOR_LOGGING, parameters.TestName, ret.ToString());

            return ret;
        }
    }
}
