/*
 * Declares user dialogs. They cover login prompts, including one that also returns a choice flag,
 * multi-choice lists with optional titles, labels, images and a verify callback, and folder and
 * file pickers. Image display, yes-no, OK, cancel and retry message boxes, and text input with an
 * optional default complete the set.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace ZendaZa
{
    public interface IUser
    {
        Login ShowLogin();
        Login ShowLogin(string title, string prompt, string userNameLabel, string passwordLabel, string okLabel, string cancelLabel);
        /// <summary>
        /// The Login is paired with a bool, and the two choice labels give the bool its meaning.
        /// </summary>
        KeyValuePair<Login, bool> ShowLoginChoice(string title, string prompt, string userNameLabel, string passwordLabel, string defaultChoiceLabel, string alternateChoiceLabel, string cancelLabel);
        List<string> ShowChoices(List<string> choices);
        /// <summary>
        /// Each longer overload adds labels or an image list, and all three take a verify callback
        /// that receives a name-to-bool list.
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
        /// The message-box calls return a WinForms DialogResult and take the prompt before the
        /// title.
        /// </summary>
        DialogResult YesNo(string prompt, string title);
        DialogResult YesNoCancel(string prompt, string title);
        DialogResult Ok(string prompt, string title);
        DialogResult OkCancel(string prompt, string title);
        DialogResult RetryCancel(string prompt, string title);
        string Input(string prompt, string title);
        string Input(string prompt, string title, string defaultValue);
    }
}
