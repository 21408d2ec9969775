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

    /// <summary>
    /// The facade under the name Torlalio (Torlalio.Log ...).
    /// </summary>
    public class Torlalio : Moto
    {
    }
}

namespace Moto
{
    /// <summary>
    /// The namespace that `using Moto;` names. Graphics is the facade's IGraphics as a static class,
    /// for `using Graphics = Moto.Graphics;`.
    /// </summary>
    public static class Graphics
    {
        public static Icon MotoIcon { get { return ZendaZa.Moto.Graphics.MotoIcon; } }
        public static Image MotoLogo { get { return ZendaZa.Moto.Graphics.MotoLogo; } }
        public static ZendaZa.MotoColor MotoColor
        {
            get { return ZendaZa.Moto.Graphics.MotoColor; }
            set { ZendaZa.Moto.Graphics.MotoColor = value; }
        }
        public static void TextInvoke(Control control, string text) { ZendaZa.Moto.Graphics.TextInvoke(control, text); }
        public static ZendaZa.ProcessUpdate TextSetter(Control control) { return ZendaZa.Moto.Graphics.TextSetter(control); }
    }
}
