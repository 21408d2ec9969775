using System.Diagnostics;

namespace BriveDor
{
    public partial class Testapplication_NSFT
    {
        /// <summary>
        /// Called after a failed XTT calibration run when Default_Check_SignalOverDriven_And_AdjustCalLoss is set
        /// (QualcommExecuteXtt_CAL). The project holds no rule for telling an overdriven signal from the run's
        /// result XML, nor for the loss to write instead (RfTest.UpdateLossToXttCalDb writes one), so the Cal DB
        /// is left as it is and the run's failure stands; the check is logged.
        /// </summary>
        private void CheckSignalOverDrivenAndAdjustCalLoss(string xmlFile)
        {
            testapplication.Testapplication.Logger.LogMessage(testapplication.Testapplication.EQUIP_NAME_FOR_LOGGING, "CheckSignalOverDrivenAndAdjustCalLoss",
                "No overdriven rule for the results in '" + xmlFile + "': cal loss left unchanged", TraceEventType.Warning);
        }
    }
}
