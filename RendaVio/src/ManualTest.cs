/*
 * Gives manual tests one helper that asks the operator a yes/no question under the prompt title
 * and turns the answer into a step result.
 */
using Moto;
using ZendaZa;

namespace RendaVio
{
    public abstract class ManualTest : CitTest
    {
        #region Properties

        /// <summary>Tag used for logging</summary>
        private string TAG { get { return GetType().FullName; } }
        #endregion

        #region Overridden methods

        protected StepResult ManualPrompt(string prompt)
        {
            var result = citUser.YesNo(prompt, PromptTitle);
            return ToTestResult(result);            
        }

        #endregion
    }
}
