using System;
using System.Collections.Generic;
using Torlalio;
using ZendaZa;

namespace BelreLio {
    public partial class CitForm : System.Windows.Forms.Form {

        private ZendaZa.DialogResult currentResult;
        private string TAG { get { return GetType().FullName; } }
        private TimeSpan FOREVER = TimeSpan.FromDays(14);
        private bool shown = false;

        public CitForm() {
            InitializeComponent();
            Torlalio.Locale.XlateUx(this);
            this.Timeout = this.FOREVER; // the default is to wait a long time, presumably forever...
            this.Icon = Torlalio.Graphics.TorlalioIcon;
            uxPassButton.Visible = false;
            uxFailButton.Visible = false;

            uxQuitButton.Text = Torlalio.Locale.Xlate("Quit");
            // The window belongs to the thread that makes the form (the main window's); the steps
            // call it from their own thread, so the calls that touch it are run on that thread.
            CreateHandle();
        }

        /// <summary>How long to wait for operator to respond</summary>
        public TimeSpan Timeout {
            get; set;
        }

        /// <summary>Has the user requested that testing should end?</summary>
        public bool QuitTesting {
            get {
                return currentResult == ZendaZa.DialogResult.Quit;
            }
        }

        /// <summary>Disable the Quit button, for options that cannot be interrupted without causing failure...</summary>
        public void DisableQuit() {
            this.ControlInvoke(() => {
            uxQuitButton.Enabled = false;
            uxQuitButton.Visible = false;
            });
        }

        protected override bool ProcessCmdKey(ref System.Windows.Forms.Message msg, System.Windows.Forms.Keys keyData) {
            return true; // no, we don't want any keys to close the program...
        }

        private DialogResult passResult;
        private DialogResult failResult;

        public DialogResult Prompt(string prompt, string title, DialogResult passResult, DialogResult failResult) {
            return Prompt(prompt, title, passResult, failResult, null);
        }


        /// <summary>Prompt user and wait for a response; returns the selected result, or the fail result if the wait times out.</summary>
        public DialogResult Prompt(string prompt, string title, DialogResult passResult, DialogResult failResult, Checker<bool> passCheck) {
            this.passResult = passResult;
            this.failResult = failResult;
            this.currentResult = ZendaZa.DialogResult.None;
            string passButtonText = ResultToText(passResult);
            string failButtonText = ResultToText(failResult);
            this.ShowInfo(prompt, title, passButtonText, failButtonText);
            Checker<bool> passCheckInner = new Checker<bool>(WaitForResult);
            if (passCheck != null) {
                passCheckInner = () => WaitForResult(passCheck);
            }

            if (!Thread.Wait(this.Timeout, passCheckInner)) {
                currentResult = failResult;
            }

            DialogResult rtn = currentResult;
            Log.Info(TAG, "User selected " + rtn.ToString());

            if (currentResult != ZendaZa.DialogResult.Quit) {
                currentResult = ZendaZa.DialogResult.None;
            }

            ShowInfo(string.Empty, title, null, null);

            return rtn;
        }

        public void ShowInfo(string prompt, string title, string passButtonText, string failButtonText) {
            this.ControlInvoke(() => {
            this.Text = title;
            uxInsturctionsLabel.Text = prompt;

            if (passButtonText != null && passButtonText.Trim() != string.Empty) {
                uxPassButton.Text = passButtonText;
                uxPassButton.Visible = true;
            } else {
                uxPassButton.Visible = false;
            }

            if (failButtonText != null && failButtonText.Trim() != string.Empty) {
                uxFailButton.Text = failButtonText;
                uxFailButton.Visible = true;
            } else {
                uxFailButton.Visible = false;
            }

            if (!shown) {
                this.Show();
                shown = true;
            }
            });
        }

        public void ShowDevice(string deviceIndex, string model, string serialNumber, System.Drawing.Image deviceImage) {
            this.ControlInvoke(() => {
            this.uxDeviceIndexLabel.Text = deviceIndex;
            this.uxModelLabel.Text = model;
            this.uxSerialNumberLabel.Text = serialNumber;
            this.uxPhoneImageBox.Image = Torlalio.Graphics.ResizeImage(deviceImage, this.uxPhoneImageBox.Size);
            });
        }

        SortedList<string, System.Windows.Forms.PictureBox> currentPictureBoxes = new SortedList<string, System.Windows.Forms.PictureBox>();

        System.Windows.Forms.PictureBox ShowImage(System.Drawing.Image image, System.Windows.Forms.PictureBox targetBox) {
            if (currentPictureBoxes.ContainsKey(targetBox.Name)) {
                var targetTable = currentPictureBoxes[targetBox.Name];
                this.Controls.Remove(targetTable);
                currentPictureBoxes.Remove(targetBox.Name);
            }        

            if (image == null) {
                return null;
            }

            var tableVis = new System.Windows.Forms.PictureBox();
            currentPictureBoxes[targetBox.Name] = tableVis;
            Torlalio.Graphics.CloneControl(targetBox, tableVis);
            this.Controls.Add(tableVis);

            var size = image.Size;
            int height = size.Height;
            int width = size.Width;
            var isAnimatedGif = System.Drawing.Imaging.ImageFormat.Gif.Equals(image.RawFormat);
            System.Drawing.Image clonedImage = null;

            if (isAnimatedGif) {
                clonedImage = (System.Drawing.Image) image.Clone();
            } else {                
                double ratio = (double) size.Width / (double) size.Height;
                height = targetBox.Height;
                width = (int) (ratio * height);
                if (width > targetBox.Width) {
                    width = targetBox.Width;
                }

                System.Drawing.Size targetSize = new System.Drawing.Size(width, height);
              
                clonedImage = Torlalio.Graphics.ResizeImage(image, targetSize);
                tableVis.Width = width;
            }
               
            tableVis.Image = clonedImage;
            tableVis.SizeMode = System.Windows.Forms.PictureBoxSizeMode.CenterImage;
            tableVis.Visible = true;
            return tableVis;
        }

        public void ShowInstructionImage(System.Drawing.Image instructionImage) {
            this.ControlInvoke(() => {
            System.Windows.Forms.PictureBox img = ShowImage(instructionImage, uxVisualInstructionBox);           

            if (img != null) {
                var newLeft = (int) ((uxVisualInstructionBox.Width - img.Width) / 2.0);
                img.Left = newLeft;
            }
            });
        }

        public void ShowAuditImage(System.Drawing.Image auditImage) {
            this.ControlInvoke(() => { var _ = ShowImage(auditImage, uxAuditImageBox); });
        }

        public void ShowAuditPercentage(int percentage) {
            string auditText = Torlalio.Locale.Xlate("Audit");
            string auditPercentage = string.Format("{0}: {1}%", auditText, percentage / 10.0);
            this.ControlInvoke(() => uxAuditLabel.Text = auditPercentage);
        }

        private bool WaitForResult(Checker<bool> passCheck) {
            bool pass = passCheck();
            if (pass && currentResult != ZendaZa.DialogResult.Quit) {
                currentResult = ZendaZa.DialogResult.Pass;
            }

            return WaitForResult();
        }


        private bool WaitForResult() {
            return currentResult != ZendaZa.DialogResult.None;
        }


        private string ResultToText(DialogResult result) {
            switch(result) {
                case ZendaZa.DialogResult.OK:
                    return Torlalio.Locale.Xlate("OK");
                case ZendaZa.DialogResult.Cancel:
                    return Torlalio.Locale.Xlate("CANCEL");
                case ZendaZa.DialogResult.Quit:
                    return Torlalio.Locale.Xlate("QUIT");
                case ZendaZa.DialogResult.Retry:
                    return Torlalio.Locale.Xlate("RETRY");
                case ZendaZa.DialogResult.Yes:
                    return Torlalio.Locale.Xlate("YES");
                case ZendaZa.DialogResult.No:
                    return Torlalio.Locale.Xlate("NO");
                case ZendaZa.DialogResult.Pass:
                    return Torlalio.Locale.Xlate("PASS");
                case ZendaZa.DialogResult.Fail:
                    return Torlalio.Locale.Xlate("FAIL");
                case ZendaZa.DialogResult.None:
                    return null;
            }

            throw new System.NotSupportedException("Result type not supported: " + result.ToString());
        }


        private void uxPassButton_Click(object sender, EventArgs e) {
            if (currentResult != ZendaZa.DialogResult.Quit) {
                currentResult = passResult;
            }
        }


        private void uxFailButton_Click(object sender, EventArgs e) {
            if (currentResult != ZendaZa.DialogResult.Quit) {
                currentResult = failResult;
            }
        }

        private void uxQuitButton_Click(object sender, EventArgs e) {
            currentResult = ZendaZa.DialogResult.Quit;
        }

        private void CitForm_FormClosing(object sender, System.Windows.Forms.FormClosingEventArgs e) {
            currentResult = ZendaZa.DialogResult.Quit;
        }
    }
}
