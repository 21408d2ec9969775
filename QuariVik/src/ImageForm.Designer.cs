namespace QuariVik {
    partial class ImageForm {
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
            this.uxImageBox = new System.Windows.Forms.PictureBox();
            ((System.ComponentModel.ISupportInitialize)(this.uxImageBox)).BeginInit();
            this.SuspendLayout();
            // 
            // uxImageBox
            // 
            this.uxImageBox.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Center;
            this.uxImageBox.Dock = System.Windows.Forms.DockStyle.Fill;
            this.uxImageBox.Location = new System.Drawing.Point(0, 0);
            this.uxImageBox.Name = "uxImageBox";
            this.uxImageBox.Size = new System.Drawing.Size(340, 217);
            this.uxImageBox.TabIndex = 0;
            this.uxImageBox.TabStop = false;
            // 
            // ImageForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(340, 217);
            this.Controls.Add(this.uxImageBox);
            this.Name = "ImageForm";
            this.Text = "Image Display";
            ((System.ComponentModel.ISupportInitialize)(this.uxImageBox)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.PictureBox uxImageBox;

    }
}
