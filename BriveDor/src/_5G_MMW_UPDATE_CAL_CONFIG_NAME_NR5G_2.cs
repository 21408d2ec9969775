/*
 * Repeats the inherited NR5G calibration-configuration update under its own class name as TAG.
 */
using ZendaZa;
using System.Runtime;
using Pritatro.NexTestEquipment.Positioner;
using Pritatro.NexTestEquipment.QualcommQIA;

namespace BriveDor
{   
    public class _5G_MMW_UPDATE_CAL_CONFIG_NAME_NR5G_2 : _5G_MMW_UPDATE_CAL_CONFIG_NAME_NR5G_1
    {
        
    }
    
}
