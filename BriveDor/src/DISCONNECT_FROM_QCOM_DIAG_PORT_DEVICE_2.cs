/*
 * Runs the device-1 disconnect step unchanged; TAG reports this class's name.
 */
using ZendaZa;
using MotoCfc;
using testapplication;
using testcommandsharp;

namespace BriveDor
{
    public class DISCONNECT_FROM_QCOM_DIAG_PORT_DEVICE_2 : DISCONNECT_FROM_QCOM_DIAG_PORT_DEVICE_1
    {
    }
}
