using System;
using ZendaZa;
using Pritatro.NexTestEquipment.TestSet;

namespace BriveDor
{
    /// <summary>
    /// Closes the non-signalling LTE session the connect step left open on the mid channel pair:
    /// no connection is made and every measurement is off, so only the teardown runs. The band
    /// steps derive from it and replace the parameters.
    /// </summary>
    public class NonSigLteBc04TerminateRf : NonSigLteBc04MidConnectRf
    {
        protected override StepResult TestRun(IDevice device, ICache cache)
        {
            StepResult result = base.TestRun(device, cache);

            // Reached only when the teardown did not throw.
            cleanupTasks["unsuspend"] = null;
            return result;
        }

        protected override void Lte_Set_Parameters(IDevice device)
        {
            base.Lte_Set_Parameters(device);
            parameters.EstablishConnection = YesNoParameter.No;
            parameters.TerminateConnection = YesNoParameter.Yes;
        }
    }
}
