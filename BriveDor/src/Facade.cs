// The service facade under the names BriveDor calls it: Moto.X, Torlalio.X and MotoCfc.Moto.X are the
// one facade of ZendaZa (ZendaZa.Moto); static members are inherited.
namespace BriveDor
{
    internal class Moto : ZendaZa.Moto { }
    internal class Torlalio : ZendaZa.Moto { }
}

namespace MotoCfc
{
    internal class Moto : ZendaZa.Moto { }
}

// Bare Log.X, in the files that import `using Moto;` (and `using Log = Moto.Log;`): the facade's
// station log as static calls.
namespace Moto
{
    internal class Log
    {
        public static void Assert(string tag, bool value, string message) { ZendaZa.Moto.Log.Assert(tag, value, message); }
        public static void Critical(string tag, string message) { ZendaZa.Moto.Log.Critical(tag, message); }
        public static void Error(string tag, string message) { ZendaZa.Moto.Log.Error(tag, message); }
        public static void Warning(string tag, string message) { ZendaZa.Moto.Log.Warning(tag, message); }
        public static void Info(string tag, string message) { ZendaZa.Moto.Log.Info(tag, message); }
        public static void Debug(string tag, string message) { ZendaZa.Moto.Log.Debug(tag, message); }
        public static void Verbose(string tag, string message) { ZendaZa.Moto.Log.Verbose(tag, message); }
    }
}
