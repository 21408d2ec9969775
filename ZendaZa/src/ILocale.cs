/*
 * Declares culture setup, a settable translation table, text and friendly-name lookups, and
 * translation of a control's UI.
 */
using System.Collections.Generic;
using System.Windows.Forms;

namespace ZendaZa
{
    public interface ILocale
    {
        void SetDefaultCulture();

        SortedList<string, string> Xlations { get; set; }
        string Xlate(string text);
        string FriendlyName(string internalName);

        void XlateUx(Control control);
    }
}
