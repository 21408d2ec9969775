/*
 * Declares the operator-facing surface of a test run: prompts for logins, choices, folders, files
 * and free text, plus display of images, device details and audit progress. The yes/no, OK and
 * pass/fail prompts return this namespace's DialogResult. Timeout is a settable TimeSpan. Quitting
 * can be switched off with DisableQuit and read through QuitTesting. Implementations must also
 * provide Dispose, because the interface extends IDisposable.
 */
using System;
using System.Collections.Generic;
using System.Drawing;

namespace ZendaZa {

    /// <summary>
    /// Interface to allow communication with an attended host to solicit input and present information
    /// </summary>
    public interface ICitUser : IDisposable {

        Login ShowLogin();
        Login ShowLogin(string title, string prompt, string userNameLabel, string passwordLabel, string okLabel, string cancelLabel);
        /// <summary>
        /// Unlike ShowLogin, takes default and alternate choice labels and returns the login paired
        /// with a bool.
        /// </summary>
        KeyValuePair<Login, bool> ShowLoginChoice(string title, string prompt, string userNameLabel, string passwordLabel, string defaultChoiceLabel, string alternateChoiceLabel, string cancelLabel);

        List<string> ShowChoices(List<string> choices);
        /// <summary>
        /// Each longer overload adds a label or, in the last one, images keyed by string; all of
        /// them take a callback that receives a SortedList of string-to-bool entries.
        /// </summary>
        List<string> ShowChoices(List<string> choices, string title, string prompt, string okLabel, Action<SortedList<string, bool>> verifyCallback);
        List<string> ShowChoices(List<string> choices, string title, string prompt, string okLabel, string cancelLabel, Action<SortedList<string, bool>> verifyCallback);
        List<string> ShowChoices(List<string> choices, string title, string prompt, string okLabel, string cancelLabel, SortedList<string, Image> imageList, Action<SortedList<string, bool>> verifyCallback);

        string ShowFolderDialog(string prompt);
        string ShowFolderDialog(string prompt, string initialDirectory);

        string ShowFileDialog(string title, string fileTypeFilter);
        string ShowFileDialog(string title, string fileTypeFilter, string initialDirectory);

        void ShowImage(string title, Image image);

        /// <summary>
        /// These return ZendaZa.DialogResult. This file does not import Windows Forms, so the name
        /// resolves to the local enum.
        /// </summary>
        DialogResult YesNo(string prompt, string title);
        DialogResult YesNoCancel(string prompt, string title);
        DialogResult Ok(string prompt, string title);
        DialogResult OkCancel(string prompt, string title);
        DialogResult RetryCancel(string prompt, string title);
        string Input(string prompt, string title);
        string Input(string prompt, string title, string defaultValue);
        void ShowDevice(IDevice device);
        void ShowInstructionImage(Image image);
        void ShowAuditImage(Image image);
        void ShowAuditPercentage(int percentage);

        TimeSpan Timeout { get; set; }

        void Info(string info, string title);

        void DisableQuit();
        bool QuitTesting { get; }

        DialogResult PassFail(string prompt, string title);
        /// <summary>
        /// Takes a Checker&lt;bool&gt; predicate for the pass condition; the second overload also
        /// takes a TimeSpan delay.
        /// </summary>
        DialogResult WaitFail(string prompt, string title, Checker<bool> passCheck);
        DialogResult WaitFail(string prompt, string title, Checker<bool> passCheck, TimeSpan delay);
    }
}
