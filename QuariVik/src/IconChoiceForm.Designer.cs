namespace QuariVik {
    partial class IconChoiceForm {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing) {
            if (disposing && (components != null)) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent() {
            this.uxPromptLabel = new System.Windows.Forms.Label();
            this.uxCancelButton = new System.Windows.Forms.Button();
            this.uxOkButton = new System.Windows.Forms.Button();
            this.uxChoicesPanel = new System.Windows.Forms.Panel();
            this.uxIconCheck = new System.Windows.Forms.CheckBox();
            this.uxIconLabel = new System.Windows.Forms.Label();
            this.uxChoicesPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // uxPromptLabel
            // 
            this.uxPromptLabel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right));
            this.uxPromptLabel.Location = new System.Drawing.Point(12, 9);
            this.uxPromptLabel.Name = "uxPromptLabel";
            this.uxPromptLabel.Size = new System.Drawing.Size(693, 30);
            this.uxPromptLabel.TabIndex = 9;
            this.uxPromptLabel.Text = "Please select a choice";
            this.uxPromptLabel.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            // 
            // uxCancelButton
            // 
            this.uxCancelButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.uxCancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.uxCancelButton.Location = new System.Drawing.Point(625, 171);
            this.uxCancelButton.Name = "uxCancelButton";
            this.uxCancelButton.Size = new System.Drawing.Size(80, 25);
            this.uxCancelButton.TabIndex = 11;
            this.uxCancelButton.Text = "Cancel";
            this.uxCancelButton.UseVisualStyleBackColor = true;
            this.uxCancelButton.Click += new System.EventHandler(this.uxCancelButton_Click);
            // 
            // uxOkButton
            // 
            this.uxOkButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.uxOkButton.Location = new System.Drawing.Point(532, 171);
            this.uxOkButton.Name = "uxOkButton";
            this.uxOkButton.Size = new System.Drawing.Size(80, 25);
            this.uxOkButton.TabIndex = 10;
            this.uxOkButton.Text = "OK";
            this.uxOkButton.UseVisualStyleBackColor = true;
            this.uxOkButton.Click += new System.EventHandler(this.uxOkButton_Click);
            // 
            // uxChoicesPanel
            // 
            this.uxChoicesPanel.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.uxChoicesPanel.Controls.Add(this.uxIconLabel);
            this.uxChoicesPanel.Controls.Add(this.uxIconCheck);
            this.uxChoicesPanel.Location = new System.Drawing.Point(12, 42);
            this.uxChoicesPanel.Name = "uxChoicesPanel";
            this.uxChoicesPanel.Size = new System.Drawing.Size(693, 110);
            this.uxChoicesPanel.TabIndex = 12;
            // 
            // uxIconCheck
            // 
            this.uxIconCheck.Appearance = System.Windows.Forms.Appearance.Button;
            this.uxIconCheck.Location = new System.Drawing.Point(31, 8);
            this.uxIconCheck.Name = "uxIconCheck";
            this.uxIconCheck.Size = new System.Drawing.Size(64, 64);
            this.uxIconCheck.TabIndex = 2;
            this.uxIconCheck.UseVisualStyleBackColor = true;
            this.uxIconCheck.Visible = false;
            // 
            // uxIconLabel
            // 
            this.uxIconLabel.Location = new System.Drawing.Point(13, 75);
            this.uxIconLabel.Name = "uxIconLabel";
            this.uxIconLabel.Size = new System.Drawing.Size(100, 32);
            this.uxIconLabel.TabIndex = 3;
            this.uxIconLabel.Text = "Icon Description";
            this.uxIconLabel.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.uxIconLabel.Visible = false;
            // 
            // IconChoiceForm
            // 
            this.AcceptButton = this.uxOkButton;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.uxCancelButton;
            this.ClientSize = new System.Drawing.Size(717, 208);
            this.Controls.Add(this.uxChoicesPanel);
            this.Controls.Add(this.uxPromptLabel);
            this.Controls.Add(this.uxCancelButton);
            this.Controls.Add(this.uxOkButton);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.Name = "IconChoiceForm";
            this.Text = "User Selection";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.MultiCheckForm_FormClosing);
            this.uxChoicesPanel.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion
        private System.Windows.Forms.Label uxPromptLabel;
        private System.Windows.Forms.Button uxCancelButton;
        private System.Windows.Forms.Button uxOkButton;
        private System.Windows.Forms.Panel uxChoicesPanel;
        private System.Windows.Forms.CheckBox uxIconCheck;
        private System.Windows.Forms.Label uxIconLabel;
    }
}
