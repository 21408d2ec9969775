using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using ZendaZa;
using WinFormsResult = System.Windows.Forms.DialogResult;

namespace QuariVik
{
    /// <summary>
    /// The operator's dialogs: the login, login choice, icon choice and image forms of this
    /// library, message boxes, file and folder dialogs and a text input box.
    /// </summary>
    public class User : IUser
    {
        public Login ShowLogin()
        {
            return ShowLogin(string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty);
        }

        public Login ShowLogin(string title, string prompt, string userNameLabel, string passwordLabel, string okLabel, string cancelLabel)
        {
            return OnWindowThread(() => LoginForm.ShowLogin(title, prompt, userNameLabel, passwordLabel, okLabel, cancelLabel));
        }

        public KeyValuePair<Login, bool> ShowLoginChoice(string title, string prompt, string userNameLabel, string passwordLabel, string defaultChoiceLabel, string alternateChoiceLabel, string cancelLabel)
        {
            return OnWindowThread(() => LoginChoiceForm.ShowLogin(title, prompt, userNameLabel, passwordLabel, defaultChoiceLabel, alternateChoiceLabel, cancelLabel));
        }

        public List<string> ShowChoices(List<string> choices)
        {
            return ShowChoices(choices, string.Empty, string.Empty, string.Empty, string.Empty, null, null);
        }

        public List<string> ShowChoices(List<string> choices, string title, string prompt, string okLabel, Action<SortedList<string, bool>> verifyCallback)
        {
            return ShowChoices(choices, title, prompt, okLabel, null, null, verifyCallback);
        }

        public List<string> ShowChoices(List<string> choices, string title, string prompt, string okLabel, string cancelLabel, Action<SortedList<string, bool>> verifyCallback)
        {
            return ShowChoices(choices, title, prompt, okLabel, cancelLabel, null, verifyCallback);
        }

        public List<string> ShowChoices(List<string> choices, string title, string prompt, string okLabel, string cancelLabel, SortedList<string, Image> imageList, Action<SortedList<string, bool>> verifyCallback)
        {
            return IconChoiceForm.ShowChoices(choices, title, prompt, okLabel, cancelLabel, imageList ?? new SortedList<string, Image>(), verifyCallback);
        }

        public string ShowFolderDialog(string prompt)
        {
            return ShowFolderDialog(prompt, string.Empty);
        }

        /// <summary>
        /// The folder chosen, or empty when cancelled.
        /// </summary>
        public string ShowFolderDialog(string prompt, string initialDirectory)
        {
            using (var dialog = new FolderBrowserDialog { Description = prompt, SelectedPath = initialDirectory })
                return dialog.ShowDialog() == WinFormsResult.OK ? dialog.SelectedPath : string.Empty;
        }

        public string ShowFileDialog(string title, string fileTypeFilter)
        {
            return ShowFileDialog(title, fileTypeFilter, string.Empty);
        }

        /// <summary>
        /// The file chosen, or empty when cancelled.
        /// </summary>
        public string ShowFileDialog(string title, string fileTypeFilter, string initialDirectory)
        {
            using (var dialog = new OpenFileDialog { Title = title, Filter = fileTypeFilter, InitialDirectory = initialDirectory })
                return dialog.ShowDialog() == WinFormsResult.OK ? dialog.FileName : string.Empty;
        }

        public void ShowImage(string title, Image image)
        {
            ImageForm.ShowImage(title, image);
        }

        public ZendaZa.DialogResult YesNo(string prompt, string title)
        {
            return Show(prompt, title, MessageBoxButtons.YesNo);
        }

        public ZendaZa.DialogResult YesNoCancel(string prompt, string title)
        {
            return Show(prompt, title, MessageBoxButtons.YesNoCancel);
        }

        public ZendaZa.DialogResult Ok(string prompt, string title)
        {
            return Show(prompt, title, MessageBoxButtons.OK);
        }

        public ZendaZa.DialogResult OkCancel(string prompt, string title)
        {
            return Show(prompt, title, MessageBoxButtons.OKCancel);
        }

        public ZendaZa.DialogResult RetryCancel(string prompt, string title)
        {
            return Show(prompt, title, MessageBoxButtons.RetryCancel);
        }

        public string Input(string prompt, string title)
        {
            return Input(prompt, title, string.Empty);
        }

        /// <summary>
        /// The text entered; empty when cancelled.
        /// </summary>
        public string Input(string prompt, string title, string defaultValue)
        {
            using (var form = new Form { Text = title, Width = 400, Height = 150, FormBorderStyle = FormBorderStyle.FixedDialog, StartPosition = FormStartPosition.CenterScreen, TopMost = true })
            {
                var label = new Label { Text = prompt, Left = 10, Top = 10, Width = 370 };
                var box = new TextBox { Text = defaultValue, Left = 10, Top = 35, Width = 370 };
                var ok = new Button { Text = Moto.Locale.Xlate("OK"), Left = 220, Top = 70, DialogResult = WinFormsResult.OK };
                var cancel = new Button { Text = Moto.Locale.Xlate("Cancel"), Left = 305, Top = 70, DialogResult = WinFormsResult.Cancel };
                form.Controls.AddRange(new Control[] { label, box, ok, cancel });
                form.AcceptButton = ok;
                form.CancelButton = cancel;
                form.Icon = Moto.Graphics.MotoIcon;
                return form.ShowDialog() == WinFormsResult.OK ? box.Text : string.Empty;
            }
        }

        /// <summary>
        /// Shows a dialog on the thread of the first open window (the main window) when called
        /// from another thread: Mono's X11 driver crashes when two threads draw at once.
        /// </summary>
        private static T OnWindowThread<T>(Func<T> show)
        {
            Form window = Application.OpenForms.Count > 0 ? Application.OpenForms[0] : null;
            if (window == null || !window.IsHandleCreated || window.IsDisposed || !window.InvokeRequired)
                return show();
            return (T)window.Invoke(show);
        }

        private static ZendaZa.DialogResult Show(string prompt, string title, MessageBoxButtons buttons)
        {
            switch (OnWindowThread(() => MessageBox.Show(prompt, title, buttons)))
            {
                case WinFormsResult.OK: return ZendaZa.DialogResult.OK;
                case WinFormsResult.Yes: return ZendaZa.DialogResult.Yes;
                case WinFormsResult.No: return ZendaZa.DialogResult.No;
                case WinFormsResult.Retry: return ZendaZa.DialogResult.Retry;
                case WinFormsResult.Cancel: return ZendaZa.DialogResult.Cancel;
                default: return ZendaZa.DialogResult.None;
            }
        }
    }
}
