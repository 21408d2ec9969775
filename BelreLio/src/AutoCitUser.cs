/*
 * Non-interactive ICitUser for runs with no operator, where each prompt resolves to a preset
 * result. Display and information calls do nothing, and dialog calls log a warning and then either
 * return a fixed answer or throw NotImplementedException. Only WaitFail does real work, by polling
 * a check through Moto.Thread.
 */
using System;
using ZendaZa;
using System.Drawing;
using System.Collections.Generic;

namespace BelreLio
{
    public class AutoCitUser : ZendaZa.ICitUser
    {
        string TAG { get { return GetType().FullName; } }
        /// <summary>
        /// Fixed one-minute limit that both WaitFail overloads hand to Moto.Thread.Wait.
        /// </summary>
        TimeSpan waitTimeout = TimeSpan.FromMinutes(1);

        public void ShowDevice(IDevice device)
        {
        }

        public void ShowInstructionImage(Image image)
        {
        }

        public void ShowAuditImage(Image image)
        {
        }

        public void ShowAuditPercentage(int percentage)
        {
        }

        public void ShowImage(string title, Image image)
        {
        }

        /// <summary>
        /// No operator can judge the outcome, so after the warning the answer is Fail, never Pass.
        /// </summary>
        public ZendaZa.DialogResult PassFail(string prompt, string title)
        {
            Moto.Log.Warning( TAG, "Unsupported method for AutoCitUser: PassFail");
            return ZendaZa.DialogResult.Fail;
        }

        public ZendaZa.DialogResult WaitFail(string prompt, string title, Checker<bool> passCheck)
        {
            // Default half-second delay, forwarded to the four-argument overload; prompt and title
            // are ignored in both.
            TimeSpan delay = TimeSpan.FromMilliseconds(500);
            return WaitFail(prompt, title, passCheck, delay);
        }
        
        public ZendaZa.DialogResult WaitFail(string prompt, string title, Checker<bool> passCheck, TimeSpan delay)
        {
            // TimeSpan.MinValue is the marker for an unwrapped check; any other delay, zero
            // included, goes through Moto.Thread.AddDelay before waiting.
            if (delay != TimeSpan.MinValue) { passCheck = Moto.Thread.AddDelay( passCheck, true, delay ); }
            // A true result from Wait within the one-minute waitTimeout maps to Pass and false
            // maps to Fail, so a check that never succeeds yields Fail.
            if (Moto.Thread.Wait(waitTimeout, passCheck))
            {
                return DialogResult.Pass;
            }
            else
            {
                return DialogResult.Fail;
            }
        }

        public TimeSpan Timeout { get; set; }

        public void Info(string info, string title)
        {
        }

        public void DisableQuit()
        {
        }

        /// <summary>
        /// Fixed at false, so callers polling for an operator quit never see one.
        /// </summary>
        public bool QuitTesting { get { return false; } }

        public ZendaZa.Login ShowLogin()
        {
            Moto.Log.Warning( TAG, "Unsupported method for AutoCitUser: ShowLogin");
            // BlankLogin stands in for credentials, since none can be entered here.
            return ZendaZa.Login.BlankLogin;
        }

        public ZendaZa.Login ShowLogin(string title, string prompt, string userNameLabel, string passwordLabel, string okLabel, string cancelLabel)
        {
            Moto.Log.Warning( TAG, "Unsupported method for AutoCitUser: ShowLogin");
            return ZendaZa.Login.BlankLogin;
        }

        public KeyValuePair<ZendaZa.Login, bool> ShowLoginChoice(string title, string prompt, string userNameLabel, string passwordLabel, string defaultChoiceLabel, string alternateChoiceLabel, string cancelLabel)
        {
            Moto.Log.Warning( TAG, "Unsupported method for AutoCitUser: ShowLoginChoice");
            // Pairs the blank login with false as the choice flag.
            return new KeyValuePair<ZendaZa.Login, bool>(ZendaZa.Login.BlankLogin, false);
        }

        public List<string> ShowChoices(List<string> choices)
        {
            Moto.Log.Warning( TAG, "Unsupported method for AutoCitUser: ShowChoices");
            // Logs before throwing, so the log records which call was reached even if the
            // exception is caught higher up; the other throwing members follow the same order.
            throw new NotImplementedException();
        }

        public List<string> ShowChoices(List<string> choices, string title, string prompt, string okLabel, Action<SortedList<string, bool>> verifyCallback)
        {
            Moto.Log.Warning( TAG, "Unsupported method for AutoCitUser: ShowChoices");
            throw new NotImplementedException();
        }

        public List<string> ShowChoices(List<string> choices, string title, string prompt, string okLabel, string cancelLabel, Action<SortedList<string, bool>> verifyCallback)
        {
            Moto.Log.Warning( TAG, "Unsupported method for AutoCitUser: ShowChoices");
            throw new NotImplementedException();
        }

        public List<string> ShowChoices(List<string> choices, string title, string prompt, string okLabel, string cancelLabel, SortedList<string, Image> imageList, Action<SortedList<string, bool>> verifyCallback)
        {
            Moto.Log.Warning( TAG, "Unsupported method for AutoCitUser: ShowChoices");
            throw new NotImplementedException();
        }

        public string ShowFolderDialog(string prompt)
        {
            Moto.Log.Warning( TAG, "Unsupported method for AutoCitUser: ShowFolderDialog");
            throw new NotImplementedException();
        }

        public string ShowFolderDialog(string prompt, string initialDirectory)
        {
            Moto.Log.Warning( TAG, "Unsupported method for AutoCitUser: ShowFolderDialog");
            throw new NotImplementedException();
        }

        public string ShowFileDialog(string title, string fileTypeFilter)
        {
            Moto.Log.Warning( TAG, "Unsupported method for AutoCitUser: ShowFileDialog");
            throw new NotImplementedException();
        }

        public string ShowFileDialog(string title, string fileTypeFilter, string initialDirectory)
        {
            Moto.Log.Warning( TAG, "Unsupported method for AutoCitUser: ShowFileDialog");
            throw new NotImplementedException();
        }

        public DialogResult YesNo(string prompt, string title)
        {
            Moto.Log.Warning( TAG, "Unsupported method for AutoCitUser: YesNo");
            // Answers Yes without asking; YesNoCancel returns the same.
            return DialogResult.Yes;
        }

        public DialogResult YesNoCancel(string prompt, string title)
        {
            Moto.Log.Warning( TAG, "Unsupported method for AutoCitUser: YesNoCancel");
            return DialogResult.Yes;
        }

        public DialogResult Ok(string prompt, string title)
        {
            Moto.Log.Warning( TAG, "Unsupported method for AutoCitUser: Ok");
            // Returns OK so flows waiting for an acknowledgement continue; OkCancel does likewise.
            return DialogResult.OK;
        }

        public DialogResult OkCancel(string prompt, string title)
        {
            Moto.Log.Warning( TAG, "Unsupported method for AutoCitUser: OkCancel");
            return DialogResult.OK;
        }

        public DialogResult RetryCancel(string prompt, string title)
        {
            Moto.Log.Warning( TAG, "Unsupported method for AutoCitUser: RetryCancel");
            // Unlike YesNo and OkCancel there is no preset answer here, so it throws like Input
            // and the choice and file dialogs.
            throw new NotImplementedException();
        }

        public string Input(string prompt, string title)
        {
            Moto.Log.Warning( TAG, "Unsupported method for AutoCitUser: Input");
            throw new NotImplementedException();
        }

        public string Input(string prompt, string title, string defaultValue)
        {
            Moto.Log.Warning( TAG, "Unsupported method for AutoCitUser: Input");
            throw new NotImplementedException();
        }

        /// <summary>
        /// Holds no resources, so disposal has nothing to release.
        /// </summary>
        public void Dispose()
        {
        }
    }
}
