/*
 * Designer half of CitForm: InitializeComponent creates the pass, fail and quit buttons, the
 * instruction label, the instruction, device and audit picture boxes, and the device and audit
 * labels, then sizes, anchors and adds each one to the form. It wires the three button clicks and
 * FormClosing to the handlers that set the current result. Dispose releases the components
 * container before the base form.
 */
namespace BelreLio {
    partial class CitForm {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing) {
            // Only a call with disposing true touches the container; base.Dispose runs in both
            // cases.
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
            this.uxPassButton = new System.Windows.Forms.Button();
            this.uxFailButton = new System.Windows.Forms.Button();
            this.uxQuitButton = new System.Windows.Forms.Button();
            this.uxVisualInstructionBox = new System.Windows.Forms.PictureBox();
            this.uxInsturctionsLabel = new System.Windows.Forms.Label();
            this.uxPhoneImageBox = new System.Windows.Forms.PictureBox();
            this.uxModelLabel = new System.Windows.Forms.Label();
            this.uxSerialNumberLabel = new System.Windows.Forms.Label();
            this.uxDeviceIndexLabel = new System.Windows.Forms.Label();
            this.uxAuditLabel = new System.Windows.Forms.Label();
            this.uxAuditImageBox = new System.Windows.Forms.PictureBox();
            ((System.ComponentModel.ISupportInitialize)(this.uxVisualInstructionBox)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.uxPhoneImageBox)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.uxAuditImageBox)).BeginInit();
            this.SuspendLayout();
            // 
            // uxPassButton
            // 
            this.uxPassButton.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Left)));
            this.uxPassButton.BackColor = System.Drawing.Color.LightGreen;
            this.uxPassButton.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.uxPassButton.Location = new System.Drawing.Point(12, 508);
            this.uxPassButton.Name = "uxPassButton";
            this.uxPassButton.Size = new System.Drawing.Size(145, 47);
            this.uxPassButton.TabIndex = 0;
            this.uxPassButton.TabStop = false;
            this.uxPassButton.Text = "PASS";
            this.uxPassButton.UseVisualStyleBackColor = false;
            this.uxPassButton.Click += new System.EventHandler(this.uxPassButton_Click);
            // 
            // uxFailButton
            // 
            this.uxFailButton.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Left)));
            this.uxFailButton.BackColor = System.Drawing.Color.Red;
            this.uxFailButton.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.uxFailButton.Location = new System.Drawing.Point(178, 508);
            this.uxFailButton.Name = "uxFailButton";
            this.uxFailButton.Size = new System.Drawing.Size(145, 47);
            this.uxFailButton.TabIndex = 1;
            this.uxFailButton.TabStop = false;
            this.uxFailButton.Text = "FAIL";
            this.uxFailButton.UseVisualStyleBackColor = false;
            this.uxFailButton.Click += new System.EventHandler(this.uxFailButton_Click);
            // 
            // uxQuitButton
            // 
            this.uxQuitButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.uxQuitButton.Location = new System.Drawing.Point(457, 516);
            this.uxQuitButton.Name = "uxQuitButton";
            this.uxQuitButton.Size = new System.Drawing.Size(96, 32);
            this.uxQuitButton.TabIndex = 2;
            this.uxQuitButton.TabStop = false;
            this.uxQuitButton.Text = "Quit";
            this.uxQuitButton.UseVisualStyleBackColor = true;
            this.uxQuitButton.Click += new System.EventHandler(this.uxQuitButton_Click);
            // 
            // uxVisualInstructionBox
            // 
            this.uxVisualInstructionBox.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.uxVisualInstructionBox.Location = new System.Drawing.Point(12, 255);
            this.uxVisualInstructionBox.Name = "uxVisualInstructionBox";
            this.uxVisualInstructionBox.Size = new System.Drawing.Size(541, 240);
            this.uxVisualInstructionBox.TabIndex = 3;
            this.uxVisualInstructionBox.TabStop = false;
            this.uxVisualInstructionBox.Visible = false;
            // 
            // uxInsturctionsLabel
            // 
            this.uxInsturctionsLabel.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.uxInsturctionsLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.uxInsturctionsLabel.Location = new System.Drawing.Point(12, 9);
            this.uxInsturctionsLabel.Name = "uxInsturctionsLabel";
            this.uxInsturctionsLabel.Size = new System.Drawing.Size(663, 243);
            this.uxInsturctionsLabel.TabIndex = 4;
            this.uxInsturctionsLabel.Text = "Operator Instructions";
            this.uxInsturctionsLabel.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            // 
            // uxPhoneImageBox
            // 
            this.uxPhoneImageBox.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.uxPhoneImageBox.Location = new System.Drawing.Point(587, 255);
            this.uxPhoneImageBox.Name = "uxPhoneImageBox";
            this.uxPhoneImageBox.Size = new System.Drawing.Size(75, 150);
            this.uxPhoneImageBox.TabIndex = 5;
            this.uxPhoneImageBox.TabStop = false;
            // 
            // uxModelLabel
            // 
            this.uxModelLabel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.uxModelLabel.Location = new System.Drawing.Point(559, 432);
            this.uxModelLabel.Name = "uxModelLabel";
            this.uxModelLabel.Size = new System.Drawing.Size(129, 16);
            this.uxModelLabel.TabIndex = 6;
            this.uxModelLabel.Text = "Model";
            this.uxModelLabel.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            // 
            // uxSerialNumberLabel
            // 
            this.uxSerialNumberLabel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.uxSerialNumberLabel.Location = new System.Drawing.Point(559, 448);
            this.uxSerialNumberLabel.Name = "uxSerialNumberLabel";
            this.uxSerialNumberLabel.Size = new System.Drawing.Size(129, 16);
            this.uxSerialNumberLabel.TabIndex = 7;
            this.uxSerialNumberLabel.Text = "Serial Number";
            this.uxSerialNumberLabel.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            // 
            // uxDeviceIndexLabel
            // 
            this.uxDeviceIndexLabel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.uxDeviceIndexLabel.Location = new System.Drawing.Point(559, 416);
            this.uxDeviceIndexLabel.Name = "uxDeviceIndexLabel";
            this.uxDeviceIndexLabel.Size = new System.Drawing.Size(129, 16);
            this.uxDeviceIndexLabel.TabIndex = 8;
            this.uxDeviceIndexLabel.Text = "DeviceIndex";
            this.uxDeviceIndexLabel.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            // 
            // uxAuditLabel
            // 
            this.uxAuditLabel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.uxAuditLabel.Location = new System.Drawing.Point(559, 469);
            this.uxAuditLabel.Name = "uxAuditLabel";
            this.uxAuditLabel.Size = new System.Drawing.Size(129, 16);
            this.uxAuditLabel.TabIndex = 9;
            this.uxAuditLabel.Text = "Audit";
            this.uxAuditLabel.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            // 
            // uxAuditImageBox
            // 
            this.uxAuditImageBox.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.uxAuditImageBox.Location = new System.Drawing.Point(593, 491);
            this.uxAuditImageBox.Name = "uxAuditImageBox";
            this.uxAuditImageBox.Size = new System.Drawing.Size(64, 64);
            this.uxAuditImageBox.TabIndex = 10;
            this.uxAuditImageBox.TabStop = false;
            this.uxAuditImageBox.Visible = false;
            // 
            // CitForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(687, 567);
            this.Controls.Add(this.uxAuditImageBox);
            this.Controls.Add(this.uxAuditLabel);
            this.Controls.Add(this.uxDeviceIndexLabel);
            this.Controls.Add(this.uxSerialNumberLabel);
            this.Controls.Add(this.uxModelLabel);
            this.Controls.Add(this.uxPhoneImageBox);
            this.Controls.Add(this.uxInsturctionsLabel);
            this.Controls.Add(this.uxVisualInstructionBox);
            this.Controls.Add(this.uxQuitButton);
            this.Controls.Add(this.uxFailButton);
            this.Controls.Add(this.uxPassButton);
            this.Name = "CitForm";
            this.Text = "CIT Test";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.CitForm_FormClosing);
            ((System.ComponentModel.ISupportInitialize)(this.uxVisualInstructionBox)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.uxPhoneImageBox)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.uxAuditImageBox)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion

        /// <summary>
        /// The pass and fail buttons get designer text here, which the constructor then hides until
        /// a prompt supplies translated text.
        /// </summary>
        private System.Windows.Forms.Button uxPassButton;
        private System.Windows.Forms.Button uxFailButton;
        private System.Windows.Forms.Button uxQuitButton;
        private System.Windows.Forms.PictureBox uxVisualInstructionBox;
        private System.Windows.Forms.Label uxInsturctionsLabel;
        private System.Windows.Forms.PictureBox uxPhoneImageBox;
        private System.Windows.Forms.Label uxModelLabel;
        private System.Windows.Forms.Label uxSerialNumberLabel;
        private System.Windows.Forms.Label uxDeviceIndexLabel;
        private System.Windows.Forms.Label uxAuditLabel;
        private System.Windows.Forms.PictureBox uxAuditImageBox;
    }
}
