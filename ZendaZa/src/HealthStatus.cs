/*
 * Records one health report: category, time, level, code and description, fixed when the value is
 * built. The four-argument constructor stamps the current local time, and BlankStatus supplies a
 * placeholder dated DateTime.MinValue. StatusColor maps a level to a Windows Forms display color.
 * Equality and hashing compare the text ToString renders through Global.ToString, and that text
 * includes the time.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace ZendaZa {
    public struct HealthStatus {

        private string TAG { get { return this.GetType().FullName; } }

        #region Public Properties
        public string Category { get; private set; }

        public DateTime Time { get; private set; }

        public StatusLevel Level { get; private set; }

        public string StatusCode { get; private set; }

        public string Description { get; private set; }

        #endregion Public Properties

        #region Public Constructors

        /// <summary>
        /// Chaining to this() zeroes the struct first, which a struct constructor needs before it
        /// may call auto-property setters.
        /// </summary>
        public HealthStatus(string category, DateTime time, StatusLevel level, string statusCode, string description) : this() {
            Category = category;
            Time = time;
            Level = level;
            StatusCode = statusCode;
            Description = description;
        }

        public HealthStatus(string category, StatusLevel level, string statusCode, string description)
            : this(category, DateTime.Now, level, statusCode, description) {
        }

        #endregion Public Constructors

        #region BlankStatus

        /// <summary>
        /// A new placeholder is built on every read, with Unknown level and the earliest possible
        /// time.
        /// </summary>
        public static HealthStatus BlankStatus {
            get { return new HealthStatus("Unknown", DateTime.MinValue, StatusLevel.Unknown, "Unknown", "Unknown status"); }
        }

        #endregion BlankStatus

        #region Public Methods

        /// <summary>
        /// Unknown takes the form's default background color. Any value outside the five listed
        /// cases, such as a cast integer, throws NotSupportedException.
        /// </summary>
        public static Color StatusColor(StatusLevel level) {
            switch (level) {
                case StatusLevel.Unknown:
                    return Control.DefaultBackColor;

                case StatusLevel.OK:
                    return Color.LightGreen;

                case StatusLevel.Warning:
                    return Color.Yellow;

                case StatusLevel.Error:
                    return Color.Red;

                case StatusLevel.Critical:
                    return Color.Black;

                default:
                    throw new NotSupportedException("Status type not supported " + level.ToString());
            }
        }

        public override string ToString() {
            Dictionary<string, object> fields = new Dictionary<string, object>();
            fields["Category"] = Category;
            fields["Time"] = Time;
            fields["Level"] = Level;
            fields["StatusCode"] = StatusCode;
            fields["Description"] = Description;
            return Global.ToString(GetType().Name, fields.ToList());
        }

        /// <summary>
        /// Two reports that differ only in time are unequal. DateTime's default text drops
        /// fractions of a second, though, so reports with equal fields made within the same second
        /// compare equal.
        /// </summary>
        public override bool Equals(object obj) {
            return obj != null && this.ToString().Equals(obj.ToString());
        }

        public override int GetHashCode() {
            return this.ToString().GetHashCode();
        }

        #endregion Public Methods
    }
}
