/*
 * Checks the front light sensor in two device-verified phases: first a bright reading, then a
 * covered, dark reading. Each phase polls GET_READING, renames LUX to a phase-specific key and
 * checks that key with CheckLimits, so each phase is judged under its own name. A non-pass in the
 * first phase returns at once and skips the second.
 */
namespace RendaVio
{
  using System;
  using System.Collections.Generic;

  using global::Moto;
  using ZendaZa;

  /// <summary>
  /// A light sensor test.
  /// </summary>
  public class LightSensorCqaApk : CqaTest
  {
    private string TAG { get { return GetType().FullName; } }

    /// <inheritdoc />
    protected override string ActivityName => "Sensor_FrontLight";

    /// <inheritdoc />
    protected override StepResult TestRun(IDevice device,
      ICache cache)
    {
      Thread.Wait(TimeSpan.FromSeconds(0.25));
      string prompt = Moto.Locale.Xlate("1. Place the device under bright to normal light condition.");
      prompt += $"\n{Moto.Locale.Xlate("Click FAIL if test does not continue")}";

      // Any result other than Pass ends the test, so only a device-confirmed bright reading
      // reaches step two.
      DialogResult result = citUser.WaitFail(prompt, PromptTitle, () => CheckBrightResult(device));
      if (result != DialogResult.Pass)
      {
        return ToTestResult(result);
      }

      prompt = Moto.Locale.Xlate("2. Cover the light sensor.");
      prompt += $"\n{Moto.Locale.Xlate("Click FAIL if test does not continue")}";
      // Shown only before step two, after the bright phase has passed.
      ShowTestInstructionImage(2);
      result = citUser.WaitFail(prompt, PromptTitle, () => CheckDarkResult(device));
      return ToTestResult(result);
    }

    private bool CheckBrightResult(IDevice device)
    {
      SortedList<string, string> response = Tell("GET_READING");
      // CheckLimits looks up LUX_BRIGHT rather than the raw LUX key, so the rename must come
      // first.
      ResultRename(response, "LUX", "LUX_BRIGHT");
      return CheckLimits(device, "LUX_BRIGHT", response) == StepResult.Passed;
    }

    private bool CheckDarkResult(IDevice device)
    {
      SortedList<string, string> response = Tell("GET_READING");
      // The same reading as the bright check, judged under LUX_DARK instead.
      ResultRename(response, "LUX", "LUX_DARK");
      return CheckLimits(device, "LUX_DARK", response) == StepResult.Passed;
    }
  }
}
