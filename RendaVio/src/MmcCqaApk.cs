/*
 * Verifies removable storage by polling the device rather than asking a yes/no question. It first
 * waits for volume 1 to report mounted, then waits for it to report removal. Each phase allows
 * three attempts with an OK dialog between them, records its outcome with OutputData, and fails
 * the step if the attempts run out.
 */
namespace RendaVio
{
  using System.Linq;
  using ZendaZa;
  using global::Moto;

  /// <summary>
  /// MMC card test.
  /// </summary>
  public class MmcCqaApk : CqaTest
  {
    private string TAG { get { return GetType().FullName; } }

    /// <inheritdoc />
    protected override string ActivityName => "MMC";

    /// <inheritdoc />
    protected override StepResult TestRun(IDevice device,
                                            ICache cache)
    {
      // Wait for the SD card to be attached
      bool attached = false;
      // Up to three checks. The card is checked before each prompt, so a card that is already
      // mounted passes with no dialog.
      foreach (int attempt in Enumerable.Range(0, 3))
      {
        var response = Tell("GET_STORAGE_VOLUME_STATUS", "REMOVABLE");
        if (response.ContainsKey("STORAGE_VOLUME_1_MOUNTED") && response["STORAGE_VOLUME_1_MOUNTED"] == "mounted")
        {
          attached = true;
          break;
        }
        string prompt = Locale.Xlate("No SD card detected, Please insert SD card and click OK to continue the test!");

        citUser.Ok(prompt, PromptTitle);
        Thread.Wait(System.TimeSpan.FromMilliseconds(200));
      }

      if (!attached)
      {
        OutputData("SD card detection", "Not detected");
        return StepResult.Failed;
      }
      OutputData("SD card detection", "Detected");

      // Wait for the SD card to be removed
      bool removed = false;
      // Here the prompt comes first and the check follows it, so at least one removal dialog is
      // always shown.
      foreach (int attempt in Enumerable.Range(0, 3))
      {
        string prompt = Locale.Xlate("Please remove SD card and click OK to continue the test!");

        citUser.Ok(prompt, PromptTitle);
        var response = Tell("GET_STORAGE_VOLUME_STATUS", "REMOVABLE");

        // Removal needs both a mount state of removed or bad_removal and a size of NOT_AVAILABLE;
        // if either key is missing, the card counts as not removed.
        bool mountedRemoved = response.ContainsKey("STORAGE_VOLUME_1_MOUNTED") && (response["STORAGE_VOLUME_1_MOUNTED"] == "removed" || response["STORAGE_VOLUME_1_MOUNTED"] == "bad_removal");
        bool sizeRemoved = response.ContainsKey("STORAGE_VOLUME_1_SIZE") && response["STORAGE_VOLUME_1_SIZE"] == "NOT_AVAILABLE";
        if (mountedRemoved && sizeRemoved)
        {
          removed = true;
          break;
        }
      }

      if (!removed)
      {
        OutputData("SD card removal", "Not removed");
        return StepResult.Failed;
      }
      OutputData("SD card removal", "Removed");

      return StepResult.Passed;
    }
  }
}
