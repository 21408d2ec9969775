/*
 * Wraps one measured DI with optional limits from the file and decides PASS or FAIL. Value, LL and
 * UL parse their text on every read, and limits set through ApplyLimits take priority over those
 * from the file. Status combines these with the file's own pass/fail entry.
 */
using System;
using System.Xml.Serialization;

namespace DalbeVan
{
    public class Result
    {
        [XmlElement()]
        public DI DI;
        [XmlElement()]    
        public Limits Limits;
        private string _status;
        /// <summary>
        /// NaN means ApplyLimits gave no override for this side.
        /// </summary>
        private double _ll = double.NaN;
        private double _ul = double.NaN;
        private string _message = "";

        [XmlIgnore()]
        public string Name { get { return DI.N; } }
        [XmlIgnore()]
        public double Value {
            get
            {
                double temp;
                // Text that does not parse gives 0.
                Double.TryParse(DI.V, out temp);
                return temp;
            }
        }
        [XmlIgnore()]
        public string SValue { get { return DI.V.ToString(); } }
        [XmlIgnore()]
        public bool Invalid { get { return DI.invalid; } }
        [XmlIgnore()]
        public string Message
        {
            get
            {
                // An invalid DI always reports this message and hides any message set earlier.
                return DI.invalid
                    ? "QSPR marked " + Name + " as invalid." 
                    : _message;
            }
            set { _message = value; }
        }
        [XmlIgnore()]
        public string Status
        {
            // With no limits a non-numeric value passes and a numeric one is checked against LL
            // and UL; with limits but no pass/fail entry it passes with a message; otherwise the
            // file's pass/fail value is used unless ApplyLimits set a status.
            get
            {
                if (Limits == null)
                {
                    double tempUndescribedLimitDouble;
                    if (!Double.TryParse(SValue, out tempUndescribedLimitDouble))
                        _status = "PASS";
                }
                else if (Limits.PassFail == null)
                {
                    Message = "QSPR didn not provide a Pass/Fail status. Treating as PASS";
                    _status = "PASS";
                }

                // Only a numeric value with no Limits and no ApplyLimits call reaches this check;
                // it is compared against LL and UL, which then default to the Int32 range.
                if (_status == null && Limits == null)
                    return (Value < LL || Value > UL) ? "FAIL" : "PASS";
                // When Limits and its pass/fail entry both exist and ApplyLimits has not run, the
                // file's pass/fail text is returned unchanged.
                return _status ?? Limits.PassFail.DI.V;
            }
        }
        [XmlIgnore()]
        public double LL
        {
            get
            {
                if (!Double.IsNaN(_ll))
                    return _ll;
                if (Limits == null)
                    return Int32.MinValue;
                else
                {
                    double llTemp;
                    // A Min that fails to parse reads as 0.
                    Double.TryParse(Limits.Min, out llTemp);
                    return llTemp;
                }
            }
        }
        [XmlIgnore()]
        public double UL
        {
            get
            {
                if (!Double.IsNaN(_ul))
                    return _ul; 
                if (Limits == null)
                    return Int32.MaxValue;
                else
                {
                    double ulTemp;
                    // A Max that fails to parse reads as 0.
                    Double.TryParse(Limits.Max, out ulTemp);
                    return ulTemp;
                }
            }
        }

        public void AdditionalParsing()
        {
            if (Limits != null)
                Limits.AdditionalParsing();
        }

        /// <summary>
        /// Either bound may stay NaN, and LL or UL then falls back to the file limit for that side.
        /// For example, ul 5 alone, with Value 7 and no Limits, compares against Int32.MinValue and
        /// 5 and gives FAIL.
        /// </summary>
        public void ApplyLimits(double ll = double.NaN, double ul = double.NaN)
        {
            if (Double.IsNaN(ll) && Double.IsNaN(ul))
                throw new ArgumentException("ll and ul cannot both be NaN");
            _ll = ll;
            _ul = ul;
            _status = (Value < LL || Value > UL) ? "FAIL" : "PASS";
        }

        public override string ToString() { return Name; }
    }
}
