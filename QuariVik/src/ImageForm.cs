/*
 * Displays an image centred in a dialog whose outer size is 1.5 times the image's; ShowImage opens
 * it modally with an optional title and disposes it on close.
 */
using System.Drawing;
using System.Windows.Forms;

namespace QuariVik {
    public partial class ImageForm : Form {
        Image image;
        private string TAG {
            get {
                return this.GetType().FullName;
            }
        }

        public ImageForm(Image image) {
            InitializeComponent();
            Torlalio.Locale.XlateUx(this);
            this.Icon = Torlalio.Graphics.TorlalioIcon;

            this.image = image;

            //resize
            this.uxImageBox.BackgroundImage = image;
            // A 200x100 image gives a 300x150 window, borders included.
            this.Width = (int)(image.Width*1.5);
            this.Height = (int)(image.Height*1.5);
        }

        public static void ShowImage(string title, Image image) {
            using (ImageForm form = new ImageForm(image)) {
                // An empty title keeps the existing caption.
                if (title != string.Empty) {
                    form.Text = title;
                }
                form.ShowDialog();
            }
        }


    }
}
