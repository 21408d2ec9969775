/*
 * Wraps one plugin with its own single-task FIFO scheduler, so the lists sent to that plugin run
 * its OnMsg one at a time in arrival order, off the caller's thread, while other plugins'
 * messengers work separately.
 */
using System.Collections;
using System.Threading.Tasks;

using RALNOZA.QTMInterface;

namespace RALNOZA.QSPRSchedulerWrapper
{
    internal class PluginMessenger
    {
        private FifoTaskScheduler fifoScheduler;
        private TaskFactory factory;
        private BasePlugin plugin;

        //allocate resources
        public PluginMessenger(BasePlugin plugin)
        {
            fifoScheduler = new FifoTaskScheduler();
            factory = new TaskFactory(fifoScheduler);
            this.plugin = plugin;
        }
        public BasePlugin Plugin
        {
            get
            {
                return plugin;
            }
        }
        public void SendMsg(ArrayList msg)
        {

            factory.StartNew(() => plugin.OnMsg(msg));
        }
    }
}
