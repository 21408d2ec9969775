/*
 * Runs the inherited band rewrite; its own class name forms the TAG-based config keys.
 */
using ZendaZa;
using System.Runtime;
using Pritatro.NexTestEquipment.Positioner;
using Pritatro.NexTestEquipment.QualcommQIA;

namespace BriveDor
{
    public class QC_Update_New_TestBands_To_CfgFile_v2 : QC_Update_New_TestBands_To_CfgFile
    {
        
       
    }
    
}
