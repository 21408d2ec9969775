/*
 * Disposes the CommServer client that the connect step stored in the cache, and clears the cleanup
 * entry that the connect step registered for it.
 */
using ZendaZa;

namespace RendaVio
{
    public class CqaApkDisconnect : CitTest
    {
        string TAG { get { return GetType().FullName; } }

        protected override StepResult TestRun(IDevice device, ICache cache)
        {
            ICommServerClient commServer = cache.Read<ICommServerClient>("commServer");
            commServer.Dispose();
            cleanupTasks["commServer"] = null;
            return StepResult.Passed;
        }
    }
}
