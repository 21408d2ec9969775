namespace RendaVio
{
    public partial class ModelSelectForm
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">Designer should be true, finalizer should be false</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.uxModelLabel = new System.Windows.Forms.Label();
            this.uxModelBox = new System.Windows.Forms.ComboBox();
            this.uxCarrierLabel = new System.Windows.Forms.Label();
            this.uxCarrierBox = new System.Windows.Forms.ComboBox();
            this.uxCancelButton = new System.Windows.Forms.Button();
            this.uxOkButton = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // uxModelLabel
            // 
            this.uxModelLabel.Location = new System.Drawing.Point(182, 22);
            this.uxModelLabel.Name = "uxModelLabel";
            this.uxModelLabel.Size = new System.Drawing.Size(258, 15);
            this.uxModelLabel.TabIndex = 10;
            this.uxModelLabel.Text = "Model";
            this.uxModelLabel.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            // 
            // uxModelBox
            // 
            this.uxModelBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.uxModelBox.FormattingEnabled = true;
            this.uxModelBox.Location = new System.Drawing.Point(182, 43);
            this.uxModelBox.Name = "uxModelBox";
            this.uxModelBox.Size = new System.Drawing.Size(258, 21);
            this.uxModelBox.TabIndex = 9;
            // 
            // uxCarrierLabel
            // 
            this.uxCarrierLabel.Location = new System.Drawing.Point(18, 22);
            this.uxCarrierLabel.Name = "uxCarrierLabel";
            this.uxCarrierLabel.Size = new System.Drawing.Size(145, 15);
            this.uxCarrierLabel.TabIndex = 8;
            this.uxCarrierLabel.Text = "Carrier";
            this.uxCarrierLabel.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            // 
            // uxCarrierBox
            // 
            this.uxCarrierBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.uxCarrierBox.FormattingEnabled = true;
            this.uxCarrierBox.Location = new System.Drawing.Point(21, 43);
            this.uxCarrierBox.Name = "uxCarrierBox";
            this.uxCarrierBox.Size = new System.Drawing.Size(142, 21);
            this.uxCarrierBox.TabIndex = 7;
            this.uxCarrierBox.SelectedIndexChanged += new System.EventHandler(this.uxCarrierBox_SelectedIndexChanged);
            // 
            // uxCancelButton
            // 
            this.uxCancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.uxCancelButton.Location = new System.Drawing.Point(360, 86);
            this.uxCancelButton.Name = "uxCancelButton";
            this.uxCancelButton.Size = new System.Drawing.Size(80, 25);
            this.uxCancelButton.TabIndex = 12;
            this.uxCancelButton.Text = "Cancel";
            this.uxCancelButton.UseVisualStyleBackColor = true;
            this.uxCancelButton.Click += new System.EventHandler(this.uxCancelButton_Click);
            // 
            // uxOkButton
            // 
            this.uxOkButton.Location = new System.Drawing.Point(267, 86);
            this.uxOkButton.Name = "uxOkButton";
            this.uxOkButton.Size = new System.Drawing.Size(80, 25);
            this.uxOkButton.TabIndex = 11;
            this.uxOkButton.Text = "OK";
            this.uxOkButton.UseVisualStyleBackColor = true;
            this.uxOkButton.Click += new System.EventHandler(this.uxOkButton_Click);
            // 
            // ModelSelectForm
            // 
            this.AcceptButton = this.uxOkButton;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.uxCancelButton;
            this.ClientSize = new System.Drawing.Size(452, 123);
            this.Controls.Add(this.uxCancelButton);
            this.Controls.Add(this.uxOkButton);
            this.Controls.Add(this.uxModelLabel);
            this.Controls.Add(this.uxModelBox);
            this.Controls.Add(this.uxCarrierLabel);
            this.Controls.Add(this.uxCarrierBox);
            this.Name = "ModelSelectForm";
            this.Text = "Model Selection";
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.Label uxModelLabel;
        private System.Windows.Forms.ComboBox uxModelBox;
        private System.Windows.Forms.Label uxCarrierLabel;
        private System.Windows.Forms.ComboBox uxCarrierBox;
        private System.Windows.Forms.Button uxCancelButton;
        private System.Windows.Forms.Button uxOkButton;
    }
}
