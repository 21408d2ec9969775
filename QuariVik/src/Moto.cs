using System;
using ZendaZa;

namespace QuariVik
{
	class Moto : MotoLink
	{
        private string TAG { get { return this.GetType().FullName; } }

        protected override MotoLink LoadMoto()
        {
            return new Moto();
        }

        public static ILog Log { get { return moto.log; } }
		public static IConvert Convert { get { return moto.convert; } }
		public static IUser User { get { return moto.user; } }
		public static ILocale Locale { get { return moto.locale; } }
		public static IGraphics Graphics { get { return moto.graphics; } }
		public static IFile File { get { return moto.file; } }
		public static INet Net { get { return moto.net; } }
		public static ISerialize Serialize { get { return moto.serialize; } }
		public static ISecurity Security { get { return moto.security; } }
		public static IThread Thread { get { return moto.thread; } }
		public static IZip Zip { get { return moto.zip; } }
		public static IApp App { get { return moto.app; } }
		public static IRsd Rsd { get { return moto.rsd; } }
		public static IWeb Web { get { return moto.web; } }
		public static IMessages Messages { get { return moto.messages; } }
	}
}
