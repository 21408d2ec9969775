using System.Collections.Generic;
using System.Globalization;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows.Forms;
using ZendaZa;

namespace BelreLio
{
    /// <summary>
    /// Translation through the Xlations table (source text to translated text; the station loads
    /// it from its translation file). Text not in the table stays as it is.
    /// </summary>
    public class LocaleService : ILocale
    {
        public LocaleService()
        {
            Xlations = new SortedList<string, string>();
        }

        public SortedList<string, string> Xlations { get; set; }

        public void SetDefaultCulture()
        {
            Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;
            Thread.CurrentThread.CurrentUICulture = CultureInfo.InvariantCulture;
        }

        public string Xlate(string text)
        {
            string xlation;
            return text != null && Xlations != null && Xlations.TryGetValue(text, out xlation) ? xlation : text;
        }

        /// <summary>
        /// The translation of an internal name, else the name split into words:
        /// "CitMicTestHardware" gives "Cit Mic Test Hardware", "GPS_Wifi" gives "GPS Wifi".
        /// </summary>
        public string FriendlyName(string internalName)
        {
            string xlation;
            if (Xlations != null && Xlations.TryGetValue(internalName, out xlation))
                return xlation;
            string words = Regex.Replace(internalName.Replace('_', ' '), "(?<=[a-z0-9])(?=[A-Z])", " ");
            return Xlate(Regex.Replace(words, " +", " ").Trim());
        }

        /// <summary>
        /// Translates the text of the control, its child controls and its menu items.
        /// </summary>
        public void XlateUx(Control control)
        {
            control.Text = Xlate(control.Text);
            foreach (Control child in control.Controls)
                XlateUx(child);
            var menu = control as MenuStrip;
            if (menu != null)
                foreach (ToolStripItem item in menu.Items)
                    XlateItem(item);
            var list = control as ListView;
            if (list != null)
                foreach (ColumnHeader column in list.Columns)
                    column.Text = Xlate(column.Text);
        }

        private void XlateItem(ToolStripItem item)
        {
            item.Text = Xlate(item.Text);
            var menuItem = item as ToolStripMenuItem;
            if (menuItem != null)
                foreach (ToolStripItem child in menuItem.DropDownItems)
                    XlateItem(child);
        }
    }
}
