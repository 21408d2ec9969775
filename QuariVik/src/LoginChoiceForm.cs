/*
 * Collects a user name and password in a modal dialog and reports which of two accept buttons
 * ended it. ShowLogin builds the form, overrides each label given a non-empty argument, runs
 * ShowDialog, then reads Login and DefaultChoice before disposing the form. The button handlers
 * write those two properties and close the form. Enter reaches the default button through
 * AcceptButton, and Escape reaches the cancel handler through CancelButton.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.Windows.Forms;

#endregion

namespace QuariVik
{

	/// <summary>
	/// Modal login dialog with two accept buttons. DefaultChoice tells the caller which button was
	/// pressed.
	/// </summary>
	public class LoginChoiceForm
		: Form
	{

		#region Properties

		private string TAG => GetType().FullName;

		public ZendaZa.Login Login { get; private set; }

		public bool DefaultChoice { get; private set; }

		#endregion

		#region Constructors

		public LoginChoiceForm()
		{
			InitializeComponent();
			Moto.Locale.XlateUx(this);

			Icon = Moto.Graphics.MotoIcon;
			// A title-bar close runs none of the handlers, so these starting values are what
			// ShowLogin returns in that case; Login would otherwise be null.
			Login = ZendaZa.Login.BlankLogin;
			DefaultChoice = true;
			// TopMost keeps the dialog above ordinary windows once it is shown.
			TopMost = true;
			BringToFront();
			Activate();
		}

		#endregion

		#region Class Methods

		/// <summary>
		/// An empty label argument keeps the designer or translated text, and any other value
		/// replaces it. On Cancel, Escape or the title-bar close, the login is BlankLogin and the
		/// bool stays true, so callers should test the login, not the bool.
		/// </summary>
		public static KeyValuePair<ZendaZa.Login, bool> ShowLogin(string title, string prompt, string userNameLabel, string passwordLabel, string defaultChoiceLabel, string alternateChoiceLabel, string cancelLabel)
		{
			using (var form = new LoginChoiceForm())
			{
				if (title != String.Empty) form.Text = title;
				if (prompt != String.Empty) form.uxPromptLabel.Text = prompt;
				if (userNameLabel != String.Empty) form.uxUserNameLabel.Text = userNameLabel;
				if (passwordLabel != String.Empty) form.uxPasswordLabel.Text = passwordLabel;
				if (defaultChoiceLabel != String.Empty) form.uxDefaultChoiceButton.Text = defaultChoiceLabel;
				if (alternateChoiceLabel != String.Empty) form.uxAlternateChoiceButton.Text = alternateChoiceLabel;
				if (cancelLabel != String.Empty) form.uxCancelButton.Text = cancelLabel;
				// The DialogResult from ShowDialog is ignored, so the outcome comes only from
				// Login and DefaultChoice.
				form.ShowDialog();
				// Both values are read after ShowDialog returns and before the using block
				// disposes the form.
				return new KeyValuePair<ZendaZa.Login, bool>(form.Login, form.DefaultChoice);
			}
		}

		#endregion

		#region Utility Methods

		private void ChoiceClick(bool defaultChoice)
		{
			// Both boxes are read as typed, with no trimming or empty check, so two blank fields
			// still build a new Login here.
			Login = new ZendaZa.Login(uxUserNameBox.Text, uxPasswordBox.Text);
			DefaultChoice = defaultChoice;
			// Closing a modal form ends ShowDialog without disposing it, so ShowLogin can still
			// read the results (Mono leaves the owner disabled after a Hide).
			Close();
		}

		#endregion

		#region Events Handlers

		private void uxDefaultChoiceButton_Click(object sender, EventArgs e)
		{
			ChoiceClick(true);
		}

		private void uxAlternateChoiceButton_Click(object sender, EventArgs e)
		{
			ChoiceClick(false);
		}

		private void uxCancelButton_Click(object sender, EventArgs e)
		{
			// Escape reaches this handler through the form's CancelButton, so pressing Escape
			// resets Login the same way a click does.
			Login = ZendaZa.Login.BlankLogin;
			Close();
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
			// base.Dispose also disposes the controls added to Controls in InitializeComponent.
			base.Dispose(disposing);
		}

		private System.ComponentModel.IContainer components;

		private Button uxDefaultChoiceButton;
		private Button uxCancelButton;
		private Label uxPromptLabel;
		private Label uxUserNameLabel;
		private TextBox uxUserNameBox;
		private TextBox uxPasswordBox;
		private Label uxPasswordLabel;
		private Button uxAlternateChoiceButton;

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.uxDefaultChoiceButton = new System.Windows.Forms.Button();
			this.uxCancelButton = new System.Windows.Forms.Button();
			this.uxPromptLabel = new System.Windows.Forms.Label();
			this.uxUserNameLabel = new System.Windows.Forms.Label();
			this.uxUserNameBox = new System.Windows.Forms.TextBox();
			this.uxPasswordBox = new System.Windows.Forms.TextBox();
			this.uxPasswordLabel = new System.Windows.Forms.Label();
			this.uxAlternateChoiceButton = new System.Windows.Forms.Button();
			this.SuspendLayout();
			//
			// uxDefaultChoiceButton
			//
			this.uxDefaultChoiceButton.Location = new System.Drawing.Point(12, 125);
			this.uxDefaultChoiceButton.Name = "uxDefaultChoiceButton";
			this.uxDefaultChoiceButton.Size = new System.Drawing.Size(80, 25);
			this.uxDefaultChoiceButton.TabIndex = 2;
			this.uxDefaultChoiceButton.Text = "Default";
			this.uxDefaultChoiceButton.UseVisualStyleBackColor = true;
			this.uxDefaultChoiceButton.Click += new System.EventHandler(this.uxDefaultChoiceButton_Click);
			//
			// uxCancelButton
			//
			this.uxCancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.uxCancelButton.Location = new System.Drawing.Point(223, 125);
			this.uxCancelButton.Name = "uxCancelButton";
			this.uxCancelButton.Size = new System.Drawing.Size(80, 25);
			this.uxCancelButton.TabIndex = 3;
			this.uxCancelButton.Text = "Cancel";
			this.uxCancelButton.UseVisualStyleBackColor = true;
			this.uxCancelButton.Click += new System.EventHandler(this.uxCancelButton_Click);
			//
			// uxPromptLabel
			//
			this.uxPromptLabel.AutoSize = true;
			this.uxPromptLabel.Location = new System.Drawing.Point(12, 9);
			this.uxPromptLabel.Name = "uxPromptLabel";
			this.uxPromptLabel.Size = new System.Drawing.Size(192, 13);
			this.uxPromptLabel.TabIndex = 2;
			this.uxPromptLabel.Text = "Please enter User Name and Password";
			//
			// uxUserNameLabel
			//
			this.uxUserNameLabel.AutoSize = true;
			this.uxUserNameLabel.Location = new System.Drawing.Point(12, 39);
			this.uxUserNameLabel.Name = "uxUserNameLabel";
			this.uxUserNameLabel.Size = new System.Drawing.Size(66, 13);
			this.uxUserNameLabel.TabIndex = 3;
			this.uxUserNameLabel.Text = "User Name: ";
			//
			// uxUserNameBox
			//
			this.uxUserNameBox.Location = new System.Drawing.Point(84, 36);
			this.uxUserNameBox.Name = "uxUserNameBox";
			this.uxUserNameBox.Size = new System.Drawing.Size(174, 20);
			this.uxUserNameBox.TabIndex = 0;
			//
			// uxPasswordBox
			//
			this.uxPasswordBox.Location = new System.Drawing.Point(84, 76);
			this.uxPasswordBox.Name = "uxPasswordBox";
			this.uxPasswordBox.PasswordChar = '*';
			this.uxPasswordBox.Size = new System.Drawing.Size(173, 20);
			this.uxPasswordBox.TabIndex = 1;
			//
			// uxPasswordLabel
			//
			this.uxPasswordLabel.AutoSize = true;
			this.uxPasswordLabel.Location = new System.Drawing.Point(12, 79);
			this.uxPasswordLabel.Name = "uxPasswordLabel";
			this.uxPasswordLabel.Size = new System.Drawing.Size(56, 13);
			this.uxPasswordLabel.TabIndex = 6;
			this.uxPasswordLabel.Text = "Password:";
			//
			// uxAlternateChoiceButton
			//
			this.uxAlternateChoiceButton.Location = new System.Drawing.Point(98, 125);
			this.uxAlternateChoiceButton.Name = "uxAlternateChoiceButton";
			this.uxAlternateChoiceButton.Size = new System.Drawing.Size(80, 25);
			this.uxAlternateChoiceButton.TabIndex = 7;
			this.uxAlternateChoiceButton.Text = "Alternate";
			this.uxAlternateChoiceButton.UseVisualStyleBackColor = true;
			this.uxAlternateChoiceButton.Click += new System.EventHandler(this.uxAlternateChoiceButton_Click);
			//
			// LoginChoiceForm
			//
			this.AcceptButton = this.uxDefaultChoiceButton;
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.CancelButton = this.uxCancelButton;
			this.ClientSize = new System.Drawing.Size(315, 166);
			this.Controls.Add(this.uxPasswordLabel);
			this.Controls.Add(this.uxPasswordBox);
			this.Controls.Add(this.uxUserNameBox);
			this.Controls.Add(this.uxUserNameLabel);
			this.Controls.Add(this.uxPromptLabel);
			this.Controls.Add(this.uxCancelButton);
			this.Controls.Add(this.uxDefaultChoiceButton);
			this.Controls.Add(this.uxAlternateChoiceButton);
			this.Name = "LoginChoiceForm";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "User Login";
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		#endregion
	}
}
