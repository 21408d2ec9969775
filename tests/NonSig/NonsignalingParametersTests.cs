using System.IO;
using BriveDor;
using Pritatro.NexTestEquipment.TestSet;
using Xunit;

namespace Tests.NonSig
{
    public class NonsignalingParametersTests
    {
        [Fact]
        public void LteParametersSurviveTheirXmlFile()
        {
            string folder = Path.Combine(Path.GetTempPath(), "nonsig-params") + Path.DirectorySeparatorChar;
            Directory.CreateDirectory(folder);
            TestParameters.WorkingDirectory = folder;
            QualcommLteNonsignalingParameters saved = new QualcommLteNonsignalingParameters
            {
                TestName = "NonSigLteBc04TxQualityMidRf",
                Band = RfBand.LTE_BC4,
                DownlinkChannels = new ushort[] { 2175, 2000 },
                UplinkChannels = new ushort[] { 20175, 20000 },
                ReceiverPath = ReceiverPath.Diversity,
                UplinkExpectedPowers = new double[] { 22.0 },
            };
            Assert.True(TestParameters.Save(saved, DataContainerSource.XmlFile));

            TestParameters loaded = new QualcommLteNonsignalingParameters();
            string error;
            Assert.True(TestParameters.LoadTest(saved.TestName, folder, DataContainerSource.XmlFile, ref loaded, out error), error);
            QualcommLteNonsignalingParameters lte = Assert.IsType<QualcommLteNonsignalingParameters>(loaded);
            Assert.Equal(RfBand.LTE_BC4, lte.Band);
            Assert.Equal(new ushort[] { 2175, 2000 }, lte.DownlinkChannels);
            Assert.Equal(QualcommCommands.SetRxChain.ChainType.Diversity, lte.RxChain);
        }
    }
}
