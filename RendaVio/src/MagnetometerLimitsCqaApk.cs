/*
 * Asks the operator to lay the phone flat, then polls magnetometer readings until the X, Y and Z
 * field values pass CheckLimits or the operator fails the step.
 */
namespace RendaVio
{
  using System.Collections.Generic;

  using ZendaZa;

  /// <summary>
  /// A magnetometer test.
  /// </summary>
  public class MagnetometerLimitsCqaApk : CqaTest
  {
    private string TAG { get { return GetType().FullName; } }

    /// <inheritdoc />
    protected override string ActivityName => "Sensor_Magnetometer";

    /// <inheritdoc />
    protected override StepResult TestRun(IDevice device,
      ICache cache)
    {
      string prompt = Moto.Locale.Xlate("Please ensure the phone is in a flat position.");
      DialogResult result = citUser.WaitFail(prompt, PromptTitle, () => CheckResult(device));
      return ToTestResult(result);
    }

    private bool CheckResult(IDevice device)
    {
      SortedList<string, string> response = Tell("GET_READING");
      var limits = new[] { "MAGNETIC_FIELD_X", "MAGNETIC_FIELD_Y", "MAGNETIC_FIELD_Z" };
      // Unlike the gyroscope limits check, an extra true argument is passed to CheckLimits; only
      // StepResult.Passed counts as true.
      return CheckLimits(device, limits, response, true) == StepResult.Passed;
    }
  }
}
