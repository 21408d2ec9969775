using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace ZendaZa
{
    /// <summary>
    /// The one static service facade. Every name the parts use for it reads the same MotoLink
    /// instance that SetStatic(loader) sets: ZendaZa.Moto.X here, Torlalio.X below, and the Moto
    /// classes of the parts (BelreLio.Moto, QuariVik.Moto, RendaVio.Moto ...), which derive from
    /// MotoLink or from this class.
    /// </summary>
    public class Moto : MotoLink
    {
        protected override MotoLink LoadMoto()
        {
            return new Moto();
        }

        public static IApp App { get { return moto.app; } }
        /// <summary>
        /// The station's options, which BelreLio (the program) keeps.
        /// </summary>
        public static IAppOptions AppOptions { get { return moto.appOptions("belrelio"); } }
        public static ILog Log { get { return moto.log; } }
        public static IUser User { get { return moto.user; } }
        public static ILocale Locale { get { return moto.locale; } }
        public static IConvert Convert { get { return moto.convert; } }
        public static IGraphics Graphics { get { return moto.graphics; } }
        public static IFile File { get { return moto.file; } }
        public static IThread Thread { get { return moto.thread; } }
        public static ISerialize Serialize { get { return moto.serialize; } }
        public static IZip Zip { get { return moto.zip; } }
        public static INet Net { get { return moto.net; } }
        public static IRsd Rsd { get { return moto.rsd; } }
        public static IWeb Web { get { return moto.web; } }
        public static ISecurity Security { get { return moto.security; } }
        public static IAdb Adb { get { return moto.adb; } }
        public static IMessages Messages { get { return moto.messages; } }
        public static IHealthCheck HealthCheck { get { return moto.healthCheck; } }
        public static IDeviceManager DeviceManager { get { return moto.deviceManager; } }
        public static IPowerMeterV3500 PowerMeterV3500 { get { return moto.powerMeterV3500; } }
        public static IPowerSupply_Agilent PowerSupplyAgilent { get { return moto.powerSupplyAgilent; } }
        public static IPowerSupply_Keithley PowerSupplyKeithley { get { return moto.powerSupplyKeithley; } }
        public static ITestSetAgilent8960 TestSetAgilent8960 { get { return moto.testSetAgilent8960; } }
        public static ITestSetCMW500 TestSetCMW500 { get { return moto.testSetCMW500; } }
        public static IDMM_34972A_34901A DMM_34972A_34901A { get { return moto.dmm_34972A_34901A; } }

        public static ICache NewCache() { return moto.newcache(); }
        public static ICommServerClient NewCommServer() { return moto.newcommserver(); }
        public static ICitUser NewCitUser() { return moto.newcituser(); }
        public static ICsvFile NewCsvFile() { return moto.newcsvfile(); }
        public static ITimedCache NewTimedCache() { return moto.newtimedcache(); }
        public static IDownloadRequest NewDownloadRequest() { return moto.newdownloadrequest(); }
    }
}

namespace Moto
{
    // `using Moto;` names this namespace, and the files then call the facade's services by their
    // bare names (Log.Info ...). Each class forwards the members called that way to ZendaZa.Moto;
    // Graphics also serves MainForm's `using Graphics = Moto.Graphics;`. Namespace Torlalio below
    // is the same under its other name.

    public class Graphics
    {
        public static Icon MotoIcon { get { return ZendaZa.Moto.Graphics.MotoIcon; } }
        public static Image MotoLogo { get { return ZendaZa.Moto.Graphics.MotoLogo; } }
        public static Icon TorlalioIcon { get { return ZendaZa.Moto.Graphics.TorlalioIcon; } }
        public static ZendaZa.MotoColor MotoColor
        {
            get { return ZendaZa.Moto.Graphics.MotoColor; }
            set { ZendaZa.Moto.Graphics.MotoColor = value; }
        }
        public static void TextInvoke(Control control, string text) { ZendaZa.Moto.Graphics.TextInvoke(control, text); }
        public static ZendaZa.ProcessUpdate TextSetter(Control control) { return ZendaZa.Moto.Graphics.TextSetter(control); }
        public static void CloneControl(Control baseControl, Control newControl) { ZendaZa.Moto.Graphics.CloneControl(baseControl, newControl); }
        public static Image ResizeImage(Image image, Size newSize) { return ZendaZa.Moto.Graphics.ResizeImage(image, newSize); }
        public static Image ResizeImage(Image image, PictureBox box, bool maintainAspectRatio) { return ZendaZa.Moto.Graphics.ResizeImage(image, box, maintainAspectRatio); }
    }

    public class Log
    {
        public static void Assert(string tag, bool value, string message) { ZendaZa.Moto.Log.Assert(tag, value, message); }
        public static void Critical(string tag, string message) { ZendaZa.Moto.Log.Critical(tag, message); }
        public static void Error(string tag, string message) { ZendaZa.Moto.Log.Error(tag, message); }
        public static void Warning(string tag, string message) { ZendaZa.Moto.Log.Warning(tag, message); }
        public static void Info(string tag, string message) { ZendaZa.Moto.Log.Info(tag, message); }
        public static void Debug(string tag, string message) { ZendaZa.Moto.Log.Debug(tag, message); }
        public static void Verbose(string tag, string message) { ZendaZa.Moto.Log.Verbose(tag, message); }
    }

    public class Locale
    {
        public static string Xlate(string text) { return ZendaZa.Moto.Locale.Xlate(text); }
        public static string FriendlyName(string internalName) { return ZendaZa.Moto.Locale.FriendlyName(internalName); }
        public static void XlateUx(Control control) { ZendaZa.Moto.Locale.XlateUx(control); }
    }

    public class Web
    {
        public static void ServiceCentral(string workOrder, string serialNumber, string oldMeid, string newMeid, string oldImei, string newImei,
            System.DateTime startTime, System.DateTime endTime, ZendaZa.StepResult result, string resultText)
        {
            ZendaZa.Moto.Web.ServiceCentral(workOrder, serialNumber, oldMeid, newMeid, oldImei, newImei, startTime, endTime, result, resultText);
        }
    }
}

namespace Torlalio
{
    public class Graphics : Moto.Graphics { }
    public class Log : Moto.Log { }
    public class Locale : Moto.Locale { }

    public class Thread
    {
        public static bool Wait(System.TimeSpan waitTime, ZendaZa.Checker<bool> returnIfTrue) { return ZendaZa.Moto.Thread.Wait(waitTime, returnIfTrue); }
    }

    public class File
    {
        public static bool Exists(string path) { return ZendaZa.Moto.File.Exists(path); }
        public static string PathJoin(params string[] parts) { return ZendaZa.Moto.File.PathJoin(parts); }
        public static void WriteText(string path, string text) { ZendaZa.Moto.File.WriteText(path, text); }
        public static string ResourceNameToFilePath(string resourceName, string extension) { return ZendaZa.Moto.File.ResourceNameToFilePath(resourceName, extension); }
    }

    public class AppOptions
    {
        public static ZendaZa.ICache Cache { get { return ZendaZa.Moto.AppOptions.Cache; } }
    }
}
