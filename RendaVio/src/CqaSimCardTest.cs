/*
 * Runs a two-stage SIM check in which the operator inserts a card and then removes it. Each stage
 * waits on a status check and ends when that check succeeds or the operator fails it. Both checks
 * send GET_SIM_CARD_STATUS and read the field named by SimStateField, so overriding SimId
 * retargets another slot. Removal is asked for only after insertion passes.
 */
using System.Collections.Generic;
using Moto;
using ZendaZa;

namespace RendaVio
{
    public abstract class CqaSimCardTest : CqaTest
    {
        private string TAG { get { return GetType().FullName; } }

        protected abstract string InsertPrompt { get; }

        protected abstract string RemovePrompt { get; }

        protected override string ActivityName { get { return "SIM_Card"; } }

        protected virtual string SimId { get { return "SIM"; } }

        /// <summary>
        /// Defaults to "SIM_STATE". A subclass with SimId "SIM2" reads "SIM2_STATE".
        /// </summary>
        protected virtual string SimStateField { get { return string.Format("{0}_STATE", SimId); } }

        protected override StepResult TestRun(IDevice device, ICache cache)
        {
            Log.Debug(TAG, "SIM ID: " + SimId);
            string prompt = InsertPrompt;
            prompt += "\n" + Locale.Xlate("Click FAIL if test does not continue");
            // The lambda is the condition WaitFail waits on. Any answer other than Pass returns
            // here, so the removal prompt never appears.
            DialogResult result = citUser.WaitFail(prompt, PromptTitle, () => CheckInserted(device));
            if (result != DialogResult.Pass)
                return ToTestResult(result);
            prompt = RemovePrompt;
            prompt += "\n" + Locale.Xlate("Click FAIL if test does not continue");
            ShowTestInstructionImage(2);
            result = citUser.WaitFail(prompt, PromptTitle, () => CheckRemoved(device));
            return ToTestResult(result);
        }

        protected virtual bool CheckInserted(IDevice device)
        {
            SortedList<string, string> parameters = Tell("GET_SIM_CARD_STATUS");
            // Needs READY. A missing field, or any value other than READY or ABSENT, counts as
            // neither inserted nor removed.
            return ((parameters.ContainsKey(SimStateField)) && (parameters[SimStateField] == "READY"));
        }

        protected virtual bool CheckRemoved(IDevice device)
        {
            // Each check sends a fresh status request rather than reusing the insertion reply.
            SortedList<string, string> parameters = Tell("GET_SIM_CARD_STATUS");
            return ((parameters.ContainsKey(SimStateField)) && (parameters[SimStateField] == "ABSENT"));
        }
    }
}
