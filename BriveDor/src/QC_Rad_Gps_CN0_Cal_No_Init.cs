/*
 * Runs the GPS CN0 no-init test unchanged under a separate class name.
 */
using ZendaZa;
using System.Windows.Forms;
using System.Management;
using System.Diagnostics.CodeAnalysis;
using Pritatro.NexTestEquipment.TestSet;

namespace BriveDor
{
    public class QC_Rad_Gps_CN0_Cal_No_Init : QC_Rad_Gps_CN0_Test_No_Init
    {
    }
}
