/*
 * Reuses the inherited XTT run; its class name selects the n261_M1_AG1 position key.
 */
using ZendaZa;
using System.Runtime;
using Pritatro.NexTestEquipment.Positioner;

namespace BriveDor
{   
    public class _5G_MMW_n261_M1_AG1_XTT_EXECUTE : _5G_MMW_n261_M0_AG0_XTT_EXECUTE
    {
        

    }
    
}
