/*
 * Reuses its base step unchanged; the class adds no members.
 */
using ZendaZa;

namespace BriveDor
{
    public class WAIT_FOR_QCOM_DIAG_PORT_DEVICE_ARRIVAL_2 : WAIT_FOR_QCOM_DIAG_PORT_DEVICE_ARRIVAL_1
    {
    }
}
