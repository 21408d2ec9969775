/*
 * Shows a modal dialog that checks every 500 ms, through a WinForms timer, whether exactly one
 * phone is connected. The user can pass a typed port number for that phone to the device manager.
 * A column of per-port labels, cloned from a hidden template label, marks which ports were
 * assigned while the dialog was open. Clear deletes every value under the registry keys in
 * keyNames and resets all labels. Assign and Clear both set restartRequired, which ShowPortSetup
 * returns after the dialog closes. The timer is stopped and unhooked in Dispose.
 */
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace BelreLio
{
    /// <summary>
    /// Modal dialog that assigns a port number to the single connected phone and tracks whether any
    /// change needs a restart.
    /// </summary>
    public class PortUtil : Form
    {
        /// <summary>
        /// Created and started last in the constructor, and disposed separately in Dispose because
        /// it is not added to components.
        /// </summary>
        private Timer deviceCheck;
        private ZendaZa.IDeviceManager deviceManager;
        /// <summary>
        /// Written only by UpdateDevice on each tick and read by AssignPort, so its value is as
        /// fresh as the last tick.
        /// </summary>
        private ZendaZa.IDevice device;
        /// <summary>
        /// Both constructors reach PortUtil(int), which overwrites this initializer, so the value
        /// in use is always the constructor argument.
        /// </summary>
        private int maxPortCount = 64;
        /// <summary>
        /// Never reset to false, so one Assign or Clear press anywhere in the session makes
        /// ShowPortSetup return true.
        /// </summary>
        private bool restartRequired;
        /// <summary>
        /// Keyed by port number 1..maxPortCount, and ShowStatus uses ContainsKey on it as its range
        /// check.
        /// </summary>
        private SortedList<int, Label> portAssignedLabels = new SortedList<int, Label>();
        /// <summary>
        /// Both keys live under HKEY_LOCAL_MACHINE; ClearPorts and PortsSet walk them in list
        /// order.
        /// </summary>
        private static List<string> keyNames = new List<string>(new string[] {"Software\\Pritatro\\NexTest\\CUsbCSequencer", "Software\\Pritatro\\NexTest\\CUsbCSequencer20"});

        private IContainer components;
        private TextBox uxDeviceDetailsBox;
        private Button uxDoneButton;
        private TextBox uxPortNumberBox;
        private Label uxPortNumberLabel;
        private Button uxAssignButton;
        private Label uxPortAssignedLabel;
        private Button uxClearButton;
        private CheckBox uxAllowFastbootBox;

        /// <summary>
        /// Log tag taken from the runtime type, so a subclass would log under its own name.
        /// </summary>
        private string TAG
        {
            get {
                return GetType().FullName;
            }
        }

        /// <summary>
        /// With 0 no port labels are built, and every port number then fails the range check in
        /// AssignPort.
        /// </summary>
        private PortUtil() :
            this(0)
        {
        }

        /// <summary>
        /// Order matters: the template label exists only after InitializeComponent, and
        /// ShowPortLabels reads maxPortCount, so the field must be set first. The timer starts
        /// last, so the Assign button, disabled by the designer, stays disabled until the first
        /// tick about 500 ms later.
        /// </summary>
        public PortUtil(int maxPortCount)
        {
            InitializeComponent();
            Moto.Locale.XlateUx(this);
            this.maxPortCount = maxPortCount;
            Icon = Moto.Graphics.MotoIcon;
            deviceManager = Moto.DeviceManager;
            deviceManager.Listen();
            ShowPortLabels();
            deviceCheck = new Timer();
            deviceCheck.Interval = 500;
            deviceCheck.Tick += DeviceCheck_Tick;
            deviceCheck.Start();
        }

        /// <summary>
        /// ShowDialog blocks until the form closes, so the flag read here reflects every Assign and
        /// Clear press.
        /// </summary>
        public static bool ShowPortSetup(int maxPortCount)
        {
            // restartRequired is read inside the using block, before the form is disposed.
            using (PortUtil form = new PortUtil(maxPortCount))
            {
                form.ShowDialog();
                return form.restartRequired;
            }
        }

        /// <summary>
        /// Builds one status label per port 1..maxPortCount by cloning the designer template label.
        /// </summary>
        private void ShowPortLabels()
        {
            Label origLabel = uxPortAssignedLabel;
            int portLabelBuffer = 5;
            // Holds an offset from the template's Top, not an absolute coordinate; it grows by 20
            // for each label.
            int lastLabelBottom = 0;
            foreach (int index in Enumerable.Range(1, maxPortCount))
            {
                Label label = new Label();
                Moto.Graphics.CloneControl(origLabel, label);
                // Stacks labels at a 20 px pitch (15 px height + 5 px gap), e.g. port 1 at 134,
                // port 2 at 154, port 3 at 174.
                label.Top = origLabel.Top + lastLabelBottom;
                lastLabelBottom += origLabel.Height + portLabelBuffer;
                Controls.Add(label);
                portAssignedLabels[index] = label;
                // Every new label starts in the disabled "unchanged" state.
                ShowStatus(false, index);
            }
        }

        private void ShowStatus(bool assigned, int portNumber)
        {
            // Numbers outside 1..maxPortCount have no label and are only logged.
            if (!portAssignedLabels.ContainsKey(portNumber))
            {
                Moto.Log.Warning(TAG, "Could not find label for port " + portNumber);
                return;
            }

            Label label = portAssignedLabels[portNumber];
            string status = Moto.Locale.Xlate("unchanged");
            // A disabled label shows the "unchanged" state; only assigned ports are enabled.
            label.Enabled = false;
            if (assigned)
            {
                status = Moto.Locale.Xlate("assigned");
                label.Enabled = true;
            }
            // With the untranslated format, port 3 assigned reads "Port 3 assigned".
            string fmt = Moto.Locale.Xlate("Port {0} {1}");
            label.Text = string.Format(fmt, portNumber, status);
        }

        private void AssignPort()
        {
            // Set before validation, so any Assign press reports a restart, even one rejected
            // below.
            restartRequired = true;
            string portNumberString = uxPortNumberBox.Text;
            int portNumber = -1;
            string msg = null;
            // int.TryParse with default styles accepts surrounding spaces and a sign, so " 7"
            // gives 7, while "" or "7a" reach this error.
            if (!int.TryParse(portNumberString, out portNumber))
            {
                string msgFmt = Moto.Locale.Xlate("Could not parse port number '{0}'");
                string title = Moto.Locale.Xlate("Port Number Error");
                Moto.User.Ok(string.Format(msgFmt, portNumberString), title);
                return;
            }
            // Range matches the labels built in ShowPortLabels, so ShowStatus below always finds
            // one.
            if (portNumber < 1 || portNumber > maxPortCount)
            {
                string msgFmt = Moto.Locale.Xlate("Port number must be between 1 and ");
                string title = Moto.Locale.Xlate("Port Number Out Of Range");
                // The bound is appended before formatting, so with 64 ports the text is "Port
                // number must be between 1 and 64".
                Moto.User.Ok(string.Format(msgFmt + maxPortCount), title);
                return;
            }

            // UpdateDevice leaves device null unless exactly one phone is connected.
            if (device == null)
            {
                string errmsg = Moto.Locale.Xlate("Could not find device to assign port");
                string title = Moto.Locale.Xlate("Device Not Found");
                Moto.User.Ok(errmsg, title);
                return;
            }
            // Exceptions from here propagate to uxAssignButton_Click, which shows them; the label
            // update below is then skipped.
            deviceManager.AssignPortNumber(device, portNumber);
            msg = Moto.Locale.Xlate("Assigned");
            // Stays "Assigned" until UpdateDevice finds the button disabled and resets its text.
            uxAssignButton.Text = msg;
            ShowStatus(true, portNumber);
        }

        private void ClearPorts()
        {
            // Clearing always marks a restart, even when neither key exists.
            restartRequired = true;
            foreach (string keyName in keyNames)
            {
                // Opened writable; a missing key returns null and is skipped. Only values are
                // deleted; subkeys stay.
                using (RegistryKey rootKey = Registry.LocalMachine.OpenSubKey(keyName, true))
                {
                    if (rootKey != null)
                    {
                        foreach (string valueName in rootKey.GetValueNames())
                        {
                            rootKey.DeleteValue(valueName);
                        }
                    }
                }
            }
            // Every label is reset, not only those assigned in this session.
            foreach (int index in Enumerable.Range(1, maxPortCount))
            {
                ShowStatus(false, index);
            }
        }

        /// <summary>
        /// True if either key holds at least one value; opened read-only.
        /// </summary>
        public static bool PortsSet()
        {
            foreach (string keyName in keyNames)
            {
                using (RegistryKey rootKey = Registry.LocalMachine.OpenSubKey(keyName, false))
                {
                    // A key that exists but holds only subkeys counts as not set.
                    if (rootKey != null && rootKey.GetValueNames().Count() > 0)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        private void UpdateDevice()
        {
            List<ZendaZa.IDevice> devices = new List<ZendaZa.IDevice>();

            // Copying into a SortedList makes iteration follow the key order.
            foreach (ZendaZa.IDevice device in new SortedList<int, ZendaZa.IDevice>(deviceManager.Devices).Values)
            {
                if (!device.Disconnected)
                { 
                    devices.Add(device);
                }
            }

            if (uxAllowFastbootBox.Checked)
            {
                // Ignored devices count only when fastboot is allowed, and then count toward the
                // one-device rule too.
                foreach (ZendaZa.IDevice device in new SortedList<int, ZendaZa.IDevice>(deviceManager.IgnoredDevices).Values)
                {
                    if (!device.Disconnected)
                        devices.Add(device);
                }
            }

            // Clearing device on both early returns keeps AssignPort from using a phone seen on an
            // earlier tick.
            if (devices.Count < 1)
            {
                string msg = Moto.Locale.Xlate("No devices connected");
                uxDeviceDetailsBox.Text = msg;
                device = null;
                uxAssignButton.Enabled = false;
                return;
            }
            // For example, one phone plus one connected ignored device, with fastboot allowed,
            // gives a count of 2 and lands here.
            if (devices.Count > 1)
            {
                string msg = Moto.Locale.Xlate("Multiple devices connected, remove all but one device");
                uxDeviceDetailsBox.Text = msg;
                device = null;
                uxAssignButton.Enabled = false;
                return;
            }
            // A phone swap between ticks leaves the button enabled and "Assigned", since only a
            // disabled button gets its text reset.
            device = devices[0];
            uxDeviceDetailsBox.Text = device.ToString();
            // "Assigned" is reset to "Assign" only when the button was disabled, so it stays while
            // the same phone remains connected.
            if (!uxAssignButton.Enabled)
            {
                string msg = Moto.Locale.Xlate("Assign");
                uxAssignButton.Text = msg;
            }
            uxAssignButton.Enabled = true;
        }

        /// <summary>
        /// Runs every 500 ms; exceptions are logged and swallowed so polling continues.
        /// </summary>
        private void DeviceCheck_Tick(object sender, EventArgs e)
        {
            try
            {
                UpdateDevice();
            }
            catch (Exception exc)
            {
                Moto.Log.Error(TAG, "Error during device update tick: " + exc.Message);
                Moto.Log.Verbose(TAG, exc.ToString());
            }
        }

        private void uxAssignButton_Click(object sender, EventArgs e)
        {
            try
            {
                // restartRequired is already true when AssignPort throws, so failed assignments
                // still report a restart.
                AssignPort();
            }
            catch (Exception exc)
            {
                string message = "Error during port assignment: " + exc.Message;
                Moto.Log.Error(TAG, message);
                Moto.Log.Verbose(TAG, exc.ToString());
                string msg = Moto.Locale.Xlate("Error during port assignment: ");
                string title = Moto.Locale.Xlate("Port Setup Error");
                Moto.User.Ok(msg + exc.Message, title);
            }
        }

        private void uxDoneButton_Click(object sender, EventArgs e)
        {
            // Closing a modal form ends ShowDialog (Mono leaves the owner disabled after a Hide).
            Close();
        }

        private void uxClearButton_Click(object sender, EventArgs e)
        {
            ClearPorts();
        }

        /// <summary>
        /// Stopping and unhooking the timer before base.Dispose keeps a late tick from touching
        /// controls that are already disposed.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            if (disposing && deviceCheck != null)
            {
                deviceCheck.Stop();
                deviceCheck.Tick -= DeviceCheck_Tick;
                deviceCheck.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Lays out the fixed controls; the hidden port label at (426, 134), 15 px tall, is the
        /// template ShowPortLabels copies, and Done is the AcceptButton, so Enter closes the
        /// dialog.
        /// </summary>
        private void InitializeComponent()
        {
            uxDeviceDetailsBox = new TextBox();
            uxDoneButton = new Button();
            uxPortNumberBox = new TextBox();
            uxPortNumberLabel = new Label();
            uxAssignButton = new Button();
            uxPortAssignedLabel = new Label();
            uxClearButton = new Button();
            uxAllowFastbootBox = new CheckBox();
            SuspendLayout();

            uxDeviceDetailsBox.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            uxDeviceDetailsBox.Location = new Point(5, 12);
            uxDeviceDetailsBox.Multiline = true;
            uxDeviceDetailsBox.Name = "uxDeviceDetailsBox";
            uxDeviceDetailsBox.Size = new Size(415, 332);
            uxDeviceDetailsBox.TabIndex = 0;

            uxDoneButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            uxDoneButton.Location = new Point(439, 319);
            uxDoneButton.Name = "uxDoneButton";
            uxDoneButton.Size = new Size(80, 25);
            uxDoneButton.TabIndex = 3;
            uxDoneButton.Text = "Done";
            uxDoneButton.UseVisualStyleBackColor = true;
            uxDoneButton.Click += uxDoneButton_Click;

            uxPortNumberBox.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            uxPortNumberBox.Location = new Point(466, 31);
            uxPortNumberBox.Name = "uxPortNumberBox";
            uxPortNumberBox.Size = new Size(26, 20);
            uxPortNumberBox.TabIndex = 4;

            uxPortNumberLabel.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            uxPortNumberLabel.Location = new Point(439, 15);
            uxPortNumberLabel.Name = "uxPortNumberLabel";
            uxPortNumberLabel.Size = new Size(80, 13);
            uxPortNumberLabel.TabIndex = 5;
            uxPortNumberLabel.Text = "Port Number";
            uxPortNumberLabel.TextAlign = ContentAlignment.TopCenter;

            uxAssignButton.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            uxAssignButton.Enabled = false;
            uxAssignButton.Location = new Point(439, 57);
            uxAssignButton.Name = "uxAssignButton";
            uxAssignButton.Size = new Size(80, 25);
            uxAssignButton.TabIndex = 6;
            uxAssignButton.Text = "Assign";
            uxAssignButton.UseVisualStyleBackColor = true;
            uxAssignButton.Click += uxAssignButton_Click;

            uxPortAssignedLabel.Location = new Point(426, 134);
            uxPortAssignedLabel.Name = "uxPortAssignedLabel";
            uxPortAssignedLabel.Size = new Size(107, 15);
            uxPortAssignedLabel.TabIndex = 7;
            uxPortAssignedLabel.Text = "Port XX assigned";
            uxPortAssignedLabel.TextAlign = ContentAlignment.TopCenter;
            uxPortAssignedLabel.Visible = false;

            uxClearButton.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            uxClearButton.Location = new Point(439, 93);
            uxClearButton.Name = "uxClearButton";
            uxClearButton.Size = new Size(80, 25);
            uxClearButton.TabIndex = 8;
            uxClearButton.Text = "Clear";
            uxClearButton.UseVisualStyleBackColor = true;
            uxClearButton.Click += uxClearButton_Click;

            uxAllowFastbootBox.AutoSize = true;
            uxAllowFastbootBox.Location = new Point(429, 296);
            uxAllowFastbootBox.Name = "uxAllowFastbootBox";
            uxAllowFastbootBox.Size = new Size(95, 17);
            uxAllowFastbootBox.TabIndex = 9;
            uxAllowFastbootBox.Text = "Allow Fastboot";
            uxAllowFastbootBox.UseVisualStyleBackColor = true;

            AcceptButton = uxDoneButton;
            AutoScaleDimensions = new SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            ClientSize = new Size(531, 356);
            Controls.Add(uxAllowFastbootBox);
            Controls.Add(uxClearButton);
            Controls.Add(uxPortAssignedLabel);
            Controls.Add(uxAssignButton);
            Controls.Add(uxPortNumberLabel);
            Controls.Add(uxPortNumberBox);
            Controls.Add(uxDoneButton);
            Controls.Add(uxDeviceDetailsBox);
            Name = "PortUtil";
            Text = "Port Setup";
            ResumeLayout(false);
            PerformLayout();
        }
    }
}
