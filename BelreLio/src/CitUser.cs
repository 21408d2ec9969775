/*
 * Presents test-station dialogs and device visuals through one interface, splitting the work
 * between two back ends. Login, choice, folder, file and text-input requests are passed straight
 * to Moto.User, and its results come back unchanged. Device, instruction and audit displays, the
 * two-answer prompts, informational messages, the timeout and the quit state all go through a
 * single CitForm. That form is created in the constructor and kept for the object's lifetime.
 * Dispose disposes the form through the form's own ControlInvoke.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using ZendaZa;

namespace BelreLio {

        public class CitUser: ZendaZa.ICitUser, IDisposable {

                string TAG { get { return GetType().FullName; } }

                /// <summary>
                /// The form is created here, so every form-backed member can use it without a null
                /// check; only Dispose checks for null.
                /// </summary>
                public CitUser() {
                        form = new CitForm();
                }

                /// <summary>
                /// This member and the login, choice, folder, file and input members below add no
                /// logic of their own; each passes its arguments in the same order to the matching
                /// Moto.User overload.
                /// </summary>
                public Login ShowLogin() {

                        return Moto.User.ShowLogin();

                }


                public Login ShowLogin(string title, string prompt, string userNameLabel, string passwordLabel, string okLabel, string cancelLabel) {

                        return Moto.User.ShowLogin(title, prompt, userNameLabel, passwordLabel, okLabel, cancelLabel);

                }


                /// <summary>
                /// The bool in the returned pair comes from Moto.User and is returned as is,
                /// alongside the Login.
                /// </summary>
                public KeyValuePair<Login, bool> ShowLoginChoice(string title, string prompt, string userNameLabel, string passwordLabel,
                                                                                                                 string defaultChoiceLabel, string alternateChoiceLabel, string cancelLabel) {

                        return Moto.User.ShowLoginChoice(title, prompt, userNameLabel, passwordLabel, defaultChoiceLabel, alternateChoiceLabel, cancelLabel);

                }


                public List<string> ShowChoices(List<string> choices) {

                        return Moto.User.ShowChoices(choices);

                }


                public List<string> ShowChoices(List<string> choices, string title, string prompt, string okLabel, Action<SortedList<string, bool>> verifyCallback) {

                        return Moto.User.ShowChoices(choices, title, prompt, okLabel, verifyCallback);

                }


                public List<string> ShowChoices(List<string> choices, string title, string prompt, string okLabel, string cancelLabel, Action<SortedList<string, bool>> verifyCallback) {

                        return Moto.User.ShowChoices(choices, title, prompt, okLabel, cancelLabel, verifyCallback);

                }


                public List<string> ShowChoices(List<string> choices, string title, string prompt, string okLabel, string cancelLabel,
                                                                                SortedList<string, System.Drawing.Image> imageList, Action<SortedList<string, bool>> verifyCallback) {

                        return Moto.User.ShowChoices(choices, title, prompt, okLabel, cancelLabel, imageList, verifyCallback);

                }


                public string ShowFolderDialog(string prompt) {

                        return Moto.User.ShowFolderDialog(prompt);

                }


                public string ShowFolderDialog(string prompt, string initialDirectory) {

                        return Moto.User.ShowFolderDialog(prompt, initialDirectory);

                }


                public string ShowFileDialog(string title, string fileTypeFilter) {

                        return Moto.User.ShowFileDialog(title, fileTypeFilter);

                }


                public string ShowFileDialog(string title, string fileTypeFilter, string initialDirectory) {

                        return Moto.User.ShowFileDialog(title, fileTypeFilter, initialDirectory);

                }


                public string Input(string prompt, string title) {
                        return Moto.User.Input(prompt, title);
                }

                public string Input(string prompt, string title, string defaultValue) {
                        return Moto.User.Input(prompt, title, defaultValue);
                }

                /// <summary>
                /// An empty string is passed as the info body, so the title is the only text shown;
                /// the title never reaches ShowInstructionImage.
                /// </summary>
                public void ShowImage(string title, Image image) {

                        ShowInstructionImage(image);

                        // The title is shown as an informational message.
                        Info(string.Empty, title);

                }

                /// <summary>
                /// Builds the caption from the locale-translated prefix plus the device index; for
                /// index 3 that is the translation of "Device " followed by "3". The image is
                /// looked up by model name, and the key "unknowndevice" is used when Model is
                /// empty. The form receives the caption, model, serial and image in one call.
                /// </summary>
                public void ShowDevice(IDevice device) {
                        String szMessage = Moto.Locale.Xlate("Device ") + device.DeviceIndex.ToString();
                        String szPartNumber = device.Model;
                        String szSerial = device.SerialNumber;
                        Image image = null;
                        string deviceName = "unknowndevice";
                        if (device.Model != string.Empty) {
                                deviceName = device.Model;
                        }
                        image = DeviceImage.LoadDeviceImage(deviceName);
                        form.ShowDevice(szMessage, szPartNumber, szSerial, image);
                }

                public void ShowInstructionImage(Image image) {
                        form.ShowInstructionImage(image);
                }

                public void ShowAuditImage(Image image) {
                        form.ShowAuditImage(image);
                }

                public void ShowAuditPercentage(int percentage) {
                        form.ShowAuditPercentage(percentage);
                }

                /// <summary>
                /// The prompt members below differ only in the pair of DialogResult values handed
                /// to form.Prompt, which the form uses as the two possible answers.
                /// </summary>
                public DialogResult YesNo(string prompt, string title) {
                        return form.Prompt(prompt, title, DialogResult.Yes, DialogResult.No);
                }

                /// <summary>
                /// Yes and No are the form's two answers; its Quit button stands for Cancel.
                /// </summary>
                public DialogResult YesNoCancel(string prompt, string title) {
                        return form.Prompt(prompt, title, DialogResult.Yes, DialogResult.No);
                }

                public DialogResult Ok(string prompt, string title) {
                        return form.Prompt(prompt, title, DialogResult.OK, DialogResult.Cancel);
                }

                public DialogResult OkCancel(string prompt, string title) {
                        return form.Prompt(prompt, title, DialogResult.OK, DialogResult.Quit);
                }

                public DialogResult RetryCancel(string prompt, string title) {
                        return form.Prompt(prompt, title, DialogResult.Retry, DialogResult.Quit);
                }

                public DialogResult PassFail(string prompt, string title) {
                        return form.Prompt(prompt, title, DialogResult.Pass, DialogResult.Fail);
                }

                /// <summary>
                /// Passes a 500 ms delay to the overload below, so the checker is wrapped before
                /// the form first polls it.
                /// </summary>
                public DialogResult WaitFail(string prompt, string title, Checker<bool> passCheck) {

                        // Delay of 500 ms before the first query of the checker
                        TimeSpan delay = TimeSpan.FromMilliseconds(500);

                        // Call the form function passing the new checker with added delay
                        return WaitFail(prompt, title, passCheck, delay);

                }

                public DialogResult WaitFail(string prompt, string title, Checker<bool> passCheck, System.TimeSpan delay) {

                        // TimeSpan.MinValue means no delay, and the caller's checker then reaches
                        // the form unwrapped. Any other value, including zero, is applied through
                        // Moto.Thread.AddDelay.
                        if (delay != TimeSpan.MinValue) {
                                // Make a new checker with the given delay
                                passCheck = Moto.Thread.AddDelay(passCheck, true, delay);
                        }

                        // Unlike the other prompts, this one also hands the form the checker, with
                        // Cancel and Fail as the two results.
                        return form.Prompt(prompt, title, DialogResult.Cancel, DialogResult.Fail, passCheck);
                }

                /// <summary>
                /// The timeout lives only on the form; this class keeps no copy, so reads and
                /// writes go straight through.
                /// </summary>
                public TimeSpan Timeout { get { return form.Timeout; } set { form.Timeout = value; } }

                public void Info(string info, string title) {
                        form.ShowInfo(info, title, null, null);
                }

                public void DisableQuit() {
                        form.DisableQuit();
                }

                /// <summary>
                /// This is read from the form on every access, so it reflects the form's current
                /// state rather than a cached value.
                /// </summary>
                public bool QuitTesting {
                        get {
                                return form.QuitTesting;
                        }
                }

                /// <summary>
                /// The form's Dispose is passed as a delegate to ControlInvoke instead of being
                /// called directly. The field is not cleared, so a second Dispose makes the same
                /// call again.
                /// </summary>
                public void Dispose() {

                        if (form != null) {
                                form.ControlInvoke(form.Dispose);
                        }

                }


                /// <summary>
                /// This is the sole form instance, shared by every display, prompt, timeout and
                /// quit member above.
                /// </summary>
                CitForm form;

        }

}
