using System;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;

namespace Tests
{
    /// <summary>
    /// How an operator unlocks a station that has no recent online login: the offline limit's
    /// "Station Locked" answered, an Online Login on the station's login choice (the back-office
    /// stand-in checks the user), the station's first login of that user confirmed.
    /// </summary>
    static class StationLogin
    {
        /// <summary>
        /// Logs in online as user and returns the main window once the login is through.
        /// </summary>
        public static Form Online(string user, string password)
        {
            Answer("Station Locked", DialogResult.OK);
            var login = Until(() => Application.OpenForms.Cast<Form>().OfType<QuariVik.LoginChoiceForm>().FirstOrDefault(f => f.Visible));
            login.Invoke((Action)(() =>
            {
                login.Controls.Find("uxUserNameBox", true)[0].Text = user;
                login.Controls.Find("uxPasswordBox", true)[0].Text = password;
                ((Button)login.Controls.Find("uxDefaultChoiceButton", true)[0]).PerformClick();
            }));
            return Confirm();
        }

        /// <summary>
        /// Confirms the station's first login of the user and returns the main window once the
        /// login has made its update and shows the station's id.
        /// </summary>
        public static Form Confirm()
        {
            Answer("User Login Confirmation", DialogResult.Yes);
            var main = Until(() => Application.OpenForms.Cast<Form>().FirstOrDefault(f => f is BelreLio.MainForm && f.Visible));
            return Until(() => (string)main.Invoke((Func<string>)(() => main.Controls.Find("uxStationIdStatus", true)[0].Text)) != "Station ID: Unknown" ? main : null);
        }

        /// <summary>
        /// Gives the station's next message box titled title the answer.
        /// </summary>
        public static void Answer(string title, DialogResult answer)
        {
            var box = Until(() => Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.GetType().Name == "MessageBoxForm" && f.Text == title));
            box.Invoke((Action)(() => box.DialogResult = answer));
        }

        /// <summary>
        /// Closes the main window on its thread. Mono's X11 loop can take the window's destroy event
        /// before the quit that the close posts to the window, drop that quit and run on: if the
        /// loop has not ended (ended unset) 5 seconds on, the quit is posted again on a window that stays.
        /// </summary>
        public static void Close(Form main, WaitHandle ended)
        {
            var stays = new Control();
            main.Invoke((Action)(() => { stays.CreateControl(); main.Close(); }));
            if (ended.WaitOne(TimeSpan.FromSeconds(5)))
                return;
            Type msg = typeof(Control).Assembly.GetType("System.Windows.Forms.Msg");
            MethodInfo post = typeof(Control).Assembly.GetType("System.Windows.Forms.XplatUI").GetMethod("PostMessage", BindingFlags.NonPublic | BindingFlags.Static,
                null, new[] { typeof(IntPtr), msg, typeof(IntPtr), typeof(IntPtr) }, null);
            stays.BeginInvoke((Action)(() => post.Invoke(null, new object[] { stays.Handle, Enum.ToObject(msg, 0x12), IntPtr.Zero, IntPtr.Zero })));
        }

        /// <summary>
        /// Waits, at an operator's pace, until find finds what the station shows.
        /// </summary>
        internal static T Until<T>(Func<T> find) where T : class
        {
            DateTime end = DateTime.Now.AddSeconds(60);
            T found;
            // At an operator's pace: the station's dialogs come and go on their own threads.
            do
                Thread.Sleep(500);
            while ((found = find()) == null && DateTime.Now < end);
            if (found == null)
                throw new TimeoutException("Not shown: " + typeof(T).Name);
            return found;
        }
    }
}
