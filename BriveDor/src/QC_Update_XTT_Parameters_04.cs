/*
 * Inherited XTT parameter update step; its numbered config keys use this class name.
 */
using ZendaZa;
using System.Runtime;
using Pritatro.NexTestEquipment.Positioner;
using Pritatro.NexTestEquipment.QualcommQIA;

namespace BriveDor
{
    public class QC_Update_XTT_Parameters_04 : QC_Update_XTT_Parameters
    {
        
        
    }
    
}
