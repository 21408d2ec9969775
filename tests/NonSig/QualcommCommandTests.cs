using PnPDeviceManagement;
using QualcommCommands;
using testcommandsharp;
using Xunit;
using ZendaZa;

namespace Tests.NonSig
{
    [Collection("Phone stand-in")]
    public class QualcommCommandTests : IClassFixture<NonSigFixture>
    {
        private const InterfaceDescriptorTypeHelper.INTERFACE_DESCRIPTOR_TYPE Diag = InterfaceDescriptorTypeHelper.INTERFACE_DESCRIPTOR_TYPE.DIAG;
        private readonly NonSigFixture phones;

        public QualcommCommandTests(NonSigFixture phones)
        {
            this.phones = phones;
        }

        [Fact]
        public void LteConnectionReachesTheCellAndReadsTheLevel()
        {
            int port = phones.Phone(NonSigFixture.Good).PortNumber;
            new LteNonSignalingStart().Execute(port, Diag);
            new LteNonSignalingAcquireDownlink { Band = Pritatro.NexTestEquipment.TestSet.RfBand.LTE_BC4, DownlinkEARFCN = 2175 }.Execute(port, Diag);
            new LteNonSignalingEstablishDataPath { C_RNTI = 1 }.Execute(port, Diag);
            LteNonSignalingIsConnected connected = new LteNonSignalingIsConnected();
            connected.Execute(port, Diag);
            Assert.Equal(LteNonSignalingIsConnected.ConnectionStateType.DataConnectedToCell, connected.ConnectionState);
            LteNonSignalingGetDownlinkLevel level = new LteNonSignalingGetDownlinkLevel();
            level.Execute(port, Diag);
            Assert.Equal(-70.3, level.RxLevel, 3);
        }
    }
}
