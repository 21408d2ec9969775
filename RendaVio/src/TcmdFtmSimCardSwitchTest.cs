/*
 * Reports a SIM slot's status by sending a raw FTM command and reading one byte of the response.
 * It uses the second command form when SimId is sim2.
 */
using ZendaZa;

namespace RendaVio
{
    public abstract class TcmdFtmSimCardSwitchTest : TcmdFtmSimCardTest
    {
        string TAG { get { return GetType().FullName; } }

        protected override string CheckSimCard()
        {
            string status = "unknown";
            string cmd = "4B0B0080334700000000";
            if (SimId == "sim2")
            {
                cmd = "4B0B0080334700010000";
            }

            string responseFtm = tcmd.SendRawFtm(cmd);
            int totalLength = 1;
            int headOffset = 8;

            // Reads the byte at offset 8, which is hex characters 16–17. 00 maps to inserted and
            // 01 to removed, and any other value leaves the status as unknown.
            string responseHead = responseFtm.Substring(headOffset * 2, totalLength * 2);
            if (responseHead == "00")
            {
                status = "inserted";
            }
            else if (responseHead == "01")
            {
                status = "removed";
            }

            return status;
        }
    }
}
