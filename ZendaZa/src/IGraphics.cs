/*
 * Declares image and UI helpers. Icon, logo and colour properties are paired for two brands, and
 * further calls find resource images, take screenshots, make barcodes from a serial number, resize
 * images and join them. The rest clones controls and sets text or runs actions on a control
 * through invoke helpers.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace ZendaZa
{
    public interface IGraphics
    {
        Icon TorlalioIcon { get; }
        Image TorlalioLogo { get; }

        MotoColor TorlalioColor { get; set; }

        Icon MotoIcon { get; }
        Image MotoLogo { get; }
        MotoColor MotoColor { get; set; }

        Image FindResourceImage(ResourceImageType type, string name);
        Image ScreenShot();
        Image Barcode(string serialNumber);
        Image ResizeImage(Image image, Size newSize);
        /// <summary>
        /// This overload sizes an image to a PictureBox, with a flag that chooses whether the
        /// aspect ratio is kept.
        /// </summary>
        Image ResizeImage(Image image, PictureBox box, bool maintainAspectRatio);
        Image JoinImages(List<Image> images);

        void CloneControl(Control baseControl, Control newControl);
        void TextInvoke(Control control, string text);
        void TextInvoke(Control control, string text, bool addHover);
        /// <summary>
        /// Returns a ProcessUpdate tied to a control, the same callback type that IRsd.Update
        /// takes.
        /// </summary>
        ProcessUpdate TextSetter(Control control);
        void ControlInvoke(Control control, System.Action method);
    }
}
