/*
 * Reuses the config setup step unchanged; only the log tag and test name differ.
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
    public class _5G_MMW_n260_M0_AG1_FILE_CONFIG_CACHE : _5G_MMW_n261_M0_AG0_FILE_CONFIG_CACHE
    {
    }
}
