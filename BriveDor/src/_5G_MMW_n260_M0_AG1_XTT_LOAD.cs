/*
 * Reuses the XTT load step; unless a file is configured, its name selects "Module0_n260_AG1".
 */
using ZendaZa;
using System.Data.SqlClient;
using System.Windows.Forms;
using System.Security.Cryptography;
using testapplication;
using BriveDor;
using Pritatro.NexTestEquipment;
namespace BriveDor
{
    public class _5G_MMW_n260_M0_AG1_XTT_LOAD : _5G_MMW_n261_M0_AG0_XTT_LOAD
    {
    }
}
