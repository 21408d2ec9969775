namespace testapplication.CorrelationData
{
    /// <summary>
    /// How an audio test uses the correlation file: Legacy checks against the stored calibration only,
    /// Correlate normalizes the volume and the response against the file, Normal writes a new file.
    /// </summary>
    public enum CorrelationMode { Legacy, Correlate, Normal }

    /// <summary>The phone's microphones an audio test can sample.</summary>
    public enum PhoneMicrophoneTypes { Primary, Secondary, Tertiary }

    /// <summary>Where a correlation file is kept and whose it is (unit, test, station).</summary>
    public class CorrelationInformation
    {
        public string FilePath { get; set; }
        public string UnitID { get; set; }
        public string CorrelationTestName { get; set; }
        public string SystemStationNumber { get; set; }

        /// <summary>The file: FilePath/UnitID_CorrelationTestName_SystemStationNumber.csv.</summary>
        public string FileName
        {
            get { return System.IO.Path.Combine(FilePath, UnitID + "_" + CorrelationTestName + "_" + SystemStationNumber + ".csv"); }
        }
    }
}
