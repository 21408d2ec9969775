namespace MeasureProcessing
{
    #region Directives
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.Reflection;
    using System.Windows.Forms;
    using System.Xml.Serialization;
    using BriveDor;
    #endregion

    internal class NamespaceDoc
    {
    }

    /// <summary>
    /// These settings are a value type, so MeasureProcess holds its own copy, and later changes to
    /// the caller's copy do not reach a running process.
    /// </summary>
    [Serializable]
    public struct MeasureProcessParameters:IParameter, IComparable
    {
        #region Fields

        #region Static
        #endregion

        #region Normal
        [Description("Measure process name used for logging purposes.")]
        public String ProcessName;
        [Description("Measure critiera that has to be met in order to end measurement.")]
        public MeasureCriteria MeasureCriteria;
        [Description("Measure return type for the final measurement value.")]
        public MeasureReturnType MeasureReturnType;
        /// <summary>
        /// The completion check in MeasureProcess ends on this count only when Timeout is exactly
        /// -1, not for any negative value.
        /// </summary>
        [Description("Maximum number of readings allowed to meet measure criteria before ending the measurement process; NOT used if Timeout >= 0 or MeasureCriteria = Timer.")]
        public int MaxReadingsAllowed;
        /// <summary>
        /// Only exactly -1 turns the timeout off in MeasureProcess; any other value, including
        /// other negatives, sets an end time that many seconds from when the measurement is
        /// cleared.
        /// </summary>
        [Description("Timeout value in seconds.  Set to -1 for infinite timeout so that MaxReadingsAllowed will be used instead.  For MeasureCriteria = Timer, this is amount of time to run the measurement.")]
        public double Timeout;
        /// <summary>
        /// This is also the size of the ring buffer of readings, and MeasureProcess divides by it,
        /// so it must be greater than zero for any criteria other than Timer.
        /// </summary>
        [Description("Number of consecutive readings that must meet the specific measurement criteria.  Not used if MeasureCriteria = Timer.")]
        public int ReadingsToMeetCriteria;
        [Description("Max difference allowed between high and low readings across set of readings to indicate a stable measurement.")]
        public double StabilityMaxDeltaAllowed;
        [Description("High spec limit value to use for InSpec MeasureCriteria values.  This value is auto-updated if LimitMeasCode is set.")]
        public double HighLimit;
        [Description("Low spec limit value to use for InSpec MeasureCriteria values.  This value is auto-updated if LimitMeasCode is set.")]
        public double LowLimit;
        [Description("Limit measure code to use for InSpec MeasureCriteria values instead of using HighLimit and LowLimit discrete values.")]
        public string LimitMeasCode;
        /// <summary>
        /// Values are rounded half up to a multiple of this; 0 turns rounding off. With Resolution
        /// 0.5, a reading of 1.26 becomes floor(2.52 + 0.5) * 0.5 = 1.5.
        /// </summary>
        [Description("Used to round the measurements for Stable MeasureCriteria checks. It is NOT used to round the final answer.")]
        public double Resolution;
        [XmlIgnore, NonSerialized, Description("Logging handler delegate.  Set to null to disable logging.")]
        public MeasLoggingHandler LoggingHandler;
        #endregion

        #endregion

        #region Methods

        #region Constructors
        public MeasureProcessParameters(string ProcessName, MeasureCriteria MeasureCriteria, MeasureReturnType MeasureReturnType,
                            int MaxReadingsAllowed, int Timeout, int ReadingsToMeetCriteria,
                            double StabilityMaxDeltaAllowed, double HighLimit, double LowLimit, string limitMeasCode, 
                            double Resolution, MeasLoggingHandler loggingHandler)
        {
            this.ProcessName = ProcessName;
            this.MeasureCriteria = MeasureCriteria;
            this.MeasureReturnType = MeasureReturnType;
            this.MaxReadingsAllowed = MaxReadingsAllowed;
            this.Timeout = Timeout;
            this.ReadingsToMeetCriteria = ReadingsToMeetCriteria;
            this.StabilityMaxDeltaAllowed = StabilityMaxDeltaAllowed;
            this.HighLimit = HighLimit;
            this.LowLimit = LowLimit;
            this.LimitMeasCode = limitMeasCode;
            this.Resolution = Resolution;
            this.LoggingHandler = loggingHandler;
        }// MeasureProcessParameters

        /// <summary>
        /// This constructor fills the numeric fields with int.MinValue placeholders, so
        /// IsParameterValueValid returns false until ReadingsToMeetCriteria, or Timeout for Timer,
        /// is set.
        /// </summary>
        public MeasureProcessParameters(ParameterBaseAttribute attribute)
        {
            this.ProcessName = attribute.Name;
            this.MeasureCriteria = MeasureCriteria.Stable;
            this.MeasureReturnType = MeasureReturnType.Average;
            this.MaxReadingsAllowed = int.MinValue;
            this.Timeout = -1.0;
            this.ReadingsToMeetCriteria = int.MinValue;
            // int.MinValue turns into -2147483648.0 when stored in these doubles, not
            // double.MinValue.
            this.StabilityMaxDeltaAllowed = int.MinValue;
            this.HighLimit = int.MinValue;
            this.LowLimit = int.MinValue;
            this.LimitMeasCode = String.Empty;
            this.Resolution = int.MinValue;
            this.LoggingHandler = null;
        }// MeasureProcessParameters

        #endregion Constructors

        #region ToString
        public override string ToString()
        {
            return string.Format("ProcessName={0} | Criteria={1} | MeasureReturnType={2} | ReadingToMeetCriteria={3} | MaxReadingsAllowed={4} | Timeout={5} | StabilityMaxDelta={6} | HighLimit={7} | LowLimit={8} | Resolution={9}",
                this.ProcessName, this.MeasureCriteria, this.MeasureReturnType, this.ReadingsToMeetCriteria, this.MaxReadingsAllowed, 
                this.Timeout, this.StabilityMaxDeltaAllowed, this.HighLimit, this.LowLimit, this.Resolution);
        }// ToString

        /// <summary>
        /// formatSpecifier is ignored; this overload only gives the line-per-field layout.
        /// </summary>
        public string ToString(string formatSpecifier)
        {
            return string.Format("ProcessName = {0}\r\nCriteria = {1}\r\nMeasureReturnType = {2}\r\nReadingToMeetCriteria = {3}\r\nMaxReadingsAllowed = {4}\r\nTimeout = {5}\r\nStabilityMaxDelta = {6}\r\nHighLimit = {7}\r\nLowLimit = {8}\r\nResolution = {9}",
                this.ProcessName, this.MeasureCriteria, this.MeasureReturnType, this.ReadingsToMeetCriteria, this.MaxReadingsAllowed,
                this.Timeout, this.StabilityMaxDeltaAllowed, this.HighLimit, this.LowLimit, this.Resolution);
        }// ToString
        #endregion

        #region ToDataGridView
        /// <summary>
        /// Each public field gets its own grid row, so this parameter spans several rows; this is
        /// why IsInOneRowOfDataGridView returns false.
        /// </summary>
        public void ToDataGridView(PropertyInfo parameterProperty, ref DataGridView dataGridView, bool parameterDisabled)
        {
            string tempDescription = string.Empty;
            string tempValue = string.Empty;
            DataGridViewRow dataGridViewRow = null;
            bool grayText = false;
            int rowIndex;
            ParameterBaseAttribute measureProcessAttribute = Parameters.GetParameterAttribute(parameterProperty);

            foreach (FieldInfo field in this.GetType().GetFields())
            {
                // Only get public fields from this class object.
                if (field.FieldType.IsPublic && field.Name != "LoggingHandler")
                {
                    rowIndex = dataGridView.Rows.Add();
                    dataGridViewRow = dataGridView.Rows[rowIndex];
                    grayText = false;

                    // Determine if we gray this parameter, which effectively makes it "output-only", or if it is a "required input".
                    if (field.Name == "ProcessName" || field.Name == "LoggingHandler")
                    {
                        grayText = true;
                    }

                    if (field.Name == "HighLimit" || field.Name == "LowLimit")
                    {
                        // Limits are editable only for InSpec criteria with no LimitMeasCode; when
                        // a code is given the limits come from it, so they are shown grayed as
                        // output.
                        if (this.MeasureCriteria == MeasureCriteria.InSpec || this.MeasureCriteria == MeasureCriteria.StableInSpec)
                        {
                            if (!string.IsNullOrEmpty(this.LimitMeasCode))
                            {
                                grayText = true;
                            }
                        }
                        else
                        {
                            grayText = true;
                        }
                    }

                    if (field.Name == "LimitMeasCode")
                    {
                        if (this.MeasureCriteria == MeasureCriteria.InSpec || this.MeasureCriteria == MeasureCriteria.StableInSpec)
                        {
                            grayText = false;
                        }
                        else
                        {
                            grayText = true;
                        }
                    }

                    // Show max readings only if Timeout is < 0.
                    if (field.Name == "MaxReadingsAllowed")
                    {
                        if (this.Timeout >= 0 || this.MeasureCriteria == MeasureCriteria.Timer)
                        {
                            grayText = true;
                        }
                    }

                    // Show readings to meet crtieria only if we are not using a timer-based criteria.
                    if (field.Name == "ReadingsToMeetCriteria" &&
                       this.MeasureCriteria == MeasureCriteria.Timer)
                    {
                        grayText = true;
                    }

                    // Style precedence is disabled over grayed over invalid, so a grayed field
                    // never shows red even when the setup is invalid.
                    if (parameterDisabled)
                    {
                        dataGridViewRow.DefaultCellStyle.ForeColor = System.Drawing.Color.LightGray;
                    }
                    else if (grayText)
                    {
                        dataGridViewRow.DefaultCellStyle.ForeColor = System.Drawing.Color.Gray;
                    }
                    else if (!this.IsParameterValueValid() && measureProcessAttribute.RequiredInDataContainer)
                    {
                        dataGridViewRow.DefaultCellStyle.ForeColor = System.Drawing.Color.Red;
                    }

                    object[] attributes = field.GetCustomAttributes(typeof(DescriptionAttribute), true);
                    if (attributes.Length > 0)
                    {
                        tempDescription = ((DescriptionAttribute)attributes[0]).Description;
                    }
                    else
                    {
                        tempDescription = string.Empty;
                    }


                    // Name
                    Parameters.SetDataGridViewCell(dataGridViewRow, "Name", measureProcessAttribute.Name + "." + field.Name, true);

                    // Value
                    Parameters.SetDataGridViewCell(dataGridViewRow, "Value", field.FieldType, field.GetValue(this), grayText);
                    
                    // Type
                    Parameters.SetDataGridViewCell(dataGridViewRow, "Type", field.FieldType.Name, true);

                    // Units
                    if (field.Name == "HighLimit" || field.Name == "LowLimit" || field.Name == "StabilityMaxDeltaAllowed")
                    {
                        Parameters.SetDataGridViewCell(dataGridViewRow, "Units", measureProcessAttribute.Units, true);
                    }
                    else if (field.Name == "ReadingsToMeetCriteria" || field.Name == "MaxReadingsAllowed")
                    {
                        Parameters.SetDataGridViewCell(dataGridViewRow, "Units", "Count", true);
                    }
                    else if (field.Name == "Timeout")
                    {
                        Parameters.SetDataGridViewCell(dataGridViewRow, "Units", "Seconds", true);
                    }
                    else
                    {
                        Parameters.SetDataGridViewCell(dataGridViewRow, "Units", "", true);
                    }

                    // Default
                    Parameters.SetDataGridViewCell(dataGridViewRow, "Default", "", true);

                    // Description
                    Parameters.SetDataGridViewCell(dataGridViewRow, "Description", measureProcessAttribute.Description + "  " + tempDescription, true);

                    // PropertyInfo
                    Parameters.SetDataGridViewCell(dataGridViewRow, "PropertyInfo", parameterProperty, true);

                    if (field.Name == "Timeout")
                    {
                        // The thicker divider under Timeout splits the grid into rows for criteria
                        // setup and rows for limits and stability.
                        dataGridViewRow.DividerHeight = 2;
                    }
                }
            }
        }	// ToDataGridView 

        #endregion

        #region ToList
        /// <summary>
        /// Creates a list of paramters from this class object.
        /// </summary>
        /// <param name="parameterName">Parameter name to add to the list entries.</param>
        /// <param name="parameterList">List that was passed in which is updated with this class object's data.</param>
        public void ToList(string parameterName, ref SortedList<string, string> parameterList)
        {
            // Keys are parameterName.field; SortedList.Add throws ArgumentException if the list
            // already holds those keys, so each parameter name can be added only once.
            foreach (System.Reflection.FieldInfo field in this.GetType().GetFields())
            {
                // Only get public fields from this class object.
                if (field.FieldType.IsPublic && field.Name != "LoggingHandler")
                {
                    object fieldValue = field.GetValue(this);
                    if (fieldValue != null)
                    {
                        parameterList.Add(String.Format("{0}.{1}", parameterName, field.Name), fieldValue.ToString());
                    }
                    else
                    {
                        parameterList.Add(String.Format("{0}.{1}", parameterName, field.Name), "");
                    }
                }
            }
        }   // ToList
        #endregion

        #region IsParameterValueValid
        /// <summary>
        /// Method to determine if parameter setup is valid.
        /// </summary>
        /// <returns>True if part of a parameter is valid.</returns>
        public bool IsParameterValueValid()
        {
            // This short check leaves out the MaxReadingsAllowed and limit rules that the overload
            // with a message also applies.
            if (this.MeasureCriteria == MeasureCriteria.Timer)
            {
                if (this.Timeout > 0.0)
                {
                    return true;
                }
            }
            else
            {
                if (this.ReadingsToMeetCriteria > 0)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Method to determine if parameter setup is valid.
        /// </summary>
        /// <param name="errorMessage">Reference parameter which is filled with error message if setup is invalid.</param>
        /// <returns>True if part of a parameter is valid.</returns>
        public bool IsParameterValueValid(out string errorMessage)
        {
            // Set default values.
            bool valueIsValid = true;
            errorMessage = null;

            if (this.MeasureCriteria == MeasureCriteria.Timer)
            {
                if (this.Timeout <= 0.0)
                {
                    valueIsValid = false;
                    errorMessage = "MeasureCriteria of Timer must have a Timeout setting > 0.";
                }
            }
            else
            {
                if (this.ReadingsToMeetCriteria <= 0)
                {
                    valueIsValid = false;
                    errorMessage = "ReadingsToMeetCriteria must be > 0 when not using a Timer measure criteria.";
                }
                // When more than one rule fails, errorMessage holds only the last failing rule's
                // message.
                if (this.Timeout < 0.0 && this.MaxReadingsAllowed <= 0)
                {
                    valueIsValid = false;
                    errorMessage = "MaxReadingsAllowed must be > 0 when Timeout parameter is not being used (set to -1).";
                }
            }

            if (this.MeasureCriteria == MeasureCriteria.InSpec || this.MeasureCriteria == MeasureCriteria.StableInSpec)
            {
                // Only NaN limits are rejected here; the int.MinValue placeholders from the
                // attribute constructor count as defined.
                if (double.IsNaN(this.HighLimit) || double.IsNaN(this.LowLimit))
                {
                    valueIsValid = false;
                    if (string.IsNullOrEmpty(this.LimitMeasCode))
                    {
                        errorMessage = string.Format("High/low limits are not defined for measure criteria of '{0}'.", this.MeasureCriteria);
                    }
                    else
                    {
                        errorMessage = string.Format("Cannot find test spec with meas code '{0}' in global test specs table in order to get high/low limits for measure criteria of '{1}'.", this.LimitMeasCode, this.MeasureCriteria);
                    }
                }
            }

            return valueIsValid;
        }

        #endregion

        #region IsInOneRowOfDataGridView
        /// <summary>
        /// This method is used for comparing a parameter class object and seeing if it fits within a single row of the Parameters DataGridView object.  Not all derived classes will have this method.
        /// </summary>
        /// <returns>False for this class.</returns>
        public bool IsInOneRowOfDataGridView()
        {
            return false;
        }	// IsInOneRowOfDataGridView 
        #endregion

        #region SetFromDataGridView
        /// <summary>
        /// This method is for setting the values in a Parameter class object from the values in a single row of the Parameter DataGridViewRow object.  Not all derived classes will have this method.
        /// </summary>
        /// <param name="lookupName1">First parameter containing the name of the value to be set in the Parameter class object from the Parameter DataGridViewRow object.</param>
        /// <param name="lookupName2">Second parameter that works with lookupName1 to identify the specific value to be set in the Parameter class object from the Parameter DataGridViewRow object.</param>
        /// <param name="dataGridView">Reference parameter which is the parameters DataGridView object which fills the Parameter class object with values.</param>
        public bool SetFromDataGridView(string lookupName1, string lookupName2, DataGridView dataGridView)
        {
            // Since this class takes up multiple rows in the data grid view, this method is not used.
            return false;
        }   // SetFromDataGridView 

        #endregion

        #region Initialize
        /// <summary>
        /// Sets the logging handler and, when given, the high and low limits.
        /// </summary>
        /// <param name="initValues">Object array of init values to send in.</param>
        public void Initialize(object[] initValues)
        {
            if (initValues != null)
            {
                // initValues[0] must be a MeasLoggingHandler or null; any other type throws
                // InvalidCastException, and an empty array throws IndexOutOfRangeException.
                this.LoggingHandler = (MeasLoggingHandler)initValues[0];

                if (initValues.Length > 1 && initValues[1] != null)
                {
                    this.HighLimit = Convert.ToDouble(initValues[1]);
                }

                if (initValues.Length > 2 && initValues[2] != null)
                {
                    this.LowLimit = Convert.ToDouble(initValues[2]);
                }
            }
        }
        #endregion

        #region CompareTo
        /// <summary>
        /// Compares parameters passed in with this objects values to see if they are equal or not.
        /// </summary>
        /// <param name="parametersToCompare">Parameter that was passed in to compare with this object.</param>
        /// <returns>int with 0 for equal or 1 for not equal.</returns>
        public int CompareTo(object parametersToCompare)
        {
            // This gives an equality test, not an order: 1 means different and never -1, so it
            // must not be used for sorting. A non-MeasureProcessParameters argument throws
            // InvalidCastException.
            int compareResult = 0;

            if(this.ProcessName != ((MeasureProcessParameters)parametersToCompare).ProcessName)
            {
                compareResult = 1;
            }
            else if(this.MeasureCriteria != ((MeasureProcessParameters)parametersToCompare).MeasureCriteria)
            {
                compareResult = 1;
            }
            else if(this.MeasureReturnType != ((MeasureProcessParameters)parametersToCompare).MeasureReturnType)
            {
                compareResult = 1;
            }
            else if(this.MaxReadingsAllowed != ((MeasureProcessParameters)parametersToCompare).MaxReadingsAllowed)
            {
                compareResult = 1;
            }
            else if(this.Timeout != ((MeasureProcessParameters)parametersToCompare).Timeout)
            {
                compareResult = 1;
            }
            else if(this.ReadingsToMeetCriteria != ((MeasureProcessParameters)parametersToCompare).ReadingsToMeetCriteria)
            {
                compareResult = 1;
            }
            else if(this.StabilityMaxDeltaAllowed != ((MeasureProcessParameters)parametersToCompare).StabilityMaxDeltaAllowed)
            {
                compareResult = 1;
            }
            else if(this.HighLimit != ((MeasureProcessParameters)parametersToCompare).HighLimit)
            {
                compareResult = 1;
            }
            else if (this.LowLimit != ((MeasureProcessParameters)parametersToCompare).LowLimit)
            {
                compareResult = 1;
            }
            else if (this.LimitMeasCode != ((MeasureProcessParameters)parametersToCompare).LimitMeasCode)
            {
                compareResult = 1;
            }
            else if (this.Resolution != ((MeasureProcessParameters)parametersToCompare).Resolution)
            {
                compareResult = 1;
            }

            return compareResult;
        }
        #endregion

        #endregion
    }// MeasureProcessParameters

    /// <summary>
    /// Takes readings one at a time until the criteria are met or a count or time limit is reached.
    /// Results are read from the properties once MeasurementDone is true.
    /// </summary>
    public class MeasureProcess
    {
        /// <summary>Process names the runners look a measure process up by.</summary>
        public enum MeasureProcessNameType { TX_POWER }

        #region Fields

        #region Static
        internal static string EQUIP_NAME_FOR_LOGGING = "TEST_APP_2010";
        public static MeasLoggingHandler GlobalLogHandler = null;
        #endregion

        #region Normal
        public MeasureProcessParameters Parameters;
        public double readingAverage { get; private set; }
        public double highestReading { get; private set; }
        public double lowestReading { get; private set; }
        public double outOfSpecReading { get; private set; }
        public bool ReadingsAreMonotonic { get; private set; }
        public bool ReadingsUnstable { get; private set; }
        public bool ReadingsOutOfSpec { get; private set; }
        public bool MeasurementCriteriaSatisfied { get; private set; }
        public bool MeasurementDone { get; private set; }
        public double FinalMeasurement { get; private set; }

        private List<double> readings;
        private int totalReadings;  // Total number of readings.
        private int latestReadingIndex; // Index of latest measurement.
        private DateTime measureEndTime;  // Time to end measurement process.

        #endregion

        #endregion

        #region Methods

        /// <summary>
        /// The GlobalLogHandler fallback is applied to this instance's copy of the parameters, and
        /// only at construction.
        /// </summary>
        public MeasureProcess(MeasureProcessParameters measureProcessParameters)
        {
            this.Parameters = measureProcessParameters;
         
            // Setup global logging handler if necessary.
            if (GlobalLogHandler != null && this.Parameters.LoggingHandler == null)
            {
                this.Parameters.LoggingHandler = GlobalLogHandler;
            }

            this.ClearMeasurement();
        }

        public void ProcessNextReading(double measurementReading)
        {
            // Local variables.
            string logMessage = string.Empty;

            // Check to see if this is a new measurement or not.
            if (this.MeasurementDone || this.totalReadings == 0)
            {
                this.ClearMeasurement();
            }

            // Create a new collection with length of # of reading to meet criteria.
            if (this.readings == null)
            {
                this.readings = new List<double>(Parameters.ReadingsToMeetCriteria);
            }

            // Update total # of readings taken.
            this.totalReadings += 1;

            if (this.Parameters.MeasureCriteria == MeasureCriteria.Timer)
            {
                // In Timer mode the window grows to hold every reading so far, so the modulo below
                // never wraps and statistics cover all readings. This changes this instance's own
                // copy of the parameters.
                this.Parameters.ReadingsToMeetCriteria = this.totalReadings;
            }

            // Determine the index of the latest reading based on total number of readings and # of readings to meet criteria.
            this.latestReadingIndex = (this.totalReadings - 1) % this.Parameters.ReadingsToMeetCriteria;

            // Store newest reading at the latestReadingIndex.
            if (this.latestReadingIndex >= this.readings.Count)
            {
                this.readings.Add(measurementReading);
            }
            else
            {
                this.readings[this.latestReadingIndex] = measurementReading;
            }

            // Log info to this logging method if it is set.
            if (this.Parameters.LoggingHandler != null)
            {
                // Log start of measure process.
                if (this.totalReadings == 1)
                {
                    this.Parameters.LoggingHandler(EQUIP_NAME_FOR_LOGGING, "Measure Process", "Start measure process: "+this.Parameters.ToString(), TraceEventType.Information);
                }

                // Log reading.
                logMessage = string.Format("{0} Reading {1}: {2}", this.Parameters.ProcessName, this.totalReadings, measurementReading);
                this.Parameters.LoggingHandler(EQUIP_NAME_FOR_LOGGING, "Measure Process", logMessage, TraceEventType.Information);
            }


            // Process readings when we have received enough to do so.
            if (this.totalReadings >= this.Parameters.ReadingsToMeetCriteria)
            {
                this.processReadings();
            }

            // Check to see if the measure process is completed because either criteria has been satisfied or because we've reached a maximum timeout/max number of readings.
            this.checkIfMeasurementIsDone();

            // Log end of measure process and write out final measurement value if available.
            if (this.MeasurementDone)
            {
                // The final value must be set after the completion check, because it depends on
                // MeasurementDone and MeasurementCriteriaSatisfied.
                this.setFinalMeasurement();

                if (this.Parameters.LoggingHandler != null)
                {
                    logMessage = string.Format("End {0} measure process: Final measurement = {1}", this.Parameters.ProcessName, this.FinalMeasurement);
                    this.Parameters.LoggingHandler(EQUIP_NAME_FOR_LOGGING, "Measure Process", logMessage, TraceEventType.Information);
                }
            }
        }   // ProcessNextReading

        private void processReadings()
        {
            // Local variables.
            double displayedReadingAverage = 0.0;
            double displayedHighestReading = 0.0;
            double displayedLowestReading = 0.0;
            // This local shadows the field of the same name and holds the running sum, not a
            // count.
            double totalReadings = 0.0;
            int readingsIndex = 0;
            double currentReading = 0.0;
            double lastReading = 0.0;
            int currentReadingChange = 0;
            int lastReadingChange = 0;

            // Reset various reading statistics to default values.
            this.outOfSpecReading = double.MinValue;
            this.ReadingsOutOfSpec = false;
            this.ReadingsAreMonotonic = true;

            this.readingAverage = double.MinValue;
            this.highestReading = double.MinValue;
            this.lowestReading = double.MaxValue;

            // A window of one or two readings cannot show a direction trend, so it is never
            // treated as monotonic.
            if (this.Parameters.ReadingsToMeetCriteria <= 2)
            {
                this.ReadingsAreMonotonic = false;
            }

            // The walk runs from the newest reading backwards, wrapping from slot 0 to the last
            // slot; for monotonic checks only the order matters, and a backwards walk keeps the
            // same pattern.
            readingsIndex = this.latestReadingIndex;

            for (int i = 0; i < this.Parameters.ReadingsToMeetCriteria; i++)
            {
                // Check criteria for monotonic readings (always rising/always falling).

                // Get high and low readings before resolution is applied.
                if (readings[readingsIndex] > this.Parameters.HighLimit || readings[readingsIndex] < this.Parameters.LowLimit)
                {
                    this.ReadingsOutOfSpec = true;
                    this.outOfSpecReading = readings[readingsIndex];
                }
                if (this.readings[readingsIndex] > this.highestReading)
                {
                    this.highestReading = readings[readingsIndex];
                }
                if (this.readings[readingsIndex] < this.lowestReading)
                {
                    this.lowestReading = readings[readingsIndex];
                }

                currentReading = readings[readingsIndex];

                // Round readings for monotonic and stability checks.
                if (this.Parameters.Resolution != 0)
                {
                    currentReading = Math.Floor((currentReading / this.Parameters.Resolution) + 0.5) * this.Parameters.Resolution;
                }

                if (i >= 1)
                {
                    if ((currentReading - lastReading) > 0)
                    {
                        currentReadingChange = 1;
                    }
                    else if ((currentReading - lastReading) < 0)
                    {
                        currentReadingChange = -1;
                    }
                    else
                    {
                        currentReadingChange = 0;
                    }
                }

                // After at least two readings, see if the direction of the last reading change was the same as this one.
                if (i >= 2)
                {
                    // A repeated rounded value also breaks monotonic, so a flat run counts as not
                    // ramping.
                    if ((currentReadingChange != lastReadingChange) || currentReadingChange == 0)
                    {
                        this.ReadingsAreMonotonic = false;
                    }
                }

                lastReading = currentReading;
                lastReadingChange = currentReadingChange;

                totalReadings = totalReadings + readings[readingsIndex];

                if (readingsIndex == 0)
                {
                    readingsIndex = this.Parameters.ReadingsToMeetCriteria - 1;
                }
                else
                {
                    readingsIndex = readingsIndex - 1;
                }
            }

            // Get reading exact average for output.
            this.readingAverage = totalReadings / this.Parameters.ReadingsToMeetCriteria;

            // Get the display versions of the high, low, and average readings.
            if (this.Parameters.Resolution != 0)
            {
                displayedHighestReading = Math.Floor((this.highestReading / this.Parameters.Resolution) + 0.5) * this.Parameters.Resolution;
                displayedLowestReading = Math.Floor((this.lowestReading / this.Parameters.Resolution) + 0.5) * this.Parameters.Resolution;
                displayedReadingAverage = Math.Floor((this.readingAverage / this.Parameters.Resolution) + 0.5) * this.Parameters.Resolution;
            }
            else
            {
                displayedHighestReading = this.highestReading;
                displayedLowestReading = lowestReading;
                displayedReadingAverage = this.readingAverage;
            }

            // Check criteria for readings on this.
            if (Parameters.MeasureCriteria == MeasureCriteria.StableFromAverage) // Is within a max delta allowed of the average reading.
            {
                // Readings are Stable when it meets criteria below.
                // High stable is average + deltaMax.  Low stable is average - deltaMax.
                // High is < high stable, low is > low stable, and we don't have monotinic read values (always rising or always falling).
                if (Math.Abs(displayedHighestReading - displayedReadingAverage) <= Parameters.StabilityMaxDeltaAllowed &&		// Within deltaMax of average reading.
                   Math.Abs(displayedReadingAverage - displayedLowestReading) <= Parameters.StabilityMaxDeltaAllowed &&	    // Within deltaMax of average reading.
                   this.ReadingsAreMonotonic == false)                                                                  // Readings are not monotonic.
                {
                    this.ReadingsUnstable = false;
                }
                else
                {
                    this.ReadingsUnstable = true;
                }
            }
            else if ((Parameters.MeasureCriteria == MeasureCriteria.Stable) ||   // Is within a max delta of highest/lowest reading.
                (Parameters.MeasureCriteria == MeasureCriteria.StableInSpec))
            {
                // Readings are Stable when it meets criteria below.
                // High is <= deltaMax from low and we don't have monotinic read values (always rising or always falling).
                if ((displayedHighestReading - displayedLowestReading) <= Parameters.StabilityMaxDeltaAllowed &&   // Within deltaMax of high and low.
                   this.ReadingsAreMonotonic == false)                                                             // Readings are not monotonic.
                {
                    this.ReadingsUnstable = false;
                }
                else
                {
                    this.ReadingsUnstable = true;
                }
            }
            else // No stable criteria is set, so assume it is set as stable.
            {
                this.ReadingsUnstable = false;
            }

            // Check if the measurement is done based on the measure type.
            this.checkIfMeasurementCriteriaHasBeenSatisfied();
        }   // processReadings

        private void checkIfMeasurementCriteriaHasBeenSatisfied()
        {
            this.MeasurementCriteriaSatisfied = false;

            // Check if measure is done based the MeasureCriteria.
            if (this.Parameters.MeasureCriteria == MeasureCriteria.Stable && !this.ReadingsUnstable)
            {
                this.MeasurementCriteriaSatisfied = true;
            }
            else if (Parameters.MeasureCriteria == MeasureCriteria.InSpec && !this.ReadingsOutOfSpec)
            {
                this.MeasurementCriteriaSatisfied = true;
            }
            else if (Parameters.MeasureCriteria == MeasureCriteria.StableInSpec && !this.ReadingsUnstable && !this.ReadingsOutOfSpec)
            {
                this.MeasurementCriteriaSatisfied = true;
            }
            else if (Parameters.MeasureCriteria == MeasureCriteria.StableFromAverage && !this.ReadingsUnstable)
            {
                this.MeasurementCriteriaSatisfied = true;
            }
            else if (Parameters.MeasureCriteria == MeasureCriteria.ReadingCount && this.totalReadings == Parameters.ReadingsToMeetCriteria)
            {
                this.MeasurementCriteriaSatisfied = true;
            }
            else if (Parameters.MeasureCriteria == MeasureCriteria.Timer && DateTime.Now >= this.measureEndTime)
            {
                this.MeasurementCriteriaSatisfied = true;
            }
        }   // checkIfMeasurementCriteriaHasBeenSatisfied

        private void checkIfMeasurementIsDone()
        {
            this.MeasurementDone = false;
            string logMessage = string.Empty;

            if (this.MeasurementCriteriaSatisfied)
            {
                this.MeasurementDone = true;

                if (this.Parameters.LoggingHandler != null)
                {
                    logMessage = string.Format("{0} measure process is complete because measurement criteria has been satisifed.", this.Parameters.ProcessName);
                    this.Parameters.LoggingHandler(EQUIP_NAME_FOR_LOGGING, "Measure Process", logMessage, TraceEventType.Information);
                }
            }
            else if (this.totalReadings == this.Parameters.MaxReadingsAllowed && this.Parameters.Timeout == -1)
            {
                this.MeasurementDone = true;

                if (this.Parameters.LoggingHandler != null)
                {
                    logMessage = string.Format("{0} measure process is complete because reached max number of readings.", this.Parameters.ProcessName);
                    this.Parameters.LoggingHandler(EQUIP_NAME_FOR_LOGGING, "Measure Process", logMessage, TraceEventType.Information);
                }
            }
            else if (this.Parameters.Timeout != -1 && DateTime.Now >= this.measureEndTime)
            {
                this.MeasurementDone = true;

                if (this.Parameters.LoggingHandler != null)
                {
                    logMessage = string.Format("{0} measure process is complete because reached timeout.", this.Parameters.ProcessName);
                    this.Parameters.LoggingHandler(EQUIP_NAME_FOR_LOGGING, "Measure Process", logMessage, TraceEventType.Information);
                }

                // The measurement process timed out before the minimum number of readings for criteria were taken.  Throw a timeout exception.
                if (this.totalReadings < this.Parameters.ReadingsToMeetCriteria)
                {
                    throw new System.TimeoutException(string.Format("{0} measure process timed out before getting enough readings to check measure criteria.  Number of readings was {1} with number of readings to meet criteria set to {2} and timeout set to {3} seconds.", 
                        this.Parameters.ProcessName, this.totalReadings, this.Parameters.ReadingsToMeetCriteria, 
                        this.Parameters.Timeout)) { Source = "MeasureProcess" };
                }
            }

            if (this.MeasurementDone && !this.MeasurementCriteriaSatisfied)
            {
                if (this.ReadingsUnstable)
                {
                    if (this.ReadingsAreMonotonic)
                    {
                        logMessage = string.Format("{0} measure process criteria has NOT been satisfied because readings are unstable because they are monotonic (ramping).", this.Parameters.ProcessName);
                    }
                    else
                    {
                        logMessage = string.Format("{0} measure process criteria has NOT been satisfied because readings are unstable.", this.Parameters.ProcessName);
                    }

                    if (this.Parameters.LoggingHandler != null)
                    {
                        this.Parameters.LoggingHandler(EQUIP_NAME_FOR_LOGGING, "Measure Process", logMessage, TraceEventType.Information);
                    }
                }
                else if (this.ReadingsOutOfSpec)
                {
                    logMessage = string.Format("{0} measure process criteria has NOT been satisfied because readings are out of spec.", this.Parameters.ProcessName);
                    if (this.Parameters.LoggingHandler != null)
                    {
                        this.Parameters.LoggingHandler(EQUIP_NAME_FOR_LOGGING, "Measure Process", logMessage, TraceEventType.Information);
                    }
                }
            }
        }   // checkIfMeasurementIsDone

        private void setFinalMeasurement()
        {
            // Set the final measurement.
            if (this.MeasurementDone)
            {
                if (this.MeasurementCriteriaSatisfied)
                {
                    if (this.Parameters.MeasureReturnType == MeasureReturnType.Average)
                    {
                        this.FinalMeasurement = this.readingAverage;
                    }
                    if (this.Parameters.MeasureReturnType == MeasureReturnType.LastOne)
                    {
                        // latestReadingIndex points at the slot written by this call, so LastOne
                        // is the newest reading.
                        this.FinalMeasurement = this.readings[latestReadingIndex];
                    }
                    if (this.Parameters.MeasureReturnType == MeasureReturnType.Max)
                    {
                        this.FinalMeasurement = this.highestReading;
                    }
                    if (this.Parameters.MeasureReturnType == MeasureReturnType.Min)
                    {
                        this.FinalMeasurement = this.lowestReading;
                    }
                }
                else // Measurement wasn't done due to criteria being satisfied, so force the measurement.
                {
                    // Under InSpec criteria a failing run reports the offending reading, so the
                    // caller sees the value that failed and not the average.
                    if (this.Parameters.MeasureCriteria == MeasureCriteria.InSpec && this.ReadingsOutOfSpec)
                    {
                        this.FinalMeasurement = this.outOfSpecReading;
                    }
                    else if (this.Parameters.MeasureCriteria == MeasureCriteria.StableInSpec && this.ReadingsOutOfSpec)
                    {
                        this.FinalMeasurement = this.outOfSpecReading;
                    }
                    else // Stable measure criteria type and is not in spec, or we timed out before getting enough readings to enable forced measurement.  So reset final measurement and leave it at default.
                    {
                        // double.MinValue marks that no usable result came out of a run that ended
                        // by count or time.
                        this.FinalMeasurement = double.MinValue;
                    }
                }
            }
        }

        public void ClearMeasurement()
        {
            // Destroy current set of readings and set measure properties to default values.
            this.readings = null;
            this.totalReadings = 0;
            this.latestReadingIndex = 0;
            this.ReadingsAreMonotonic = true;
            this.ReadingsUnstable = false;
            this.ReadingsOutOfSpec = false;
            this.MeasurementCriteriaSatisfied = false;
            this.MeasurementDone = false;
            this.readingAverage = double.MinValue;
            this.highestReading = double.MinValue;
            this.lowestReading = double.MaxValue;
            this.outOfSpecReading = double.MinValue;
            this.FinalMeasurement = double.MinValue;

            // The timer starts at clear time, which is either construction or the first reading of
            // each new run, not when the first reading is taken.
            if (this.Parameters.Timeout != -1)
            {
                // Set time to end measure process.
                this.measureEndTime = DateTime.Now;
                this.measureEndTime = this.measureEndTime.AddSeconds(Parameters.Timeout);
            }
        }

        public override string ToString()
        {
            return this.Parameters.ToString();
        } 

        #endregion
    }   // MeasureProcess
}
