/*
 * Shows a log file as text, filtered by a maximum level and a substring. The constructor fills the
 * level list, points the path box at memory.log in the common storage folder and loads that file.
 * Reload reads whatever path is in the box again. The level and filter controls only update
 * fields, which PrintLog applies on the next reload.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.Text;
using System.Windows.Forms;

#endregion

namespace QuariVik
{

	public class LogViewForm
		: Form
	{

		#region Fields

		private string logPath;
		/// <summary>
		/// Parsed entries from the last file read successfully; left unchanged when the path is not
		/// found.
		/// </summary>
		private List<Logger.LogEntry> entries = new List<Logger.LogEntry>();
		/// <summary>
		/// Empty by default, which matches every entry because any string contains the empty
		/// string.
		/// </summary>
		private string filter = String.Empty;
		private ZendaZa.LogLevel maxLevel = ZendaZa.LogLevel.Debug;

		#endregion

		#region Properties

		private string TAG => GetType().FullName;

		#endregion

		#region Constructors

		public LogViewForm()
		{
			InitializeComponent();
			Moto.Locale.XlateUx(this);

			Icon = Moto.Graphics.MotoIcon;
			Moto.Log.OutputMemoryLog();
			uxLogPathBox.Text = Moto.File.PathJoin(Moto.File.CommonStorageDir, "memory.log");
			uxFilterBox.Text = String.Empty;

			var levels = Moto.Convert.EnumToValues<ZendaZa.LogLevel>();
			// Sorting by enum value lists the levels in the same order that PrintLog's comparison
			// uses.
			levels.Sort();

			foreach (var lvl in levels) uxLogLevelBox.Items.Add(lvl);

			// Setting this fires SelectedIndexChanged, which writes the same level back into
			// maxLevel.
			uxLogLevelBox.SelectedItem = maxLevel;
			ReloadLog();
		}

		#endregion

		#region Utility Methods

		private void ReloadLog()
		{
			uxLogBox.Text = String.Empty;
			// The path is read from the box on every reload, so an edited or browsed path takes
			// effect here.
			logPath = uxLogPathBox.Text;

			if (!Moto.File.Exists(logPath))
			{
				Moto.User.Ok("Could not read debug log: " + logPath, "Log Not Found");
				return;
			}

			var logText = Moto.File.ReadText(logPath);
			entries = Logger.LogEntry.ParseAll(logText);
			uxLogBox.Text = PrintLog();
		}

		private string PrintLog()
		{
			var sb = new StringBuilder();

			foreach (var entry in entries)
			{
				// Keeps entries whose level value is at or below maxLevel and drops those with
				// higher values.
				if (entry.Level > maxLevel) continue;

				var entryStr = entry.ToString();
				// Case-sensitive ordinal match against the whole formatted entry text.
				if (!entryStr.Contains(filter)) continue;

				sb.AppendLine(entryStr);
			}

			return sb.ToString();
		}

		#endregion

		#region Event Handlers

		private void uxBrowseButton_Click(object sender, EventArgs e)
		{
			// The chosen path only replaces the text; nothing is read until Reload is pressed.
			uxLogPathBox.Text = Moto.User.ShowFileDialog("Log Path", "Log files (*.log)|*.log");
		}

		private void uxReloadButton_Click(object sender, EventArgs e)
		{
			ReloadLog();
		}

		private void uxLogLevelBox_SelectedIndexChanged(object sender, EventArgs e)
		{
			// Stored only; the displayed text changes on the next ReloadLog.
			maxLevel = (ZendaZa.LogLevel)uxLogLevelBox.SelectedItem;
		}

		private void uxFilterBox_TextChanged(object sender, EventArgs e)
		{
			filter = uxFilterBox.Text;
		}

		#endregion

		#region Windows Form Designer

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private System.ComponentModel.IContainer components;

		private TextBox uxLogBox;
		private Button uxBrowseButton;
		private TextBox uxLogPathBox;
		private Button uxReloadButton;
		private ComboBox uxLogLevelBox;
		private Label uxLogLevelLabel;
		private Label uxFilterLabel;
		private TextBox uxFilterBox;

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.uxLogBox = new System.Windows.Forms.TextBox();
			this.uxBrowseButton = new System.Windows.Forms.Button();
			this.uxLogPathBox = new System.Windows.Forms.TextBox();
			this.uxReloadButton = new System.Windows.Forms.Button();
			this.uxLogLevelBox = new System.Windows.Forms.ComboBox();
			this.uxLogLevelLabel = new System.Windows.Forms.Label();
			this.uxFilterLabel = new System.Windows.Forms.Label();
			this.uxFilterBox = new System.Windows.Forms.TextBox();
			this.SuspendLayout();
			//
			// uxLogBox
			//
			this.uxLogBox.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
								| System.Windows.Forms.AnchorStyles.Left)
								| System.Windows.Forms.AnchorStyles.Right)));
			this.uxLogBox.Location = new System.Drawing.Point(12, 83);
			this.uxLogBox.Multiline = true;
			this.uxLogBox.Name = "uxLogBox";
			this.uxLogBox.ScrollBars = System.Windows.Forms.ScrollBars.Both;
			this.uxLogBox.Size = new System.Drawing.Size(574, 278);
			this.uxLogBox.TabIndex = 0;
			this.uxLogBox.WordWrap = false;
			//
			// uxBrowseButton
			//
			this.uxBrowseButton.Location = new System.Drawing.Point(12, 12);
			this.uxBrowseButton.Name = "uxBrowseButton";
			this.uxBrowseButton.Size = new System.Drawing.Size(61, 21);
			this.uxBrowseButton.TabIndex = 1;
			this.uxBrowseButton.Text = "Browse";
			this.uxBrowseButton.UseVisualStyleBackColor = true;
			this.uxBrowseButton.Click += new System.EventHandler(this.uxBrowseButton_Click);
			//
			// uxLogPathBox
			//
			this.uxLogPathBox.Location = new System.Drawing.Point(79, 13);
			this.uxLogPathBox.Name = "uxLogPathBox";
			this.uxLogPathBox.Size = new System.Drawing.Size(440, 20);
			this.uxLogPathBox.TabIndex = 2;
			//
			// uxReloadButton
			//
			this.uxReloadButton.Location = new System.Drawing.Point(525, 13);
			this.uxReloadButton.Name = "uxReloadButton";
			this.uxReloadButton.Size = new System.Drawing.Size(61, 21);
			this.uxReloadButton.TabIndex = 3;
			this.uxReloadButton.Text = "Reload";
			this.uxReloadButton.UseVisualStyleBackColor = true;
			this.uxReloadButton.Click += new System.EventHandler(this.uxReloadButton_Click);
			//
			// uxLogLevelBox
			//
			this.uxLogLevelBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.uxLogLevelBox.FormattingEnabled = true;
			this.uxLogLevelBox.Location = new System.Drawing.Point(79, 42);
			this.uxLogLevelBox.Name = "uxLogLevelBox";
			this.uxLogLevelBox.Size = new System.Drawing.Size(121, 21);
			this.uxLogLevelBox.TabIndex = 4;
			this.uxLogLevelBox.SelectedIndexChanged += new System.EventHandler(this.uxLogLevelBox_SelectedIndexChanged);
			//
			// uxLogLevelLabel
			//
			this.uxLogLevelLabel.AutoSize = true;
			this.uxLogLevelLabel.Location = new System.Drawing.Point(12, 45);
			this.uxLogLevelLabel.Name = "uxLogLevelLabel";
			this.uxLogLevelLabel.Size = new System.Drawing.Size(54, 13);
			this.uxLogLevelLabel.TabIndex = 5;
			this.uxLogLevelLabel.Text = "Log Level";
			//
			// uxFilterLabel
			//
			this.uxFilterLabel.AutoSize = true;
			this.uxFilterLabel.Location = new System.Drawing.Point(218, 45);
			this.uxFilterLabel.Name = "uxFilterLabel";
			this.uxFilterLabel.Size = new System.Drawing.Size(29, 13);
			this.uxFilterLabel.TabIndex = 6;
			this.uxFilterLabel.Text = "Filter";
			//
			// uxFilterBox
			//
			this.uxFilterBox.Location = new System.Drawing.Point(253, 42);
			this.uxFilterBox.Name = "uxFilterBox";
			this.uxFilterBox.Size = new System.Drawing.Size(266, 20);
			this.uxFilterBox.TabIndex = 7;
			this.uxFilterBox.TextChanged += new System.EventHandler(this.uxFilterBox_TextChanged);
			//
			// LogViewForm
			//
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(598, 373);
			this.Controls.Add(this.uxFilterBox);
			this.Controls.Add(this.uxFilterLabel);
			this.Controls.Add(this.uxLogLevelLabel);
			this.Controls.Add(this.uxLogLevelBox);
			this.Controls.Add(this.uxReloadButton);
			this.Controls.Add(this.uxLogPathBox);
			this.Controls.Add(this.uxBrowseButton);
			this.Controls.Add(this.uxLogBox);
			this.Name = "LogViewForm";
			this.Text = "Log Viewer";
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		#endregion
	}
}
