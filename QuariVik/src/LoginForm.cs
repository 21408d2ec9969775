/*
 * Shows a modal dialog that collects a user name and password and returns them as a Login.
 * ShowLogin creates the form, replaces each label given a non-empty argument, runs ShowDialog, and
 * reads Login before the using block disposes the form. The OK handler builds Login from the two
 * boxes. Enter reaches it through AcceptButton, and Escape reaches the cancel handler through
 * CancelButton.
 */
#region Using Directives

using System;
using System.Windows.Forms;

#endregion

namespace QuariVik
{

	public class LoginForm
		: Form
	{

		#region Properties

		private string TAG => GetType().FullName;

		public ZendaZa.Login Login { get; private set; }

		#endregion

		#region Constructors

		public LoginForm()
		{
			InitializeComponent();
			Moto.Locale.XlateUx(this);

			Icon = Moto.Graphics.MotoIcon;
			// A title-bar close runs no handler, so this starting value is what ShowLogin returns
			// then; Login would otherwise be null.
			Login = ZendaZa.Login.BlankLogin;
			TopMost = true;
			BringToFront();
			Activate();
		}

		#endregion

		#region Class Methods

		/// <summary>
		/// An empty label argument keeps the designer or translated text. The result is BlankLogin
		/// on Cancel, Escape or the title-bar close, because only the OK handler replaces it.
		/// </summary>
		public static ZendaZa.Login ShowLogin(string title, string prompt, string userNameLabel, string passwordLabel, string okLabel, string cancelLabel)
		{
			using (var form = new LoginForm())
			{
				if (title != String.Empty) form.Text = title;
				if (prompt != String.Empty) form.uxPromptLabel.Text = prompt;
				if (userNameLabel != String.Empty) form.uxUserNameLabel.Text = userNameLabel;
				if (passwordLabel != String.Empty) form.uxPasswordLabel.Text = passwordLabel;
				if (okLabel != String.Empty) form.uxOkButton.Text = okLabel;
				if (cancelLabel != String.Empty) form.uxCancelButton.Text = cancelLabel;
				// The DialogResult is ignored, so the caller tells OK from cancel only by the
				// returned Login.
				form.ShowDialog();
				// This is read after ShowDialog returns and before the using block disposes the
				// form.
				return form.Login;
			}
		}

		#endregion

		#region Events Handlers

		private void uxOkButton_Click(object sender, EventArgs e)
		{
			// The box text is taken as typed, with no trimming or empty check, so OK with blank
			// fields still builds a new Login.
			Login = new ZendaZa.Login(uxUserNameBox.Text, uxPasswordBox.Text);
			// Closing ends the modal ShowDialog loop without disposing the form (Mono leaves the
			// owner disabled after a Hide).
			Close();
		}

		private void uxCancelButton_Click(object sender, EventArgs e)
		{
			// Escape reaches this handler through CancelButton, so it resets Login the same way a
			// click does.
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
			base.Dispose(disposing);
		}

		private System.ComponentModel.IContainer components;

		private Button uxOkButton;
		private Button uxCancelButton;
		private Label uxPromptLabel;
		private Label uxUserNameLabel;
		private TextBox uxUserNameBox;
		private TextBox uxPasswordBox;
		private Label uxPasswordLabel;

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.uxOkButton = new System.Windows.Forms.Button();
			this.uxCancelButton = new System.Windows.Forms.Button();
			this.uxPromptLabel = new System.Windows.Forms.Label();
			this.uxUserNameLabel = new System.Windows.Forms.Label();
			this.uxUserNameBox = new System.Windows.Forms.TextBox();
			this.uxPasswordBox = new System.Windows.Forms.TextBox();
			this.uxPasswordLabel = new System.Windows.Forms.Label();
			this.SuspendLayout();
			//
			// uxOkButton
			//
			this.uxOkButton.Location = new System.Drawing.Point(84, 125);
			this.uxOkButton.Name = "uxOkButton";
			this.uxOkButton.Size = new System.Drawing.Size(80, 25);
			this.uxOkButton.TabIndex = 2;
			this.uxOkButton.Text = "OK";
			this.uxOkButton.UseVisualStyleBackColor = true;
			this.uxOkButton.Click += new System.EventHandler(this.uxOkButton_Click);
			//
			// uxCancelButton
			//
			this.uxCancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.uxCancelButton.Location = new System.Drawing.Point(177, 125);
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
			// LoginForm
			//
			this.AcceptButton = this.uxOkButton;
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
			this.Controls.Add(this.uxOkButton);
			this.Name = "LoginForm";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "User Login";
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		#endregion
	}
}
