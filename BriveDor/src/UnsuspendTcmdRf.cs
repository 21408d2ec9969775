/*
 * Test step that always passes. Its only effect is setting the "unsuspend" entry of the inherited
 * cleanupTasks collection to null.
 */
using Microsoft.Win32;
using ZendaZa;
using Moto;
using Pritatro.NexTestEquipment;
using Pritatro.NexTestEquipment.TestSet;

namespace BriveDor
{
    public class UnsuspendTcmdRf : RfTest
    {
        private string TAG
        {
            get { return this.GetType().FullName; }
        }

        /// <summary>
        /// main tcmd UnsuspendTcmdRf run
        /// </summary>
        protected override StepResult TestRun(IDevice device, ICache cache) {
            cleanupTasks["unsuspend"] = null;
            return StepResult.Passed;
        }
    } // class UnsuspendTcmdRf
} // namespace
