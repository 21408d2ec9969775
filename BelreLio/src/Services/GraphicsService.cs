using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using ZendaZa;

namespace BelreLio
{
    /// <summary>
    /// Images and control helpers. The icon and logo are drawn in the current MotoColor; resource
    /// images are files (see IFile.ResourceNameToFilePath).
    /// </summary>
    public class GraphicsService : IGraphics
    {
        private MotoColor color = MotoColor.Black;
        private Icon icon;
        private Image logo;
        private ToolTip toolTip;

        public Icon TorlalioIcon { get { return MotoIcon; } }
        public Image TorlalioLogo { get { return MotoLogo; } }
        public MotoColor TorlalioColor { get { return MotoColor; } set { MotoColor = value; } }

        public MotoColor MotoColor
        {
            get { return color; }
            set
            {
                if (value != color)
                {
                    color = value;
                    icon = null;
                    logo = null;
                }
            }
        }

        public Icon MotoIcon
        {
            get
            {
                if (icon == null)
                {
                    using (var bitmap = new Bitmap(32, 32))
                    {
                        using (var g = System.Drawing.Graphics.FromImage(bitmap))
                        using (var brush = new SolidBrush(ToColor(color)))
                        {
                            g.SmoothingMode = SmoothingMode.AntiAlias;
                            g.FillEllipse(brush, 1, 1, 30, 30);
                        }
                        icon = Icon.FromHandle(bitmap.GetHicon());
                    }
                }
                return icon;
            }
        }

        public Image MotoLogo
        {
            get
            {
                if (logo == null)
                {
                    var bitmap = new Bitmap(128, 128);
                    using (var g = System.Drawing.Graphics.FromImage(bitmap))
                    using (var brush = new SolidBrush(ToColor(color)))
                    {
                        g.SmoothingMode = SmoothingMode.AntiAlias;
                        g.Clear(Color.Transparent);
                        g.FillEllipse(brush, 4, 4, 120, 120);
                    }
                    logo = bitmap;
                }
                return logo;
            }
        }

        /// <summary>
        /// The image file Resources/&lt;type&gt;/&lt;name&gt;.png, or null when there is none.
        /// </summary>
        public Image FindResourceImage(ResourceImageType type, string name)
        {
            string path = Moto.File.ResourceNameToFilePath(type + "." + name, ".png");
            return File.Exists(path) ? Image.FromFile(path) : null;
        }

        public Image ScreenShot()
        {
            Rectangle bounds = Screen.PrimaryScreen.Bounds;
            var bitmap = new Bitmap(bounds.Width, bounds.Height);
            using (var g = System.Drawing.Graphics.FromImage(bitmap))
            {
                g.CopyFromScreen(bounds.Location, Point.Empty, bounds.Size);
            }
            return bitmap;
        }

        /// <summary>
        /// The serial number as a Code 39 bar code with the text under it.
        /// </summary>
        public Image Barcode(string serialNumber)
        {
            const string chars = "0123456789ABCDEFGHIJKLMNOPQRSTUVWXYZ-. *";
            // Each pattern: 9 elements (bar, space, ...), 1 = wide.
            int[] patterns = {
                0x034, 0x121, 0x061, 0x160, 0x031, 0x130, 0x070, 0x025, 0x124, 0x064, 0x109, 0x049, 0x148, 0x019, 0x118,
                0x058, 0x00D, 0x10C, 0x04C, 0x01C, 0x103, 0x043, 0x142, 0x013, 0x112, 0x052, 0x007, 0x106, 0x046, 0x016,
                0x181, 0x0C1, 0x1C0, 0x091, 0x190, 0x0D0, 0x085, 0x184, 0x0C4, 0x094 };
            string text = "*" + serialNumber.ToUpperInvariant() + "*";
            var widths = new List<int>();
            foreach (char c in text)
            {
                int index = chars.IndexOf(c);
                if (index < 0)
                    throw new ArgumentException("Character not in Code 39: " + c);
                for (int bit = 8; bit >= 0; bit--)
                    widths.Add((patterns[index] >> bit & 1) == 1 ? 6 : 2);
                widths.Add(2);
            }
            var bitmap = new Bitmap(widths.Sum() + 20, 80);
            using (var g = System.Drawing.Graphics.FromImage(bitmap))
            using (var font = new Font(FontFamily.GenericMonospace, 10))
            {
                g.Clear(Color.White);
                int x = 10;
                for (int i = 0; i < widths.Count; i++)
                {
                    if (i % 10 % 2 == 0 && i % 10 != 9)
                        g.FillRectangle(Brushes.Black, x, 5, widths[i], 55);
                    x += widths[i];
                }
                g.DrawString(serialNumber, font, Brushes.Black, 10, 62);
            }
            return bitmap;
        }

        public Image ResizeImage(Image image, Size newSize)
        {
            var bitmap = new Bitmap(Math.Max(1, newSize.Width), Math.Max(1, newSize.Height));
            using (var g = System.Drawing.Graphics.FromImage(bitmap))
            {
                g.InterpolationMode = InterpolationMode.HighQualityBicubic;
                g.DrawImage(image, 0, 0, bitmap.Width, bitmap.Height);
            }
            return bitmap;
        }

        public Image ResizeImage(Image image, PictureBox box, bool maintainAspectRatio)
        {
            if (!maintainAspectRatio)
                return ResizeImage(image, box.Size);
            double scale = Math.Min((double)box.Width / image.Width, (double)box.Height / image.Height);
            return ResizeImage(image, new Size((int)(image.Width * scale), (int)(image.Height * scale)));
        }

        /// <summary>
        /// The images side by side, top aligned.
        /// </summary>
        public Image JoinImages(List<Image> images)
        {
            var bitmap = new Bitmap(Math.Max(1, images.Sum(i => i.Width)), Math.Max(1, images.Max(i => i.Height)));
            using (var g = System.Drawing.Graphics.FromImage(bitmap))
            {
                int x = 0;
                foreach (var image in images)
                {
                    g.DrawImage(image, x, 0, image.Width, image.Height);
                    x += image.Width;
                }
            }
            return bitmap;
        }

        /// <summary>
        /// Copies the designer properties (and a list view's columns) of baseControl onto
        /// newControl; child controls, event handlers and the (template's hidden) visibility are not
        /// copied.
        /// </summary>
        public void CloneControl(Control baseControl, Control newControl)
        {
            foreach (PropertyDescriptor property in TypeDescriptor.GetProperties(baseControl))
            {
                if (property.IsReadOnly || !property.IsBrowsable || property.Name == "Parent" || property.Name == "Visible" ||
                    property.DesignTimeOnly || property.SerializationVisibility == DesignerSerializationVisibility.Hidden)
                    continue;
                try
                {
                    property.SetValue(newControl, property.GetValue(baseControl));
                }
                catch (Exception)
                {
                    // A property the new control refuses keeps its own value.
                }
            }

            // Name is not a browsable property; the copies are named after the template.
            newControl.Name = baseControl.Name;

            var baseList = baseControl as ListView;
            var newList = newControl as ListView;
            if (baseList != null && newList != null)
            {
                foreach (ColumnHeader column in baseList.Columns)
                    newList.Columns.Add((ColumnHeader)column.Clone());
            }
        }

        public void TextInvoke(Control control, string text)
        {
            ControlInvoke(control, () => control.Text = text);
        }

        /// <summary>
        /// addHover also shows the text as the control's tool tip.
        /// </summary>
        public void TextInvoke(Control control, string text, bool addHover)
        {
            ControlInvoke(control, () =>
            {
                control.Text = text;
                if (addHover)
                {
                    if (toolTip == null)
                        toolTip = new ToolTip();
                    toolTip.SetToolTip(control, text);
                }
            });
        }

        public ProcessUpdate TextSetter(Control control)
        {
            return (message, percentageComplete) => TextInvoke(control, message);
        }

        public void ControlInvoke(Control control, Action method)
        {
            if (control.InvokeRequired)
                control.Invoke(method);
            else
                method();
        }

        private static Color ToColor(MotoColor color)
        {
            switch (color)
            {
                case MotoColor.Lemon: return Color.Gold;
                case MotoColor.LemonLime: return Color.YellowGreen;
                case MotoColor.Mint: return Color.MediumAquamarine;
                case MotoColor.OrangePeel: return Color.DarkOrange;
                case MotoColor.Periwinkle: return Color.MediumSlateBlue;
                case MotoColor.Raspberry: return Color.MediumVioletRed;
                case MotoColor.BrightPeriwinkle: return Color.SlateBlue;
                case MotoColor.LightTurquoise: return Color.PaleTurquoise;
                case MotoColor.DarkCoral: return Color.IndianRed;
                case MotoColor.DarkLemon: return Color.Goldenrod;
                case MotoColor.BrightMint: return Color.SpringGreen;
                case MotoColor.BrightOrange: return Color.OrangeRed;
                default: return Color.FromName(color.ToString());
            }
        }
    }
}
