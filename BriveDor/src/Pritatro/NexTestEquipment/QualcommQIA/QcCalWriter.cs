/*
 * Converts calibration factors parsed from a MoCalInfo file into a CalibrationData tree and writes
 * it to a file. Calls run in order: SetFilter and AddAccessoryLosses, then Load, then Convert,
 * then Store. Store throws if Convert has not run. Load groups factors under config names built
 * from station, technology and path. Convert turns each group into a CalConfig with up to two
 * paths, one per direction, adding the matching accessory loss, sorting points by frequency and
 * dropping repeated frequencies. The static currentCalInfo is shared by all instances.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Pritatro.DraleBex.Calc;
using System.Xml.Serialization;
using System.IO;

namespace Pritatro.NexTestEquipment.QualcommQIA
{
    public class QcCalWriter
    {
        private MoCalInfo _calInfo;
        private string _filterSerialNumber;
        private string _filterStation;
        private string _filterPath;
        /// <summary>
        /// Keyed by config name; with LTE combining, one factor object can sit in two lists.
        /// </summary>
        private Dictionary<string, List<ChannelCalFactors>> _factors;
        private List<CalConfig> _configs;
        private CalibrationData _schema;
        private Dictionary<string, AccessoryLosses> _accessoryLosses;

        /// <summary>
        /// Static, so the most recent Load on any instance replaces it.
        /// </summary>
        [XmlIgnore]
        public static MoCalInfoSchema currentCalInfo
        {
            get;
            private set;
        }

        public QcCalWriter()
        {
            _factors = new Dictionary<string, List<ChannelCalFactors>>();
            _configs = new List<CalConfig>();
            _filterSerialNumber = null;
            _filterStation = null;
            _filterPath = null;
            _accessoryLosses = new Dictionary<string, AccessoryLosses>();
        }

        /// <summary>
        /// Filter values are read while Load groups factors, so set them before loading.
        /// </summary>
        public void SetFilter(string station = null, string serialNumber = null, string path = null)
        {
            _filterSerialNumber = serialNumber;
            _filterStation = station;
            _filterPath = path;
        }

        /// <summary>
        /// _factors is not cleared here, so a second Load adds its factors to the groups from
        /// earlier loads.
        /// </summary>
        public MoCalInfoSchema Load(string moCalInfoName, bool combineLteFactors = false)
        {
            _calInfo = new MoCalInfo();
            MoCalInfoSchema schema = _calInfo.Parse(moCalInfoName);
            currentCalInfo = schema;

            foreach (ChannelCalFactors calFactors in schema.ChannelCalFactorArray)
            {
                // Filter by serial number
                if ((!string.IsNullOrEmpty(_filterSerialNumber)) && !String.Equals(_filterSerialNumber, calFactors.SerialNumber))
                {
                    // String.Equals(string, string) is ordinal and case-sensitive; a null or empty
                    // filter admits every factor.
                    continue;
                }

                string configName = CalConfig.MakeName(calFactors.Station, calFactors.Technology, calFactors.Path);

                if (!_factors.ContainsKey(configName))
                {
                    _factors[configName] = new List<ChannelCalFactors>();
                }
                _factors[configName].Add(calFactors);

                // An LTE_FDD factor on station S and path P lands in both the LTE_FDD group and
                // the combined LTE group, so it is converted into both configs.
                if (combineLteFactors)
                {
                    // Consolidate LTE FDD & TDD
                    if (calFactors.Technology == "LTE_FDD" || calFactors.Technology == "LTE_TDD")
                    {
                        configName = CalConfig.MakeName(calFactors.Station, "LTE", calFactors.Path);
                        if (!_factors.ContainsKey(configName))
                        {
                            _factors[configName] = new List<ChannelCalFactors>();
                        }
                        _factors[configName].Add(calFactors);
                    }
                }
            }
            return schema;
        }
        /// <summary>
        /// Throws before storing when counts differ; Dictionary.Add throws ArgumentException on a
        /// repeated path; the lists are kept by reference.
        /// </summary>
        public void AddAccessoryLosses(string path, List<double> freqs, List<double> losses)
        {
            if (freqs.Count != losses.Count)
            {
                throw new InvalidOperationException("List of frequencies and losses is not equal");
            }

            _accessoryLosses.Add(path, new AccessoryLosses(path, freqs, losses));
        }

        public void Convert()
        {
            if (_factors == null)
            {
                throw new InvalidOperationException("Pritatro cal factors not loaded properly, cannot convert to Qualcomm format");
            }

            // Month/day/Year Hour:Minute:Second - 3/12/15 19:34:56
            string timestamp = DateTime.Now.ToString("MM/dd/yy HH:mm:ss");

            foreach (string configName in _factors.Keys)
            {
                CalConfig calConfig = new CalConfig 
                {
                    name = configName
                };

                _configs.Add(calConfig);
                // Paths are created only when a factor for that direction appears, so a config may
                // hold one path, two, or none.
                CalPath pathCpToUut = null;
                CalPath pathUutToCp = null;

                List<PointData> pointsCpToUut = new List<PointData>();
                List<PointData> pointsUutToCp = new List<PointData>();

                foreach (ChannelCalFactors calFactors in _factors[configName])
                {
                    // Stays 0 when no accessory curve is registered for this factor's path;
                    // otherwise it is CurveFit.piecewiseLinear's result for the curve at this
                    // factor's frequency.
                    double losses = 0.0;
                    if (_accessoryLosses.ContainsKey(calFactors.Path))
                    {
                        AccessoryLosses accessoryLosses = _accessoryLosses[calFactors.Path];
                        CurveFit.piecewiseLinear(accessoryLosses.freq, accessoryLosses.losses, calFactors.Frequency, out losses);
                    }

                    // Only the exact string "DownLink" goes to CP_UUT; every other type goes to
                    // UUT_CP. A CalFactor of 1.5 with accessory loss 0.3 gives a point loss of
                    // 1.8.
                    if (calFactors.CalFactorType == "DownLink")
                    {
                        // CP-to-UUT
                        if (pathCpToUut == null)
                        {
                            pathCpToUut = calConfig.AddPath("CP_UUT", "4", "90", timestamp);
                        }
                        PointData point = new PointData
                        {
                            frequency = calFactors.Frequency,
                            loss = calFactors.CalFactor + losses
                        };
                        pointsCpToUut.Add(point);
                    }
                    else
                    {
                        // UUT-to-CP
                        if (pathUutToCp == null)
                        {
                            pathUutToCp = calConfig.AddPath("UUT_CP", "5", "90", timestamp);
                        }
                        PointData point = new PointData
                        {
                            frequency = calFactors.Frequency,
                            loss = calFactors.CalFactor + losses
                        };
                        pointsUutToCp.Add(point);
                    }
                }

                // A path is still null only when its list is empty, and then SortPoints adds
                // nothing and never touches it.
                SortPoints(pointsCpToUut, pathCpToUut);
                SortPoints(pointsUutToCp, pathUutToCp);
            }

            // Dictionary key order is not defined, so sorting by name gives a fixed config order
            // in the output.
            _configs.Sort(delegate(CalConfig cfg1, CalConfig cfg2)
            {
                return cfg1.name.CompareTo(cfg2.name);
            });

            // _configs is not cleared between calls, so a second Convert carries the earlier
            // configs into the new schema as well.
            _schema = new CalibrationData();
            _schema.CalConfig = _configs.ToArray();
        }

        public void Store(string qcCalDataName, bool prettyPrint = false)
        {
            if (_schema == null)
            {
                throw new InvalidOperationException(string.Format("Cannot store {0} because calibration data does not exist in Qualcomm format", qcCalDataName));
            }

            // A bare file name gives an empty directory, and the file goes to the current
            // directory.
            string dir = Path.GetDirectoryName(qcCalDataName);
            if (!string.IsNullOrEmpty(dir) && !Directory.Exists(dir))
            {
                Directory.CreateDirectory(dir);
            }
            // StreamWriter replaces any existing file; using flushes and closes it even if writing
            // throws.
            using (StreamWriter writer = new StreamWriter(qcCalDataName))
            {
                // Level 0 gives indented multi-line XML; -1 gives one unbroken line.
                _schema.ToXmlFile(writer, prettyPrint ? 0 : -1);
            }
        }

        private void SortPoints(List<PointData> points, CalPath calPath)
        {
            // List.Sort is not stable, so among points with equal frequency the one kept below is
            // not fixed.
            points.Sort(delegate(PointData obj1, PointData obj2)
            {
                return obj1.frequency.CompareTo(obj2.frequency);
            });
            // Remove duplicate frequencies
            double lastFreq = double.NaN;
            foreach (PointData point in points)
            {
                // Frequencies count as equal when their default strings match. NaN's string
                // matches no finite value, so the first point is always added. Sorted 1800, 1800,
                // 1900 yields two points.
                if (point.frequency.ToString() != lastFreq.ToString())
                {
                    calPath.AddPoint(point.frequency, point.loss);
                }
                lastFreq = point.frequency;
            }
        }
    }

    /// <summary>
    /// Keeps the caller's lists as given; later changes to them show up in Convert.
    /// </summary>
    public class AccessoryLosses
    {
        public string path { get; private set; }        
        public List<double> freq { get; private set; }
        public List<double> losses { get; private set; }

        public AccessoryLosses(string path, List<double> freq, List<double> losses)
        {
            this.path = path;
            this.freq = freq;
            this.losses = losses;
        }

    }
}
