/*
 * Defines test steps that drive an Android device under test, either by running ADB commands or by
 * filling parameter objects for Testapplication_NSFT calls, and maps each outcome to a
 * ZendaZa.StepResult. The ADB steps share one pattern: an ADB_Test gets a command and a 10,000 ms
 * bound, and it is rerun until a response has no line equal to "error" or "fail". In those steps
 * an exception is logged and gives Failed. The parameter-driven steps map status 0 to Passed and
 * anything else, including a caught exception, to Retried. Two TestParameters classes declare
 * engine-configurable parameters, and the data transport one keeps its linked arrays sized to
 * SEND_DATA and validates them.
 */
using System;
using System.Linq;

namespace BriveDor
{

/// <summary>
/// Brings the display to the state named by display_On_Off in three phases sharing one ADB_Test. It
/// reads the interactive state, presses the power key only when that state does not match, then
/// reads the state again and bases the result on the second reading.
/// </summary>
public class AdbShellSetDisplayOnOff : RfTest
{
    /// <summary>
    /// Uses the runtime type's full name, so a subclass logs under its own name rather than this
    /// class's.
    /// </summary>
    string TAG => GetType().FullName;
    /// <summary>
    /// Target display state. The comparisons below upper-case both sides, so "on", "ON" and "On"
    /// all mean on, and any other text means off. With "Off", an awake device counts as a mismatch
    /// and a non-awake one as a match.
    /// </summary>
    string display_On_Off = "Off";

    /// <summary>
    /// Phase one may break out of its loop with ExpectedMatchFound set, and later phases run only
    /// when it is still false. The results variable is written by each phase, so its value at
    /// return is whatever the last phase that ran assigned, unless the catch block replaces it with
    /// Failed.
    /// </summary>
    protected override ZendaZa.StepResult TestRun(ZendaZa.IDevice device, ZendaZa.ICache cache)
    {
        // Starting at Retried means that a poll loop which never sees a clean response before its
        // time bound returns Retried, not Passed.
        ZendaZa.StepResult results = ZendaZa.StepResult.Retried;
        var message = string.Empty;

        try
        {
            // Stays false both on a real mismatch and when every attempt in the first loop
            // returned an error line. Either way, the power key press below follows.
            bool ExpectedMatchFound = false;
            #region
            // One ADB_Test is reused by all three phases; each phase rewrites adbCmd and the
            // timeout before running it again.
            ADB_Test ADB_test1 = new ADB_Test();
            // Only the first non-empty line of the response is examined below, so this command
            // relies on the filtered interactiveState line coming first in adbStandardResponse.
            ADB_test1.adbCmd = "shell dumpsys window policy |findstr interactiveState=";
            // The same 10,000 ms value also bounds the stopwatch loop below, which repeats the
            // command until a usable response arrives.
            ADB_test1.adbWaitResponseTimeOutMilliSeconds = 10000;
            // A fresh stopwatch per phase gives each phase its own full time window rather than a
            // shared one.
            var sWatch = new System.Diagnostics.Stopwatch();
            sWatch.Reset();
            sWatch.Start();
            // The bound is checked before each attempt, so a new attempt can still start at, say,
            // 9,990 ms and run to completion. Attempts follow each other with no pause between
            // them.
            while (sWatch.ElapsedMilliseconds <= ADB_test1.adbWaitResponseTimeOutMilliSeconds)
            {
                ADB_test1.TestRun(device, cache);
                // Splitting on the characters of "\r\n" splits on '\r' and '\n' separately, and
                // RemoveEmptyEntries drops the empty piece between them. For example, "a\r\nb\r\n"
                // becomes ["a", "b"].
                var responseList = ADB_test1.adbStandardResponse
                    .Split("\r\n".ToArray(), StringSplitOptions.RemoveEmptyEntries)
                    .ToList();
                // List.Contains compares whole lines, so only a line exactly equal to "error" or
                // "fail" counts here. A line such as "error: device offline" does not match this
                // test.
                if (responseList.Contains("error") || responseList.Contains("fail"))
                {
                    // Keeps looping, so the command is reissued until a clean response or the time
                    // bound.
                    results = ZendaZa.StepResult.Retried;
                }
                else
                {
                    // If the response held no non-empty lines, responseList[0] throws
                    // ArgumentOutOfRangeException, which the catch block turns into Failed.
                    if (responseList[0].Contains("INTERACTIVE_STATE_AWAKE"))
                    {
                        // Awake plus a target of On is a match. With the current "Off" target this
                        // takes the else branch, a mismatch. Both branches break because one clean
                        // reading settles the question.
                        if (display_On_Off.ToUpper().Equals("On".ToUpper()))
                        {
                            ExpectedMatchFound = true;
                            break;
                        }
                        else
                        {
                            ExpectedMatchFound = false;
                            break;
                        }
                    }
                    else
                    {
                        // Not awake: a target of On is a mismatch, while any other target, such as
                        // the current "Off", is a match.
                        if (display_On_Off.ToUpper().Equals("On".ToUpper()))
                        {
                            ExpectedMatchFound = false;
                            break;
                        }
                        else
                        {
                            ExpectedMatchFound = true;
                            break;
                        }
                    }
                }
            }
            // A match in phase one passes the step at once, and the later phases are skipped
            // because they test for false.
            if (ExpectedMatchFound)
            {
                results = ZendaZa.StepResult.Passed;
            }
            // Reached on a mismatch or when all first-phase attempts returned error lines.
            // Pressing the power key flips the screen between awake and asleep.
            if (ExpectedMatchFound == false)
            {
                // Key event 26 is Android's power key. One press from the wrong state should bring
                // the display to the target state, which phase three then verifies.
                ADB_test1.adbCmd = "shell input keyevent 26";
                ADB_test1.adbWaitResponseTimeOutMilliSeconds = 10000;
                sWatch = new System.Diagnostics.Stopwatch();
                sWatch.Reset();
                sWatch.Start();
                // The Passed set inside this loop is provisional. Phase three runs under the same
                // condition and overwrites results from its own reading.
                while (sWatch.ElapsedMilliseconds <= ADB_test1.adbWaitResponseTimeOutMilliSeconds)
                {
                    ADB_test1.TestRun(device, cache);
                    var responseList = ADB_test1.adbStandardResponse
                        .Split("\r\n".ToArray(), StringSplitOptions.RemoveEmptyEntries)
                        .ToList();
                    // Only a line exactly "error" or "fail" causes another key press attempt. Each
                    // retried press sends the power key again, so the screen state reached depends
                    // on how many presses the device actually received.
                    if (responseList.Contains("error") || responseList.Contains("fail"))
                    {
                        results = ZendaZa.StepResult.Retried;
                    }
                    else
                    {
                        results = ZendaZa.StepResult.Passed;
                        break;
                    }
                }
            }
            #endregion
            // ExpectedMatchFound has not changed since phase two started, so this block runs
            // exactly when phase two did.
            if (ExpectedMatchFound == false)
            {
                #region
                // Repeats the phase-one query with a fresh window to confirm that the key press
                // reached the target state.
                ADB_test1.adbCmd = "shell dumpsys window policy |findstr interactiveState=";
                ADB_test1.adbWaitResponseTimeOutMilliSeconds = 10000;
                sWatch = new System.Diagnostics.Stopwatch();
                sWatch.Reset();
                sWatch.Start();
                while (sWatch.ElapsedMilliseconds <= ADB_test1.adbWaitResponseTimeOutMilliSeconds)
                {
                    ADB_test1.TestRun(device, cache);
                    var responseList = ADB_test1.adbStandardResponse
                        .Split("\r\n".ToArray(), StringSplitOptions.RemoveEmptyEntries)
                        .ToList();
                    if (responseList.Contains("error") || responseList.Contains("fail"))
                    {
                        results = ZendaZa.StepResult.Retried;
                    }
                    else
                    {
                        // Same decision table as phase one. An empty response here also throws and
                        // ends as Failed through the catch block.
                        if (responseList[0].Contains("INTERACTIVE_STATE_AWAKE"))
                        {
                            if (display_On_Off.ToUpper().Equals("On".ToUpper()))
                            {
                                ExpectedMatchFound = true;
                                break;
                            }
                            else
                            {
                                ExpectedMatchFound = false;
                                break;
                            }
                        }
                        else
                        {
                            if (display_On_Off.ToUpper().Equals("On".ToUpper()))
                            {
                                ExpectedMatchFound = false;
                                break;
                            }
                            else
                            {
                                ExpectedMatchFound = true;
                                break;
                            }
                        }
                    }
                }
                #endregion
                // If every attempt in this phase returned error lines, ExpectedMatchFound stays
                // false and the step returns Retried, even though the key press loop may have set
                // Passed.
                if (ExpectedMatchFound == false)
                {
                    results = ZendaZa.StepResult.Retried;
                }
                else
                {
                    results = ZendaZa.StepResult.Passed;
                }
            }
        }
        catch (Exception e)
        {
            // Logs the message and stack trace at Error level. Failed is kept apart from Retried,
            // which the loops use for error responses and mismatches.
            testapplication.Testapplication.Logger.LogMessage(TAG, TAG, $" Exception found {e.Message}" + Environment.NewLine + e.StackTrace, System.Diagnostics.TraceEventType.Error);
            results = ZendaZa.StepResult.Failed;
        }
        return results;
    }
}

/// <summary>
/// Puts the device into forced idle with one dumpsys deviceidle command. The result rests only on
/// whether a response free of "error" or "fail" lines arrives within the window, not on the text of
/// that response.
/// </summary>
public class AdbShellForceIdle : RfTest
{
    /// <summary>
    /// Runtime type name, used as the log source in the catch block.
    /// </summary>
    string TAG => GetType().FullName;

    protected override ZendaZa.StepResult TestRun(ZendaZa.IDevice device, ZendaZa.ICache cache)
    {
        // Retried remains the result if all attempts within 10,000 ms return an error line.
        ZendaZa.StepResult results = ZendaZa.StepResult.Retried;
        var message = string.Empty;

        try
        {
            #region
            ADB_Test ADB_test1 = new ADB_Test();
            // Reissued on each error response. Each retry sends the force-idle request to the
            // device again.
            ADB_test1.adbCmd = "shell dumpsys deviceidle force-idle";
            ADB_test1.adbWaitResponseTimeOutMilliSeconds = 10000;
            var sWatch = new System.Diagnostics.Stopwatch();
            sWatch.Reset();
            sWatch.Start();
            // Checked before each attempt, so the last attempt may finish after the 10,000 ms
            // mark.
            while (sWatch.ElapsedMilliseconds <= ADB_test1.adbWaitResponseTimeOutMilliSeconds)
            {
                ADB_test1.TestRun(device, cache);
                // Splits on each '\r' or '\n' and drops the empty entries, giving one list item
                // per output line.
                var responseList = ADB_test1.adbStandardResponse
                    .Split("\r\n".ToArray(), StringSplitOptions.RemoveEmptyEntries)
                    .ToList();
                // Only whole lines equal to "error" or "fail" trigger a retry. Any other output,
                // including an empty one, counts as success here.
                if (responseList.Contains("error") || responseList.Contains("fail"))
                {
                    results = ZendaZa.StepResult.Retried;
                }
                else
                {
                    // The first clean response ends the loop. An empty response also passes
                    // because an empty list contains neither word, and no element is indexed.
                    results = ZendaZa.StepResult.Passed;
                    break;
                }
            }
            #endregion
        }
        catch (Exception e)
        {
            // Any exception, for example one thrown from ADB_Test.TestRun, is logged and reported
            // as Failed.
            testapplication.Testapplication.Logger.LogMessage(TAG, TAG, $" Exception found {e.Message}" + Environment.NewLine + e.StackTrace, System.Diagnostics.TraceEventType.Error);
            results = ZendaZa.StepResult.Failed;
        }
        return results;
    }
}

/// <summary>
/// Counterpart of AdbShellForceIdle: it sends the unforce command so the device leaves forced idle,
/// using the same retry loop and the same pass rule.
/// </summary>
public class AdbShellUnforceIdle : RfTest
{
    string TAG => GetType().FullName;

    /// <summary>
    /// Passes on the first response with no line exactly "error" or "fail". It returns Retried if
    /// none arrives before the 10,000 ms window closes, and Failed on an exception.
    /// </summary>
    protected override ZendaZa.StepResult TestRun(ZendaZa.IDevice device, ZendaZa.ICache cache)
    {
        ZendaZa.StepResult results = ZendaZa.StepResult.Retried;
        var message = string.Empty;

        try
        {
            #region
            ADB_Test ADB_test1 = new ADB_Test();
            // Unlike the force-idle step, this command carries no idle state name. It clears
            // whatever forcing is in place.
            ADB_test1.adbCmd = "shell dumpsys deviceidle unforce";
            ADB_test1.adbWaitResponseTimeOutMilliSeconds = 10000;
            var sWatch = new System.Diagnostics.Stopwatch();
            sWatch.Reset();
            sWatch.Start();
            // Same window rule as the other steps: an attempt may start at any point before 10,000
            // ms has elapsed.
            while (sWatch.ElapsedMilliseconds <= ADB_test1.adbWaitResponseTimeOutMilliSeconds)
            {
                ADB_test1.TestRun(device, cache);
                var responseList = ADB_test1.adbStandardResponse
                    .Split("\r\n".ToArray(), StringSplitOptions.RemoveEmptyEntries)
                    .ToList();
                if (responseList.Contains("error") || responseList.Contains("fail"))
                {
                    results = ZendaZa.StepResult.Retried;
                }
                else
                {
                    // Success is judged from the absence of error lines only. The command's
                    // printed output is not inspected.
                    results = ZendaZa.StepResult.Passed;
                    break;
                }
            }
            #endregion
        }
        catch (Exception e)
        {
            // The same catch pattern as the other ADB steps: the exception detail is logged, and
            // the result is Failed rather than Retried.
            testapplication.Testapplication.Logger.LogMessage(TAG, TAG, $" Exception found {e.Message}" + Environment.NewLine + e.StackTrace, System.Diagnostics.TraceEventType.Error);
            results = ZendaZa.StepResult.Failed;
        }
        return results;
    }
}

/// <summary>
/// Restarts the device with a top-level adb reboot command. It passes once a response without
/// "error" or "fail" lines comes back, and it does not wait for the device to come back online.
/// </summary>
public class AdbShellReboot : RfTest
{
    string TAG => GetType().FullName;

    /// <summary>
    /// Follows the shared ADB retry pattern. Each retry issues the reboot again, and that repeated
    /// call only happens while the responses keep holding a line exactly equal to "error" or
    /// "fail".
    /// </summary>
    protected override ZendaZa.StepResult TestRun(ZendaZa.IDevice device, ZendaZa.ICache cache)
    {
        ZendaZa.StepResult results = ZendaZa.StepResult.Retried;
        var message = string.Empty;

        try
        {
            #region
            ADB_Test ADB_test1 = new ADB_Test();
            // Has no "shell" prefix, unlike the other steps, so ADB_Test receives the adb-level
            // reboot verb rather than a command run inside the device shell.
            ADB_test1.adbCmd = "reboot";
            ADB_test1.adbWaitResponseTimeOutMilliSeconds = 10000;
            var sWatch = new System.Diagnostics.Stopwatch();
            sWatch.Reset();
            sWatch.Start();
            while (sWatch.ElapsedMilliseconds <= ADB_test1.adbWaitResponseTimeOutMilliSeconds)
            {
                ADB_test1.TestRun(device, cache);
                var responseList = ADB_test1.adbStandardResponse
                    .Split("\r\n".ToArray(), StringSplitOptions.RemoveEmptyEntries)
                    .ToList();
                // Only an exact "error" or "fail" line counts as failure. Any other output, or
                // none at all, ends the loop with Passed.
                if (responseList.Contains("error") || responseList.Contains("fail"))
                {
                    results = ZendaZa.StepResult.Retried;
                }
                else
                {
                    results = ZendaZa.StepResult.Passed;
                    break;
                }
            }
            #endregion
        }
        catch (Exception e)
        {
            // Exceptions raised while issuing the reboot end the step as Failed after logging.
            testapplication.Testapplication.Logger.LogMessage(TAG, TAG, $" Exception found {e.Message}" + Environment.NewLine + e.StackTrace, System.Diagnostics.TraceEventType.Error);
            results = ZendaZa.StepResult.Failed;
        }
        return results;
    }
}

/// <summary>
/// Declares nothing of its own. Everything comes from AdbShellCheckOnline, and this class exposes
/// that behavior under a second type name.
/// </summary>
public class AdbShellCheckOnline_2 : AdbShellCheckOnline
{


}

/// <summary>
/// Powers the device off by running reboot -p in the device shell, with the shared retry loop and
/// pass rule.
/// </summary>
public class AdbShellPowerOff : RfTest
{
    string TAG => GetType().FullName;

    protected override ZendaZa.StepResult TestRun(ZendaZa.IDevice device, ZendaZa.ICache cache)
    {
        ZendaZa.StepResult results = ZendaZa.StepResult.Retried;
        var message = string.Empty;

        try
        {
            #region
            ADB_Test ADB_test1 = new ADB_Test();
            // The -p flag asks reboot to power off instead of restarting. A response without error
            // lines is taken as success; whether the device went down is not checked.
            ADB_test1.adbCmd = "shell reboot -p";
            ADB_test1.adbWaitResponseTimeOutMilliSeconds = 10000;
            var sWatch = new System.Diagnostics.Stopwatch();
            sWatch.Reset();
            sWatch.Start();
            // Attempts keep starting until 10,000 ms has elapsed, and each retry repeats the
            // power-off request.
            while (sWatch.ElapsedMilliseconds <= ADB_test1.adbWaitResponseTimeOutMilliSeconds)
            {
                ADB_test1.TestRun(device, cache);
                var responseList = ADB_test1.adbStandardResponse
                    .Split("\r\n".ToArray(), StringSplitOptions.RemoveEmptyEntries)
                    .ToList();
                // Retries only while a response line is exactly "error" or "fail".
                if (responseList.Contains("error") || responseList.Contains("fail"))
                {
                    results = ZendaZa.StepResult.Retried;
                }
                else
                {
                    results = ZendaZa.StepResult.Passed;
                    break;
                }
            }
            #endregion
        }
        catch (Exception e)
        {
            // Failed here means an exception, as distinct from Retried, which means no clean
            // response came back in time.
            testapplication.Testapplication.Logger.LogMessage(TAG, TAG, $" Exception found {e.Message}" + Environment.NewLine + e.StackTrace, System.Diagnostics.TraceEventType.Error);
            results = ZendaZa.StepResult.Failed;
        }
        return results;
    }
}

/// <summary>
/// Enables ADB on the device by filling AdbEnableDisableParameters and passing them to
/// Testapplication_NSFT.AdbEnableDisable_TEST. The returned status decides the step result.
/// </summary>
public class ADB_ENABLE : RfTest
{
    /// <summary>
    /// Protected here, unlike the private TAG of the ADB shell steps, so subclasses can use it. It
    /// also serves as the test name given to the parameters.
    /// </summary>
    protected string TAG => GetType().FullName;

    protected override ZendaZa.StepResult TestRun(ZendaZa.IDevice device, ZendaZa.ICache cache)
    {
        // Status 0 is the only value mapped to Passed. Any other value, including the -1 set on an
        // exception, gives Retried.
        Int32 status = 0;
        try
        {
            AdbEnableDisableParameters testParameters = new AdbEnableDisableParameters();
            // Selects the enable value of CRTL_ADB.Data; setting the disable value instead would
            // turn this into a disable step.
            testParameters.AdbState = testcommandsharp.CRTL_ADB.Data.Enable;
            TestSpec testSpec = new TestSpec();
            // Both limits are 0, matching the status value that the check below treats as a pass.
            testSpec.AddLimits(0, 0);
            testParameters.StatusSpec = testSpec;
            testParameters.TestName = TAG;
            // The status comes straight from AdbEnableDisable_TEST; no ADB command is run from
            // this class.
            status = Testapplication_NSFT.AdbEnableDisable_TEST(testParameters);
        }
        catch (Exception e)
        {
            // Unlike the ADB shell steps, this step logs through Moto.Log.Debug and reports an
            // exception as Retried via status -1, not as Failed.
            Moto.Log.Debug(TAG, " Exception found " + e.Message + Environment.NewLine + e.StackTrace);
            status = -1;
        }

        // Collapses every non-zero status, whatever its value, into a single Retried result.
        if (status == 0)
        {
            return ZendaZa.StepResult.Passed;
        }
        else
        {
            return ZendaZa.StepResult.Retried;
        }
    }
}


/// <summary>
/// Parameter set for the ADB enable/disable command, with one ADB_STATE value and a STATUS spec.
/// Its overrides only delegate to the base class or do nothing, and array-size validation always
/// succeeds.
/// </summary>
[System.Serializable]
////////////////////////////////////////////////////////////////////////////////
/// <summary>
///  Class AdbEnableDisableParameters for Test Command ADB_ENABLE_DISABLE.
/// </summary>
////////////////////////////////////////////////////////////////////////////////
public class AdbEnableDisableParameters
    : TestParameters
{
    // Define NexTest parameter attributes.
    [TestParameter(Name = "ADB_STATE", Units = "", DefaultValue = "", SiteParameter = false,
        Configurable = true, RequiredInDataContainer = true, ValidRangeList = "", DependentParameters = "",
        Description = "Enable or disable ADB in the DUT.")]
    ////////////////////////////////////////////////////////////////////////////////
    /// <summary>
    /// Access method for Enable or disable ADB in the DUT...
    /// </summary>
    ////////////////////////////////////////////////////////////////////////////////
    public testcommandsharp.CRTL_ADB.Data AdbState { get; set; }

    /// <summary>
    /// STATUS belongs to SpecGroup.Status. ADB_ENABLE fills it with a spec whose limits are both 0.
    /// </summary>
    [TestParameter(Name = "STATUS", Units = "P/F", DefaultValue = "", SiteParameter = false,
        Configurable = true, RequiredInDataContainer = true, ValidRangeList = "", DependentParameters = "",
        Description = "Test overall status spec.", SpecGroup = SpecGroup.Status)]
    ////////////////////////////////////////////////////////////////////////////////
    /// <summary>
    /// Access method for Test overall status spec...
    ///<para>Spec group: SpecGroup.Status</para>    /// </summary>
    ////////////////////////////////////////////////////////////////////////////////
    public TestSpec StatusSpec { get; set; }



    ////////////////////////////////////////////////////////////////////////////////
    /// <summary>
    ///  Constructor for AdbEnableDisableParameters
    /// </summary>
    ////////////////////////////////////////////////////////////////////////////////
    public AdbEnableDisableParameters()
    {
        // The default constructor and the serialization constructor both call this method, so
        // whatever it does applies to objects built either way. Here it does nothing.
        CustomInitialize();
    }

    ////////////////////////////////////////////////////////////////////////////////
    /// <summary>
    ///  Serialization constructor for AdbEnableDisableParameters
    /// </summary>
    ////////////////////////////////////////////////////////////////////////////////
    public AdbEnableDisableParameters(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
        : base(info, context)
    {
        // Passes the serialized data to the base constructor first, then runs the same
        // initialization as the default constructor.
        CustomInitialize();
    }

    ////////////////////////////////////////////////////////////////////////////////
    /// <summary>
    ///  Custom initialization method. Generated method. May be modified by developer.
    ///  Makes any necessary or recommended method calls such as
    ///  registering for control parameters, etc.
    /// </summary>
    ////////////////////////////////////////////////////////////////////////////////
    protected override void CustomInitialize()
    {
    }

    ////////////////////////////////////////////////////////////////////////////////
    /// <summary>
    ///  Informs the NexTest engine of the array sizes for parameters.  Also should be used
    ///  to adjust test spec array lengths. Automatically called by the NexTest engine 
    ///  if values in the Test Parameters (data editor) are defined. In order for this to 
    ///  be called, the NexTest engine must know about the array sizing parameter by setting 
    ///  "parameter.IsArraySizingParameterControl = true".
    /// </summary>
    ////////////////////////////////////////////////////////////////////////////////
    public override void UpdateArraySizes()
    {
        // This class has no array parameters, so it keeps only the base behavior.
        base.UpdateArraySizes();
    }

    ////////////////////////////////////////////////////////////////////////////////
    /// <summary>
    ///  Validate the array sizes.  If you use UpdateArraySizes() then you do not need
    ///  to explicitly verify that the array sizes are valid.
    /// </summary>
    ////////////////////////////////////////////////////////////////////////////////
    public override bool ValidateArraySizes(out string errorMessage)
    {
        // Nothing to check, so it reports no error and always succeeds.
        errorMessage = string.Empty;
        return true;
    }

    ////////////////////////////////////////////////////////////////////////////////
    /// <summary>
    ///  Automatically sets the test spec measurement codes for the test spec object(s) by parameter name.
    /// </summary>
    ////////////////////////////////////////////////////////////////////////////////
    protected override void AutoBuildTestSpecMeasCodes()
    {
        // Delegates to the base class; no per-parameter measurement codes are added here.
        base.AutoBuildTestSpecMeasCodes();
    }

    ////////////////////////////////////////////////////////////////////////////////
    /// <summary>
    ///  Creates limits for the desired test spec objects.
    /// </summary>
    ////////////////////////////////////////////////////////////////////////////////
    protected override void AutoBuildTestSpecLimits()
    {
        // Delegates to the base class; no extra limits are built here.
        base.AutoBuildTestSpecLimits();
    }

    ////////////////////////////////////////////////////////////////////////////////
    /// <summary>
    ///  Disables parameters that are not in use so that they do not show up as used in 
    ///  build verify and show on the test parameter editor in the test plan engine.  Must
    ///  set a parameter to disabled only if it is not being used.  Call the inherited method when done.
    /// </summary>
    ////////////////////////////////////////////////////////////////////////////////
    protected override void DisableParametersNotBeingUsed()
    {
        // No parameter is switched off here, so both ADB_STATE and STATUS stay enabled.
        base.DisableParametersNotBeingUsed();
    }
}

/// <summary>
/// Parameter set for the DUT_DATA_TRANSPORT command. SEND_DATA is the array-sizing control:
/// UpdateArraySizes resizes five linked arrays to match it, and the validation methods check those
/// arrays index by index. DisableParametersNotBeingUsed switches parameters on or off from the
/// values of their controlling options, such as the loop, interface type, validation criteria, log
/// package and track ID settings.
/// </summary>
[System.Serializable]
////////////////////////////////////////////////////////////////////////////////
/// <summary>
///  Class DutDataTransportParameters for Test Command DUT_DATA_TRANSPORT.
/// </summary>
////////////////////////////////////////////////////////////////////////////////
public class DutDataTransportParameters
    : TestParameters
{
    // Define NexTest parameter attributes.

    [TestParameter(Name = "STATUS", Units = "P/F", DefaultValue = "", SiteParameter = false,
        Configurable = true, RequiredInDataContainer = true, ValidRangeList = "", DependentParameters = "",
        Description = "Test overall status spec.", SpecGroup = SpecGroup.Status_No_Stat_Analysis)]
    ////////////////////////////////////////////////////////////////////////////////
    /// <summary>
    /// Access method for Test overall status spec...
    ///<para>Spec group: SpecGroup.Status_No_Stat_Analysis</para>    /// </summary>
    ////////////////////////////////////////////////////////////////////////////////
    public TestSpec StatusSpec { get; set; }

    /// <summary>
    /// Default 11000, the same number the disconnect step sets. DisableParametersNotBeingUsed
    /// enables it only when InterfaceType is TCPIP.
    /// </summary>
    [TestParameter(Name = "SOCKET_NUMBER", Units = "", DefaultValue = "11000", SiteParameter = false,
        Configurable = true, RequiredInDataContainer = false, ValidRangeList = "", DependentParameters = "",
        Description = "Socket number for connection.")]
    ////////////////////////////////////////////////////////////////////////////////
    /// <summary>
    /// Access method for Socket number for connection...
    /// </summary>
    ////////////////////////////////////////////////////////////////////////////////
    public int SocketNumber { get; set; }

    /// <summary>
    /// Besides selecting the transport, this value controls whether SocketNumber is enabled.
    /// </summary>
    [TestParameter(Name = "INTERFACE_TYPE", Units = "", DefaultValue = "", SiteParameter = false,
        Configurable = true, RequiredInDataContainer = true, ValidRangeList = "", DependentParameters = "",
        Description = "Device interface to use for transporting commands.")]
    ////////////////////////////////////////////////////////////////////////////////
    /// <summary>
    /// Access method for Device interface to use for transporting commands...
    /// </summary>
    ////////////////////////////////////////////////////////////////////////////////
    public PnPDeviceManagement.InterfaceDescriptorTypeHelper.INTERFACE_DESCRIPTOR_TYPE InterfaceType { get; set; }

    [TestParameter(Name = "DATA_FORMAT", Units = "", DefaultValue = "", SiteParameter = false,
        Configurable = true, RequiredInDataContainer = true, ValidRangeList = "", DependentParameters = "",
        Description = "Send/receive data format.")]
    ////////////////////////////////////////////////////////////////////////////////
    /// <summary>
    /// Access method for Send/receive data format...
    /// </summary>
    ////////////////////////////////////////////////////////////////////////////////
    public testcommandsharp.DataFormatType DataFormat { get; set; }

    /// <summary>
    /// Registered in CustomInitialize as the array-sizing control, so its length sets the length of
    /// ExpectedResponses, ResponseValidationCriterias, both substring arrays and
    /// DutRespStatusSpecs. Every entry must be non-empty, or AreAllParameterValuesValid fails.
    /// </summary>
    [TestParameter(Name = "SEND_DATA", Units = "", DefaultValue = "", SiteParameter = false,
        Configurable = true, RequiredInDataContainer = true, ValidRangeList = "", DependentParameters = "",
        Description = "Array of data streams to send to DUT.  If data is blank, then no command is sent; the response from " +
        "previous command will be used again to validate another portion of the response.")]
    ////////////////////////////////////////////////////////////////////////////////
    /// <summary>
    /// Access method for Array of data streams to send to DUT...
    ///<para>MUST call UpdateArraySizes to configure array size based on this parameter.</para>    /// </summary>
    ////////////////////////////////////////////////////////////////////////////////
    public string[] SendDataStreams { get; set; }

    /// <summary>
    /// Required to be non-empty only for criteria outside ResponseCheck, ValueCheck, HexValueCheck,
    /// SubstringValueCheck and SubstringHexValueCheck. Under SubstringExactMatch its length must
    /// equal the matching substring length.
    /// </summary>
    [TestParameter(Name = "EXPECTED_RESPONSE", Units = "", DefaultValue = "", SiteParameter = false,
        Configurable = true, RequiredInDataContainer = true, ValidRangeList = "", DependentParameters = "",
        Description = "Array of expected responses.  Set to blank to not check the response.")]
    ////////////////////////////////////////////////////////////////////////////////
    /// <summary>
    /// Access method for Array of expected responses...
    ///<para>This is a linked parameter to SendDataStreams.  Use UpdateArraySizes to update array size.</para>    /// </summary>
    ////////////////////////////////////////////////////////////////////////////////
    public string[] ExpectedResponses { get; set; }

    /// <summary>
    /// Entry i selects which checks AreAllParameterValuesValid and ValidateArraySizes apply at
    /// index i. Any of the three substring criteria enables the substring index and length arrays.
    /// </summary>
    [TestParameter(Name = "RESPONSE_VALIDATION_CRITERIA", Units = "", DefaultValue = "", SiteParameter = false,
        Configurable = true, RequiredInDataContainer = true, ValidRangeList = "", DependentParameters = "",
        Description = "Criteria to use to validate the response against the expected response.")]
    ////////////////////////////////////////////////////////////////////////////////
    /// <summary>
    /// Access method for Criteria to use to validate the response against the expected response...
    ///<para>This is a linked parameter to SendDataStreams.  Use UpdateArraySizes to update array size.</para>    /// </summary>
    ////////////////////////////////////////////////////////////////////////////////
    public ValidationCriteria[] ResponseValidationCriterias { get; set; }

    /// <summary>
    /// Enabled only when some criterion is a substring kind. Its length is checked only for
    /// SubstringValueCheck and SubstringHexValueCheck, in ValidateArraySizes.
    /// </summary>
    [TestParameter(Name = "RESPONSE_VALIDATION_SUBSTRING_START_INDEX", Units = "", DefaultValue = "0", SiteParameter = false,
        Configurable = true, RequiredInDataContainer = true, ValidRangeList = "", DependentParameters = "",
        Description = "If response validation criteria is set to SubstringExactMatch, this defines the " +
        "start index (base 0) in the response to start exact match check.")]
    ////////////////////////////////////////////////////////////////////////////////
    /// <summary>
    /// Access method for If response validation criteria is set to SubstringExactMatch, this defines the start index (base 0) in the response to  ...
    ///<para>This is a linked parameter to SendDataStreams.  Use UpdateArraySizes to update array size.</para>    /// </summary>
    ////////////////////////////////////////////////////////////////////////////////
    public int[] ResponseValidationSubstringStartIndex { get; set; }

    /// <summary>
    /// Must be greater than 0 for the substring value checks. Under SubstringExactMatch it must
    /// equal the expected response's length; for example, an expected "OK" needs 2.
    /// </summary>
    [TestParameter(Name = "RESPONSE_VALIDATION_SUBSTRING_LENGTH", Units = "", DefaultValue = "0", SiteParameter = false,
        Configurable = true, RequiredInDataContainer = true, ValidRangeList = "", DependentParameters = "",
        Description = "If response validation criteria is set to SubstringExactMatch, this defines the " +
        "length starting from RESPONSE_VALIDATION_SUBSTRING_START_INDEX in the response to perform exact match check.")]
    ////////////////////////////////////////////////////////////////////////////////
    /// <summary>
    /// Access method for If response validation criteria is set to SubstringExactMatch, this defines the  ...
    ///<para>This is a linked parameter to SendDataStreams.  Use UpdateArraySizes to update array size.</para>    /// </summary>
    ////////////////////////////////////////////////////////////////////////////////
    public int[] ResponseValidationSubstringLength { get; set; }

    /// <summary>
    /// A value of 0 means no stop byte is appended, so 0 itself can never be used as a stop byte.
    /// </summary>
    [TestParameter(Name = "SEND_STOP_BYTE", Units = "", DefaultValue = "", SiteParameter = false,
        Configurable = true, RequiredInDataContainer = true, ValidRangeList = "", DependentParameters = "",
        Description = "Send stop byte that will be attached to the end of the send string.  The format of the stop byte is " +
        "binary which will then be converted to the data format type.  Set to zero to not use stop byte in send string.")]
    ////////////////////////////////////////////////////////////////////////////////
    /// <summary>
    /// Access method for Send stop byte that will be attached to the end of the send string...
    /// </summary>
    ////////////////////////////////////////////////////////////////////////////////
    public byte SendStopByte { get; set; }

    /// <summary>
    /// As with the send stop byte, 0 switches stop-byte detection off rather than meaning a zero
    /// byte.
    /// </summary>
    [TestParameter(Name = "RECEIVE_STOP_BYTE", Units = "", DefaultValue = "", SiteParameter = false,
        Configurable = true, RequiredInDataContainer = true, ValidRangeList = "", DependentParameters = "",
        Description = "Stop byte when reading in data.  Data is continously read until this stop byte is detected.  The format of " +
        "the stop byte is binary which will then be converted to the data format type.  Set to zero to not use stop byte detection.")]
    ////////////////////////////////////////////////////////////////////////////////
    /// <summary>
    /// Access method for Stop byte when reading in data...
    /// </summary>
    ////////////////////////////////////////////////////////////////////////////////
    public byte ReceiveStopByte { get; set; }

    /// <summary>
    /// Stored in milliseconds. Nothing in this class range-checks it.
    /// </summary>
    [TestParameter(Name = "TIMEOUT", Units = "msec", DefaultValue = "", SiteParameter = false,
        Configurable = true, RequiredInDataContainer = true, ValidRangeList = "", DependentParameters = "",
        Description = "Timeout to use for all send and receives executions.")]
    ////////////////////////////////////////////////////////////////////////////////
    /// <summary>
    /// Access method for Timeout to use for all send and receives executions...
    /// </summary>
    ////////////////////////////////////////////////////////////////////////////////
    public int Timeout { get; set; }

    /// <summary>
    /// Controls whether LoopTimeout and LoopDelay are enabled: they are switched on only when this
    /// is Yes.
    /// </summary>
    [TestParameter(Name = "LOOP_UNTIL_EXPECTED_RESPONSE", Units = "", DefaultValue = "No", SiteParameter = false,
        Configurable = true, RequiredInDataContainer = true, ValidRangeList = "", DependentParameters = "",
        Description = "IF Yes, command will loop until expected response is found or until loop timeout is exceeded.")]
    ////////////////////////////////////////////////////////////////////////////////
    /// <summary>
    /// Access method for IF Yes, command will loop until expected response is found or loop timeout is exceeded...
    /// </summary>
    ////////////////////////////////////////////////////////////////////////////////
    public YesNoParameter LoopUntilExpectedResponse { get; set; }

    /// <summary>
    /// Disabled unless LoopUntilExpectedResponse is Yes. Default 0.
    /// </summary>
    [TestParameter(Name = "LOOP_TIMEOUT", Units = "msec", DefaultValue = "0", SiteParameter = false,
        Configurable = true, RequiredInDataContainer = true, ValidRangeList = "", DependentParameters = "",
        Description = "Timeout for loop if waiting for expected response.")]
    ////////////////////////////////////////////////////////////////////////////////
    /// <summary>
    /// Access method for Timeout for loop if waiting for expected response...
    /// </summary>
    ////////////////////////////////////////////////////////////////////////////////
    public int LoopTimeout { get; set; }

    /// <summary>
    /// Shares LoopTimeout's enablement rule. Default 10 ms.
    /// </summary>
    [TestParameter(Name = "LOOP_DELAY", Units = "msec", DefaultValue = "10", SiteParameter = false,
        Configurable = true, RequiredInDataContainer = true, ValidRangeList = "", DependentParameters = "",
        Description = "Delay between multiple runs of loop.")]
    ////////////////////////////////////////////////////////////////////////////////
    /// <summary>
    /// Access method for Delay between multiple runs of loop...
    /// </summary>
    ////////////////////////////////////////////////////////////////////////////////
    public int LoopDelay { get; set; }

    /// <summary>
    /// Always enabled. Default 0 ms means no pause between write and read.
    /// </summary>
    [TestParameter(Name = "DELAY_BETWEEN_WRITE_AND_READ", Units = "msec", DefaultValue = "0", SiteParameter = false,
        Configurable = true, RequiredInDataContainer = true, ValidRangeList = "", DependentParameters = "",
        Description = "Delay between write and read.")]
    ////////////////////////////////////////////////////////////////////////////////
    /// <summary>
    /// Access method for Delay between write and read...
    /// </summary>
    ////////////////////////////////////////////////////////////////////////////////
    public int DelayBetweenWriteAndRead { get; set; }

    /// <summary>
    /// When No, FilesToAddToLogPackage is disabled; any other value enables it.
    /// </summary>
    [TestParameter(Name = "ADD_FILES_TO_LOG_PACKAGE", Units = "", DefaultValue = "No", SiteParameter = false,
        Configurable = true, RequiredInDataContainer = true, ValidRangeList = "", DependentParameters = "",
        Description = "Set to true if files will be generated from this test that need to be added " +
        "to the NexTest log package.  The file paths are then defined in parameter FILES_TO_ADD_TO_LOG_PACKAGE.")]
    ////////////////////////////////////////////////////////////////////////////////
    /// <summary>
    /// Access method for Set to true if files will be generated from this test that need to be added  ...
    /// </summary>
    ////////////////////////////////////////////////////////////////////////////////
    public YesNoParameter AddFilesToLogPackage { get; set; }

    /// <summary>
    /// Enabled only when AddFilesToLogPackage is not No.
    /// </summary>
    [TestParameter(Name = "FILES_TO_ADD_TO_LOG_PACKAGE", Units = "", DefaultValue = "", SiteParameter = false,
        Configurable = true, RequiredInDataContainer = true, ValidRangeList = "", DependentParameters = "",
        Description = "Array of files (full file path) generated from the " + 
        "DUT commands in this test to add to the NexTest log package; for example, if doing ADB logcat commands to generate logcat dump files.")]
    ////////////////////////////////////////////////////////////////////////////////
    /// <summary>
    /// Access method for Array of files (full file path) generated from the 
    /// DUT  ...
    /// </summary>
    ////////////////////////////////////////////////////////////////////////////////
    public string[] FilesToAddToLogPackage { get; set; }

    /// <summary>
    /// Not required in the data container. It must still hold a non-empty spec at index i when
    /// criterion i is ValueCheck or HexValueCheck, and it is resized along with SendDataStreams.
    /// </summary>
    [TestParameter(Name = "DUT_RESP_STATUS", Units = "P/F", DefaultValue = "", SiteParameter = false,
        Configurable = true, RequiredInDataContainer = false, ValidRangeList = "", DependentParameters = "",
        Description = "Spec to log response comparison against.", SpecGroup = SpecGroup.Data_No_Stat_Analysis)]
    ////////////////////////////////////////////////////////////////////////////////
    /// <summary>
    /// Access method for Spec to log response comparison against...
    ///<para>Spec group: SpecGroup.Data_No_Stat_Analysis</para>    /// </summary>
    ////////////////////////////////////////////////////////////////////////////////
    public TestSpec[] DutRespStatusSpecs { get; set; }

    /// <summary>
    /// Yes enables AppendPriorToExtension; any other value disables it.
    /// </summary>
    [TestParameter(Name = "APPEND_TRACK_ID_DATETIME_TO_SEND_DATA", Units = "", DefaultValue = "No", SiteParameter = false,
        Configurable = true, RequiredInDataContainer = true, ValidRangeList = "", DependentParameters = "",
        Description = "If Yes, then track ID, TimeStamp will be added to send data")]
    ////////////////////////////////////////////////////////////////////////////////
    /// <summary>
    /// Access method for If Yes, then track ID, TimeStamp will be added to send data...
    /// </summary>
    ////////////////////////////////////////////////////////////////////////////////
    public YesNoParameter AppendTrackIdDateTimeToSendData { get; set; }

    /// <summary>
    /// Only enabled when AppendTrackIdDateTimeToSendData is Yes. It is not required in the data
    /// container.
    /// </summary>
    [TestParameter(Name = "APPEND_PRIOR_TO_EXTENSION", Units = "", DefaultValue = "No", SiteParameter = false,
        Configurable = true, RequiredInDataContainer = false, ValidRangeList = "", DependentParameters = "",
        Description = "If Yes, inseart append track Id and TimeSamp prior to last decimal")]
    ////////////////////////////////////////////////////////////////////////////////
    /// <summary>
    /// Access method for If Yes, inseart append track Id and TimeSamp prior to last decimal...
    /// </summary>
    ////////////////////////////////////////////////////////////////////////////////
    public YesNoParameter AppendPriorToExtension { get; set; }

    ////////////////////////////////////////////////////////////////////////////////
    /// <summary>
    ///  Constructor for DutDataTransportParameters
    /// </summary>
    ////////////////////////////////////////////////////////////////////////////////
    public DutDataTransportParameters()
    {
        // Runs CustomInitialize so that SEND_DATA is registered as the sizing control for objects
        // built directly in code.
        CustomInitialize();
    }

    ////////////////////////////////////////////////////////////////////////////////
    /// <summary>
    ///  Serialization constructor for DutDataTransportParameters
    /// </summary>
    ////////////////////////////////////////////////////////////////////////////////
    public DutDataTransportParameters(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
        : base(info, context)
    {
        // Deserialized objects register the same sizing control after the base constructor
        // restores their data.
        CustomInitialize();
    }

    ////////////////////////////////////////////////////////////////////////////////
    /// <summary>
    ///  Custom initialization method. Generated method. May be modified by developer.
    ///  Makes any necessary or recommended method calls such as
    ///  registering for control parameters, etc.
    /// </summary>
    ////////////////////////////////////////////////////////////////////////////////
    protected override void CustomInitialize()
    {
        // Registers SendDataStreams by its property name, taken from the lambda so a rename stays
        // in step. This lets the engine treat it as the array-sizing control and call
        // UpdateArraySizes.
        RegisterArraySizesControlParameter(Parameters.GetPropertyName<string[]>(() => SendDataStreams));
    }

    ////////////////////////////////////////////////////////////////////////////////
    /// <summary>
    ///  Informs the NexTest engine of the array sizes for parameters.  Also should be used
    ///  to adjust test spec array lengths. Automatically called by the NexTest engine 
    ///  if values in the Test Parameters (data editor) are defined. In order for this to 
    ///  be called, the NexTest engine must know about the array sizing parameter by setting 
    ///  "parameter.IsArraySizingParameterControl = true".
    /// </summary>
    ////////////////////////////////////////////////////////////////////////////////
    public override void UpdateArraySizes()
    {
        // The base call comes first, and SendDataStreams must be non-null, since reading Length on
        // a null array throws NullReferenceException.
        base.UpdateArraySizes();
        Int32 numSendDataStreams = SendDataStreams.Length;
        // Uses string names for the linked arrays, so renaming one of these properties means
        // updating its string here too. For example, three send streams resize all five arrays to
        // length 3.
        ModifyParameterArraySize("ExpectedResponses", numSendDataStreams);
        ModifyParameterArraySize("ResponseValidationCriterias", numSendDataStreams);
        ModifyParameterArraySize("ResponseValidationSubstringStartIndex", numSendDataStreams);
        ModifyParameterArraySize("ResponseValidationSubstringLength", numSendDataStreams);
        ModifyParameterArraySize("DutRespStatusSpecs", numSendDataStreams);
    }

    ////////////////////////////////////////////////////////////////////////////////
    /// <summary>
    ///  Validate the array sizes.  If you use UpdateArraySizes() then you do not need
    ///  to explicitly verify that the array sizes are valid.
    /// </summary>
    ////////////////////////////////////////////////////////////////////////////////
    public override bool ValidateArraySizes(out string errorMessage)
    {
        // Starts from the base result and message. Later checks can only turn success to false and
        // replace the message.
        bool success = base.ValidateArraySizes(out errorMessage);

        Int32 numSendDataStreams = SendDataStreams.Length;
        // Only these two arrays must match SendDataStreams exactly. The substring arrays are
        // checked per index below, and only where a criterion needs them.
        if ((ExpectedResponses.Length != numSendDataStreams) || (ResponseValidationCriterias.Length != numSendDataStreams))
        {
            success = false;
            errorMessage = $"ExpectedResponses or ResponseValidationCriterias parameter array sizes are invalid.";
        }

        // The per-index scan runs only when no message has been set so far. A base failure that
        // left an empty message still lets the scan run, and success stays false.
        if (String.IsNullOrEmpty(errorMessage))
        {
            Int32 arrayIndx = 0;
            // arrayIndx follows the position in ResponseValidationCriterias, so it lines up with
            // entry i of each linked array.
            foreach (ValidationCriteria r in ResponseValidationCriterias)
            {
                if (r == ValidationCriteria.SubstringExactMatch)
                {
                    // Both arrays must reach this index before they can be read. If either is too
                    // short, the else branch fails and stops the scan.
                    if ((arrayIndx < ResponseValidationSubstringLength.Length) && (arrayIndx < ExpectedResponses.Length))
                    {
                        // For example, an expected "READY" with substring length 4 fails at this
                        // index. The scan then continues, so a later mismatch replaces this
                        // message.
                        if (ResponseValidationSubstringLength[arrayIndx] != ExpectedResponses[arrayIndx].Length)
                        {
                            success = false;
                            errorMessage = $"ResponseValidationSubstringLength parameter and ExpectedResponses.Length do not match for array index {arrayIndx}.";
                        }
                    }
                    else
                    {
                        success = false;
                        errorMessage = $"ResponseValidationSubstringLength or ExpectedResponses array length is not correct compared to ExpectedResponses.";
                        break;
                    }
                }

                // The substring value checks need both a start index and a length at this index. A
                // missing entry in either array stops the scan at once.
                if ((r == ValidationCriteria.SubstringValueCheck) || (r == ValidationCriteria.SubstringHexValueCheck))
                {
                    if ((arrayIndx >=  ResponseValidationSubstringLength.Length) ||
                        (arrayIndx >= ResponseValidationSubstringStartIndex.Length))
                    {
                        success = false;
                        errorMessage = $"ResponseValidationSubstringLength or ResponseValidationSubstringStartIndex array length is not correct compared for ExpectedResponses of value SubstringValueCheck.";
                        break;
                    }
                }
                // Increments for every criterion, whatever its kind, so the index stays aligned
                // with its position in the array.
                arrayIndx++;
            }
        }

        // A true result does not guarantee a valid substring length. That value is checked in
        // AreAllParameterValuesValid.
        return success;
    }

    ////////////////////////////////////////////////////////////////////////////////
    /// <summary>
    ///  Disables parameters that are not in use so that they do not show up as used in 
    ///  build verify and show on the test parameter editor in the test plan engine.  Must
    ///  set a parameter to disabled only if it is not being used.
    /// </summary>
    ////////////////////////////////////////////////////////////////////////////////
    protected override void DisableParametersNotBeingUsed()
    {
        // Order matters in this method. LoopTimeout and LoopDelay are disabled first and
        // re-enabled only when looping is Yes, so the later lines decide each parameter's final
        // state.
        base.DisableParametersNotBeingUsed();

        // Disable these no matter what.
        DisableParameter(Parameters.GetPropertyName<Int32>(() => LoopTimeout));
        DisableParameter(Parameters.GetPropertyName<Int32>(() => LoopDelay));

        // Re-enables both loop parameters. With No, or any value other than Yes, they stay
        // disabled from the lines above.
        if (LoopUntilExpectedResponse == YesNoParameter.Yes)
        {
            EnableParameter(Parameters.GetPropertyName<Int32>(() => LoopTimeout));
            EnableParameter(Parameters.GetPropertyName<Int32>(() => LoopDelay));
        }

        // Only TCPIP transport uses a socket number, so every other interface type disables it.
        if (InterfaceType == PnPDeviceManagement.InterfaceDescriptorTypeHelper.INTERFACE_DESCRIPTOR_TYPE.TCPIP)
        {
            EnableParameter(Parameters.GetPropertyName<Int32>(() => SocketNumber));
        }
        else
        {
            DisableParameter(Parameters.GetPropertyName<Int32>(() => SocketNumber));
        }

        // Starts false so that the substring parameters are disabled unless some criterion needs
        // them.
        bool enableResponseValidationSubstringParameters = false;
        // The scan runs only when ExpectedResponses is non-null, but it iterates
        // ResponseValidationCriterias. The first substring criterion found settles the answer and
        // ends the scan.
        if (ExpectedResponses != null)
        {
            foreach (var r  in ResponseValidationCriterias)
            {
                // SubstringExactMatch, SubstringValueCheck and SubstringHexValueCheck enable the
                // substring parameters here.
                if ((r == ValidationCriteria.SubstringExactMatch) || (r == ValidationCriteria.SubstringValueCheck) ||
                    (r == ValidationCriteria.SubstringHexValueCheck))
                {
                    enableResponseValidationSubstringParameters = true;
                    break;
                }
            }
        }
        
        // Both substring arrays are enabled or disabled together, even when only one kind of
        // substring check uses the start index.
        if (enableResponseValidationSubstringParameters)
        {
            EnableParameter(Parameters.GetPropertyName<Int32[]>(() => ResponseValidationSubstringStartIndex));
            EnableParameter(Parameters.GetPropertyName<Int32[]>(() => ResponseValidationSubstringLength));
        }
        else
        {
            DisableParameter(Parameters.GetPropertyName<Int32[]>(() => ResponseValidationSubstringStartIndex));
            DisableParameter(Parameters.GetPropertyName<Int32[]>(() => ResponseValidationSubstringLength));
        }

        // Disable these if they are not used.
        if (AddFilesToLogPackage == YesNoParameter.No)
        {
            DisableParameter(Parameters.GetPropertyName<string[]>(() => FilesToAddToLogPackage));
        }
        else
        {
            EnableParameter(Parameters.GetPropertyName<string[]>(() => FilesToAddToLogPackage));
        }

        // Disable AppendPriorToExtension if Track ID/TimeDate is not selected.
        if (AppendTrackIdDateTimeToSendData == YesNoParameter.Yes)
        {
            EnableParameter(Parameters.GetPropertyName<YesNoParameter>(() => AppendPriorToExtension));
        }
        else
        {
            DisableParameter(Parameters.GetPropertyName<YesNoParameter>(() => AppendPriorToExtension));
        }
    }

    ////////////////////////////////////////////////////////////////////////////////
    /// <summary>
    ///  Determines if all of the parameter values are valid. Used by the engine, OneWireServer, and components
    ///  for build verification. Is called in build verify and before the test is executed by the driver.
    /// </summary>
    ////////////////////////////////////////////////////////////////////////////////
    protected override ParametersValid AreAllParameterValuesValid(out string errorMessage)
    {
        // Returns at the first invalid index, and the message names the failing token with a
        // two-digit, 1-based suffix. For example, an empty entry at i = 0 reports SEND_DATA_01.
        ParametersValid areValid = ParametersValid.Yes;
        errorMessage = string.Empty;

        // An empty SendDataStreams skips the loop and returns Yes. A null one throws on Length.
        Int32 numSendDataStreams = SendDataStreams.Length;
        for (Int32 i = 0; i < numSendDataStreams; i++)
        {
            if (String.IsNullOrEmpty(SendDataStreams[i]))
            {
                errorMessage = String.Format("SEND_DATA_{0:00} token has not been set to a valid value", i + 1);
                areValid = ParametersValid.No;
                break;
            }

            // Each send stream needs its own criterion. A criteria array shorter than
            // SendDataStreams fails at the first uncovered index, through the else branch.
            if (ResponseValidationCriterias.Length > i)
            {
                // Exact-match kinds, meaning any criterion outside these five, need a non-empty
                // expected response. The five listed kinds validate against a spec, a value or
                // nothing, so they skip this check.
                if ((ResponseValidationCriterias[i] != ValidationCriteria.ResponseCheck) &&
                    (ResponseValidationCriterias[i] != ValidationCriteria.ValueCheck) &&
                    (ResponseValidationCriterias[i] != ValidationCriteria.SubstringValueCheck) &&
                    (ResponseValidationCriterias[i] != ValidationCriteria.HexValueCheck) &&
                    (ResponseValidationCriterias[i] != ValidationCriteria.SubstringHexValueCheck))
                {
                    if ((ExpectedResponses.Length <= i) || String.IsNullOrEmpty(ExpectedResponses[i]))
                    {
                        errorMessage = String.Format("EXPECTED_RESPONSE_{0:00} token has not be set to a valid value", i + 1);
                        areValid = ParametersValid.No;
                        break;
                    }
                }

                // Value checks compare against a spec, so index i needs a non-empty entry in
                // DutRespStatusSpecs, even though that parameter is not required in the data
                // container.
                if ((ResponseValidationCriterias[i] == ValidationCriteria.ValueCheck) ||
                    (ResponseValidationCriterias[i] == ValidationCriteria.HexValueCheck))
                {
                    if ((DutRespStatusSpecs.Length <= i) || TestSpec.IsNullOrEmpty(DutRespStatusSpecs[i]))
                    {
                        errorMessage = String.Format("DUT_RESP_STATUS_{0:00} token has invalid value", i + 1);
                        areValid = ParametersValid.No;
                        break;
                    }
                }

                // Substring value checks need a positive length. A length of 0 or less, or a
                // missing entry, fails. The start index is not checked here.
                if ((ResponseValidationCriterias[i] == ValidationCriteria.SubstringValueCheck) ||
                    (ResponseValidationCriterias[i] == ValidationCriteria.SubstringHexValueCheck))
                {
                    if ((ResponseValidationSubstringLength.Length <= i)|| (ResponseValidationSubstringLength[i] <= 0))
                    {
                        errorMessage = String.Format("RESPONSE_VALIDATION_SUBSTRING_LENGTH_{0:00} token has invalid value. Must be greater than 0", i + 1);
                        areValid = ParametersValid.No;
                        break;
                    }
                }
            }
            else
            {
                // Reached when ResponseValidationCriterias is shorter than SendDataStreams. For
                // example, 3 streams with 2 criteria fail with RESPONSE_VALIDATION_CRITERIA_03.
                errorMessage = String.Format("RESPONSE_VALIDATION_CRITERIA_{0:00} token has invalid value", i + 1);
                areValid = ParametersValid.No;
                break;
            }
        }

        return areValid;
    }
}

/// <summary>
/// Disconnects from the device's QCOM_DIAG_MDM interface by filling DisconnectFromDeviceParameters
/// and calling Testapplication_NSFT.DisconnectFromDevice_TEST. Status 0 gives Passed; any other
/// status, or an exception, gives Retried.
/// </summary>
public class DISCONNECT_FROM_QCOM_DIAG_MDM_PORT_DEVICE_1 : RfTest
{
    /// <summary>
    /// The runtime type name serves as both the log source and the test name given to the
    /// parameters.
    /// </summary>
    protected string TAG => GetType().FullName;

    protected override ZendaZa.StepResult TestRun(ZendaZa.IDevice device, ZendaZa.ICache cache)
    {
        // Status 0 is the only passing value, and the catch block sets -1 so that an exception
        // falls into Retried.
        Int32 status = 0;
        try
        {
            DisconnectFromDeviceParameters testParameters = new DisconnectFromDeviceParameters();
            // Ties the disconnect to the USB port number reported by the device object passed to
            // this step.
            testParameters.DeviceAssignedUsbPortNumber = device.PortNumber;
            // The interface type is fixed, so this step only disconnects the QCOM_DIAG_MDM
            // interface.
            testParameters.InterfaceType = PnPDeviceManagement.InterfaceDescriptorTypeHelper.INTERFACE_DESCRIPTOR_TYPE.QCOM_DIAG_MDM;
            // Two retries are requested from the disconnect routine. This step itself does not
            // retry on a non-zero status.
            testParameters.Retries = 2;
            // Set to 11000, the same value as the SOCKET_NUMBER default in
            // DutDataTransportParameters.
            testParameters.SocketNumber = 11000;
            TestSpec testSpec = new TestSpec();
            // Both limits are 0, which matches the status value that maps to Passed below.
            testSpec.AddLimits(0, 0);
            testParameters.StatusSpec = testSpec;
            testParameters.TestName = TAG;
            // The whole disconnect runs inside DisconnectFromDevice_TEST. Only its returned status
            // is used here.
            status = Testapplication_NSFT.DisconnectFromDevice_TEST(testParameters);
        }
        catch (Exception e)
        {
            // Logs at debug level through Moto.Log and then sets status -1, so an exception is
            // reported as Retried rather than Failed.
            Moto.Log.Debug(TAG, " Exception found " + e.Message + Environment.NewLine + e.StackTrace);
            status = -1;
        }

        // Any non-zero status, whatever its value, is reported as Retried. The step does not
        // return Failed on any path.
        if (status == 0)
        {
            return ZendaZa.StepResult.Passed;
        }
        else
        {
            return ZendaZa.StepResult.Retried;
        }
    }
}

}
