namespace RendaVio
{
  using System;
  using System.Collections.Generic;
  using global::Moto;

  using ZendaZa;

  /// <summary>
  /// NFC tag test.
  /// </summary>
  public class NfcTagCqaApk : CqaTest
  {
    /// <summary>
    /// TAG is never read in this class.
    /// </summary>
    private string TAG { get { return GetType().FullName; } }

    /// <inheritdoc />
    protected override string ActivityName => "NFC_Test";

    /// <inheritdoc />
    protected override StepResult TestRun(IDevice device,
                                            ICache cache)
    {
      // The serial is the payload written to the tag and expected back.
      string serial = device.SerialNumber;

      string prompt;
      prompt = Locale.Xlate("Place the device above the NFC tag and click OK.");
      citUser.Ok(prompt, PromptTitle);

      // Get the current state
      SortedList<string, string> response = Tell("GET_NFC_STATE");
      // Without an initial state the test cannot go on, so it throws rather than failing.
      if (!response.ContainsKey("STATE"))
      {
        throw new NotSupportedException("Could not get initial NFC state");
      }
      // NFC is turned off first so that foreground dispatch is set up before NFC comes back on.
      if (response["STATE"] == "ON")
      {
        Tell("DISABLE_NFC");

        // Make sure we are responsive
        if (!WaitForState("GET_NFC_STATE", "STATE", "OFF"))
        {
          throw new NotSupportedException("Could not disable NFC");
        }
      }
      // Must run before ENABLE_NFC below.
      Tell("ENABLE_FOREGROUND_DISPATCH");

      Tell("ENABLE_NFC");

      // Make sure we are responsive
      if (!WaitForState("GET_NFC_STATE", "STATE", "ON"))
      {
        throw new NotSupportedException("Could not enable NFC");
      }

      // Wait for the tag
      if (!WaitForState("READ_TAG", "TAG_DETECTED", "YES"))
      {
        // A tag not seen within 30 seconds is a failure, not an exception.
        OutputData("NFC tag detection", "Not detected");
        return StepResult.Failed;
      }
      OutputData("NFC tag detection", "Detected");

      // Write the tag
      Tell("WRITE_TAG", "PAYLOAD_DATA", serial);

      // Read the tag
      response = Tell("READ_TAG");

      // Check the result
      bool passed = false;
      // Passes only when the read-back payload equals the serial exactly.
      if (response.ContainsKey("PAYLOAD_DATA") && response["PAYLOAD_DATA"] == serial)
      {
        passed = true;
      }

      return ToTestResult(passed);
    }

    /// <summary>
    /// Waits for a state.
    /// </summary>
    /// <param name="command">The test command to run.</param>
    /// <param name="resultName">The name of the result to check.</param>
    /// <param name="resultValue">The value of the result to check.</param>
    /// <returns>true on success.</returns>
    private bool WaitForState(string command,
                              string resultName,
                              string resultValue)
    {
      // Polls for up to 30 seconds, about every 100 ms between failed checks.
      return Thread.Wait(TimeSpan.FromSeconds(30), () => CheckState(command, resultName, resultValue));
    }

    private bool CheckState(string command,
                              string resultName,
                              string resultValue)
    {
      SortedList<string, string> response = Tell(command);
      if (response.ContainsKey(resultName) && response[resultName] == resultValue)
      {
        return true;
      }
      Thread.Wait(TimeSpan.FromMilliseconds(100));
      return false;
    }
  }
}
