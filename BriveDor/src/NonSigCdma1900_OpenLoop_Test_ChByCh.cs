/*
 * Reruns the inherited open-loop channel-by-channel test on band CELLULAR_BC2, replacing only the
 * band and the Tx/Rx channel lists looked up for it.
 */
using ZendaZa;
using Pritatro.NexTestEquipment.TestSet;

namespace BriveDor
{
    public class NonSigCdma1900_OpenLoop_Test_ChByCh : NonSigCdma800_OpenLoop_Test_ChByCh
    {
        protected override void Cdma_Set_Unique_Parameters(IDevice device, bool isRunningCalibration)
        {
            parameters.Band = RfBand.CELLULAR_BC2;
            GetDefaultTxRxTestChannel(device, parameters.Band, out txTestChannels, out rxTestChannels);
        }
    }
}
