/*
 * Runs test and service recipes on a connected device. It first indexes the creators loaded from a
 * fixed set of assemblies by the use cases and step names they support. RunRecipe then resolves
 * the device for a port, validates it, opens a MultiLogger, stores run flags in the options cache
 * and asks the use case's creator for an ordered step list. RunSteps executes those steps on
 * another thread, reports each result through the logger callbacks and runs the collected cleanup
 * tasks. Passed steps are remembered per serial number in a shared resume table, guarded by one
 * lock and pruned after three minutes.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;

using ZendaZa;

namespace BelreLio
{
  public class RecipeManager : IRecipeRunner
  {
    string TAG => GetType().FullName;

    /// <summary>
    /// Maps each use case to the creator that builds its recipe; when the map is empty, RunRecipe
    /// loads it on first use.
    /// </summary>
    SortedList<UseCase, IRecipeCreator> useCases = new SortedList<UseCase, IRecipeCreator>();
    /// <summary>
    /// Maps each step name to the creator that builds that step. RunRecipe also adds names returned
    /// by CreateRecipe, so it can grow beyond what creators declare.
    /// </summary>
    SortedList<string, IRecipeCreator> allSteps = new SortedList<string, IRecipeCreator>();

    /// <summary>
    /// Steps that passed or were retried, keyed by device serial number, in run order. The
    /// Timestamp of the last entry decides when the whole list expires.
    /// </summary>
    readonly SortedList<string, List<IRecipeStep>> resumeSteps = new SortedList<string, List<IRecipeStep>>();
    /// <summary>
    /// Guards resumeSteps, which RunSteps changes from the thread started by Moto.Thread.Run while
    /// RunRecipe prunes it from the caller's thread; the lock is also handed out through the
    /// options cache.
    /// </summary>
    readonly object resumeLock = new object();
    /// <summary>
    /// A serial number's resume list is dropped once its newest step is older than this; a last
    /// step stamped 3 minutes 1 second ago is pruned at the next RunRecipe.
    /// </summary>
    readonly TimeSpan resumeLimit = TimeSpan.FromMinutes(3);

    readonly string[] RECIPE_ASSEMBLIES = new string[] { "motodevice", "rendavio", "motocomm", "brivedor" };

    /// <summary>
    /// Rebuilds both maps from scratch. A use case or step name claimed twice is reported through
    /// Moto.Log.Assert, and if execution continues, the later creator in load order overwrites the
    /// earlier one.
    /// </summary>
    public void LoadRecipeDetails()
    {
      useCases = new SortedList<UseCase, IRecipeCreator>();
      allSteps = new SortedList<string, IRecipeCreator>();
      foreach (var creator in Moto.LoadRecipeCreators(new List<string>(RECIPE_ASSEMBLIES)))
      {
        foreach (var useCase in creator.SupportedUseCases)
        {
          Moto.Log.Assert(TAG, !useCases.ContainsKey(useCase),
              string.Format("A use case {0} should not be supported in more than one assembly", useCase.ToString()));
          useCases[useCase] = creator;
        }

        foreach (var stepName in creator.SupportedSteps)
        {
          Moto.Log.Assert(TAG, !allSteps.ContainsKey(stepName),
              string.Format("A recipe step {0} should not be supported in more than one assembly", stepName));
          allSteps[stepName] = creator;
        }
      }
    }

    public string Name => GetType().Name;

    /// <summary>
    /// Prepares a run and returns at once, while the steps run asynchronously; the returned list
    /// holds the step names followed by the final use case name. Throws for an unknown port on a
    /// use case that cannot add a device, a locked device, an unsupported use case, or a serial
    /// number mismatch.
    /// </summary>
    public List<string> RunRecipe(IDeviceManager deviceManager, UseCase useCase, int portNumber, StepResultCallback callback, DataCallback dataCallback, ICache options)
    {
      IDevice device = null;
      // A port with no known device is accepted only for the use cases listed below, which
      // register it through AddFastbootDevice and then read it back from Devices.
      if (!deviceManager.Devices.TryGetValue(portNumber, out device))
      {
        if (useCase == UseCase.EnhancedFlash ||
            useCase == UseCase.MMRequest ||
            useCase == UseCase.BackToFactory ||
            useCase == UseCase.L4Wipe ||
            useCase == UseCase.Battery_Link ||
            useCase == UseCase.Kill_Switch ||
            useCase == UseCase.BoardSwap ||
            useCase == UseCase.PCB_Programming ||
            useCase == UseCase.NewPhoneSwap ||
            useCase == UseCase.L4Rework ||
            useCase == UseCase.BlankFlash ||
            useCase == UseCase.Device_Info ||
            useCase == UseCase.Off_Current_Test ||
            useCase == UseCase.USB_Impedance_Test ||
            useCase == UseCase.Phone_Current_Test)
        {
          deviceManager.AddFastbootDevice(portNumber);
          device = deviceManager.Devices[portNumber];
        }
        else if (useCase == UseCase.Cal_Radiated ||
            useCase == UseCase.GPS_Wifi ||
            useCase == UseCase.LTE_Calibration ||
            useCase == UseCase.LTE_Test ||
            useCase == UseCase.MmWave_Selfcalib ||
            useCase == UseCase.mmWave_Radiation_Test ||
            useCase == UseCase.Barometer_Sensor_Calib ||
            useCase == UseCase.MmWave_Rad_Calib)
        {
          deviceManager.AddFastbootDevice(portNumber);
          device = deviceManager.Devices[portNumber];
          // Case-insensitive match on the device's manager name; only matching devices get a full
          // data read here.
          if (device.DeviceManagerName.ToLowerInvariant().Contains("Pritatro ADB Interface".ToLowerInvariant()))
            deviceManager.ReadDeviceData(device);
        }
        else
        {
          throw new IOException("Could not find device on port " + portNumber);
        }
      }
      // An empty serial number is filled from GetLogSerialNumber, so the logs and the resume table
      // have a key.
      if (device.SerialNumber == string.Empty)
      {
        device.AddData(DeviceDataType.SerialNumber, device.GetLogSerialNumber());
      }

      if (device.Locked)
      {
        throw new InvalidDataException("Cannot run recipe on locked device: " + device.SerialNumber);
      }

      // A scanned serial number left over from an earlier run is removed so it does not carry into
      // this one.
      if (device.Data.ContainsKey(DeviceDataType.ScannedSerialNumber))
      {
        Moto.Log.Debug(TAG, "Removing scanned serial number from device data");
        device.Data.Remove(DeviceDataType.ScannedSerialNumber);
      }

      lock (resumeLock)
      {
        // Iterates over a copy because removing from resumeSteps while enumerating its own Keys
        // would throw. A list with no steps is kept.
        foreach (var sn in new SortedList<string, List<IRecipeStep>>(resumeSteps).Keys)
        {
          var steps = resumeSteps[sn];
          if (steps.Count >= 1)
          {
            var step = steps[steps.Count - 1];
            var timeElapsed = DateTime.Now.Subtract(step.Timestamp);
            if (timeElapsed.TotalMilliseconds > resumeLimit.TotalMilliseconds)
            {
              Moto.Log.Debug(TAG, "Removing old resume steps for " + sn);
              resumeSteps.Remove(sn);
            }
          }
        }
      }

      // If the use case map is empty, the first run loads the creators.
      if (useCases.Count < 1)
      {
        LoadRecipeDetails();
      }

      if (!useCases.ContainsKey(useCase))
      {
        throw new NotSupportedException("Use case is not supported: " + useCase);
      }

      // An empty model triggers ResetData before the device is logged.
      if (device.Model == string.Empty)
      {
        device.ResetData();
      }

      Moto.Log.Info(TAG, string.Format("Running {0} for Device: {1} with options {2}",
          useCase.ToString(), device.ToString(), options.ToString()));

      Moto.Net.WebHit(useCase.ToString());

      Moto.Log.Info(TAG, "Device serial number: " + device.SerialNumber);
      // Optional operator check. The scanned serial number, after CalculateCheckDigit, must equal
      // the internal one exactly, or the run aborts before any log is opened.
      if (options.Read("StationSerialNumberValidation", false))
      {
        if (device.SerialNumber.Trim() == string.Empty)
        {
          Moto.Log.Error(TAG, "Serial number validation failed: no internal serial number read");
          throw new NotSupportedException(Moto.Locale.Xlate("Could not validate device serial number, internal device serial number is empty."));
        }

        string msg = Moto.Locale.Xlate("Please scan or type the device serial number");
        string title = " #" + device.DeviceIndex.ToString();

        string scannedDeviceSerialNumber = Moto.User.Input(
            msg + title, "Serial Number Scan" + title).Trim();

        Moto.Log.Info(TAG, "Scanned serial number: " + scannedDeviceSerialNumber);

        // The comparison below uses the output of CalculateCheckDigit, not the raw text the
        // operator entered.
        scannedDeviceSerialNumber = Moto.Convert.CalculateCheckDigit(scannedDeviceSerialNumber);
        if (scannedDeviceSerialNumber != device.SerialNumber)
        {
          Moto.Log.Error(TAG, "Serial number validation failed: internal/scanned serial number mismatch");

          string message = Moto.Locale.Xlate("Serial number validation failed");
          string scanned = Moto.Locale.Xlate("Scanned Serial Number: ");
          string internalSn = Moto.Locale.Xlate("Internal Serial Number: ");

          throw new NotSupportedException(message + Environment.NewLine +
              scanned + scannedDeviceSerialNumber + Environment.NewLine +
              internalSn + device.SerialNumber);

        }
      }

      // The assertion only reports a missing StationLogPath; the read still falls back to
      // CommonStorageDir.
      Moto.Log.Assert(TAG, options.Contains("StationLogPath"), "StationLogPath should be set");
      string logPath = options.Read("StationLogPath", Moto.File.CommonStorageDir);

      // A null path disables the XML or text output. If the flag is enabled but no path is stored,
      // the path is an empty string.
      string xmlLogPath = null;
      if (options.Read("StationXmlLogging", false))
      {
        xmlLogPath = options.Read("StationXmlLogPath", string.Empty);
      }

      string textLogPath = null;
      if (options.Read("StationTextLogging", false))
      {
        textLogPath = options.Read("StationTextLogPath", string.Empty);
      }

      var multiLog = new MultiLogger(
          new List<string>(), xmlLogPath, textLogPath, callback, dataCallback, options.Read("ShowSubResults", true));

      // Open must come before RsdLogId is read; the id is then stored in options so later readers
      // of the cache can use it.
      multiLog.Open(useCase, device, logPath);
      string rsdLogId = multiLog.RsdLogId;
      options.Store("rsdLogId", rsdLogId);

      LogOptions(useCase, multiLog, options);
      Moto.Log.Verbose(TAG, "Running recipe with options: " + options.ToString());

      // UseCase.None means no redirection. For the listed use cases, the recipe actually run is
      // parsed from the UserSelectedRecipe name. Enum.Parse throws on an unknown name.
      var originalUseCase = UseCase.None;
      if (useCase == UseCase.EnhancedFlash ||
          useCase == UseCase.BackToFactory ||
          useCase == UseCase.L4Wipe ||
          useCase == UseCase.BlankFlash)
      {
        originalUseCase = useCase;
        string recipeName = options.Read<string>("UserSelectedRecipe");
        UseCase realUseCase = (UseCase)Enum.Parse(typeof(UseCase), recipeName);
        Moto.Log.Info(TAG, string.Format("Running {0} with recipe {1}", useCase, realUseCase));
        useCase = realUseCase;
      }
      // FinalUseCase is the use case after any redirect; originalUseCase stays None unless a
      // redirect happened.
      options.Store("FinalUseCase", useCase);
      options.Store("originalUseCase", originalUseCase);

      // The station-level Cit flags are copied under the plain names that RunSteps reads. RunSteps
      // would default its stop flags to true, but here they are always stored, defaulting to
      // false.
      bool stopOnAbort = options.Read("CitStopOnAbort", false);
      bool stopOnFail = options.Read("CitStopOnFail", false);
      bool allowRetest = options.Read("CitAllowRetest", false);
      bool allowSkip = options.Read("CitAllowSkip", false);

      options.Store("stopOnAbort", stopOnAbort);
      options.Store("stopOnFail", stopOnFail);
      options.Store("allowRetest", allowRetest);
      options.Store("allowSkip", allowSkip);

      // Checked against the use case after any redirect; these use cases skip the device data
      // re-read that RunSteps otherwise performs after the steps.
      if (useCase == UseCase.NewPhoneSwap ||
          useCase == UseCase.TorlalioTest ||
          useCase == UseCase.USB_Impedance_Test ||
          useCase == UseCase.Off_Current_Test ||
          useCase == UseCase.Cal_Radiated ||
          useCase == UseCase.GPS_Wifi ||
          useCase == UseCase.LTE_Test ||
          useCase == UseCase.LTE_Calibration ||
         useCase == UseCase.MmWave_Selfcalib ||
         useCase == UseCase.Phone_Current_Test ||
         useCase == UseCase.mmWave_Radiation_Test ||
         useCase == UseCase.Barometer_Sensor_Calib ||
         useCase == UseCase.MmWave_Rad_Calib
          )
      {
        options.Store("reReadDevice", false);
      }
      else
      {
        options.Store("reReadDevice", true);
      }

      // The shared resume table and its lock are exposed through options only when skipping is
      // allowed.
      if (allowSkip)
      {
        options.Store("resumeSteps", resumeSteps);
        options.Store<object>("resumeLock", resumeLock);
      }

      var creator = useCases[useCase];

      // The creator receives the MultiLogger's callbacks, so step results and data flow into the
      // opened logs.
      var stepNames = creator.CreateRecipe(
          deviceManager, useCase, portNumber, multiLog.LogStep, multiLog.LogData, options);

      // Step names not declared up front are registered to this creator so RunSteps and CreateStep
      // can resolve them. Names already mapped keep their existing creator.
      foreach (string step in stepNames)
      {
        if (!allSteps.ContainsKey(step))
        {
          Moto.Log.Debug(TAG, "Adding step " + step + " to recipe creator " + creator.Name);
          allSteps[step] = creator;
        }
      }

      var useCaseData = options.Read<UseCaseData>("useCaseData");

      Moto.Log.Info(TAG, "Running steps for recipe " + useCase);
      Moto.Log.Info(TAG, "Test Start, device info:" + device.ToString());
      // RunSteps gets a copy taken before the use case name is appended, so that name is returned
      // and logged but never run as a step. For steps [A, B] under use case X, A then B run and
      // [A, B, X] is returned.
      var stepsCopy = new List<string>(stepNames);
      stepNames.Add(useCase.ToString());

      // Checked again after CreateRecipe, just before the background run starts.
      if (device.Locked)
      {
        throw new InvalidDataException("Cannot run recipe on locked device: " + device.SerialNumber);
      }

      // Runs on another thread so RunRecipe returns immediately; results arrive only through the
      // callbacks.
      Moto.Thread.Run(() =>
      {
        RunSteps(useCase, deviceManager, device, stepsCopy, originalUseCase, multiLog.LogStep, multiLog.LogData, useCaseData, options);
      });

      multiLog.UpdateSteps(stepNames);

      return stepNames;
    }

    /// <summary>
    /// Registered as the CitUser cleanup task; it disposes whatever ICitUser the cache holds when
    /// cleanup runs.
    /// </summary>
    void CleanUpCitUser(ICache cache)
    {
      var citUser = cache.Read<ICitUser>("citUser", null);
      if (citUser != null)
      {
        citUser.Dispose();
      }
    }

    /// <summary>
    /// Checks Sn2, MtpSn, ChargerSn and EarbudSn in that order and returns the first value that
    /// differs from the main serial number. If Sn2 equals SerialNumber and MtpSn differs, MtpSn is
    /// returned; if none qualifies, the result is empty.
    /// </summary>
    string GetSn2(IDevice device)
    {
      string sn2 = string.Empty;

      if (device.Data.ContainsKey(DeviceDataType.Sn2) && device.Data[DeviceDataType.Sn2] != device.SerialNumber)
      {
        sn2 = device.Data[DeviceDataType.Sn2];
      }
      else if (device.Data.ContainsKey(DeviceDataType.MtpSn) && device.Data[DeviceDataType.MtpSn] != device.SerialNumber)
      {
        sn2 = device.Data[DeviceDataType.MtpSn];
      }
      else if (device.Data.ContainsKey(DeviceDataType.ChargerSn) && device.Data[DeviceDataType.ChargerSn] != device.SerialNumber)
      {
        sn2 = device.Data[DeviceDataType.ChargerSn];
      }
      else if (device.Data.ContainsKey(DeviceDataType.EarbudSn) && device.Data[DeviceDataType.EarbudSn] != device.SerialNumber)
      {
        sn2 = device.Data[DeviceDataType.EarbudSn];
      }

      return sn2;
    }

    /// <summary>
    /// Runs the steps in order, then reports the overall result once, as a StepInfo named by logId.
    /// Exceptions inside the step loop become an overall Failed instead of propagating, and the
    /// cleanup tasks and device state update run on every exit from that loop.
    /// </summary>
    void RunSteps(UseCase useCase, IDeviceManager deviceManager, IDevice device, List<string> stepNames, UseCase originalUseCase, StepResultCallback callback, DataCallback dataCallback, UseCaseData useCaseData, ICache options)
    {
      var startTime = DateTime.Now;
      // The steps' adb commands on this thread go to this device's phone.
      Adb.RecipeSerial = device.PnpSerialNumber;
      string logId = useCase.ToString();
      string recipeName = options.Read("recipeName", useCase.ToString());

      bool reReadDevice = options.Read("reReadDevice", true);

      // Cleanup tasks keyed by name; a later step's task with the same key replaces the earlier
      // one, so each key runs once at the end.
      var cleanUpTasks = new SortedList<string, Action<ICache>>();
      options.Store("cleanUpTasks", cleanUpTasks);

      // These start values pair with the PhysicalSnEnd values sent after the device data is
      // re-read.
      dataCallback.Invoke("PhysicalSnStart", device.SerialNumber);
      dataCallback.Invoke("PhysicalSnStart2", GetSn2(device));

      var stepResult = StepResult.Passed;
      device.UpdateState(logId, true);
      try
      {
        // These are read with true defaults, but RunRecipe always stores both keys.
        bool stopOnAbort = options.Read("stopOnAbort", true);
        bool stopOnFail = options.Read("stopOnFail", true);

        // If no CIT user is set, an AutoCitUser is created and stored back, so all steps share one
        // instance; the CitUser cleanup task disposes it.
        var citUser = options.Read<ICitUser>("citUser", new AutoCitUser());
        options.Store<ICitUser>("citUser", citUser);
        cleanUpTasks["CitUser"] = CleanUpCitUser;

        string sn = device.SerialNumber;

        // Reset logId if useCase value has changed
        if (originalUseCase != UseCase.None)
          logId = originalUseCase.ToString();

        var stepName = logId;

        Moto.Log.Info(TAG, "Run test Steps for serial number:" + sn);
        foreach (string step in stepNames)
        {
          stepName = step;
          device.UpdateStatus(step);
          var result = StepResult.Unknown;

          Moto.Log.Info(TAG, "Running step " + step);
          device.UpdateStatus(step);

          // A step with no registered creator aborts the whole loop; the outer catch turns this
          // into an overall Failed.
          if (!allSteps.ContainsKey(step))
          {
            throw new NotSupportedException("Test name was not added to supported test list: " + step);
          }

          // The step is disposed at the end of this using block, after its data, sub-results and
          // cleanup tasks are collected; a passed step is still referenced from resumeSteps after
          // that.
          using (IRecipeStep recipeStep = allSteps[step].CreateStep(step, options))
          {
            try
            {
              result = recipeStep.Run(device, options);
            }
            catch (InvalidProgramException e)
            {
              Moto.Log.Assert(TAG, e.Message.ToLowerInvariant().Contains("audit"), "Should be Audit Failure: " + e.Message);
              result = StepResult.AuditFailed;
            }
            catch (Exception e)
            {
              Moto.Log.Error(TAG, string.Format("{0} test failed: {1}", step, e.Message));
              Moto.Log.Verbose(TAG, e.ToString());
              result = StepResult.Failed;
            }
            finally
            {
              // A passed or retried step is appended to the serial number's resume list. Any other
              // result removes the last entry with the same step name, if there is one.
              lock (resumeLock)
              {
                if (result == StepResult.Passed || result == StepResult.Retried)
                {
                  if (!resumeSteps.ContainsKey(sn))
                  {
                    resumeSteps[sn] = new List<IRecipeStep>();
                  }

                  resumeSteps[sn].Add(recipeStep);
                }
                else
                {
                  if (resumeSteps.ContainsKey(sn) && resumeSteps[sn].Count > 0)
                  {
                    IRecipeStep matchedStep = null;
                    foreach (var testStep in resumeSteps[sn])
                    {
                      if (recipeStep.Name == testStep.Name)
                      {
                        matchedStep = testStep;
                      }
                    }

                    if (matchedStep != null)
                    {
                      resumeSteps[sn].Remove(matchedStep);
                    }
                  }
                }
              }

              // This runs in finally, so data and sub-results are forwarded even when Run threw.
              foreach (var log in recipeStep.Data)
              {
                dataCallback.Invoke(log.Key, log.Value);
              }

              foreach (var subResult in recipeStep.SubResults)
              {
                var subStepInfo = subResult.Key;
                subStepInfo.UseCaseData = useCaseData;
                callback.Invoke(subStepInfo, subResult.Value);
              }

              var tasks = recipeStep.CleanupTasks;
              foreach (var key in tasks.Keys)
              {
                cleanUpTasks[key] = tasks[key];
              }
            }

            // The per-step record carries the limits and test value, plus the token IP and scanned
            // work order current at this moment.
            useCaseData.HwTokenIp = Moto.Web.TokenIp;
            useCaseData.WorkOrder = options.Read<string>("scannedWorkOrder", string.Empty);
            callback.Invoke(new StepInfo(step, recipeName, recipeStep.HighLimit, recipeStep.LowLimit, recipeStep.TestValue, useCaseData), result);
          }

          // Either stop flag ends the loop on a Failed step and sets the overall result to Failed.
          if ((stopOnFail && result == StepResult.Failed) ||
            (stopOnAbort && result == StepResult.Failed))
          {
            Moto.Log.Info(TAG, "Test failed on Step:" + stepName);
            stepResult = StepResult.Failed;

            break;
          }

          // With stopOnFail, a pass keeps the overall result PASSED but does not clear an earlier
          // non-pass: a non-pass sticks.
          if (stopOnFail && stepResult != StepResult.Failed && result != StepResult.AuditFailed && result != StepResult.Canceled)
          {
            stepResult = StepResult.Passed;
          }

          // Any result other than Passed or Retried sets the overall result: AuditFailed for an
          // audit failure, otherwise Failed, which includes Canceled and Unknown. Passed, Unknown,
          // Passed ends as Failed.
          if (result != StepResult.Passed && result != StepResult.Retried)
          {
            if (result == StepResult.AuditFailed)
            {
              stepResult = StepResult.AuditFailed;
            }
            else
            {
              stepResult = StepResult.Failed;
            }
          }

          // Canceled and AuditFailed stop the loop after their result is recorded; a Failed step
          // with no stop flag continues to the next step.
          if (result == StepResult.Canceled)
          {
            Moto.Log.Info(TAG, "Testing was canceled");
            break;
          }

          if (result == StepResult.AuditFailed)
          {
            Moto.Log.Info(TAG, "Audit Failure");
            break;
          }

          Moto.Log.Info(TAG, string.Format("{0} test result {1}", step, result.ToString()));
        }
      }
      catch (Exception e)
      {
        Moto.Log.Error(TAG, string.Format("Internal error while running {0} steps for {1}: {2}", useCase.ToString(), device.Model, e.Message));
        Moto.Log.Verbose(TAG, e.ToString());
        stepResult = StepResult.Failed;
      }
      finally
      {
        // Every collected cleanup task runs, even after an exception in the loop. Each task is
        // isolated so one failure does not skip the rest.
        foreach (string key in cleanUpTasks.Keys)
        {
          var task = cleanUpTasks[key];
          if (task != null)
          {
            Moto.Log.Debug(TAG, "Running clean up task for " + key);
            try
            {
              task.Invoke(options);
            }
            catch (Exception e)
            {
              Moto.Log.Error(TAG, "Clean up task failed " + e.Message);
              Moto.Log.Verbose(TAG, e.ToString());
            }
          }
        }

        // The final state is the use case name followed by the overall result.
        device.UpdateState(useCase.ToString() + " " + stepResult.ToString(), false);
      }
      device.UpdateStatus(string.Empty);

      // Only a passed CITTest adds a FullSerialNumber generated from the serial number.
      if (useCase == UseCase.CITTest && stepResult == StepResult.Passed)
      {
        device.AddData(DeviceDataType.FullSerialNumber, Moto.Convert.GenerateCode(device.SerialNumber));
      }

      // Skipped when reReadDevice is false or for Device_Info.
      if (reReadDevice && useCase != UseCase.Device_Info)
      {
        deviceManager.ReadDeviceData(device);
        Moto.Log.Info(TAG, "Device info updated:" + device.ToString());
      }

      dataCallback.Invoke("PhysicalSnEnd", device.SerialNumber);
      dataCallback.Invoke("PhysicalSnEnd2", GetSn2(device));

      // Factory mode is cleared after every use case except these five; the attempt counter starts
      // at zero for the call.
      if (useCase != UseCase.BackToFactory
          && useCase != UseCase.Off_Current_Test
          && useCase != UseCase.USB_Impedance_Test
          && useCase != UseCase.Phone_Current_Test
          && useCase != UseCase.Barometer_Sensor_Calib
          )
      {
        int attempt = 0;
        device.ClearFactoryMode(ref attempt);
      }
      TimeSpan timeElapsed = DateTime.Now.Subtract(startTime);
      string displayTime = Moto.Convert.TimeSpanToDisplay(timeElapsed);
      dataCallback.Invoke("TestTimeDisplay", displayTime);
      // The overall result is sent last, after the timing data, under logId, which holds the
      // original use case name when a redirect happened.
      callback.Invoke(new StepInfo(logId, recipeName, useCaseData), stepResult);
    }

    void LogOption(string optionName, IResultLogger logger)
    {
      // Records the option as a Passed StepInfo named optionName plus "Option", under "Default".
      logger.LogResult(new StepInfo(optionName + "Option", "Default"), StepResult.Passed, 0, -1);
    }

    /// <summary>
    /// For BoardSwap, EnhancedFlash and China_SN_Programming, logs NewSerialNumber when
    /// EnableBoardSwap is absent or empty and SameSerialNumber otherwise; other use cases log
    /// nothing. RunRecipe calls this before the redirect, so it sees the requested use case.
    /// </summary>
    void LogOptions(UseCase useCase, IResultLogger logger, ICache options)
    {
      switch (useCase)
      {
        case UseCase.BoardSwap:
        case UseCase.EnhancedFlash:
        case UseCase.China_SN_Programming:
          if (options.Read("EnableBoardSwap", string.Empty) == string.Empty)
          {
            LogOption("NewSerialNumber", logger);
          }
          else
          {
            LogOption("SameSerialNumber", logger);
          }
          break;
      }
    }

    /// <summary>
    /// Returns a new list on each call, in sorted key order.
    /// </summary>
    public List<UseCase> SupportedUseCases
    {
      get { return new List<UseCase>(useCases.Keys); }
    }

    /// <summary>
    /// Delegates to the creator registered for the name, including names added by earlier RunRecipe
    /// calls; an unknown name throws.
    /// </summary>
    public IRecipeStep CreateStep(string testName, ICache options)
    {
      if (!allSteps.ContainsKey(testName))
      {
        throw new NotSupportedException("Step not supported: " + testName);
      }

      return allSteps[testName].CreateStep(testName, options);
    }

    public List<string> SupportedSteps
    {
      get { return new List<string>(allSteps.Keys); }
    }
  }
}
