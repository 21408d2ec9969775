using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using BriveDor;
using Pritatro.NexTestEquipment.QualcommQIA;
using Xunit;
using ZendaZa;

namespace Tests.Xtt
{
    /// <summary>
    /// The Qualcomm XTT/QIA steps as a recipe runs them: made by brivedor's creator, on a phone of a model
    /// whose file holds their settings, with the use case in the cache as RecipeManager puts it.
    /// </summary>
    [Collection("Station")]
    public class XttStepTests : IDisposable
    {
        private readonly string dir = Path.Combine(Path.GetTempPath(), "xttstep_" + Guid.NewGuid().ToString("N"));

        public XttStepTests()
        {
            Directory.CreateDirectory(Path.Combine(dir, "plugins"));
            Environment.SetEnvironmentVariable("STATION_STORAGE", Path.Combine(dir, "storage"));
            Testapplication_NSFT.DefaultDatabaseLocationInFactoryTestPlan = Path.Combine(dir, "Databases");
        }

        public void Dispose()
        {
            Environment.SetEnvironmentVariable("STATION_STORAGE", null);
            Directory.Delete(dir, true);
        }

        private StepResult Run(string step, IDevice phone, ICache cache)
        {
            return new RfRecipeCreator().CreateStep(step, cache).Run(phone, cache);
        }

        private void InStation(SortedList<string, string> model, Action<IDevice, ICache> run, string modelName = null)
        {
            using (var loader = new BelreLio.Loader(AppDomain.CurrentDomain.BaseDirectory))
            {
                loader.SetStatics();
                ICache cache = ZendaZa.Moto.NewCache();
                cache.Store("FinalUseCase", UseCase.MmWave_Rad_Calib);
                var phone = new BelreLio.Device("SN0042", string.Empty, 1, BelreLio.Device.FakeInterfaceName);
                phone.AddData(DeviceDataType.SerialNumber, "SN0042");
                phone.UpdateModel(modelName ?? "XTT" + Guid.NewGuid().ToString("N"), "Carrier", model);
                run(phone, cache);
            }
        }

        [Fact]
        public void RecipeLoadsUpdatesAndRunsTheXtt_ResultItemsPassThenFailOnTheLoweredLimit()
        {
            string xtt = XttTests.MakeXtt(dir);
            Directory.CreateDirectory(Path.Combine(dir, "storage", "QualcommQIA"));
            File.WriteAllText(Path.Combine(dir, "storage", "QualcommQIA", "Workspace_left.config"), "<WorkspaceConfig />");
            var model = new SortedList<string, string> {
                { "Default_QsprPluginDir_FullPath", Path.Combine(dir, "plugins") },
                { "Default__5G_MMW_XTT_LOAD_File_Under_QualcommQIA_WithFileName", xtt },
                { "Default_MmWave_Rad_Calib_ParametersToBeUpdated", "RESULT_FOLDER$" + dir },
                { "Default_mmWave_TxPower_HighLimit_For_RadCal", "25.0" },
                { "Default__5G_MMW_XTT_EXECUTE_XmlParameterKeyValuePair", "{\"Module\": \"0\", \"AG\": \"0\"}" },
                { "Default__5G_MMW_XTT_EXECUTE_Retry_Times_On_Fail", "1" },
                { "Default_MmWave_Rad_Calib_Number_Of_ParameterGroup_TobeUpdated", "1" },
                { "Default_MmWave_Rad_Calib_QC_Update_XTT_Parameters_1", "PARAMETER_CONTAINS_LIMITS:false$PARAMETER_NAME:Tx Power$PARAMETER_TYPE:Double$PARAMETER_VALUE:23.5$TEST_NAME:TxPower_OuterFull_QPSK" } };
            InStation(model, (phone, cache) =>
            {
                Assert.Contains("RESULT_FOLDER", File.ReadAllText(xtt));
                foreach (string step in new[] { "QIA_INTERFACE_PRE_ACTIVITATION", "_5G_MMW_XTT_LOAD", "_5G_MMW_UPDATE_CAL_CONFIG_NAME_NR5G_1", "QC_Update_XTT_Parameters",
                    "_5G_MMW_UPDATE_TX_POWER_HIGH_LIMIT_TxPower_OuterFull_QPSK_1", "_5G_MMW_XTT_EXECUTE" })
                    Assert.Equal(StepResult.Passed, Run(step, phone, cache));
                Assert.DoesNotContain("RESULT_FOLDER", File.ReadAllText(xtt));
                Assert.True(File.Exists(Path.Combine(dir, "run_NR5G.xml")));
                model["Default__5G_MMW_XTT_EXECUTE_XmlParameterKeyValuePair"] = " ";   // no XML parameters: the dictionary parses to null
                Assert.Equal(StepResult.Passed, Run("_5G_MMW_XTT_EXECUTE", phone, cache));

                model["Default_mmWave_TxPower_HighLimit_For_RadCal"] = "23.0";
                Assert.Equal(StepResult.Passed, Run("_5G_MMW_UPDATE_TX_POWER_HIGH_LIMIT_TxPower_OuterFull_QPSK_1", phone, cache));
                var execute = (RfTest)new RfRecipeCreator().CreateStep("_5G_MMW_XTT_EXECUTE", cache);
                Assert.Equal(StepResult.Failed, execute.Run(phone, cache));
                Assert.Equal(StepResult.Failed, execute.SubResults.Single(r => r.Key.StepName.Contains("TX_MAX_POWER")).Value);
            });
        }

        [Fact]
        public void RecipeWritesTheCalDbFromTheMeasuredCsvs()
        {
            string temp = FixedPath.Local(@"C:\Qualcomm\QDART\Temp\");
            Directory.CreateDirectory(temp);
            File.WriteAllLines(Path.Combine(temp, "Pol0.csv"), new[] { "Freq,Loss", "24250,1.8", "28000,2.5" });
            File.WriteAllLines(Path.Combine(temp, "Pol1.csv"), new[] { "Freq,Loss", "24250,2.1", "28000,2.4" });
            string final = Path.Combine(dir, "final_CalDB_NET.xml");
            var model = new SortedList<string, string> { { "Default_mmWave_generated_CalFile_Stored_Location", final } };
            InStation(model, (phone, cache) =>
            {
                foreach (string step in new[] { "_5G_MMW_CREATE_DEFAULT_CAL_FILE", "_5G_MMW_n261_M0_AG0_CREATE_CAL_FILE_CACHE", "_5G_MMW_CREATE_FINAL_CAL_FILE_FROM_CACHE" })
                    Assert.Equal(StepResult.Passed, Run(step, phone, cache));
            });
            string written = File.ReadAllText(final);
            Assert.Contains("NR5G_RACER_TURBO_Module0_n261_AG0", written);
            Assert.Contains("<CalPoint freq=\"24250\" loss=\"41.3\" />", written);   // the 39.5 dB default plus the lower of the two measured losses
        }

        [Fact]
        public void LossTableOfThePhonesModelGoesToTheStationsCalinfo()
        {
            string table = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Resources", "RFFiles", "CalFileForQcXtt.txt");
            Directory.CreateDirectory(Path.GetDirectoryName(table));
            File.WriteAllLines(table, new[] { "product,band,type,channel,calValue,Diversity",
                "QX1,LTE_BC4,Uplink,20175,-25.5,MainTx", "QX1,LTE_BC4,Downlink,2175,-26.1,Main", "QX2,LTE_BC1,Uplink,18300,-24.8,MainTx" });
            InStation(new SortedList<string, string>(), (phone, cache) => Assert.Equal(StepResult.Passed, Run("CalFileLoadForQcXttRf", phone, cache)), "QX1");

            var factors = new MoCalInfo().Parse(FixedPath.Local(@"C:\prod\config\calinfo_2010.cfg")).ChannelCalFactorArray
                .Where(f => f.Station == testapplication.Testapplication.StationNumber).ToList();
            Assert.Equal(new[] { "LTE MainTx UpLink 1732.5 -25.5", "LTE Main DownLink 2132.5 -26.1" },
                factors.Select(f => string.Join(" ", f.Technology, f.Path, f.CalFactorType, f.Frequency, f.CalFactor)));
        }

        [Fact]
        public void RfvfsSetupPointsTheQseqConfigAtTheStationsTestSetAndCalDb()
        {
            string qseq = Path.Combine(dir, "QSEQ_DeviceConfig_RFVFS.xml");
            File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Resources", "QualcommQIA", "QSEQ_DeviceConfig_RFVFS.xml"), qseq);
            RunRfvfsSetup(qseq);
            var config = System.Xml.Linq.XDocument.Load(qseq).Root.Element("DeviceConfigSession");
            Assert.Equal("VISA=TCPIP0::localhost::inst0::INSTR", config.Descendants("ConfigString").Single().Value);
            Assert.Equal(Path.Combine(dir, "Databases", "calDB_NET.xml"), config.Descendants("Resource").Single().Attribute("config").Value);
            Assert.True(File.Exists(Path.Combine(dir, "Databases", "stationconfig.xml")));
        }

        [Fact]
        public void RfvfsSetupFindsTheTestSetInADevicesElement()
        {
            string qseq = Path.Combine(dir, "QSEQ_DeviceConfig_RFVFS.xml");
            var config = System.Xml.Linq.XDocument.Load(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Resources", "QualcommQIA", "QSEQ_DeviceConfig_RFVFS.xml"));
            var device = config.Descendants("Device").Single();
            device.ReplaceWith(new System.Xml.Linq.XElement("Devices", device));
            config.Save(qseq);
            RunRfvfsSetup(qseq);
            Assert.Equal("VISA=TCPIP0::localhost::inst0::INSTR", System.Xml.Linq.XDocument.Load(qseq).Descendants("ConfigString").Single().Value);
        }

        /// <summary>
        /// Runs QC_RFVFS_Setup_Xml_Files on the QSEQ config at qseq, with an empty station config beside it and the
        /// station's test set at TCPIP0::localhost::inst0::INSTR; the step passes.
        /// </summary>
        void RunRfvfsSetup(string qseq)
        {
            string station = Path.Combine(dir, "stationconfig.xml");
            File.WriteAllText(station, "<StationConfig />");
            var model = new SortedList<string, string> {
                { "Default_MmWave_Rad_Calib_QSEQ_DeviceConfig_File_Path_Under_QualcommQIA", qseq },
                { "Default_MmWave_Rad_Calib_SourceStationConfigFile_Path_Under_QualcommQIA", station } };
            InStation(model, (phone, cache) =>
            {
                cache.Store("RfTestSetAddress", "TCPIP0::localhost::inst0::INSTR");
                Assert.Equal(StepResult.Passed, Run("QC_RFVFS_Setup_Xml_Files", phone, cache));
            });
        }

        [Fact]
        public void NvManagerInitUnpacksTheDefaultPackage_CalXttForTheStation_SubSysDllBesideTheRuntime()
        {
            string qia = Path.Combine(dir, "storage", "QualcommQIA"), runtime = Path.Combine(dir, "runtime");
            Directory.CreateDirectory(qia);
            Directory.CreateDirectory(runtime);
            using (var package = System.IO.Packaging.Package.Open(Path.Combine(qia, "cal5g.def_zip"), FileMode.Create))
                foreach (var part in new[] { Tuple.Create("/packagecontents.xml", "<PackageContents><Contents><PackageItem UnpackedLocation=\"Xtt\\Cal5g.xtt\" ItemType=\"Cal5gXtt\" />"
                    + "<PackageItem UnpackedLocation=\"Dll\\SubSysRfCal_NET.dll\" ItemType=\"Cal5gSubSysDll\" /></Contents></PackageContents>"), Tuple.Create("/Cal5g.xtt", "<xtt />"), Tuple.Create("/SubSysRfCal_NET.dll", "dll") })
                    using (var writer = new StreamWriter(package.CreatePart(new Uri(part.Item1, UriKind.Relative), "application/octet-stream").GetStream()))
                        writer.Write(part.Item2);
            InStation(new SortedList<string, string> { { "Default_Qspr_Executable_Dll_Location", runtime } },
                (phone, cache) => Assert.Equal(StepResult.Passed, Run("NV_MANAGER_INIT_5GFR2_SelfCal", phone, cache)));

            Assert.True(testapplication.Testapplication.GlobalDataBank.Withdrawl("Cal5gXtt", out string xtt));
            Assert.Equal(FixedPath.Local(@"C:\prod\temp\" + testapplication.Testapplication.StationNumber + @"\Xtt\Cal5g.xtt"), xtt);
            Assert.Equal("<xtt />", File.ReadAllText(xtt));
            Assert.Equal("dll", File.ReadAllText(Path.Combine(runtime, "SubSysRfCal_NET.dll")));
        }
    }
}
