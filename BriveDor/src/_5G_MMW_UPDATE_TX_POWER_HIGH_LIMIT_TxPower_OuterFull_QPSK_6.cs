/*
 * Inherits everything from the OuterFull_QPSK_1 step; only the class name differs.
 */
using ZendaZa;
using System.Runtime;

namespace BriveDor
{
    public class _5G_MMW_UPDATE_TX_POWER_HIGH_LIMIT_TxPower_OuterFull_QPSK_6 : _5G_MMW_UPDATE_TX_POWER_HIGH_LIMIT_TxPower_OuterFull_QPSK_1
    {
    }
}
