/*
 * Base for tests using a test command link: Run loads the cache's "tcmd" entry, null when absent,
 * into the tcmd property before the base run.
 */
using Moto;
using ZendaZa;

namespace RendaVio
{
    public abstract class TcmdTest : CitTest
    {
        #region Properties

        /// <summary>Tag used for logging</summary>
        private string TAG { get { return GetType().FullName; } }

        protected ITestCommand tcmd { get; private set; }

        #endregion

        #region Overridden methods

        public override StepResult Run(IDevice device, ICache cache)
        {
            tcmd = cache.Read<ITestCommand>("tcmd", null);

            return base.Run(device, cache);
        }

        #endregion
    }
}
