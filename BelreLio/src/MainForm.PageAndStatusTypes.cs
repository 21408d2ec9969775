/*
 * Declares two private nested enums of MainForm, one naming the kinds of page and one naming the
 * status bar indicators.
 */
using System;
using System.Diagnostics;
using System.Drawing.Printing;
using System.IO.Ports;
using System.Windows.Forms;
using System.Xml.Serialization;
using ZendaZa;


namespace BelreLio
{
    /// <summary>
    ///     BelreLio Main Form
    /// </summary>
    public partial class MainForm : Form
    {
        /// <summary>
        ///     Page Type
        /// </summary>
        private enum PageType
        {
            /// <summary>
            /// Unknown is first, so it has the value zero and is what an unset PageType defaults
            /// to.
            /// </summary>
            Unknown,
            Debug,
            Setup,
            MultiUpResults,
            CitAnalyzer,
            Validation,
            DeviceResults,
            CitTesting
        }

        /// <summary>
        ///     Status Bar Indicator types
        /// </summary>
        private enum StatusType
        {
            /// <summary>
            /// Likewise zero, and the default for an unset StatusType.
            /// </summary>
            Unknown,
            Login,
            Server,
            Token,
            Device,
            ProcessStep
        }
    }
}
