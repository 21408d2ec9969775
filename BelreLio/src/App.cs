/*
 * Runs the WinForms main window under global exception hooks. When the window closes or a crash is
 * reported, it closes any open form and runs the registered shutdown tasks. Run installs both
 * hooks before it creates MainForm, and both exception paths log the error, show it to the user
 * and call Exit. The form field is the state Exit uses to tell whether a window still needs
 * closing.
 */
using System;
using System.Threading;
using System.Windows.Forms;
using System.Collections.Generic;

namespace BelreLio
{
    class App : ZendaZa.IApp
    {
        string TAG { get { return GetType( ).FullName; } }

        Form form;

        public string Name { get { return "BelreLio"; } }
        public string Version { get { return GetType().Assembly.GetName().Version.ToString(3); } }
        public bool Restart { get; set; }

        public void Run()
        {
            try
            {
                Application.EnableVisualStyles();
                Application.SetCompatibleTextRenderingDefault(false);
                // The |= adds TLS 1.1 and 1.2 to whatever protocols are already enabled instead of
                // replacing them.
                System.Net.ServicePointManager.SecurityProtocol |= System.Net.SecurityProtocolType.Tls11;
                System.Net.ServicePointManager.SecurityProtocol |= System.Net.SecurityProtocolType.Tls12;

                Application.ThreadException += Unhandled;
                // WinForms requires this mode to be set before any window is created, so it has to
                // come before MainForm is constructed.
                Application.SetUnhandledExceptionMode(UnhandledExceptionMode.CatchException);
                AppDomain.CurrentDomain.UnhandledException += Unhandled;

                using (form = new MainForm())
                {
                    Application.Run(form);
                }
                // Cleared after disposal so Exit does not try to Invoke on a disposed form.
                form = null;

                Exit();
            }
            catch (Exception e)
            {
                Unhandled(this, new ThreadExceptionEventArgs(e));
                throw;
            }
        }
        
        /// <summary>
        /// Tasks run in sorted key order rather than scheduling order, and scheduling an existing
        /// name replaces its task; scheduling "b" and then "a" runs "a" first.
        /// </summary>
        SortedList<string, Action> shutdownTasks = new SortedList<string, Action>();

        public void ScheduleShutdownTask(string name, Action task)
        {
            shutdownTasks[name] = task;
        }

        void Unhandled(object sender, UnhandledExceptionEventArgs e)
        {
            Unhandled(sender, new ThreadExceptionEventArgs((Exception)(e.ExceptionObject)));
        }

        void Unhandled(object sender, ThreadExceptionEventArgs e)
        {
            var exception = e.Exception;

            Moto.Log.Critical(TAG, "Critical error while running app: " + exception.Message);
            Moto.Log.Error(TAG, exception.ToString());

            Moto.User.Ok("CRITICAL ERROR: " + exception.Message + "\n\n" + exception.ToString(), "Critical Error");

            Moto.Thread.Wait(TimeSpan.FromSeconds(1));
            
            Exit();
        }

        public void Exit()
        {
            try
            {
                if (form != null)
                {
                    // Exit can be reached from the AppDomain handler on a non-UI thread, so Close
                    // is marshalled to the form's thread through Invoke.
                    Action<Form> toClose = delegate(Form form) { form.Close(); };

                    form.Invoke(toClose, form);
                }

                foreach (var task in shutdownTasks.Keys)
                {
                    Moto.Log.Info(TAG, string.Format("Running shutdown task {0}", task));

                    shutdownTasks[task]();
                }
            }
            catch (Exception e)
            {
                Moto.Log.Error(TAG, "Error exiting app: " + e.Message);
                Moto.Log.Verbose(TAG, e.ToString());

                if (Restart)
                {
                    Application.Restart();
                }
                else
                {
                    Application.Exit();
                }
            }
        }
    }
}
