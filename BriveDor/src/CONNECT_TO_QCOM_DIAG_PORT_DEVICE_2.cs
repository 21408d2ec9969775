/*
 * Runs the device-1 connect step unchanged; TAG reports this class's name.
 */
using ZendaZa;
using MotoCfc;
using testapplication;
using testcommandsharp;

namespace BriveDor
{
    public class CONNECT_TO_QCOM_DIAG_PORT_DEVICE_2 : CONNECT_TO_QCOM_DIAG_PORT_DEVICE_1
    {
    }
}
