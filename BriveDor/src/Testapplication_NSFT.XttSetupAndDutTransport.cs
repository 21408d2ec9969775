/*
 * Test steps that a host application calls. Every method follows the same pattern: log a header,
 * do its work inside a try block, turn any exception into a result code and message through
 * ExceptionHandler, pass that code to EvalAndLogResults against the step's StatusSpec, log a
 * footer, and return the final code. One step copies configuration XML files into the factory
 * database folder. Two steps wait for a device or an interface to be removed from a USB port. One
 * step sets the ADB state. The last step sends data streams to the device and checks each
 * response, with an option to retry until the response passes or a timeout runs out. The steps
 * share static members such as Logger, UnitTrackId and TestSetEquipmentModel.
 */
using System;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.IO;

using testapplication;
using static testapplication.Testapplication;


namespace BriveDor
{
    public partial class Testapplication_NSFT // Note do not modify this class to be anything less than public, otherwise automatic invoking by host application will not work!
    {
        
/// <summary>
/// Copies up to four optional files into DefaultDatabaseLocationInFactoryTestPlan under fixed
/// destination names, and skips any source parameter that is null or empty. The copies run in
/// order, and the first failed copy throws, so files later in the order are not copied. The result
/// is 0 when nothing fails; otherwise it is the code ExceptionHandler returns, after
/// EvalAndLogResults has processed it.
/// </summary>
public static int QualcommXttSetupXmlFiles_TEST(QualcommXttSetupXmlFilesParameters parameters)
{
    #region *** Method variable declares and initalization ***

    int rescode = 0;
    string msg = string.Empty;

    Logger.LogHeader(TestParameters.pCDM, EQUIP_NAME_FOR_LOGGING, parameters.TestName);

    #endregion

    try
    {
        string CDMPath = DefaultDatabaseLocationInFactoryTestPlan;
        string FileToUse = "";

        // The destination folder is created first so that the FileCopy calls below have a target
        // directory.
        if (!Directory.Exists(CDMPath))
        {
            Directory.CreateDirectory(CDMPath);
        }
        
        if (!String.IsNullOrEmpty(parameters.StationConfigFile))
        {
            if (!FileCopy(parameters.StationConfigFile, Path.Combine(CDMPath, "stationconfig.xml"), out msg))
            {
                throw new TestApplicationException(TestAppErrorCode.ErrorCopyingFiles, msg, TraceEventType.Error);
            }
        }

        if (!String.IsNullOrEmpty(parameters.EquipConfigFile))
        {
            // With dynamic selection turned off, the configured file is copied as given; otherwise
            // a model-specific subfolder next to it is used.
            if (parameters.DetermineEquipConfigDynamiclyBasedOnTestSet == YesNoParameter.No)
            {
                if (!FileCopy(parameters.EquipConfigFile, Path.Combine(CDMPath, "equipconfig.xml"), out msg))
                {
                    throw new TestApplicationException(TestAppErrorCode.ErrorCopyingFiles, msg, TraceEventType.Error);
                }
            }
            else
            {
                // The model subfolder is inserted between the folder and the file name,
                // uppercased. For example, with EquipConfigFile "C:\cfg\equipconfig.xml" and
                // TestSetEquipmentModel "abc", the file read is "C:\cfg\ABC\equipconfig.xml".
                FileToUse = Path.GetDirectoryName(parameters.EquipConfigFile) + "\\" + testapplication.Testapplication.TestSetEquipmentModel.ToUpper() + "\\" + Path.GetFileName(parameters.EquipConfigFile);
                testapplication.Testapplication.Logger.LogMessage(testapplication.Testapplication.EQUIP_NAME_FOR_LOGGING, "", "Using the following Path for Equip Config File " + FileToUse, TraceEventType.Information);
                if (!FileCopy(FileToUse, Path.Combine(CDMPath, "equipconfig.xml"), out msg))
                {
                    throw new TestApplicationException(TestAppErrorCode.ErrorCopyingFiles, msg, TraceEventType.Error);
                }
            }
        }

        if (!String.IsNullOrEmpty(parameters.QseqConfigFile))
        {
            if (parameters.DetermineQSEQRFVFSXMLDynamiclyBasedOnTestSet == YesNoParameter.No)
            {
                if (!FileCopy(parameters.QseqConfigFile, Path.Combine(CDMPath, "QSEQ_DeviceConfig_RFVFS.xml"), out msg))
                {
                    throw new TestApplicationException(TestAppErrorCode.ErrorCopyingFiles, msg, TraceEventType.Error);
                }
            }
            else
            {
                // The QSEQ file uses the same model-subfolder rule as the equipment config, and it
                // has its own Yes/No switch.
                FileToUse = Path.GetDirectoryName(parameters.QseqConfigFile) + "\\" + testapplication.Testapplication.TestSetEquipmentModel.ToUpper() + "\\" + Path.GetFileName(parameters.QseqConfigFile);
                testapplication.Testapplication.Logger.LogMessage(testapplication.Testapplication.EQUIP_NAME_FOR_LOGGING, "", "Using the following Path for QSEQ Device Config File " + FileToUse, TraceEventType.Information);
                if (!FileCopy(FileToUse, Path.Combine(CDMPath, "QSEQ_DeviceConfig_RFVFS.xml"), out msg))
                {
                    throw new TestApplicationException(TestAppErrorCode.ErrorCopyingFiles, msg, TraceEventType.Error);
                }
            }
        }

        if (!String.IsNullOrEmpty(parameters.CalDbNetFile_LeftOrRight))
        {
            // This destination is built by string concatenation rather than Path.Combine, but it
            // still lands in the same database folder as the other files.
            if (!FileCopy(parameters.CalDbNetFile_LeftOrRight, DefaultDatabaseLocationInFactoryTestPlan + @"\CalDB_NET.xml", out msg))
            {
                throw new TestApplicationException(TestAppErrorCode.ErrorCopyingFiles, msg, TraceEventType.Error);
            }
        }
	}
	catch (Exception e)
	{
		// ExceptionHandler supplies both the result code and the message text that
		// EvalAndLogResults logs below.
		rescode = ExceptionHandler(e, out msg);
	}

    if (parameters != null)
    {
        // EvalAndLogResults checks rescode against StatusSpec and writes the final code back into
        // rescode through its out parameter.
        EvalAndLogResults(parameters.TestName, parameters.StatusSpec, rescode, out rescode, null, msg,
                          null);
    }

    Logger.LogFooter(EQUIP_NAME_FOR_LOGGING, parameters.TestName, rescode.ToString()); // This must be the last statement in method.
    return rescode;
}

/// <summary>
/// Blocks until the device on the given USB port is removed or the wait times out. The return value
/// of Execute becomes the result code directly.
/// </summary>
public static int WaitForDeviceRemoval_TEST(WaitForDeviceRemovalParameters parameters)
{
    #region *** Method variable declares and initalization ***

    int rescode = 0;
    string msg = string.Empty;
    testcommandsharp.WaitForRemoval Cmd_WaitForRemoval = new testcommandsharp.WaitForRemoval();

    Logger.LogHeader(TestParameters.pCDM, EQUIP_NAME_FOR_LOGGING, parameters.TestName);

    #endregion

    try
    {
        // Timeout is multiplied by 1000 before it is passed, so a Timeout of 5 reaches Execute as
        // 5000.
        rescode = Cmd_WaitForRemoval.Execute(parameters.DeviceAssignedUsbPortNumber,(parameters.Timeout*1000));
	}
	catch (Exception e)
	{
        rescode = ExceptionHandler(e, out msg);
	}

    if (parameters != null)
    {
        EvalAndLogResults(parameters.TestName, parameters.StatusSpec, rescode, out rescode, null, msg, null);
    }

    Logger.LogFooter(EQUIP_NAME_FOR_LOGGING, parameters.TestName, rescode.ToString()); // This must be the last statement in method.
    return rescode;
}

/// <summary>
/// Same as WaitForDeviceRemoval_TEST, except that the WaitForRemoval overload used here also takes
/// InterfaceType and a trailing 0.
/// </summary>
public static int WaitForInterfaceRemoval_TEST(WaitForInterfaceRemovalParameters parameters)
{
    #region *** Method variable declares and initalization ***

    int rescode = 0;
    string msg = string.Empty;
    testcommandsharp.WaitForRemoval Cmd_WaitForIntRemoval = new testcommandsharp.WaitForRemoval();

    Logger.LogHeader(TestParameters.pCDM, EQUIP_NAME_FOR_LOGGING, parameters.TestName);

    #endregion

    try
    {
        // Timeout is scaled by 1000 here too, and the return value of Execute becomes rescode.
        rescode = Cmd_WaitForIntRemoval.Execute(parameters.DeviceAssignedUsbPortNumber, parameters.InterfaceType,parameters.Timeout*1000,0);
	}
	catch (Exception e)
	{
        rescode = ExceptionHandler(e, out msg);
	}

    if (parameters != null)
    {
        EvalAndLogResults(parameters.TestName, parameters.StatusSpec, rescode, out rescode, null, msg, null);
    }

    Logger.LogFooter(EQUIP_NAME_FOR_LOGGING, parameters.TestName, rescode.ToString()); // This must be the last statement in method.
    return rescode;
}

/// <summary>
/// Sets the ADB state through a CRTL_ADB command configured with the SetState action and the
/// requested AdbState.
/// </summary>
public static int AdbEnableDisable_TEST(AdbEnableDisableParameters parameters)
{
    #region *** Method variable declares and initalization ***

    int rescode = 0;
    string msg = string.Empty;

    Logger.LogHeader(TestParameters.pCDM, EQUIP_NAME_FOR_LOGGING, parameters.TestName);

    #endregion

    try
    {
        // The command is configured by object initializer before Build is called, and Build is
        // called before Execute.
        testcommandsharp.CRTL_ADB Cmd_AdbEnableDisable = new testcommandsharp.CRTL_ADB()
        {                                        
                    CRTL_ADB_Action = testcommandsharp.CRTL_ADB.Action.SetState,
                    CRTL_ADB_Data = parameters.AdbState
                                    };
        Cmd_AdbEnableDisable.Build();
        // The return value of Execute is not read, so rescode stays 0 unless Build or Execute
        // throws.
        Cmd_AdbEnableDisable.Execute(); 
	}
	catch (Exception e)
	{
        rescode = ExceptionHandler(e, out msg);
	}

    if (parameters != null)
    {
        EvalAndLogResults(parameters.TestName, parameters.StatusSpec, rescode, out rescode, null, msg, null);
    }

    Logger.LogFooter(EQUIP_NAME_FOR_LOGGING, parameters.TestName, rescode.ToString()); // This must be the last statement in method.
    return rescode;
}

/// <summary>
/// Sends each entry of SendDataStreams in turn and checks the response with the criterion at the
/// same index. ResponseValidationCriterias, ExpectedResponses, the substring start and length
/// arrays, and DutRespStatusSpecs are all read by that same index, so they need at least as many
/// entries as SendDataStreams wherever the chosen criterion uses them. The first failing stream
/// throws, which stops the streams after it.
/// </summary>
public static int DutDataTransport_TEST(DutDataTransportParameters parameters)
{
    #region *** Method variable declares and initalization ***

    int rescode = 0;
    string msg = string.Empty;
    // dutRsp keeps its value across streams, so a blank send stream can re-validate the previous
    // response.
    string dutRsp = string.Empty;       

    Logger.LogHeader(TestParameters.pCDM, EQUIP_NAME_FOR_LOGGING, parameters.TestName); 

    #endregion

    try
    {
        testcommandsharp.DataTransport Cmd_DataTransport = new testcommandsharp.DataTransport();
        // Interface and framing settings are applied once and reused for every stream.
        Cmd_DataTransport.InterfaceType = parameters.InterfaceType;
        Cmd_DataTransport.DataFormat = parameters.DataFormat;
        Cmd_DataTransport.SendStopByte = parameters.SendStopByte;
        Cmd_DataTransport.ReceiveStopByte = parameters.ReceiveStopByte;
        bool loopUntil_Done = false;

        Stopwatch loopTestStopTimer = new Stopwatch();

        #region *** Go send data, loop until done ***

        for (int ctr = 0; ctr < parameters.SendDataStreams.Length; ctr++)
        {
            // The stopwatch restarts for each stream, so LoopTimeout limits each stream's retries
            // separately, not the whole test.
            loopTestStopTimer.Reset();
            loopTestStopTimer.Start();
            // val stays -1 until a numeric or hex parse assigns it.
            double val=-1;

            // Attempts repeat only when LoopUntilExpectedResponse is Yes, the response has not
            // passed, and ElapsedMilliseconds is still within LoopTimeout. Otherwise there is
            // exactly one attempt.
            do
            {
                // msg is cleared on each attempt because the None criterion passes only when msg
                // is empty.
                msg = string.Empty;

                // The first stream is always sent, even if it is empty. A later empty stream sends
                // nothing and is checked against the previous stream's response.
                if (!string.IsNullOrEmpty(parameters.SendDataStreams[ctr]) || ctr == 0)
                {
                    string sendStream = ReplaceTextStreamVariableMarkersWithAssociatedValues(parameters.SendDataStreams[ctr]);

                    #region *** Append timestamp and UNITTRACKID to command if needed ***
                    
					if (parameters.AppendTrackIdDateTimeToSendData.Equals(YesNoParameter.Yes))
                    {
                        string dt = DateTime.Now.ToString("yyyy-MM-dd_HH-mm-ss");                       
                        if (parameters.AppendPriorToExtension.Equals(YesNoParameter.Yes))
                        {
                            // Inserts the track ID and timestamp before the last dot, so
                            // "report.txt" becomes "report_<UnitTrackId>_<timestamp>.txt". With no
                            // dot, LastIndexOf gives -1, and Insert throws, which ends the test
                            // through the catch block.
                            int last_dot = sendStream.LastIndexOf('.');
                            string to_add = String.Format("_{0}_{1}",UnitTrackId, dt);
                            sendStream = sendStream.Insert(last_dot, to_add);
                        }
                        else
                        {
                            // Without the extension option, the track ID and timestamp are
                            // appended to the end, for example "report_<UnitTrackId>_<timestamp>".
                            sendStream = String.Format("{0}_{1}_{2}", sendStream, UnitTrackId, dt);
                        }
                    }

                    #endregion   

                    testapplication.Testapplication.Logger.LogMessage(EQUIP_NAME_FOR_LOGGING, "DutDataTransport", string.Format("Sending data stream '{0}'", sendStream), TraceEventType.Information);
                    Cmd_DataTransport.SendData(sendStream, parameters.Timeout);

                    if (parameters.DelayBetweenWriteAndRead > 0)
                    {
                        testapplication.WaitMonitor.Wait(parameters.DelayBetweenWriteAndRead, "Delay between write and read.");
                    }

                    // The response is read with the same Timeout as the send. When the write-read
                    // delay above is positive, WaitMonitor pauses before this read.
                    dutRsp = Cmd_DataTransport.ReceiveData(0, parameters.Timeout);
                    testapplication.Testapplication.Logger.LogMessage(EQUIP_NAME_FOR_LOGGING, "DutDataTransport", string.Format("Response '{0}'", dutRsp), TraceEventType.Information);
                }
                else
                {
                    testapplication.Testapplication.Logger.LogMessage(EQUIP_NAME_FOR_LOGGING, "DutDataTransport", string.Format("Command to send is blank so use previous response data stream '{0}'", dutRsp), TraceEventType.Information);
                }

                #region *** Validate response ***

                // The pass flag is reset on each attempt so that a result from an earlier attempt
                // cannot carry over.
                loopUntil_Done = false;

                if (parameters.ResponseValidationCriterias[ctr] == ValidationCriteria.ExactMatch)
                {
                    if (dutRsp == parameters.ExpectedResponses[ctr])
                    {
                        loopUntil_Done = true;
                    }
                }
                else if (parameters.ResponseValidationCriterias[ctr] == ValidationCriteria.Contains)
                {
                    if (dutRsp.Contains(parameters.ExpectedResponses[ctr]))
                    {
                        loopUntil_Done = true;
                    }
                }
                else if (parameters.ResponseValidationCriterias[ctr] == ValidationCriteria.SubstringExactMatch)
                {
                    // Substring throws if the response is shorter than start index plus length,
                    // and that exception ends the test instead of triggering a retry.
                    if (dutRsp.Substring(parameters.ResponseValidationSubstringStartIndex[ctr], parameters.ResponseValidationSubstringLength[ctr]) == parameters.ExpectedResponses[ctr])
                    {
                        loopUntil_Done = true;
                    }
                }
                else if (parameters.ResponseValidationCriterias[ctr] == ValidationCriteria.None && string.IsNullOrEmpty(msg))
                {
                    loopUntil_Done = true;
                }
                else if (parameters.ResponseValidationCriterias[ctr] == ValidationCriteria.ValueCheck || parameters.ResponseValidationCriterias[ctr] == ValidationCriteria.SubstringValueCheck)
                {
                    string strval="" ;
                    if (parameters.ResponseValidationCriterias[ctr] == ValidationCriteria.SubstringValueCheck)
                    {
                        strval = dutRsp.Substring(parameters.ResponseValidationSubstringStartIndex[ctr], parameters.ResponseValidationSubstringLength[ctr]);
                    }
                    else
                    {
                        strval = dutRsp;
                    }
                    // A response that is not numeric leaves the flag false, so the attempt is
                    // retried when looping is enabled.
                    if (double.TryParse(strval, out val))
                    {
                        loopUntil_Done = EvaluateResults(parameters.DutRespStatusSpecs[ctr], val);
                    }
                }
                else if (parameters.ResponseValidationCriterias[ctr] == ValidationCriteria.HexValueCheck || parameters.ResponseValidationCriterias[ctr] == ValidationCriteria.SubstringHexValueCheck)
                {
                    string strval = "";
                    if (parameters.ResponseValidationCriterias[ctr] == ValidationCriteria.SubstringHexValueCheck)
                    {
                        strval = dutRsp.Substring(parameters.ResponseValidationSubstringStartIndex[ctr], parameters.ResponseValidationSubstringLength[ctr]);
                    }
                    else
                    {
                        strval = dutRsp;
                    }
                    // Unlike the TryParse path, Convert.ToInt32 with base 16 throws on text that
                    // is not hex, which ends the test without retrying. "1A", for example, becomes
                    // 26.
                    val = Convert.ToInt32(strval, 16);
                    loopUntil_Done = EvaluateResults(parameters.DutRespStatusSpecs[ctr], val);
                }

                // The loop delay is applied after every failed attempt while looping is on,
                // including the last one before the timeout ends the loop.
                if (parameters.LoopUntilExpectedResponse == YesNoParameter.Yes && !loopUntil_Done)
                {
                    WaitMonitor.Wait(parameters.LoopDelay, "Wait before next command try.");
                }

                #endregion
            }
            while (parameters.LoopUntilExpectedResponse == YesNoParameter.Yes && loopUntil_Done == false && loopTestStopTimer.ElapsedMilliseconds <= parameters.LoopTimeout);
            loopTestStopTimer.Stop();

            // For text criteria the final pass or fail comes from loopUntil_Done. The four value
            // criteria instead re-parse the final response and run it through EvalAndLogResults,
            // so the measured value is logged against its spec.
            if (parameters.ResponseValidationCriterias[ctr] != ValidationCriteria.ValueCheck && parameters.ResponseValidationCriterias[ctr] != ValidationCriteria.SubstringValueCheck && parameters.ResponseValidationCriterias[ctr] != ValidationCriteria.HexValueCheck && parameters.ResponseValidationCriterias[ctr] != ValidationCriteria.SubstringHexValueCheck)
            {
                if (loopUntil_Done)
                {
                    Logger.LogMessage(EQUIP_NAME_FOR_LOGGING, "DutDataTransport", string.Format("Command response is OK since the response PASSED validation criteria '{0}' against the expected response of '{1}'", parameters.ResponseValidationCriterias[ctr], parameters.ExpectedResponses[ctr]), TraceEventType.Information);
                }
                else
                {
                    msg = string.Format("Command response is INVALID since the response FAILED validation criteria '{0}' against the expected response of '{1}' while the response is '{2}'  ", parameters.ResponseValidationCriterias[ctr], parameters.ExpectedResponses[ctr],dutRsp);
                    Logger.LogMessage(EQUIP_NAME_FOR_LOGGING, "DutDataTransport", msg, TraceEventType.Error);
                    // Throwing here skips the streams that remain; the catch block turns this into
                    // the step's result code.
                    throw new TestApplicationException(TestAppErrorCode.TestCommandResponseDoesNotMatchExpectedResponse, msg, TraceEventType.Error);
                }
            }
            else
            {
                // The value is extracted again from the last response received, using the same
                // substring rule as the retry loop.
                string strval = "";
                if (parameters.ResponseValidationCriterias[ctr] == ValidationCriteria.SubstringValueCheck || parameters.ResponseValidationCriterias[ctr] == ValidationCriteria.SubstringHexValueCheck)
                {
                    strval = dutRsp.Substring(parameters.ResponseValidationSubstringStartIndex[ctr], parameters.ResponseValidationSubstringLength[ctr]);
                }
                else
                {
                    strval = dutRsp;
                }
                if (parameters.ResponseValidationCriterias[ctr] == ValidationCriteria.HexValueCheck || parameters.ResponseValidationCriterias[ctr] == ValidationCriteria.SubstringHexValueCheck)
                {
                    val = Convert.ToInt32(strval, 16);
                    // rescode receives this stream's own limit result. A non-zero code throws; a
                    // zero code lets the next stream run.
                    EvalAndLogResults(parameters.TestName, parameters.DutRespStatusSpecs[ctr], val, out rescode, null, null, null);
                    if (rescode != 0)
                    {
                        msg = string.Format("Command response value check out of Limits. Value: {0}", val);
                        Logger.LogMessage(EQUIP_NAME_FOR_LOGGING, "DutDataTransport", msg, TraceEventType.Error);
                        throw new TestApplicationException(TestAppErrorCode.CommandResponseCheckValueOutsideLimitsSpec, msg, TraceEventType.Error);
                    }
                }
                else if (double.TryParse(strval, out val))
                {
                    // Decimal values are evaluated against the same per-stream spec as hex values.
                    EvalAndLogResults(parameters.TestName, parameters.DutRespStatusSpecs[ctr], val, out rescode, null, null, null);
                    if (rescode != 0)
                    {
                        msg = string.Format("Command response value check out of Limits. Value: {0}", val);
                        Logger.LogMessage(EQUIP_NAME_FOR_LOGGING, "DutDataTransport", msg, TraceEventType.Error);
                        throw new TestApplicationException(TestAppErrorCode.CommandResponseCheckValueOutsideLimitsSpec, msg, TraceEventType.Error);
                    }
                }
                else
                {
                    // A final response that cannot be parsed as a number fails with its own error
                    // code, separate from an out-of-limits value.
                    msg = string.Format("Command response is INVALID! Response is not VALUE. Response: {0}", strval);
                    Logger.LogMessage(EQUIP_NAME_FOR_LOGGING, "DutDataTransport", msg, TraceEventType.Error);
                    throw new TestApplicationException(TestAppErrorCode.CommandResponseInvalidValue, msg, TraceEventType.Error);
                }
            }    
        }

        #endregion  
        
    }
	catch (Exception e)
	{
        // Any failure above, including a thrown validation error, lands here and is turned into a
        // code and message.
        rescode = ExceptionHandler(e, out msg);
	}

    if (parameters != null)
    {
        // The overall result is judged against StatusSpec. Passing streams leave rescode at 0 or
        // at the last zero value-check result.
        EvalAndLogResults(parameters.TestName, parameters.StatusSpec, rescode, out rescode, null, msg, null);
    }

    Logger.LogFooter(EQUIP_NAME_FOR_LOGGING, parameters.TestName, rescode.ToString()); // This must be the last statement in method.
    return rescode;
}
    }
}
