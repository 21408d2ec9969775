using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;
using ZendaZa;

namespace BelreLio
{
    /// <summary>
    /// The station options: every setting AppOptions' defaults define (not the login state kept in
    /// the same cache) as a name and a value the user may change. OK stores the changed values (in
    /// the type each had) and saves the options; a value that does not convert is refused.
    /// </summary>
    public class OptionsForm : Form
    {
        private readonly DataGridView grid = new DataGridView();
        private readonly Button okButton = new Button();
        private readonly Button cancelButton = new Button();
        private readonly Button portSetupButton = new Button();
        private readonly bool firstSetup;
        private readonly ICache defaults = AppOptions.DefaultOptions;

        public OptionsForm(bool firstSetup)
        {
            this.firstSetup = firstSetup;
            Text = Moto.Locale.Xlate(firstSetup ? "Station Setup" : "Options");
            Icon = Moto.Graphics.MotoIcon;
            Size = new Size(640, 480);
            StartPosition = FormStartPosition.CenterParent;

            grid.Dock = DockStyle.Top;
            grid.Height = 390;
            grid.AllowUserToAddRows = false;
            grid.AllowUserToDeleteRows = false;
            grid.RowHeadersVisible = false;
            grid.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill;
            grid.Columns.Add("Name", Moto.Locale.Xlate("Name"));
            grid.Columns.Add("Value", Moto.Locale.Xlate("Value"));
            grid.Columns[0].ReadOnly = true;
            foreach (var pair in defaults.Table)
            {
                grid.Rows.Add(pair.Key, ToText(Moto.AppOptions.Cache.Read(pair.Key, pair.Value)));
            }

            portSetupButton.Text = Moto.Locale.Xlate("Port Setup");
            portSetupButton.Location = new Point(10, 400);
            portSetupButton.Width = 120;
            portSetupButton.Click += (s, e) => PortUtil.ShowPortSetup(MainForm.PortCount);
            okButton.Text = Moto.Locale.Xlate("OK");
            okButton.Location = new Point(440, 400);
            okButton.Click += (s, e) => { if (Store()) DialogResult = System.Windows.Forms.DialogResult.OK; };
            cancelButton.Text = Moto.Locale.Xlate("Cancel");
            cancelButton.Location = new Point(530, 400);
            cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            AcceptButton = okButton;
            CancelButton = cancelButton;
            Controls.AddRange(new Control[] { grid, portSetupButton, okButton, cancelButton });
        }

        public static void ShowOptions()
        {
            ShowOptions(false);
        }

        /// <summary>
        /// firstSetup: the station is being set up; OK also marks the setup finished.
        /// </summary>
        public static void ShowOptions(bool firstSetup)
        {
            using (var form = new OptionsForm(firstSetup))
            {
                form.ShowDialog();
            }
        }

        private bool Store()
        {
            ICache cache = Moto.AppOptions.Cache;
            var changed = new SortedList<string, object>();
            foreach (DataGridViewRow row in grid.Rows)
            {
                string name = (string)row.Cells[0].Value;
                string text = Convert.ToString(row.Cells[1].Value) ?? string.Empty;
                object old = cache.Read(name, defaults.Table[name]);
                if (text != ToText(old))
                {
                    try
                    {
                        changed[name] = old == null || old is string ? text : System.Convert.ChangeType(text, old.GetType(), CultureInfo.InvariantCulture);
                    }
                    catch (Exception e) when (e is FormatException || e is OverflowException)
                    {
                        Moto.User.Ok(string.Format(Moto.Locale.Xlate("{0}: \"{1}\" is not a {2} value."), name, text, old.GetType().Name), Text);
                        return false;
                    }
                }
            }
            foreach (var pair in changed)
            {
                cache.Store(pair.Key, pair.Value);
            }
            if (firstSetup)
            {
                cache.Store("StationFinishedSetup", true);
                cache.Store("StationAssignedPorts", PortUtil.PortsSet());
            }
            Moto.AppOptions.Save();
            return true;
        }

        private static string ToText(object value)
        {
            return System.Convert.ToString(value, CultureInfo.InvariantCulture) ?? string.Empty;
        }
    }
}
