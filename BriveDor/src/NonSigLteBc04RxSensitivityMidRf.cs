using System;
using ZendaZa;

namespace BriveDor
{
    /// <summary>
    /// Measures receiver sensitivity as block error rate on the mid channel pair; the band steps
    /// derive from it and replace the parameters.
    /// </summary>
    public class NonSigLteBc04RxSensitivityMidRf : NonSigLteBc04RxSensitivityHighRf
    {
        protected override void Lte_Set_Parameters(IDevice device)
        {
            base.Lte_Set_Parameters(device);
            parameters.DownlinkChannels = new ushort[] { Convert.ToUInt16(GetDefault(device, "Lte_Bc04_Mid_Channel_Downlink", 2175)) };
            parameters.UplinkChannels = new ushort[] { Convert.ToUInt16(GetDefault(device, "Lte_Bc04_Mid_Channel_Uplink", 20175)) };
        }
    }
}
