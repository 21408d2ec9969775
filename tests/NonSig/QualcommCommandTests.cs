using PnPDeviceManagement;
using Pritatro.NexTestEquipment.TestSet;
using QualcommCommands;
using testcommandsharp;
using Xunit;

namespace Tests.NonSig
{
    /// <summary>
    /// The phone's FTM/diag commands through the device layer to the phone stand-in, one technology a
    /// test, and the rules the non-signalling runners rest on.
    /// </summary>
    [Collection("Phone stand-in")]
    public class QualcommCommandTests : IClassFixture<NonSigFixture>
    {
        private const InterfaceDescriptorTypeHelper.INTERFACE_DESCRIPTOR_TYPE Diag = InterfaceDescriptorTypeHelper.INTERFACE_DESCRIPTOR_TYPE.DIAG;
        private readonly NonSigFixture phones;

        public QualcommCommandTests(NonSigFixture phones)
        {
            this.phones = phones;
        }

        private LteNonSignalingIsConnected.ConnectionStateType ConnectLte(int port)
        {
            new LteNonSignalingStart().Execute(port, Diag);
            new LteNonSignalingAcquireDownlink { Band = RfBand.LTE_BC4, DownlinkEARFCN = 2175 }.Execute(port, Diag);
            new LteNonSignalingEstablishDataPath { C_RNTI = 1 }.Execute(port, Diag);
            LteNonSignalingIsConnected connected = new LteNonSignalingIsConnected();
            connected.Execute(port, Diag);
            return connected.ConnectionState;
        }

        [Fact]
        public void LteConnectionReachesTheCellAndReadsTheLevel()
        {
            int port = phones.Phone(NonSigFixture.Good).PortNumber;
            Assert.Equal(LteNonSignalingIsConnected.ConnectionStateType.DataConnectedToCell, ConnectLte(port));
            LteNonSignalingGetDownlinkLevel level = new LteNonSignalingGetDownlinkLevel();
            level.Execute(port, Diag);
            Assert.Equal(-70.3, level.RxLevel, 3);
            Assert.NotEqual(LteNonSignalingIsConnected.ConnectionStateType.DataConnectedToCell, ConnectLte(phones.Phone(NonSigFixture.Bad).PortNumber));
        }

        [Fact]
        public void WcdmaCellEventAndBitErrorsComeFromThePhone()
        {
            int port = phones.Phone(NonSigFixture.Bad).PortNumber;
            new AcquireWcdmaCell { DownlinkChannel = 10700 }.Execute(port, Diag);
            AcquireWcdmaCellEventLog acquired = new AcquireWcdmaCellEventLog();
            acquired.ExecuteAsynchronousRead(1000);
            Assert.Equal(1, acquired.Status);
            Assert.Equal(10700, acquired.Channel);
            new SingleEndedBerClearSyncStatus().Execute(port, Diag);
            SingleEndedBerGetSyncStatus ber = new SingleEndedBerGetSyncStatus();
            ber.Execute(port, Diag);
            Assert.Equal(30.0, 100.0 * ber.TotalBitErrors / ber.TotalBits, 1);
        }

        [Fact]
        public void CdmaSearcherFollowsTheAcquisition()
        {
            int port = phones.Phone(NonSigFixture.Good).PortNumber;
            CdmaSearcherTngStatusLog searcher = new CdmaSearcherTngStatusLog();
            new AcquireCdmaForwardPilot { Band = RfBand.CELLULAR_BC0, Channel = 384 }.Execute(port, Diag);
            searcher.ExecuteAsynchronousRead();
            Assert.Equal(FTM_CDMA2000_SearcherStates_Enum.PILOT_ACQUISITION_STATE, searcher.SearcherState);
            Assert.Equal(RfBand.CELLULAR_BC0, searcher.Rx0Band);
            Assert.Equal(384, searcher.Rx0Channel);
            new AcquireCdmaSyncChannel().Execute(port, Diag);
            new AssignCdmaForwardFCH { RadioConfig = CdmaRadioConfiguration.RC3 }.Execute(port, Diag);
            searcher.ExecuteAsynchronousRead();
            Assert.Equal(FTM_CDMA2000_SearcherStates_Enum.TRAFFIC_STATE, searcher.SearcherState);
        }

        [Fact]
        public void TdscdmaStartWhileRunningIsRefusedWithTheCodeTheRunnerRetriesOn()
        {
            int port = phones.Phone(NonSigFixture.Good).PortNumber;
            new TdscdmaNonSignalingStop().Execute(port, Diag);
            new TdscdmaNonSignalingStart().Execute(port, Diag);
            TestCommandException refused = Assert.Throws<TestCommandException>(() => new TdscdmaNonSignalingStart().Execute(port, Diag));
            Assert.Equal(ResponseCode.TestCommandError, refused.ResponseCode);
        }

        [Fact]
        public void HandoffComparesEqualOnlyToTheSameRequest()
        {
            WcdmaRmcHandoff handoff = new WcdmaRmcHandoff { DownlinkChannel = 10700, RMC = WcdmaRmcHandoff.RmcType.RMC_12_2 };
            WcdmaRmcHandoff last = (WcdmaRmcHandoff)handoff.Clone();
            Assert.Equal(0, handoff.CompareTo(last));
            handoff.DownlinkChannel = 10562;
            Assert.NotEqual(0, handoff.CompareTo(last));
            Assert.NotEqual(0, handoff.CompareTo(null));
        }
    }
}
