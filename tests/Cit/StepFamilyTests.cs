using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;
using System.Threading;
using Xunit;
using ZendaZa;

namespace Tests.Cit
{
    /// <summary>
    /// Two stand-in phones of one model: the first answers readings inside the model's limits, the
    /// second outside them. The limits are the model's ModelInfo file in the station storage.
    /// </summary>
    public class FamilyPhones : IDisposable
    {
        public const string InLimits = "ZY22CIT0001", OutOfLimits = "ZY22CIT0002", InFastboot = "ZY22CIT0003";
        public readonly BelreLio.Loader Loader;
        public readonly IDeviceManager Manager;
        public readonly string Storage = Path.Combine(Path.GetTempPath(), "cit-family-tests");
        private readonly Process standIn;

        public FamilyPhones()
        {
            string folder = AppDomain.CurrentDomain.BaseDirectory;
            Directory.CreateDirectory(Storage);
            Environment.SetEnvironmentVariable("STATION_STORAGE", Storage);
            File.WriteAllText(Path.Combine(Storage, "ModelInfo.XT2201-9.json"), @"{ ""Limit_BATTERY_ID_Min"": ""300"", ""Limit_BATTERY_ID_Max"": ""500"",
                ""Limit_BATTERY_CAPACITY_Min"": ""1"", ""Limit_BATTERY_CAPACITY_Max"": ""3000"", ""Limit_BATTERY_LEVEL_Min"": ""15"",
                ""Limit_BATTERY_LEVEL_Max"": ""100"", ""Limit_BATTERY_TEMPERATURE_Min"": ""0"", ""Limit_BATTERY_TEMPERATURE_Max"": ""45"" }");
            string settings = Path.Combine(Storage, "phones.settings");
            Func<string, string, string[]> phone = (serial, usb) => new[] { "[" + serial + "]", "usb=" + usb, "ro.serialno=" + serial, "ro.product.model=XT2201-9" };
            File.WriteAllLines(settings, phone(InLimits, "3-1.1").Concat(new[] {
                "tcmd.0001.0054=0190", "tcmd.0085.040006=0A8C", "/sys/class/power_supply/battery/cycle_count=12",
                "cqa.BatteryInfo.GET_BATTERY_LEVEL.BATTERY_LEVEL=87", "cqa.BatteryInfo.GET_BATTERY_TEMPERATURE.BATTERY_TEMPERATURE=25",
                "cqa.BatteryInfo.GET_BATTERY_HEALTH.nack=2", "cqa.SIM_Card.GET_SIM_CARD_STATUS.SIM_STATE=READY" })
                .Concat(phone(OutOfLimits, "3-1.2")).Concat(new[] {
                "tcmd.0001.0054=0064", "tcmd.0085.040006=0FA0", "/sys/class/power_supply/battery/cycle_count=9000",
                "cqa.BatteryInfo.GET_BATTERY_LEVEL.BATTERY_LEVEL=5", "cqa.BatteryInfo.GET_BATTERY_TEMPERATURE.BATTERY_TEMPERATURE=61",
                "cqa.BatteryInfo.GET_BATTERY_HEALTH.nack=3" }));
            TcpListener free = new TcpListener(IPAddress.Loopback, 0);
            free.Start();
            int port = ((IPEndPoint)free.LocalEndpoint).Port;
            free.Stop();
            // A third phone answers fastboot on a free port: the station's setting gives its tcp: address.
            free = new TcpListener(IPAddress.Loopback, 0);
            free.Start();
            int fastboot = ((IPEndPoint)free.LocalEndpoint).Port;
            free.Stop();
            File.AppendAllLines(settings, phone(InFastboot, "3-1.3").Concat(new[] { "fastboot=" + fastboot }));
            Environment.SetEnvironmentVariable("STATION_FASTBOOT_" + InFastboot, "tcp:127.0.0.1:" + fastboot);
            Environment.SetEnvironmentVariable("ANDROID_ADB_SERVER_PORT", port.ToString());
            standIn = Process.Start(new ProcessStartInfo("mono", string.Format("\"{0}\" -port {1} \"{2}\"", Path.Combine(folder, "PhoneStandIn.exe"), port, settings)) { UseShellExecute = false });

            Loader = new BelreLio.Loader(folder);
            Loader.SetStatics();
            Manager = ZendaZa.Moto.DeviceManager;
            Manager.Listen();
            DateTime end = DateTime.Now.AddSeconds(20);
            while (Manager.Devices.Values.Count(d => d.Model == "XT2201-9") < 3 && DateTime.Now < end)
                Thread.Sleep(100);
        }

        /// <summary>
        /// Runs the steps one after another on the phone, sharing one cache, as the recipe runner does;
        /// adb commands go to this phone (ANDROID_SERIAL). A step that throws has no result (Unknown),
        /// which the recipe runner counts as failed.
        /// </summary>
        public StepResult[] RunRecipe(string serial, ICitUser user, params string[] steps)
        {
            Environment.SetEnvironmentVariable("ANDROID_SERIAL", serial);
            IDevice device = Manager.Devices.Values.First(d => d.SerialNumber == serial);
            ICache cache = ZendaZa.Moto.NewCache();
            cache.Store<ICitUser>("citUser", user);
            cache.Store<bool>("StationAuditDisable", true);
            IRecipeCreator creator = Loader.LoadInterfaces<IRecipeCreator>(new List<string> { "rendavio" })[0];
            List<StepResult> results = new List<StepResult>();
            foreach (string name in steps)
            {
                IRecipeStep step = creator.CreateStep(name, cache);
                try
                {
                    results.Add(step.Run(device, cache));
                }
                catch (Exception)
                {
                    results.Add(StepResult.Unknown);
                }
                (step as IDisposable)?.Dispose();
            }
            return results.ToArray();
        }

        public void Dispose()
        {
            Manager.Dispose();
            standIn.Kill();
            Environment.SetEnvironmentVariable("STATION_STORAGE", null);
        }
    }

    /// <summary>The operator: YesNo prompts get the given answers in turn, the rest AutoCitUser's.</summary>
    public class Operator : RealProxy
    {
        private readonly BelreLio.AutoCitUser auto = new BelreLio.AutoCitUser();
        private readonly Queue<DialogResult> answers;

        private Operator(DialogResult[] answers) : base(typeof(ICitUser))
        {
            this.answers = new Queue<DialogResult>(answers);
        }

        public static ICitUser Answering(params DialogResult[] answers)
        {
            return (ICitUser)new Operator(answers).GetTransparentProxy();
        }

        public override IMessage Invoke(IMessage message)
        {
            IMethodCallMessage call = (IMethodCallMessage)message;
            object value = call.MethodName == "YesNo" ? answers.Dequeue() : call.MethodBase.Invoke(auto, call.Args);
            return new ReturnMessage(value, null, 0, call.LogicalCallContext, call);
        }
    }

    /// <summary>The operator clicks FAIL when a waited-for check does not pass at once; the rest as AutoCitUser.</summary>
    public class Hasty : RealProxy
    {
        private readonly BelreLio.AutoCitUser auto = new BelreLio.AutoCitUser();

        public Hasty() : base(typeof(ICitUser)) { }

        public override IMessage Invoke(IMessage message)
        {
            IMethodCallMessage call = (IMethodCallMessage)message;
            object value = call.MethodName != "WaitFail" ? call.MethodBase.Invoke(auto, call.Args)
                : (bool)((Delegate)call.Args[2]).DynamicInvoke() ? DialogResult.Pass : DialogResult.Fail;
            return new ReturnMessage(value, null, 0, call.LogicalCallContext, call);
        }
    }

    [Collection("Phone stand-in")]
    public class StepFamilyTests : IClassFixture<FamilyPhones>
    {
        private readonly FamilyPhones phones;
        private readonly ICitUser auto = new BelreLio.AutoCitUser();

        public StepFamilyTests(FamilyPhones phones)
        {
            this.phones = phones;
        }

        [Fact]
        public void TcmdStepsCheckThePhonesAnswersAgainstTheModelsLimits()
        {
            string[] recipe = { "TcmdConnect", "BatteryIdTcmd", "BatteryCapacityTcmd" };
            Assert.Equal(new[] { StepResult.Passed, StepResult.Passed, StepResult.Passed }, phones.RunRecipe(FamilyPhones.InLimits, auto, recipe));
            Assert.Equal(new[] { StepResult.Passed, StepResult.Failed, StepResult.Failed }, phones.RunRecipe(FamilyPhones.OutOfLimits, auto, recipe));
        }

        /// <summary>
        /// The comm server client reaches the phone's test app through the adb forward; two NACKs
        /// are retried, a third fails the step.
        /// </summary>
        [Fact]
        public void CqaApkStepsTalkToThePhonesTestAppThroughTheForward()
        {
            string[] recipe = { "CommServerReRouteAdb", "CqaApkConnect", "BatteryTemperatureCqaApk", "BatteryInfoCqaApk", "CqaApkDisconnect" };
            Assert.Equal(Enumerable.Repeat(StepResult.Passed, 5).ToArray(), phones.RunRecipe(FamilyPhones.InLimits, auto, recipe));
            Assert.Equal(new[] { StepResult.Passed, StepResult.Passed, StepResult.Unknown, StepResult.Failed, StepResult.Passed },
                phones.RunRecipe(FamilyPhones.OutOfLimits, auto, recipe));
        }

        /// <summary>PowerAdb's collect run pulls the results the phone's app left (pushed here first).</summary>
        [Fact]
        public void AdbStepsReadThePhoneAndPullItsResults()
        {
            string[] recipe = { "TcmdConnect", "BatteryCapacityAdb", "PowerAdb" };
            foreach (var phone in new[] { Tuple.Create(FamilyPhones.InLimits, "42.5", StepResult.Passed), Tuple.Create(FamilyPhones.OutOfLimits, "72.5", StepResult.Failed) })
            {
                string csv = Path.Combine(phones.Storage, "results_1.csv");
                File.WriteAllText(csv, "Scenario,Current,Low,High,Unit,Result,Serial\nidle," + phone.Item2 + ",10,60,mA,Pass," + phone.Item1 + "\n");
                ZendaZa.Moto.Adb.SendCommand(string.Format("-s {0} push \"{1}\" /sdcard/Android/data/com.pritatro.powertest/files/", phone.Item1, csv));
                Assert.Equal(new[] { StepResult.Passed, phone.Item3, phone.Item3 }, phones.RunRecipe(phone.Item1, Operator.Answering(DialogResult.No), recipe));
            }
            Assert.Contains(Directory.GetFiles(Path.Combine(phones.Storage, "PowerLogs")), f => f.Contains(FamilyPhones.OutOfLimits) && f.EndsWith("_results_1.csv"));
            // A passed collect run clears the results from the phone; the failed one keeps them.
            Assert.Throws<IOException>(() => ZendaZa.Moto.Adb.SendCommand("-s " + FamilyPhones.InLimits + " pull /sdcard/Android/data/com.pritatro.powertest " + phones.Storage));
            ZendaZa.Moto.Adb.SendCommand("-s " + FamilyPhones.OutOfLimits + " pull /sdcard/Android/data/com.pritatro.powertest " + phones.Storage);
            // A collect run that throws (the phone has only a log, no results yet) keeps that log on the phone.
            string log = Path.Combine(phones.Storage, "log_1.csv");
            File.WriteAllText(log, "Scenario,Current\n");
            ZendaZa.Moto.Adb.SendCommand(string.Format("-s {0} push \"{1}\" /sdcard/Android/data/com.pritatro.powertest/files/", FamilyPhones.InLimits, log));
            Assert.Equal(new[] { StepResult.Unknown }, phones.RunRecipe(FamilyPhones.InLimits, Operator.Answering(DialogResult.No), "PowerAdb"));
            ZendaZa.Moto.Adb.SendCommand("-s " + FamilyPhones.InLimits + " pull /sdcard/Android/data/com.pritatro.powertest " + phones.Storage);
        }

        /// <summary>PowerAdb's install run installs both packages of the program's folder on the phone.</summary>
        [Fact]
        public void AdbInstallPutsPackagesOnThePhone()
        {
            string apks = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Resources", "CitFiles");
            Directory.CreateDirectory(apks);
            Directory.CreateDirectory(Path.Combine(phones.Storage, "CitFiles"));
            File.WriteAllBytes(Path.Combine(apks, "StabilityTest.apk"), new byte[] { 0x50, 0x4B, 3, 4, 0, 0xFF });
            File.WriteAllBytes(Path.Combine(phones.Storage, "CitFiles", "PowerTest.apk"), new byte[] { 0x50, 0x4B, 3, 4 });
            Assert.Equal(new[] { StepResult.Passed }, phones.RunRecipe(FamilyPhones.InLimits, auto, "PowerAdb"));
            string packages = ZendaZa.Moto.Adb.SendCommand("shell pm list packages");
            Assert.Contains("package:PowerTest", packages);
            Assert.Contains("package:StabilityTest", packages);
        }

        /// <summary>A SIM card inserted and never taken out fails the insert-then-remove check.</summary>
        [Fact]
        public void SimCardStepWaitsForTheRemoval()
        {
            Assert.Equal(new[] { StepResult.Passed, StepResult.Passed, StepResult.Failed, StepResult.Passed }, phones.RunRecipe(FamilyPhones.InLimits,
                (ICitUser)new Hasty().GetTransparentProxy(), "CommServerReRouteAdb", "CqaApkConnect", "SimCardCqaApk", "CqaApkDisconnect"));
        }

        [Fact]
        public void ManualStepsTakeTheOperatorsAnswer()
        {
            string[] recipe = { "NoDeviceManual", "WallChargerManual", "HdmiManual" };
            Assert.Equal(Enumerable.Repeat(StepResult.Passed, 3).ToArray(), phones.RunRecipe(FamilyPhones.InLimits, Operator.Answering(DialogResult.Yes, DialogResult.Yes), recipe));
            Assert.Equal(new[] { StepResult.Passed, StepResult.Failed, StepResult.Passed },
                phones.RunRecipe(FamilyPhones.InLimits, Operator.Answering(DialogResult.No, DialogResult.Yes), recipe));
        }

        [Fact]
        public void BenchmarksMeasureTheStation()
        {
            Assert.Equal(new[] { StepResult.Passed, StepResult.Passed }, phones.RunRecipe(FamilyPhones.InLimits, auto, "ProcessorBenchmark", "MemoryBenchmark"));
        }

        /// <summary>A phone switched to fastboot leaves adb; the test command's fastboot calls still reach it.</summary>
        [Fact]
        public void FastbootStepsReachThePhoneOutOfAdbsSight()
        {
            Assert.Equal(Enumerable.Repeat(StepResult.Passed, 3).ToArray(),
                phones.RunRecipe(FamilyPhones.InFastboot, auto, "TcmdConnect", "SwitchModeFastbootTcmd", "FastbootOemLockTcmd"));
        }
    }
}
