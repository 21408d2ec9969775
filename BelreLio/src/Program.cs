using System;
using ZendaZa;

namespace BelreLio
{
    /// <summary>
    /// The start: the loader finds the parts in the program folder and hands itself to their
    /// facades; then the app (IApp) runs, and runs again in a new session while it asks to restart.
    /// </summary>
    static class Program
    {
        [STAThread]
        static void Main()
        {
            using (var loader = new Loader(AppDomain.CurrentDomain.BaseDirectory))
            {
                IApp app;
                do
                {
                    loader.SetStatics();
                    app = Moto.App;
                    app.Run();
                }
                while (app.Restart);
            }
        }
    }
}
