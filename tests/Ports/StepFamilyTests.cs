using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Linq;
using System.Windows.Forms;
using BriveDor;
using Xunit;
using ZendaZa;

namespace Tests.Ports
{
    /// <summary>The port, BLAN, ADB, QMSL/TCMD, current, audio, barometer, positioner and wireless-charger step families run by name through the RF recipe creator on the phone stand-in.</summary>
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

        /// <summary>The BLAN switch (test command 0022) brings the phone's network port, diag mode its diag port.</summary>
        [Fact]
        public void BlanSwitchThenNetworkArrivalAndDiagModeThenDiagPortArrival()
        {
            ICache cache = ZendaZa.Moto.NewCache();
            cache.Store<ITestCommand>("tcmd", fixture.Phone.TestCommand());
            Assert.Equal(StepResult.Passed, Run("ConnectToBlanNetworkInterface", cache));
            Assert.Equal(StepResult.Passed, Run("WAIT_FOR_BLAN_NETWORK_DEVICE_ARRIVAL", cache));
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

        /// <summary>
        /// Current: the power supply (instrument stand-in) is set up and the phone's idle current is
        /// measured and checked against the model's limits.
        /// </summary>
        [Fact]
        public void IdleCurrentIsMeasuredAndCheckedAgainstItsLimits()
        {
            using (InstrumentStandIn.Program.Start(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "instruments.ini")))
            {
                IDevice phone = fixture.Phone;
                ICache cache = ZendaZa.Moto.NewCache();
                cache.Store("PowerSupplyAddress", "5");
                cache.Store("PowerSupplyControlInterface", "GPIB");
                Assert.Equal(StepResult.Passed, Run("SetPSOn", cache));
                phone.ModelDetails["Default_Normal_AdbShellMeasurePhoneIdleCurrent_MeasurementTime_Second"] = "1";
                phone.ModelDetails["Default_Normal_AdbShellMeasurePhoneIdleCurrent_Num_Of_Readings_For_Current_Measure"] = "3";
                phone.ModelDetails["Limit_Normal_AdbShellMeasurePhoneIdleCurrent_mA_Min"] = "100";
                phone.ModelDetails["Limit_Normal_AdbShellMeasurePhoneIdleCurrent_mA_Max"] = "300";
                Assert.Equal(StepResult.Passed, Run("AdbShellMeasurePhoneIdleCurrent", cache));
                phone.ModelDetails["Limit_Normal_AdbShellMeasurePhoneIdleCurrent_mA_Max"] = "200";
                Assert.Equal(StepResult.Failed, Run("AdbShellMeasurePhoneIdleCurrent", cache));
            }
        }

        /// <summary>
        /// Positioner: the pre-activation starts the positioner's control program (stand-in, found in
        /// the program folder) and bore-sights it; a move inside the limits passes, one outside fails.
        /// </summary>
        [Fact]
        public void PositionerMovesWithinItsLimitsOnly()
        {
            TcpListener free = new TcpListener(IPAddress.Loopback, 0);
            free.Start();
            int port = ((IPEndPoint)free.LocalEndpoint).Port;
            free.Stop();
            Environment.SetEnvironmentVariable("POSITIONER_STANDIN_PORT", port.ToString());
            Process gui = Process.Start(new ProcessStartInfo("mono", "\"" + Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Keysight.Solution.AntennaGui.exe") + "\"") { UseShellExecute = false });
            try
            {
                Thread.Sleep(1500);
                IDevice phone = fixture.Phone;
                phone.ModelDetails["Default_Positioner_ResoureName"] = "TCPIP0::127.0.0.1::" + port + "::SOCKET";
                phone.ModelDetails["Default_Positioner_ComPort_Number"] = "3";
                phone.ModelDetails["Default_Positioner_Movement_Timeout_Sec"] = "5";
                ICache cache = ZendaZa.Moto.NewCache();
                Assert.Equal(StepResult.Passed, Run("POSITIONER_PRE_ACTIVITATION", cache));
                POS_MOVE_XY_R move = (POS_MOVE_XY_R)new RfRecipeCreator().CreateStep("POS_MOVE_XY_R", cache);
                move.x = 20;
                move.y = -35.5;
                move.roll = 90;
                Assert.Equal(StepResult.Passed, move.Run(phone, cache));
                double x, y, roll;
                ((global::Pritatro.NexTestEquipment.Positioner.KeysightPavePositioner.IPositioner)Testapplication_NSFT.Positioner).getCurrentX_Y_Roll(false, out x, out y, out roll);
                Assert.Equal(-35.5, y);
                move.x = 500;
                Assert.Equal(StepResult.Failed, move.Run(phone, cache));
            }
            finally
            {
                gui.Kill();
            }
        }

        /// <summary>
        /// The operator scans the serial number into the step's input dialog: ten characters are a
        /// track id; an empty entry cancels the run.
        /// </summary>
        [Fact]
        public void ScannedSerialNumberIsKeptAndAnEmptyScanCancels()
        {
            ICache cache = ZendaZa.Moto.NewCache();
            Assert.Equal(StepResult.Passed, Scan("TRK1234567", cache));
            Assert.Equal("TRK1234567", cache.Read("scannedTrackId", string.Empty));
            Assert.Equal("TRK1234567", cache.Read("serialNumber", string.Empty));
            Assert.Throws<OperationCanceledException>(() => Scan(" ", cache));
        }

        private StepResult Scan(string typed, ICache cache)
        {
            StepResult result = StepResult.Aborted;
            Exception error = null;
            Thread step = new Thread(() =>
            {
                try { result = Run("ScanSerialNumberManual", cache); }
                catch (Exception e) { error = e; }
            });
            step.SetApartmentState(ApartmentState.STA);
            step.Start();
            Form dialog = null;
            for (int i = 0; i < 100 && dialog == null; i++)
            {
                Thread.Sleep(100);
                dialog = Application.OpenForms.Cast<Form>().ToList().FirstOrDefault(f => f.Text.StartsWith("Enter Serial Number for Device"));
            }
            Assert.NotNull(dialog);
            dialog.Invoke((Action)(() =>
            {
                dialog.Controls.OfType<TextBox>().Single().Text = typed;
                ((Button)dialog.AcceptButton).PerformClick();
            }));
            step.Join();
            if (error != null)
                throw error;
            return result;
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
