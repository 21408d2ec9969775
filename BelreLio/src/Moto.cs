/*
 * Wraps the inherited moto instance in static accessors so BelreLio code can reach services such
 * as logging, files, serialization and the device manager without holding a reference. Each
 * property and factory forwards to a member of moto at call time. Code in other assemblies is
 * reached through moto.loader, which loads interfaces by assembly name.
 */
using System;
using System.Collections.Generic;
using ZendaZa;

namespace BelreLio
{
    class Moto : MotoLink
    {
        private string TAG { get { return this.GetType().FullName; } }
        
        /// <summary>
        /// Supplies a new instance of this class whenever the base type asks for one through this
        /// override.
        /// </summary>
        protected override MotoLink LoadMoto()
        {
            return new Moto();
        }

        /// <summary>
        /// Getters keep no copy: each access reads the current member of moto.
        /// </summary>
        public static IApp App { get { return moto.app; } }
        /// <summary>
        /// The options are fetched by the fixed "belrelio" name on every access.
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
        public static IRsd Rsd { get { return moto.rsd; } }
        public static IWeb Web { get { return moto.web; } }
        public static ISecurity Security { get { return moto.security; } }
        public static IAdb Adb { get { return moto.adb; } }
        public static IHealthCheck HealthCheck { get { return moto.healthCheck; } }
        public static INet Net { get { return moto.net; } }
        public static IDeviceManager DeviceManager { get { return moto.deviceManager; } }
        public static ICache NewCache()
        {
            return moto.newcache();
        }

        public static ICitUser NewCitUser()
        {
            return moto.newcituser();
        }

        public static List<IRecipeCreator> LoadRecipeCreators(List<string> assemblyNames)
        {
            return moto.loader.LoadInterfaces<IRecipeCreator>(assemblyNames);
        }

        /// <summary>
        /// Loads one ITempTest from the named assembly and calls Testing on it at once, passing
        /// args through and returning its result.
        /// </summary>
        public static object RunTempTest(string assemblyName, Object args)
        {
            return moto.loader.LoadInterface<ITempTest>(assemblyName).Testing(args);
        }

    }
}
