using System.Linq;
using Pritatro.NexTestEquipment.QualcommQIA;
using Xunit;

namespace Tests.Xtt
{
    // QPSTAutomation late-binds QPSTAtmnServer.Application, served by stubs/Qpst.
    public class QpstTests
    {
        [Fact]
        public void DiagPortConnectedListedAndRemoved_ServerErrorsComeBackAsMessages()
        {
            var qpst = new QPSTAutomation();
            Assert.Equal(QPSTAutomation.QPSTAutomationState.Initialized, qpst.state);
            Assert.Equal(0, qpst.connectDIAGport("COM7", "COM7", out string error));
            Assert.Equal(-1, qpst.connectDIAGport("COM8", "COM8", out error));

            Assert.Equal(0, qpst.getComPortList(out error));
            ComPortData port = qpst.ComPortList.Single(p => p.PortName == "COM7");
            Assert.Equal(1, port.AssignedToQpst);
            Assert.Equal("COM7", port.DeviceDescription);

            Assert.Equal(-1, qpst.removePort("COM9", out error));
            Assert.Contains("Port COM9 is not in the list", error);
            Assert.Equal(0, qpst.removePort("COM7", out error));
            Assert.DoesNotContain(qpst.ComPortList, p => p.PortName == "COM7");
            Assert.Equal(-1, qpst.removePort("COM7", out error));

            Assert.Equal(0, qpst.quit(out error));
            Assert.Equal(-1, qpst.show(out error));
        }
    }
}
