/*
 * Converts a pair of per-polarization loss CSV exports into an XML calibration database made of
 * CalibrationData, CalConfig, CalPath and CalPoint objects, and merges loss data between such
 * databases. Convert reads both CSVs and keeps the lower loss at each matching frequency. It
 * builds one config with four paths that hold those points, then either serializes it at once or
 * stores it in the static cache, and finally backs up or deletes the CSVs. WriteCache serializes
 * everything in that cache to one file, so Convert with cache set must run first. updateCurrent
 * and updateCached add interpolated losses from a second source onto an existing config's points,
 * through updateCalPath, getLoss and filter.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Xml;
using System.Xml.Serialization;

namespace Pritatro.NexTestEquipment.QualcommQIA
{
    /// <summary>
    /// Utility for converting data in Pol0.csv and Pol1.csv from QIA calibration to a Calibration Database file (XML).  If the files contain data, they will be backed up to .bak files of the same name with the specified
    /// prefix.  If the files do not have data, they are deleted.
    /// 
    /// For this utility to work, it is expected that the CSV files are in the format that QIA generates: Column 1 = Frequency in MHz.  Column 2 = Loss In Cable 0.  Column 3 = Loss In Cable 1
    /// </summary>
    public static class ConvertCSVToCalDB
    {
        #region Private Fields

        /// <summary>
        /// Path numbers written into each CalPath's number attribute. updateCurrent and
        /// updateCached match paths between sources by this value, so changing one breaks matching
        /// against files already written with the old value.
        /// </summary>
        private static int UUT_CP_CAL_PATH_POL_0 = 1515;
        private static int UUT_CP_CAL_PATH_POL_1 = 1525;
        private static int CP_UUT_CAL_PATH_POL_0 = 1514;
        private static int CP_UUT_CAL_PATH_POL_1 = 1524;
        /// <summary>
        /// Convert needs both inputs to exist before it proceeds; the directory of each file is
        /// also where its .bak backup is written.
        /// </summary>
        private static string POL_0_CSV = FixedPath.Local(@"C:\Qualcomm\QDART\Temp\Pol0.csv");
        private static string POL_1_CSV = FixedPath.Local(@"C:\Qualcomm\QDART\Temp\Pol1.csv");
        /// <summary>
        /// Configs collected by Convert when cache is true, keyed by config name. The field is
        /// static, so entries last across calls for the life of the process and are read by
        /// WriteCache and updateCached. It is null until the first cached Convert.
        /// </summary>
        private static Dictionary<string, CalConfig> cachedCalibration;

        #endregion Private Fields

        #region Public Methods
        /// <summary>
        /// Converts the output of QIA from POL0.csv and POL1.csv to CalDB_NET.xml
        /// if successful, the POL0.csv and POL1.csv files will be renamed using the specified prefix.
        /// </summary>
        /// <param name="prefix"></param>
        /// <param name="errorMessage"></param>
        /// <returns></returns>
        public static bool Convert(string prefix, out string errorMessage, bool cache = false)
        {
            errorMessage = "";
            try //protects against pol0 & pol1 existing when we leave method
            {
                // Both files are checked together first so that when neither exists the message
                // names both; the single-file checks below then report whichever one is missing.
                // Returning here still runs the finally block, which deletes the file that does
                // exist.
                if (!File.Exists(POL_0_CSV) && !File.Exists(POL_1_CSV))
                {
                    errorMessage = @"Pol0.csv and Pol1.csv files do not exist.  Cannot create cal file";
                    return false;
                }

                if (!File.Exists(POL_0_CSV))
                {
                    errorMessage = @"Pol0.csv file does not exist.  Cannot create cal file";
                    return false;
                }

                if (!File.Exists(POL_1_CSV))
                {
                    errorMessage = @"Pol1.csv file does not exist.  Cannot create cal file";
                    return false;
                }

                // The output name carries the prefix, e.g. prefix "A1" gives A1_CalDB_NET.xml in
                // the mapped Cal folder. It is only used when cache is false.
                string saveFilename = FixedPath.Local(@"c:\prod\temp\Qualcomm\Cal\" + prefix + "_CalDB_NET.xml");

                string[] pol0 = File.ReadAllLines(POL_0_CSV);
                string[] pol1 = File.ReadAllLines(POL_1_CSV);
                // Space is also a delimiter and empty entries are dropped, so "28000, 2.9" and
                // "28000 2.9" both split into the same two fields.
                char[] delims = new char[] { ',', ' ' };

                // Rows are paired by line index, so both files must have the same number of lines,
                // with header and blank lines counted.
                if (pol0.Length != pol1.Length)
                {
                    errorMessage = @"Pol0.csv and Pol1.csv files contain different amounts of data  Cannot create cal file";
                    return false;
                }

                List<CalPoint> calPoints = new List<CalPoint>();
                for (int i = 0; i < pol0.Length; i++)
                {
                    string[] line0 = pol0[i].Split(delims, StringSplitOptions.RemoveEmptyEntries);
                    string[] line1 = pol1[i].Split(delims, StringSplitOptions.RemoveEmptyEntries);

                    CalPoint calPoint = new CalPoint();

                    double freq0; double loss0; double freq1; double loss1;
                    // A row is skipped silently, not treated as a failure, when either side has
                    // fewer than two fields, any value fails to parse (a header line, for
                    // instance), or the two frequencies differ. double.TryParse uses the current
                    // culture, so the decimal separator follows the machine's settings.
                    if (line0.Length >= 2 && line1.Length >= 2)
                    {
                        if (double.TryParse(line0[0], out freq0) &&
                            double.TryParse(line0[1], out loss0) &&
                            double.TryParse(line1[0], out freq1) &&
                            double.TryParse(line1[1], out loss1) &&
                            freq0 == freq1)
                        {
                            // The lower of the two losses is kept; e.g. 28000 MHz with 3.2 in Pol0
                            // and 2.9 in Pol1 gives a point of 28000 and 2.9. On a tie the Pol1
                            // value is taken, which is the same number.
                            if (loss0 < loss1)
                            {
                                calPoint.freq = freq0;
                                calPoint.loss = loss0;
                            }
                            else
                            {
                                calPoint.freq = freq1;
                                calPoint.loss = loss1;
                            }
                            calPoints.Add(calPoint);
                        }
                    }
                }

                // At least one row must survive parsing. When none does, the method returns false
                // and the finally block still deletes both CSVs.
                if (calPoints.Count < 1)
                {
                    errorMessage = "Invalid POL data, cannot continue";
                    return false;
                }

                // ToArray gives each of the four paths its own array, but every array holds the
                // same list of points, so both polarizations and both directions carry identical
                // losses. DateTime.Now.ToString() uses the current culture's format. No dayLimit
                // is set here, while CreateDefault sets one.
                CalPath uut_cp_path_pol0 = new CalPath();
                uut_cp_path_pol0.CalPoint = calPoints.ToArray();
                uut_cp_path_pol0.name = "UUT_CP_CAL_PATH_POL_0";
                uut_cp_path_pol0.number = UUT_CP_CAL_PATH_POL_0.ToString();
                uut_cp_path_pol0.date = DateTime.Now.ToString();

                CalPath cp_uut_path_pol0 = new CalPath();
                cp_uut_path_pol0.CalPoint = calPoints.ToArray();
                cp_uut_path_pol0.name = "CP_UUT_CAL_PATH_POL_0";
                cp_uut_path_pol0.number = CP_UUT_CAL_PATH_POL_0.ToString();
                cp_uut_path_pol0.date = DateTime.Now.ToString();

                CalPath uut_cp_path_pol1 = new CalPath();
                uut_cp_path_pol1.CalPoint = calPoints.ToArray();
                uut_cp_path_pol1.name = "UUT_CP_CAL_PATH_POL_1";
                uut_cp_path_pol1.number = UUT_CP_CAL_PATH_POL_1.ToString();
                uut_cp_path_pol1.date = DateTime.Now.ToString();

                CalPath cp_uut_path_pol1 = new CalPath();
                cp_uut_path_pol1.CalPoint = calPoints.ToArray();
                cp_uut_path_pol1.name = "CP_UUT_CAL_PATH_POL_1";
                cp_uut_path_pol1.number = CP_UUT_CAL_PATH_POL_1.ToString();
                cp_uut_path_pol1.date = DateTime.Now.ToString();

                // The array order is CP_UUT then UUT_CP for each polarization, and this becomes
                // the order of the CalPath elements in the XML. The name NR5G_prefix is also the
                // cache key.
                CalConfig nr5G = new CalConfig();
                nr5G.CalPath = new CalPath[4];
                nr5G.CalPath[0] = cp_uut_path_pol0;
                nr5G.CalPath[1] = uut_cp_path_pol0;
                nr5G.CalPath[2] = cp_uut_path_pol1;
                nr5G.CalPath[3] = uut_cp_path_pol1;
                nr5G.name = string.Format("NR5G_{0}", prefix);

                // When cache is false, the single config is written immediately to saveFilename,
                // replacing any earlier file. When it is true, nothing is written here and
                // WriteCache must be called later.
                if (!cache)
                {
                    CalibrationData calConfigData = new CalibrationData();
                    calConfigData.CalConfig = new CalConfig[1];
                    calConfigData.CalConfig[0] = nr5G;

                    string currentFilePath = Path.GetDirectoryName(saveFilename);
                    if (!Directory.Exists(currentFilePath))
                    {
                        Directory.CreateDirectory(currentFilePath);
                    }

                    // The old file is deleted first so the serializer writes a fresh file.
                    if (File.Exists(saveFilename))
                    {
                        File.Delete(saveFilename);
                    }
                    XmlSerializer writer = new XmlSerializer(typeof(CalibrationData));

                    XmlWriterSettings settings = new XmlWriterSettings() { Indent = true };

                    using (XmlWriter path = XmlWriter.Create(saveFilename, settings))
                    {
                        writer.Serialize(path, calConfigData);
                        path.Close();
                    }
                }
                else
                {
                    // The dictionary is created lazily. An existing entry with the same name is
                    // removed before the add, so repeating Convert with the same prefix keeps only
                    // the latest data and Add cannot throw on a duplicate key.
                    if (cachedCalibration == null) cachedCalibration = new Dictionary<string, CalConfig>();
                    if (cachedCalibration.ContainsKey(nr5G.name)) cachedCalibration.Remove(nr5G.name);
                    cachedCalibration.Add(nr5G.name, nr5G);
                }

                // Backups are made only after a successful conversion; e.g. prefix "A1" moves
                // Pol0.csv to A1_Pol0.bak in the same folder. Any older backup of that name is
                // deleted first, because File.Move fails when the destination exists.
                if (File.Exists(POL_0_CSV))
                {
                    string file = Path.GetDirectoryName(POL_0_CSV);
                    string name = Path.GetFileNameWithoutExtension(POL_0_CSV);
                    string backup_path = Path.Combine(file, prefix + "_" + name + ".bak");
                    if (File.Exists(backup_path))
                    {
                        File.Delete(backup_path);
                    }
                    File.Move(POL_0_CSV, backup_path);
                }

                if (File.Exists(POL_1_CSV))
                {
                    string file = Path.GetDirectoryName(POL_1_CSV);
                    string name = Path.GetFileNameWithoutExtension(POL_1_CSV);
                    string backup_path = Path.Combine(file, prefix + "_" + name + ".bak");
                    if (File.Exists(backup_path ))
                    {
                        File.Delete(backup_path);
                    }
                    File.Move(POL_1_CSV, backup_path);
                }
            }
            finally
            {
                // This runs on every exit, including early returns and exceptions, so no input CSV
                // is left for the next run. After a successful move the files are already gone and
                // nothing is deleted here.
                if (File.Exists(POL_0_CSV)) File.Delete(POL_0_CSV);
                if (File.Exists(POL_1_CSV)) File.Delete(POL_1_CSV);
            }

            return true;
        }
        #endregion Public Methods
        
        #region Public Methods

        /// <summary>
        /// Writes every config in the cache into one CalibrationData file at a fixed CalDB_NET.xml
        /// path, replacing any existing file. It fails with a message when Convert has cached
        /// nothing. The cache is not cleared, so a later call writes the same configs again, plus
        /// any added since. I/O and serialization exceptions are not caught.
        /// </summary>
        public static bool WriteCache(out string errorMessage)
        {
            string saveFilename = FixedPath.Local(@"c:\prod\temp\Qualcomm\Cal\CalDB_NET.xml");

            if(cachedCalibration == null || cachedCalibration.Count == 0)
            {
                errorMessage = "No cached calibration data has been saved.  Writing file will fail.";
                return false;
            }

            CalibrationData calConfigData = new CalibrationData();
            // The output gets one CalConfig element for each cached name.
            calConfigData.CalConfig = cachedCalibration.Values.ToArray();

            string currentFilePath = Path.GetDirectoryName(saveFilename);
            if (!Directory.Exists(currentFilePath))
            {
                Directory.CreateDirectory(currentFilePath);
            }

            if (File.Exists(saveFilename))
            {
                File.Delete(saveFilename);
            }
            XmlSerializer writer = new XmlSerializer(typeof(CalibrationData));

            XmlWriterSettings settings = new XmlWriterSettings() { Indent = true };

            using (XmlWriter path = XmlWriter.Create(saveFilename, settings))
            {
                writer.Serialize(path, calConfigData);
                path.Close();
            }

            errorMessage = "";
            return true;
        }
        #endregion Public Methods
        
        #region Public Methods

        /// <summary>
        /// Creates default calibration file for NR5G.  value loss used in all frequencies and both paths
        /// </summary>
        /// <param name="saveFile">full path to where calibration data should be saved</param>
        /// <param name="defLoss">value to use as default loss in all frequencies</param>
        /// <param name="errorMessage"></param>
        /// <returns></returns>
        public static bool CreateDefault(string saveFile, double defLoss, out string errorMessage)
        {
            // Any exception, from directory creation through serialization, becomes a false return
            // carrying the exception's message.
            try
            {
                List<CalPoint> calPoints = new List<CalPoint>();

                // Points are placed every 350 MHz from 24250. The 29501 limit lets 29500 be
                // included, giving 16 points. The second loop adds 37000 to 40000 in 250 MHz steps
                // (13 points), for 29 points in all, each with defLoss.
                for (double freq = 24250; freq < 29501; freq += 350)
                {
                    CalPoint calPoint = new CalPoint();
                    calPoint.freq = freq;
                    calPoint.loss = defLoss;
                    calPoints.Add(calPoint);
                }

                for (double freq = 37000; freq < 40001; freq += 250)
                {
                    CalPoint calPoint = new CalPoint();
                    calPoint.freq = freq;
                    calPoint.loss = defLoss;
                    calPoints.Add(calPoint);
                }

                // The four-path layout matches Convert's, but the config name is fixed as NR5G and
                // every path gets a dayLimit of 90.
                CalPath uut_cp_path_pol0 = new CalPath();
                uut_cp_path_pol0.CalPoint = calPoints.ToArray();
                uut_cp_path_pol0.name = "UUT_CP_CAL_PATH_POL_0";
                uut_cp_path_pol0.number = UUT_CP_CAL_PATH_POL_0.ToString();
                uut_cp_path_pol0.date = DateTime.Now.ToString();
                uut_cp_path_pol0.dayLimit = "90";

                CalPath cp_uut_path_pol0 = new CalPath();
                cp_uut_path_pol0.CalPoint = calPoints.ToArray();
                cp_uut_path_pol0.name = "CP_UUT_CAL_PATH_POL_0";
                cp_uut_path_pol0.number = CP_UUT_CAL_PATH_POL_0.ToString();
                cp_uut_path_pol0.date = DateTime.Now.ToString();
                cp_uut_path_pol0.dayLimit = "90";

                CalPath uut_cp_path_pol1 = new CalPath();
                uut_cp_path_pol1.CalPoint = calPoints.ToArray();
                uut_cp_path_pol1.name = "UUT_CP_CAL_PATH_POL_1";
                uut_cp_path_pol1.number = UUT_CP_CAL_PATH_POL_1.ToString();
                uut_cp_path_pol1.date = DateTime.Now.ToString();
                uut_cp_path_pol1.dayLimit = "90";

                CalPath cp_uut_path_pol1 = new CalPath();
                cp_uut_path_pol1.CalPoint = calPoints.ToArray();
                cp_uut_path_pol1.name = "CP_UUT_CAL_PATH_POL_1";
                cp_uut_path_pol1.number = CP_UUT_CAL_PATH_POL_1.ToString();
                cp_uut_path_pol1.date = DateTime.Now.ToString();
                cp_uut_path_pol1.dayLimit = "90";

                CalConfig nr5G = new CalConfig();
                nr5G.CalPath = new CalPath[4];
                nr5G.CalPath[0] = cp_uut_path_pol0;
                nr5G.CalPath[1] = uut_cp_path_pol0;
                nr5G.CalPath[2] = cp_uut_path_pol1;
                nr5G.CalPath[3] = uut_cp_path_pol1;
                nr5G.name = "NR5G";

                CalibrationData calConfigData = new CalibrationData();
                calConfigData.CalConfig = new CalConfig[1];
                calConfigData.CalConfig[0] = nr5G;

                string currentFilePath = Path.GetDirectoryName(saveFile);
                if (!Directory.Exists(currentFilePath))
                {
                    Directory.CreateDirectory(currentFilePath);
                }

                if (File.Exists(saveFile))
                {
                    File.Delete(saveFile);
                }
                XmlSerializer writer = new XmlSerializer(typeof(CalibrationData));

                XmlWriterSettings settings = new XmlWriterSettings() { Indent = true };

                using (XmlWriter path = XmlWriter.Create(saveFile, settings))
                {
                    writer.Serialize(path, calConfigData);
                    path.Close();
                }
            }
            catch (Exception e)
            {
                errorMessage = e.Message;
                return false;
            }
            errorMessage = "";
            return true;
        }

        /// <summary>
        /// updates the current data file (CalDB_NET.xml) losses with new data of the same config name.
        /// Will only update the paths that exist in current data and match path numbers in the new data.
        /// </summary>
        /// <param name="currentFile">path to the current data file to update</param>
        /// <param name="currentConfigName">tag for sates whose losses shoudl be update in the current data file</param>
        /// <param name="newFile">path to the new data file to grab updated losses</param>
        /// <param name="newConfigName">tag for states to grab updated losses from</param>
        /// <param name="errorMessage"></param>
        /// <returns></returns>
        public static bool updateCurrent(string currentFile, string currentConfigName,
                                        string newFile, string newConfigName, out string errorMessage)
        {
            // Both files are read with one serializer. Parse and I/O errors are not caught and
            // reach the caller. At the end the current file is rewritten in place.
            CalibrationData currentData = null;
            CalibrationData newData = null;
            XmlSerializer reader = new XmlSerializer(typeof(CalibrationData));

            #region read current and new cal data and deserialize
            using (XmlReader path = XmlReader.Create(currentFile))
            {
                currentData = (CalibrationData)reader.Deserialize(path);
                path.Close();
            }

            using (XmlReader path = XmlReader.Create(newFile))
            {
                newData = (CalibrationData)reader.Deserialize(path);
                path.Close();
            }
            #endregion

            #region get objects of current and new states
            // SingleOrDefault returns null when no config has the name, which is handled below,
            // but it throws if more than one config does.
            CalConfig currentConfig = currentData.CalConfig.SingleOrDefault(x => x.name == currentConfigName);
            CalConfig newConfig = newData.CalConfig.SingleOrDefault(x => x.name == newConfigName);

            if (currentConfig == null)
            {
                errorMessage = String.Format("Current Cal file does not contain {0} CalConfig", currentConfigName);
                return false;
            }
            if (newConfig == null)
            {
                errorMessage = String.Format("New Cal file does not contain {0} CalConfig", newConfigName);
                return false;
            }
            #endregion

            #region update all paths of state in the current data file
            // Each current path is matched by number against the new config, and paths with no
            // match are left unchanged. A matched path keeps the current frequencies, and each
            // point's loss becomes the current loss plus the loss interpolated from the new path
            // at that frequency. The new file therefore acts as an offset, not a replacement: e.g.
            // 3.0 at 28000 MHz, with the new path giving 0.4 there, yields 3.4. Name, date and
            // dayLimit come from the new path.
            for (int i = 0; i < currentConfig.CalPath.Length; i++)
            {
                var currentPath = currentConfig.CalPath[i];
                var newPath = newConfig.CalPath.SingleOrDefault(x => x.number == currentPath.number);
                if (newPath != null)
                {
                    //only update specific attributes
                    currentConfig.CalPath[i] = updateCalPath(currentPath, newPath, newPath.name, out errorMessage);
                }
            }
            #endregion

            #region write out the updated current data file
            // The file is deleted and then rewritten from currentData, which holds the modified
            // config alongside every other config read from the file.
            if (File.Exists(currentFile))
            {
                File.Delete(currentFile);
            }
            XmlSerializer writer = new XmlSerializer(typeof(CalibrationData));

            XmlWriterSettings settings = new XmlWriterSettings() { Indent = true };

            using (XmlWriter path = XmlWriter.Create(currentFile, settings))
            {
                writer.Serialize(path, currentData);
                path.Close();
            }
            #endregion

            errorMessage = "";
            return true;
        }

        /// <summary>
        /// Updates the cached loss data for the config name specified in the current data file
        /// </summary>
        /// <param name="currentFile"></param>
        /// <param name="currentConfigName"></param>
        /// <param name="cachedConfigName"></param>
        /// <param name="errorMessage"></param>
        /// <returns></returns>
        public static bool updateCached(string currentFile, string currentConfigName, string cachedConfigName, out string errorMessage)
        {
            // Works like updateCurrent, but the increments come from the cache and the result goes
            // back into the cache. currentFile is only read, never written.
            CalibrationData currentData = null;
            CalConfig cachedConfig = null;
            XmlSerializer reader = new XmlSerializer(typeof(CalibrationData));

            #region read current cal data file and deserialize
            using (XmlReader path = XmlReader.Create(currentFile))
            {
                currentData = (CalibrationData)reader.Deserialize(path);
                path.Close();
            }
            #endregion

            #region get objects of current and new states
            CalConfig currentConfig = currentData.CalConfig.SingleOrDefault(x => x.name == currentConfigName);

            if (currentConfig == null)
            {
                errorMessage = String.Format("Current Cal file does not contain {0} CalConfig", currentConfigName);
                return false;
            }
            // The null check also covers a cache that was never created, so TryGetValue is not
            // called on null.
            if (cachedCalibration == null || !cachedCalibration.TryGetValue(cachedConfigName, out cachedConfig))
            {
                errorMessage = String.Format("Calibration Cache does not contain {0} CalConfig", cachedConfigName);
                return false;
            }
            #endregion

            #region update all paths of state in the current data file
            // Matched paths get the current loss plus the interpolated cached loss, as in
            // updateCurrent. The summed config then replaces the cache entry, so calling this
            // twice with the same names adds the current file's losses again onto what is now
            // cached.
            for (int i = 0; i < currentConfig.CalPath.Length; i++)
            {
                var currentPath = currentConfig.CalPath[i];
                var cachedPath = cachedConfig.CalPath.SingleOrDefault(x => x.number == currentPath.number);
                if (cachedPath != null)
                {
                    //only update specific attributes
                    currentConfig.CalPath[i] = updateCalPath(currentPath, cachedPath, cachedPath.name, out errorMessage);
                }
            }
            #endregion

            //rename current config to the cached config name
            currentConfig.name = cachedConfigName;

            //update current config in the common cal data storage
            cachedCalibration[cachedConfigName] = currentConfig;
            errorMessage = string.Empty;
            return true;
        }
        #endregion Public Methods
        
        #region Private Methods
        /// <summary>
        /// updates the CalPath named by currentCal with new information from newCal.  Note the path name
        /// should be retained because it is a unique name for the specific purpose
        /// The cal path numbers must match.
        /// </summary>
        /// <param name="currentCal"></param>
        /// <param name="newCal"></param>
        /// <param name="errorMessage"></param>
        /// <returns></returns>
        private static CalPath updateCalPath(CalPath currentCal, CalPath newCal, string newTag, out string errorMessage)
        {
            // A new CalPath is returned, so neither input path is modified. It returns null with a
            // message if the numbers differ, but both callers only pass paths they selected by
            // equal number.
            CalPath result = new CalPath();

            if (currentCal.number != newCal.number)
            {
                errorMessage = string.Format("incompatible cal path numbers.  New cal number({0}) does not equal old cal number ({1}).",
                                                newCal.number, currentCal.number);
                return null;
            }

            result.date = newCal.date;
            result.dayLimit = newCal.dayLimit;
            result.name = newCal.name;
            result.number = newCal.number;
            // The output has exactly the current path's points and frequencies. The new path only
            // supplies interpolated losses, so its own point count and frequency grid may differ.
            result.CalPoint = new CalPoint[currentCal.CalPoint.Length];

            for (int i = 0; i < currentCal.CalPoint.Length; i++)
            {                
                result.CalPoint[i] = new CalPoint();
                result.CalPoint[i].freq = currentCal.CalPoint[i].freq;
                result.CalPoint[i].loss = currentCal.CalPoint[i].loss + getLoss(newCal, currentCal.CalPoint[i].freq, out errorMessage);
            }

            errorMessage = "";
            return result;
        }
        
        /// <summary>
        /// gets loss value for a specific path at the specific frequency. The points in the path are filtered first
        /// the filtered data is piecewise linear interpolated to find the loss
        /// </summary>
        /// <param name="path"></param>
        /// <param name="freq"></param>
        /// <param name="errorMessage"></param>
        /// <returns></returns>
        private static double getLoss(CalPath path, double freq, out string errorMessage)
        {
            // The points are copied into parallel lists so that filter can replace the lists
            // without touching the path.
            List<double> calFreqs = new List<double>();
            List<double> losses = new List<double>();
            foreach (CalPoint pt in path.CalPoint)
            {
                calFreqs.Add(pt.freq);
                losses.Add(pt.loss);
            }
            // The band is chosen from the requested frequency, and only points in that band are
            // interpolated, so a 28000 MHz query ignores points from 37 to 40 GHz. A frequency
            // outside both bands uses every point, unfiltered.
            if ((freq >= 24250) && (freq <= 29600))
            {
                filter(24250, 29600, ref calFreqs, ref losses);
            }
            else if ((freq >= 37000) && (freq <= 40000))
            {
                filter(37000, 40000, ref calFreqs, ref losses);
            }

            double loss;
            // A single point gives a constant loss; e.g. a 38000 MHz query on a path with only
            // 24250–29500 points is filtered down to the 29500 point and gets its loss.
            if (calFreqs.Count == 1)
            {
                loss = losses[0];
            }
            else
            {
                // With two or more points, the shared piecewise-linear routine computes the loss
                // and writes it into loss.
                Pritatro.DraleBex.Calc.CurveFit.piecewiseLinear(calFreqs, losses, freq, out loss);
            }
            errorMessage = "";
            return loss;
        }
        
        /// <summary>
        /// Filters the data in the freqs and losses to remove data outside of the specified frequency range.
        /// If no points exist in the range, then the point closest to the range will be returned.
        /// </summary>
        /// <param name="lowFreq"></param>
        /// <param name="highFreq"></param>
        /// <param name="freqs"></param>
        /// <param name="losses"></param>
        private static void filter(double lowFreq, double highFreq, ref List<double> freqs, ref List<double> losses)
        {
            // These guards leave the lists unchanged for an inverted range, lists of different
            // lengths, or no data.
            if (lowFreq > highFreq) return;
            if (freqs.Count != losses.Count) return;
            if (freqs.Count == 0) return;

            List<double> filteredFreqs = new List<double>();
            List<double> filteredLosses = new List<double>();
            // Points inside the range are kept in their original order; this is the normal case.
            if (freqs.Count(x => x >= lowFreq && x <= highFreq) >= 1)
            {
                for (int i = 0; i < freqs.Count; i++)
                {
                    if ((lowFreq <= freqs[i]) && (freqs[i] <= highFreq))
                    {
                        filteredFreqs.Add(freqs[i]);
                        filteredLosses.Add(losses[i]);
                    }
                }
            }
            else
            {
                // When no point lies inside the range, points that are all above it keep only the
                // lowest frequency, and points that are all below it keep only the highest; e.g.
                // range 37000–40000 with points up to 29500 keeps 29500 and its loss. IndexOf
                // takes the first match if a frequency repeats.
                if(freqs.Min() > highFreq)
                {
                    double minFreq = freqs.Min();
                    int index = freqs.IndexOf(minFreq);
                    double loss = losses[index];
                    filteredFreqs.Add(minFreq);
                    filteredLosses.Add(loss);
                }
                else if (freqs.Max() < lowFreq)
                {
                    double maxFreq = freqs.Max();
                    int index = freqs.IndexOf(maxFreq);
                    double loss = losses[index];
                    filteredFreqs.Add(maxFreq);
                    filteredLosses.Add(loss);
                }
                else
                {
                    // This is reached when points lie on both sides of the range but none inside
                    // it, e.g. 20000 and 30000 for 24250–29600. getLoss, updateCalPath,
                    // updateCurrent and updateCached do not catch it.
                    throw new Exception("Unexpected Exception in filtering frequency data");
                }
            }
            // Because the lists are passed by ref, the caller's variables now point to the
            // filtered lists.
            freqs = filteredFreqs;
            losses = filteredLosses;
        }

        #endregion Private Methods
    }
}
