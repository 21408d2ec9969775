using System;
using System.Windows.Forms;

namespace BelreLio
{
    /// <summary>
    /// Control helpers that run the change on the control's own (UI) thread.
    /// </summary>
    public static class ControlExtensions
    {
        public static void TextInvoke(this Control control, string text)
        {
            Moto.Graphics.TextInvoke(control, text);
        }

        public static void TextInvoke(this Control control, string text, bool addHover)
        {
            Moto.Graphics.TextInvoke(control, text, addHover);
        }

        public static void ControlInvoke(this Control control, Action method)
        {
            Moto.Graphics.ControlInvoke(control, method);
        }
    }
}
