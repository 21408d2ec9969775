using System;
using ZendaZa;

namespace BriveDor
{
    /// <summary>
    /// The phone's Qualcomm FTM/diag commands, sent through the test command link of the device.
    /// </summary>
    public partial class QCOM
    {
        private readonly ITestCommand tcmd;

        public QCOM(ITestCommand tcmd)
        {
            this.tcmd = tcmd;
        }

        /// <summary>One FTM/diag packet to the phone; returns the phone's answer.</summary>
        public byte[] SendFtm(byte[] request)
        {
            string reply = tcmd.SendRawFtm(BitConverter.ToString(request).Replace("-", string.Empty));
            byte[] answer = new byte[reply.Length / 2];
            for (int i = 0; i < answer.Length; i++)
                answer[i] = Convert.ToByte(reply.Substring(i * 2, 2), 16);
            return answer;
        }
    }
}
