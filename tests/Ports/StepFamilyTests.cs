using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using BriveDor;
using Xunit;
using ZendaZa;

namespace Tests.Ports
{
    /// <summary>Issue 11's step families run by name through the RF recipe creator on the phone stand-in.</summary>
    [Collection("Ports phone stand-in")]
    public class StepFamilyTests
    {
        private readonly PortsFixture fixture;

        public StepFamilyTests(PortsFixture fixture)
        {
            this.fixture = fixture;
        }

        private StepResult Run(string step, ICache cache)
        {
            return new RfRecipeCreator().CreateStep(step, cache).Run(fixture.Phone, cache);
        }

        [Fact]
        public void DiagModeThenDiagPortArrival()
        {
            ICache cache = ZendaZa.Moto.NewCache();
            Assert.Equal(StepResult.Passed, Run("ENABLE_DIAG_MODE", cache));
            Assert.Equal(StepResult.Passed, Run("WAIT_FOR_QCOM_DIAG_PORT_DEVICE_ARRIVAL_1", cache));
        }

        /// <summary>The ADB steps run the adb program (Debian's adb) against the stand-in's adb server.</summary>
        [Fact]
        public void AdbReadsSoftwareVersionAndBothImeis()
        {
            ICache cache = ZendaZa.Moto.NewCache();
            Assert.Equal(StepResult.Passed, Run("ADB_Shell_GetSwVersion", cache));
            Assert.Equal(StepResult.Passed, Run("ADB_Shell_GetDualIMEI", cache));
            Assert.Equal("standin/ports:12/S1/1:user/release-keys", fixture.Phone.GetData(DeviceDataType.SoftwareVersion));
            Assert.Equal("359999000000011", fixture.Phone.GetData(DeviceDataType.Imei));
            Assert.Equal("35999900000001", fixture.Phone.GetData(DeviceDataType.Sn2));
            Assert.Equal("359999000000029", fixture.Phone.GetData(DeviceDataType.IdentificationNumber2));
        }

        /// <summary>
        /// The barometer calibration's result goes to the EMS server (stand-in on this machine), which
        /// records it; a phone whose track id was not read is not uploaded.
        /// </summary>
        [Fact]
        public void BarometerResultUploadsToEms()
        {
            TcpListener free = new TcpListener(IPAddress.Loopback, 0);
            free.Start();
            int port = ((IPEndPoint)free.LocalEndpoint).Port;
            free.Stop();
            string records = Path.Combine(Path.GetTempPath(), "ems-test-records.txt");
            File.Delete(records);
            Process ems = Process.Start(new ProcessStartInfo("mono", string.Format("\"{0}\" -port {1} \"{2}\"", Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "EmsStandIn.exe"), port, records)) { UseShellExecute = false });
            try
            {
                Thread.Sleep(1500);
                IDevice phone = fixture.Phone;
                ZendaZa.Moto.Web.Login = new Login("baro", "pw");
                phone.ModelDetails["Default_UserAccountToUploadResultToEMS"] = "baro";
                phone.ModelDetails["Default_EMS_Site_URL"] = "http://127.0.0.1:" + port + "/consumer/upload";
                phone.ModelDetails["Default_StationCode"] = "BARO01";
                ICache cache = ZendaZa.Moto.NewCache();
                cache.Store("BaroMeter_Calibration_passfail", "P");
                cache.Store("BaroMeter_Calibration_testreading", "0.4213");
                phone.AddData(DeviceDataType.TrackId, string.Empty);
                Assert.Equal(StepResult.Failed, Run("BaroMeter_UploadTestResultToEMS", cache));
                Assert.False(File.Exists(records));

                phone.AddData(DeviceDataType.TrackId, "TRK0042");
                Assert.Equal(StepResult.Passed, Run("BaroMeter_UploadTestResultToEMS", cache));
                string record = File.ReadAllText(records);
                Assert.Contains("wip_no=TRK0042", record);
                Assert.Contains("station_type=BAROCAL", record);
                Assert.Contains("test_result=0", record);
                Assert.Contains("test_value=0.4213", record);
            }
            finally
            {
                ems.Kill();
            }
        }

        /// <summary>QMSL reads through the test command link: the track id and both IMEIs.</summary>
        [Fact]
        public void QmslReadsTrackIdAndDualImei()
        {
            ICache cache = ZendaZa.Moto.NewCache();
            Assert.Equal(StepResult.Passed, Run("QmslReadTrackId", cache));
            Assert.Equal(StepResult.Passed, Run("QmslReadDualImei", cache));
            Assert.Equal(PortsFixture.Serial, fixture.Phone.GetData(DeviceDataType.TrackId));
            Assert.Equal("359999000000029", fixture.Phone.GetData(DeviceDataType.Imei2));
            Assert.Equal("35999900000001", fixture.Phone.GetData(DeviceDataType.TESTIMEI));
        }

        /// <summary>TCMD: the handover block verifies only after it was saved.</summary>
        [Fact]
        public void HobVerifiesOnlyAfterSave()
        {
            ICache cache = ZendaZa.Moto.NewCache();
            Assert.Equal(StepResult.Aborted, Run("Verify_Hob_Tcmd", cache));
            Assert.Equal(StepResult.Passed, Run("Save_To_Hob_Tcmd", cache));
            Assert.Equal(StepResult.Passed, Run("Verify_Hob_Tcmd", cache));
        }
    }
}
