/*
 * Clears the device's stored max and min gyroscope values and asks the operator to rotate the
 * phone and then set it down. The step passes once a fresh reading's nine angular-speed values
 * satisfy CheckLimits, or ends when the operator fails it.
 */
namespace RendaVio
{
  using System.Collections.Generic;

  using ZendaZa;

  /// <summary>
  /// A gyroscope test.
  /// </summary>
  public class GyroscopeLimitsCqaApk : CqaTest
  {
    private string TAG { get { return GetType().FullName; } }

    /// <inheritdoc />
    protected override string ActivityName => "Sensor_Gyroscope";

    /// <inheritdoc />
    protected override StepResult TestRun(IDevice device,
      ICache cache)
    {
      Tell("CLEAR_MAX_MIN_READINGS");
      string prompt = Moto.Locale.Xlate("Please rotate the phone in all possible directions, then place in a still position.");
      DialogResult result = citUser.WaitFail(prompt, PromptTitle, () => CheckResult(device));
      return ToTestResult(result);
    }

    private bool CheckResult(IDevice device)
    {
      SortedList<string, string> response = Tell("GET_READING");
      // Current, maximum and minimum speed for each of the X, Y and Z axes; only StepResult.Passed
      // from CheckLimits counts as true.
      var limits = new[] { "ANGULAR_SPEED_X", "MAX_ANGULAR_SPEED_X", "MIN_ANGULAR_SPEED_X", "ANGULAR_SPEED_Y", "MAX_ANGULAR_SPEED_Y", "MIN_ANGULAR_SPEED_Y", "ANGULAR_SPEED_Z", "MAX_ANGULAR_SPEED_Z", "MIN_ANGULAR_SPEED_Z" };
      return CheckLimits(device, limits, response) == StepResult.Passed;
    }
  }
}
