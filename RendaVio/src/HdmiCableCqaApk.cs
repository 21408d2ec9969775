namespace RendaVio
{
  using global::Moto;

  using ZendaZa;

  /// <summary>
  /// CQA test for HDMI cable.
  /// </summary>
  public class HdmiCableCqaApk : CqaTest
  {
    /// <summary>
    /// TAG is never read in this class.
    /// </summary>
    private string TAG { get { return GetType().FullName; } }

    /// <inheritdoc />
    protected override string ActivityName => "HdmiInfo";

    /// <inheritdoc />
    protected override StepResult TestRun(IDevice device,
      ICache cache)
    {
      string prompt = Locale.Xlate("Ensure that no HDMI cable is connected to the device.");
      prompt += $"\n{Locale.Xlate("Click FAIL if test does not continue")}";

      // Any result other than Pass ends the test, so only a confirmed no-cable state reaches the
      // connect step.
      DialogResult result = citUser.WaitFail(prompt, PromptTitle, () => CheckRemoved(device));
      if (result != DialogResult.Pass)
      {
        return ToTestResult(result);
      }

      string prompt2 = Locale.Xlate("Connect the device with an HDMI television/monitor using applicable HDMI cable.");
      prompt2 += $"\n{Locale.Xlate("Click FAIL if test does not continue")}";

      result = citUser.WaitFail(prompt2, PromptTitle, () => CheckInserted(device));
      // These readings are queried whatever the connect result, which alone decides pass or fail.
      Tell("GET_HDCP_STATUS");
      Tell("GET_AUDIO_SUPPORT");
      Tell("GET_HDMI_OUTPUT_DIMENSIONS");
      Tell("GET_EDID");
      return ToTestResult(result);
    }

    /// <summary>
    /// Checks whether the hdmi cable is inserted.
    /// </summary>
    /// <param name="device">The device.</param>
    /// <returns>True if inserted.</returns>
    protected virtual bool CheckInserted(IDevice device)
    {
      var response = Tell("GET_CABLE_STATUS");
      // Counts as connected only when CABLE_STATUS is exactly "1"; a missing key counts as
      // removed.
      return response.ContainsKey("CABLE_STATUS") && response["CABLE_STATUS"] == "1";
    }

    /// <summary>
    /// Checks whether the hdmi cable removed.
    /// </summary>
    /// <param name="device">The device.</param>
    /// <returns>True if removed.</returns>
    protected virtual bool CheckRemoved(IDevice device)
    {
      // A missing status therefore counts as removed.
      return !CheckInserted(device);
    }
  }
}
