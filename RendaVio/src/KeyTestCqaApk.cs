/*
 * Records key presses while the operator presses every key. The recorded keys are polled against
 * the code set named by CodeSet until they pass or the operator fails the step.
 */
namespace RendaVio
{
  using System.Collections.Generic;

  using ZendaZa;

  /// <summary>
  /// CQA test for keypad.
  /// </summary>
  public class KeyTestCqaApk : CqaTest
  {
    private string TAG { get { return GetType().FullName; } }

    /// <inheritdoc />
    protected override string ActivityName => "KeyTest";

    /// <summary>
    /// Gets the codeset to check.
    /// </summary>
    protected virtual string CodeSet { get { return "KeyCodes"; } }

    /// <inheritdoc />
    protected override StepResult TestRun(IDevice device,
                                            ICache cache)
    {
      Tell("START_RECORD");

      string prompt = Moto.Locale.Xlate("Press each key. Click Fail if not all keys are recognized.");
      DialogResult result = citUser.WaitFail(prompt, PromptTitle, () => CheckResult(device));
      // Sent after WaitFail returns, whether the step passed or failed.
      Tell("STOP_RECORD");
      return ToTestResult(result);
    }

    private bool CheckResult(IDevice device)
    {
      SortedList<string, string> response = Tell("GET_KEYS_FOR_TEST");
      return CheckKeys(device, response, CodeSet) == StepResult.Passed;
    }
  }
}
