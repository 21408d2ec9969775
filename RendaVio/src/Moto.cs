/*
 * Gives code in this namespace static access to the framework services held by the moto instance
 * from the MotoLink base, plus factory calls for caches, comm-server clients and citUser objects.
 */
using ZendaZa;

namespace RendaVio
{
    internal class Moto : MotoLink
    {
        string TAG => GetType().FullName;

        protected override MotoLink LoadMoto()
        {
            return new Moto();
        }

        /// <summary>
        /// Each property reads moto at the moment it is accessed rather than holding its own copy,
        /// so callers always get whatever moto refers to at that time.
        /// </summary>
        public static ILog Log => moto.log;

        public static IThread Thread => moto.thread;

        public static IConvert Convert => moto.convert;

        public static IUser User => moto.user;

        public static IGraphics Graphics => moto.graphics;

        public static ILocale Locale => moto.locale;

        public static ISerialize Serialize => moto.serialize;

        public static IRsd Rsd => moto.rsd;

        public static IAdb Adb => moto.adb;

        public static IFile File => moto.file;

        public static IWeb Web => moto.web;

        public static ISecurity Security => moto.security;

        /// <summary>
        /// These three calls simply forward to moto's own creation methods.
        /// </summary>
        public static ICache NewCache()
        {
            return moto.newcache();
        }

        public static ICommServerClient NewCommServer()
        {
            return moto.newcommserver();
        }

        public static ICitUser NewCitUser()
        {
            return moto.newcituser();
        }
    }
}
