/*
 * Keeps measurement test specifications as rows of a DataTable, one row per limits set, where a
 * base row has Product, ModelVersion, System and Feature all '*', plus a sorted list of meas codes
 * whose values cache built TestSpec objects. Load reads a length-prefixed, optionally
 * GZip-compressed binary table; unless loading for editing it parks the table in a temporary file
 * and serves lookups from a tab-separated random-access file until PrepareForEditing restores it.
 * Edits change rows, lookups rebuild specs from rows, and AddTestSpec rewrites a spec's rows.
 * Grid, paste, merge, compare and prune helpers work on top, and Save writes the table back.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Text;
using System.Data;
using System.IO;
using System.Windows.Forms;
using Pritatro.DraleBex.Conversions;
using System.Runtime.Serialization.Formatters.Binary;
using System.IO.Compression;
using System.Collections;
using System.Drawing;
using System.Reflection;

namespace BriveDor
{
    /// <summary>
    /// Instances start with no table; a table appears through Load, PrepareForEditing or
    /// CreateEmptyCollection, or lazily when GetTestSpecRows or Serialize finds none and creates an
    /// empty one.
    /// </summary>
    public class TestSpecs
    {
        /// <summary>
        /// Static selector values initialized to '*', the same value the base-limits filters in
        /// this class look for in Product, ModelVersion, System and Feature.
        /// </summary>
        public static string Product = "*";
        public static string ModelVersion = "*";
        public static string System = "*";
        public static string Feature = "*";

        /// <summary>
        /// Selects the serialization layout: Save accepts 6 to 10 and Load only 9 and 10, so the
        /// default of -1 makes both throw NotSupportedException and must be set first; Serialize
        /// treats -1 like the table-based versions.
        /// </summary>
        public int FileFormatVersion = -1;
        /// <summary>
        /// Keys are the meas codes of all specs in sorted order; a value is null until GetTestSpec
        /// caches a built object, and editing paths put null placeholders back so specs are rebuilt
        /// from the current rows.
        /// </summary>
        private SortedList<string, TestSpec> TestSpecObjects = new SortedList<string, TestSpec>();
        /// <summary>
        /// One row per limits set, with the columns from CreateTestSpecsDataTable; null while the
        /// collection runs from the random-access file, which is exactly what IsReadyForEditing
        /// tests.
        /// </summary>
        DataTable TestSpecsTable;
        public TestParametersDatabase Database;
        /// <summary>
        /// Temporary cache file holding the binary table while in random-access mode; it stays open
        /// from Load until PrepareForEditing or Close deletes it.
        /// </summary>
        private FileStream DataTableFileStream;
        /// <summary>
        /// Tab-separated file of all limit rows, opened by Load in non-editing mode and read by
        /// GetTestSpecFromFile while no table is loaded.
        /// </summary>
        private Pritatro.DraleBex.Conversions.FileStreamWithRandomAccess RandomAccessFileStream;
        /// <summary>
        /// Specs registered by RegisterChangedTestSpec, keyed by meas code; the first object
        /// registered for a code is the one kept.
        /// </summary>
        public Dictionary<string, TestSpec> SpecsChangedCache = new Dictionary<string, TestSpec>(100);

        /// <summary>
        /// True as soon as any table exists, including an empty one created lazily by
        /// GetTestSpecRows, so even a lookup can switch an unloaded collection into this state.
        /// </summary>
        public bool IsReadyForEditing
        {
            get
            {
                if (TestSpecsTable == null)
                {
                    return false;
                }
                else
                {
                    return true;
                }
            }
        }
        /// <summary>
        /// Restores the table parked by Load in non-editing mode; does nothing when a table already
        /// exists or no cache stream is held.
        /// </summary>
        public void PrepareForEditing()
        {
            if (!IsReadyForEditing && DataTableFileStream != null)
            {
                BinaryFormatter binFormatter = new BinaryFormatter();
                // The same ParametersSerializationBinder Load uses, so types resolve the same way
                // on both paths.
                binFormatter.Binder = new ParametersSerializationBinder();
                // Load left the stream positioned at its end after writing, so it must be rewound
                // before deserializing.
                DataTableFileStream.Position = 0;

                TestSpecsTable = (DataTable)binFormatter.Deserialize(DataTableFileStream);
                // The handle is closed before the file is deleted on the next lines.
                DataTableFileStream.Close();
                DataTableFileStream.Dispose();
                File.Delete(DataTableFileStream.Name);
                // Clearing the field lets Close skip the already deleted cache file.
                DataTableFileStream = null;
                // Rebuilds the key list from the restored base rows, which also drops specs cached
                // in random-access mode, so later lookups read the table instead of the file.
                GetMeasCodesFromTable();
            }
        }
        /// <summary>
        /// Replaces every row of the spec's meas code with the rows the spec writes for itself,
        /// then makes sure the code is listed. When old rows existed RemoveTestSpec also dropped
        /// the key, so the re-added null placeholder makes the next GetTestSpec rebuild from the
        /// new rows.
        /// </summary>
        public void AddTestSpec(TestSpec spec)
        {
            RemoveTestSpec(spec);
            // InsertInDataTable writes the spec's own rows; the table must exist at this point.
            spec.InsertInDataTable(TestSpecsTable);
            if (!TestSpecObjects.ContainsKey(spec.MeasCode))
            {
                TestSpecObjects.Add(spec.MeasCode, null);
            }
        }
        /// <summary>
        /// Appends one limits row for the spec without checking for an existing row with the same
        /// selectors and without touching the key list.
        /// </summary>
        public void AddTestSpecLimits(TestSpec spec, TestSpecLimits limitsToAdd)
        {
            DataRow row = TestSpecsTable.NewRow();
            limitsToAdd.ToDataTableRow(row, spec);
            TestSpecsTable.Rows.Add(row);
        }
        /// <summary>
        /// Deletes all rows of the meas code and commits them with AcceptChanges, which also
        /// commits every other pending change in the table; the key is removed only when rows were
        /// found.
        /// </summary>
        public void RemoveTestSpec(TestSpec spec)
        {
            DataRow[] rows = GetTestSpecRows(string.Format("MeasCode='{0}'", spec.MeasCode));
            if (rows.Length > 0)
            {
                foreach (DataRow row in rows)
                {
                    row.Delete();
                }
                TestSpecsTable.AcceptChanges();
                TestSpecObjects.Remove(spec.MeasCode);
            }
        }
        /// <summary>
        /// Deletes only the first row matching the meas code and all four selectors; the deletion
        /// is not committed here, so a previously unchanged row stays in Rows with state Deleted,
        /// though Select no longer returns it.
        /// </summary>
        public void RemoveTestSpecLimits(TestSpec spec, string product, string modelVersion, string system, string feature)
        {
            string filterExpression = string.Format("MeasCode='{0}' AND Product='{1}' AND ModelVersion='{2}' AND System='{3}' AND Feature='{4}'", spec.MeasCode, product, modelVersion, system, feature);
            DataRow[] rows = GetTestSpecRows(filterExpression);
            if (rows.Length > 0)
            {
                rows[0].Delete();
            }
        }
        /// <summary>
        /// Returns the limits of the first row matching the meas code and all four selectors, or
        /// null when none matches; passing '*' for all four selectors returns the base limits.
        /// </summary>
        public TestSpecLimits GetTestSpecLimits(string measCode, string product, string modelVersion, string system, string feature)
        {
            TestSpecLimits limits = null;
            string filterExpression = string.Format("MeasCode='{0}' AND Product='{1}' AND ModelVersion='{2}' AND System='{3}' AND Feature='{4}'", measCode, product, modelVersion, system, feature);
            DataRow[] rows = GetTestSpecRows(filterExpression);
            if (rows.Length > 0)
                limits = TestSpecLimits.ToLimits(rows[0]);
            return limits;
        }
        /// <summary>
        /// Looks only at the key list, so it answers without loading or building the spec.
        /// </summary>
        public bool ContainsSpec(string measCode)
        {
            if (TestSpecObjects == null)
            {
                return false;
            }
            else
            {
                return TestSpecObjects.ContainsKey(measCode);
            }
        }
        /// <summary>
        /// Returns the cached object when one exists; otherwise builds the spec from the
        /// random-access file when no table is loaded, or from the table, and caches it only
        /// outside editing and only for a listed meas code. A null or empty code returns a new
        /// empty TestSpec instead of null.
        /// </summary>
        public TestSpec GetTestSpec(string measCode)
        {
            TestSpec spec = null;
            if (!string.IsNullOrEmpty(measCode))
            {
                // containsKey separates a listed code with a null placeholder from an unknown
                // code; both leave spec null at this point.
                bool containsKey = TestSpecObjects.TryGetValue(measCode, out spec);
                if (spec == null)
                {
                    //Either this is being loaded from the random access file or it is being loaded from the data table.
                    if (TestSpecsTable == null && RandomAccessFileStream != null)
                    {
                        // Reached in the state Load leaves when not loading for editing: table
                        // released and random-access file open.
                        spec = GetTestSpecFromFile(measCode);
                    }
                    else
                    {
                        // Also reached when neither a table nor a random-access file exists;
                        // GetTestSpecRows then creates an empty table and the result is null.
                        spec = GetTestSpecFromDataTable(measCode);
                    }

                    //Only cache the test spec objects when the collection is not being edited.
                    if (!IsReadyForEditing && containsKey)
                    {
                        if (containsKey)
                        {
                            TestSpecObjects.Remove(measCode);
                        }
                        // Removing and re-adding replaces the null placeholder with the built
                        // spec; the key is unchanged, so its index in the sorted list stays the
                        // same.
                        TestSpecObjects.Add(measCode, spec);
                    }
                }
            }
            else
            {
                spec = new TestSpec();
            }
            return spec;
        }
        /// <summary>
        /// Maps a position in the sorted key list to a spec; only the upper bound is checked, and
        /// an index at or past Count returns null.
        /// </summary>
        public TestSpec GetTestSpec(int index)
        {
            TestSpec spec = null;
            if (index < TestSpecObjects.Count)
            {
                spec = GetTestSpec(TestSpecObjects.Keys[index]);
            }
            return spec;
        }
        /// <summary>
        /// Returns the position in the sorted key list, or -1 for an unlisted code, matching the
        /// index GetTestSpec(int) takes.
        /// </summary>
        public int GetTestSpecIndex(string measCode)
        {
            return TestSpecObjects.IndexOfKey(measCode);
        }
        /// <summary>
        /// Scans keys in sorted order and returns the first whose lower-cased form starts with the
        /// lower-cased prefix, e.g. prefix 'vb' matches 'VBAT_1'; returns null when none match, and
        /// an empty prefix matches the first key.
        /// </summary>
        public TestSpec GetTestSpecWithMeasCodeBeginsWith(string measCodeBeginsWith)
        {
            measCodeBeginsWith = measCodeBeginsWith.ToLower();
            TestSpec spec = null;
            for (int index = 0; index < TestSpecObjects.Count; ++index)
            {
                string measCode = TestSpecObjects.Keys[index];
                if (measCode.ToLower().IndexOf(measCodeBeginsWith) == 0)
                {
                    spec = GetTestSpec(measCode);
                    break;
                }
            }
            return spec;
        }
        /// <summary>
        /// Binds the grid to the table only once: a grid that already has a data source, or a
        /// collection without a table, is left unchanged. Only MeasCode, MeasCodeDescription,
        /// LowLimit and HighLimit stay editable, and the column names used here must match
        /// CreateTestSpecsDataTable.
        /// </summary>
        public void ToDataGridView(ref DataGridView specsDataGridView)
        {
            if (specsDataGridView.DataSource == null && TestSpecsTable != null)
            {
                specsDataGridView.DataSource = TestSpecsTable;
                specsDataGridView.Columns["TestLinkName"].Width = 75;
                specsDataGridView.Columns["MeasCode"].Width = 90;
                specsDataGridView.Columns["MeasCodeDescription"].Width = 375;
                specsDataGridView.Columns["Units"].Width = 85;
                specsDataGridView.Columns["Product"].Width = 160;
                specsDataGridView.Columns["ModelVersion"].Width = 110;
                specsDataGridView.Columns["System"].Width = 100;
                specsDataGridView.Columns["Feature"].Width = 100;
                specsDataGridView.Columns["Group"].Width = 70;
                specsDataGridView.Columns["TestUseDescription"].Width = 500;
                specsDataGridView.Columns["TestLinkName"].ReadOnly = true;
                specsDataGridView.Columns["Units"].ReadOnly = true;
                specsDataGridView.Columns["Product"].ReadOnly = true;
                specsDataGridView.Columns["ModelVersion"].ReadOnly = true;
                specsDataGridView.Columns["System"].ReadOnly = true;
                specsDataGridView.Columns["Feature"].ReadOnly = true;
                specsDataGridView.Columns["Group"].ReadOnly = true;
                specsDataGridView.Columns["TestUseDescription"].ReadOnly = true;

                // Builds 'MeasCode ASC, Product ASC, ModelVersion ASC, System ASC, Feature ASC',
                // which keeps each spec's rows together in the view while the table's own row
                // order is unchanged.
                string sortCommand = string.Format("MeasCode {0}, Product {0}, ModelVersion {0}, System {0}, Feature {0}", "ASC");
                Sort(sortCommand);
            }
        }
        /// <summary>
        /// Filters the table's default view with LIKE patterns. Any selector containing three dots
        /// becomes '*', which matches everything, and the description is wrapped in asterisks so it
        /// matches as a substring, e.g. 'volt' becomes '*volt*'. An empty description stays empty
        /// and so matches only empty descriptions.
        /// </summary>
        public void SetViewFilters(string measCodeDescription, string product, string modelVersion, string system, string feature)
        {
            if (product.Contains("..."))
            {
                product = "*";
            }
            if (modelVersion.Contains("..."))
            {
                modelVersion = "*";
            }
            if (system.Contains("..."))
            {
                system = "*";
            }
            if (feature.Contains("..."))
            {
                feature = "*";
            }
            if (measCodeDescription.Contains("..."))
            {
                measCodeDescription = "*";
            }
            if (measCodeDescription.Length > 0)
            {
                if (measCodeDescription[0] != '*')
                {
                    measCodeDescription = string.Format("*{0}", measCodeDescription);
                }
                if (measCodeDescription[measCodeDescription.Length - 1] != '*')
                {
                    measCodeDescription = string.Format("{0}*", measCodeDescription);
                }
            }
            if (TestSpecsTable != null)
            {
                try
                {
                    // Single quotes are doubled, the quoting rule of DataColumn expressions, so a
                    // quote in a filter value does not end the literal.
                    TestSpecsTable.DefaultView.RowFilter = string.Format("MeasCodeDescription LIKE '{0}' AND Product LIKE '{1}' AND ModelVersion LIKE '{2}' AND System LIKE '{3}' AND Feature LIKE '{4}'", measCodeDescription.Replace("'", "''"), product.Replace("'", "''"), modelVersion.Replace("'", "''"), system.Replace("'", "''"), feature.Replace("'", "''"));
                }
                catch (EvaluateException ex)
                {
                    // An invalid pattern raises EvaluateException; it is caught and its message
                    // kept only in a local, so the call returns normally.
                    string msg = ex.Message;
                }
            }
        }
        /// <summary>
        /// Clearing RowFilter shows all rows again; the sort set by Sort stays in effect.
        /// </summary>
        public void TurnOffViewFilters()
        {
            if (TestSpecsTable != null)
            {
                TestSpecsTable.DefaultView.RowFilter = String.Empty;
            }
        }
        /// <summary>
        /// Reads from Rows in the table's storage order, not from the sorted or filtered default
        /// view a bound grid shows, so grid indexes line up only when no sort or filter is active.
        /// An upper index out of range returns null; the table must exist.
        /// </summary>
        public object GetDataTableCellValue(int rowIndex, int columnIndex)
        {
            object cellValue = null;
            if (rowIndex < TestSpecsTable.Rows.Count && columnIndex < TestSpecsTable.Columns.Count)
            {
                cellValue = TestSpecsTable.Rows[rowIndex][columnIndex];
            }
            return cellValue;
        }
        /// <summary>
        /// Adds rows for a range of specs in key order and returns how many specs were visited.
        /// Non-empty start or stop meas codes override the indexes, and a code not found gives -1,
        /// later clamped to 0. On return startMeasCode holds the key at the clamped start and
        /// stopMeasCode the last spec visited, ready for the next page.
        /// </summary>
        public int ToDataGridView(ref DataGridView specsDataGridView, ref string startMeasCode, ref string stopMeasCode, ref int startSpecIndex, ref int stopSpecIndex, int startRow, bool clearGrid, string product, string modelVersion, string system, string feature)
        {
            TestSpec spec = null;
            int count = 0;
            int step = 0;
            // Rows are gathered here and added in one AddRange call after the loop.
            List<DataGridViewRow> newRows = new List<DataGridViewRow>();

            if (clearGrid)
            {
                specsDataGridView.Rows.Clear();
            }

            // An empty collection returns 0 after any requested clear and leaves the ref values
            // unchanged.
            if (TestSpecObjects.Count == 0)
            {
                return 0;
            }

            if (!string.IsNullOrEmpty(startMeasCode))
            {
                startSpecIndex = TestSpecObjects.IndexOfKey(startMeasCode);
            }
            if (!string.IsNullOrEmpty(stopMeasCode))
            {
                stopSpecIndex = TestSpecObjects.IndexOfKey(stopMeasCode);
            }

            // Direction is chosen before clamping: start 8 and stop 2 walk backwards 8,7,...,2 (7
            // specs); a missing start key (-1) with stop 5 gives step 1 and a walk from 0 to 5.
            if (stopSpecIndex >= startSpecIndex)
            {
                step = 1;
            }
            else
            {
                step = -1;
            }

            // Clamping keeps both indexes inside 0..Count-1, e.g. with 10 specs a stop of 25
            // becomes 9.
            if (startSpecIndex < 0)
                startSpecIndex = 0;
            if (startSpecIndex > TestSpecObjects.Count - 1)
                startSpecIndex = TestSpecObjects.Count - 1;

            if (stopSpecIndex < 0)
                stopSpecIndex = 0;
            if (stopSpecIndex > TestSpecObjects.Count - 1)
                stopSpecIndex = TestSpecObjects.Count - 1;

            specsDataGridView.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.None;
            bool finished = false;
            // finished starts false, so the loop runs at least once and start equal to stop adds
            // exactly one spec.
            for (int index = startSpecIndex; !finished; index += step)
            {
                spec = GetTestSpec(index);
                // An empty product uses the overload without selectors; otherwise the overload
                // receiving product, model version, system and feature is used.
                if (string.IsNullOrEmpty(product))
                {
                    spec.ToDataGridView(null, ref specsDataGridView, startRow, false, false, newRows, null, false);
                }
                else
                {
                    spec.ToDataGridView(null, ref specsDataGridView, startRow, false, product, modelVersion, system, feature, false, newRows);
                }
                ++count;

                if (index == stopSpecIndex)
                {
                    finished = true;
                }
                // These checks also end the walk at either end of the key list, bounding the loop
                // independently of the stop index.
                if (step > 0 && index == TestSpecObjects.Count - 1)
                {
                    finished = true;
                }
                if (step < 0 && index == 0)
                {
                    finished = true;
                }
            }

            startMeasCode = TestSpecObjects.Keys[startSpecIndex];
            stopMeasCode = spec.MeasCode;

            if (newRows.Count > 0)
            {
                specsDataGridView.Rows.AddRange(newRows.ToArray());
                newRows.Clear();
            }

            return count;
        }
        /// <summary>
        /// Creates the unbound columns the spec-level ToDataGridView calls fill; when comparing, a
        /// Version column comes first and shifts every later column by one. PropertyInfo and
        /// Sorting are added but hidden, and clipboard copy is disabled.
        /// </summary>
        public void InitializeDataGridView(DataGridView dataGridView, bool comparing)
        {
            if (comparing)
            {
                dataGridView.Columns.Add("Version", "Version");
            }
            dataGridView.Columns.Add("Name", "Test Link Name");
            dataGridView.Columns.Add("MeasCode", "Meas Code");
            dataGridView.Columns.Add("MeasCodeDescription", "Meas Code Description");
            dataGridView.Columns.Add("LowLimit", "Low Limit");
            dataGridView.Columns.Add("HighLimit", "High Limit");
            dataGridView.Columns.Add("Units", "Units");
            dataGridView.Columns.Add("Product", "Product");
            dataGridView.Columns.Add("ModelVersion", "Model Version");
            dataGridView.Columns.Add("System", "System");
            dataGridView.Columns.Add("Feature", "Feature");
            dataGridView.Columns.Add("Group", "Group");
            dataGridView.Columns.Add("TestUseDescription", "Test Use Description");
            dataGridView.Columns.Add("PropertyInfo", "PropertyInfo");
            dataGridView.Columns.Add("Sorting", "Sorting");
            dataGridView.Columns["PropertyInfo"].Visible = false;
            dataGridView.Columns["Sorting"].Visible = false;

            dataGridView.RowHeadersWidth = 20;
            dataGridView.ClipboardCopyMode = DataGridViewClipboardCopyMode.Disable;
            dataGridView.DefaultCellStyle.SelectionForeColor = Color.DarkBlue;
            dataGridView.DefaultCellStyle.SelectionBackColor = Color.Yellow;
            dataGridView.Font = new Font("Tahoma", 8, FontStyle.Bold);
        }
        /// <summary>
        /// Number of listed meas codes, not of limit rows.
        /// </summary>
        public int Count
        {
            get { return TestSpecObjects.Count; }
        }
        /// <summary>
        /// Number of limit rows in the table, or 0 while the table is released in random-access
        /// mode.
        /// </summary>
        public int LimitCount
        {
            get
            {
                if (TestSpecsTable != null)
                {
                    return TestSpecsTable.Rows.Count;
                }
                else
                {
                    return 0;
                }
            }
        }
        /// <summary>
        /// Writes the table to the stream and requires a loaded table, otherwise it throws.
        /// Versions 6 to 9 write the uncompressed length, the compressed length and the GZip bytes;
        /// version 10 writes the length and the raw serialized bytes; any other version throws
        /// NotSupportedException.
        /// </summary>
        public void Save(FileStream fileStream)
        {
            if (TestSpecsTable != null)
            {
                // Load reads this compressed layout back only for version 9; the same bytes
                // written under 6 to 8 are rejected by Load's version check.
                if (FileFormatVersion >= 6 && FileFormatVersion <= 9)
                {
                    MemoryStream memStreamOfSerializations = Serialize();

                    //Compress the binary serialization.
                    MemoryStream memStreamOfCompressedSerializations = new MemoryStream();
                    byte[] uncompressedLengthBytes = Conversion.GetBytes(memStreamOfSerializations.Length);
                    fileStream.Write(uncompressedLengthBytes, 0, uncompressedLengthBytes.Length);

                    // leaveOpen is true so the memory stream can still be read once the compressor
                    // is closed; closing flushes the final GZip block, which is why the compressed
                    // length is read only after this block.
                    using (GZipStream compressor = new GZipStream(memStreamOfCompressedSerializations, CompressionMode.Compress, true))
                    {
                        compressor.Write(memStreamOfSerializations.ToArray(), 0, memStreamOfSerializations.ToArray().Length);
                        compressor.Close();
                        compressor.Dispose();
                    }

                    //Length of the compressed serialized data.
                    byte[] compressedLengthBytes = Conversion.GetBytes(memStreamOfCompressedSerializations.Length);
                    fileStream.Write(compressedLengthBytes, 0, compressedLengthBytes.Length);
                    fileStream.Write(memStreamOfCompressedSerializations.ToArray(), 0,(int) memStreamOfCompressedSerializations.Length);
                    if (memStreamOfCompressedSerializations != null)
                    {
                        memStreamOfCompressedSerializations.Dispose();
                    }
                    if (memStreamOfSerializations != null)
                    {
                        memStreamOfSerializations.Dispose();
                    }
                }
                else if (FileFormatVersion == 10)
                {
                    MemoryStream memStreamOfSerializations = Serialize();
                    byte[] lengthBytes = Conversion.GetBytes(memStreamOfSerializations.Length);
                    fileStream.Write(lengthBytes, 0, lengthBytes.Length);
                    fileStream.Write(memStreamOfSerializations.ToArray(), 0, (int) memStreamOfSerializations.Length);
                    if (memStreamOfSerializations != null)
                    {
                        memStreamOfSerializations.Dispose();
                    }
                }
                else
                {
                    throw new NotSupportedException("Test parameters/specs file version '" + FileFormatVersion.ToString() + "' is not supported in this version of NexTest in method TestSpecs.Save.");
                }
            }
            else
            {
                throw new Exception("Test specs collection was never loaded into data table for editing; so cannot save the test specs.");
            }
        }
        #region SavingToCacheFormat
        /// <summary>
        /// Serialize the test specs in binary format.
        /// </summary>
        private MemoryStream Serialize()
        {
            // Versions 1 and 2 store a Dictionary and 3 to 5 a SortedList of fully built specs in
            // one cell of a one-row table; later versions up to 10, and -1, serialize
            // TestSpecsTable itself, creating an empty one if needed. The returned stream is
            // positioned at its end.
            MemoryStream serializedData = new MemoryStream();
            BinaryFormatter binFormatter = new BinaryFormatter();
            DataRow row = null;
            DataTable table = new DataTable();

            if (FileFormatVersion == 1 || FileFormatVersion == 2)
            {
                //Get all of the test specs in this test specs collection, one at a time.
                Dictionary<string, TestSpec> testSpecs = new Dictionary<string, TestSpec>(TestSpecObjects.Count);
                // GetTestSpec loads each spec from the file or the table, so these versions hold
                // complete objects rather than rows.
                foreach (string measCode in TestSpecObjects.Keys)
                {
                    TestSpec spec = GetTestSpec(measCode);
                    testSpecs.Add(spec.MeasCode, spec);
                }
                table.Columns.Add(new DataColumn("TestSpecsCache", testSpecs.GetType()));
                row = table.NewRow();
                row["TestSpecsCache"] = testSpecs;
                table.Rows.Add(row);
                table.AcceptChanges();
                // Binary remoting format makes the DataTable serialize its contents in binary
                // instead of XML.
                table.RemotingFormat = SerializationFormat.Binary;
                binFormatter.Serialize(serializedData, table);
            }
            else if (FileFormatVersion >= 3 && FileFormatVersion <= 5)
            {
                //Get all of the test specs in this test specs collection, one at a time.
                SortedList<string, TestSpec> testSpecs = new SortedList<string, TestSpec>(TestSpecObjects.Count);
                foreach (string measCode in TestSpecObjects.Keys)
                {
                    TestSpec spec = GetTestSpec(measCode);
                    testSpecs.Add(spec.MeasCode, spec);
                }
                table.Columns.Add(new DataColumn("TestSpecsCache", testSpecs.GetType()));
                row = table.NewRow();
                row["TestSpecsCache"] = testSpecs;
                table.Rows.Add(row);
                table.AcceptChanges();
                table.RemotingFormat = SerializationFormat.Binary;
                binFormatter.Serialize(serializedData, table);
            }
            else if (FileFormatVersion <= 10)
            {
                if (TestSpecsTable == null)
                {
                    TestSpecsTable = CreateTestSpecsDataTable();
                }
                TestSpecsTable.RemotingFormat = SerializationFormat.Binary;
                binFormatter.Serialize(serializedData, TestSpecsTable);
            }
            else
            {
                throw new NotSupportedException("Test parameters/specs file version '" + FileFormatVersion.ToString() + "' is not supported in this version of NexTest in method TestSpecs.Serialize.");
            }
            return serializedData;
        }
        #endregion
        #region LoadFromCacheFormat
        /// <summary>
        /// Clears the key list, then reads version 9 (uncompressed length, compressed length, GZip
        /// data) or version 10 (length, raw data) and deserializes the table. With
        /// loadDirectlyForEditing the table stays loaded; otherwise it is written out as a
        /// random-access file and a temporary cache file and then released. The stream must be
        /// positioned at the start of the specs section.
        /// </summary>
        public void Load(FileStream fileStream, string cacheFilePath, bool loadDirectlyForEditing)
        {
            TestSpecObjects.Clear();
            BinaryFormatter binFormatter = new BinaryFormatter();
            binFormatter.Binder = new ParametersSerializationBinder();
            byte[] lengthBytes = null;

            if (FileFormatVersion >= 9 && FileFormatVersion <= 10)
            {
                // Both version 9 and 10 begin with the 8-byte uncompressed length, read with
                // BitConverter.ToInt64.
                lengthBytes = new byte[8];
                fileStream.Read(lengthBytes, 0, 8);
                Int64 testSpecsDataTableByteArrayLength = BitConverter.ToInt64(lengthBytes, 0);
                MemoryStream decompressedMemStream = null;
                if (FileFormatVersion == 9)
                {
                    //Get compressed data length.
                    fileStream.Read(lengthBytes, 0, 8);
                    Int64 testSpecsDataTableByteArrayCompressedLength = BitConverter.ToInt64(lengthBytes, 0);
                    //Decompress data.
                    decompressedMemStream = new MemoryStream();
                    // SetLength sizes the buffer so GetBuffer can be filled directly, while
                    // Position stays 0 for the deserializer.
                    decompressedMemStream.SetLength(testSpecsDataTableByteArrayLength);
                    using (MemoryStream memoryStreamOfCompressedData = new MemoryStream())
                    {
                        //Read the compressed serialized data.
                        byte[] compressedTestSpecData = new byte[testSpecsDataTableByteArrayCompressedLength];
                        fileStream.Read(compressedTestSpecData, 0, (int)testSpecsDataTableByteArrayCompressedLength);
                        memoryStreamOfCompressedData.Write(compressedTestSpecData, 0, compressedTestSpecData.Length);
                        //Decompress the data.
                        memoryStreamOfCompressedData.Position = 0;
                        using (GZipStream decompressor = new GZipStream(memoryStreamOfCompressedData, CompressionMode.Decompress))
                        {
                            int totalRead = 0;
                            int bytesRead;
                            // GZipStream may return fewer bytes than asked, so reads repeat until
                            // the uncompressed length is reached or the stream ends; e.g. 1000
                            // bytes might arrive as 600 then 400, written at offsets 0 and 600.
                            while (totalRead < (int)testSpecsDataTableByteArrayLength && (bytesRead = decompressor.Read(decompressedMemStream.GetBuffer(), totalRead, (int)testSpecsDataTableByteArrayLength - totalRead)) > 0)
                            {
                                totalRead += bytesRead;
                            }
                            decompressor.Close();
                            decompressor.Dispose();
                        }
                        //Cleanup memory.
                        memoryStreamOfCompressedData.Close();
                        memoryStreamOfCompressedData.Dispose();
                    }
                }
                else if (FileFormatVersion == 10)
                {
                    //No need to decompress.
                    byte[] testSpecsDataTableByteArray = new byte[testSpecsDataTableByteArrayLength];
                    // Version 10 data is read straight into an array of the stated length and
                    // wrapped without copying into a second stream.
                    fileStream.Read(testSpecsDataTableByteArray, 0, (int)testSpecsDataTableByteArrayLength);
                    decompressedMemStream = new MemoryStream(testSpecsDataTableByteArray);
                }
                //Deserialize the decompressed raw data.
                DataTable testSpecsTable = (DataTable)binFormatter.Deserialize(decompressedMemStream);
                TestSpecsTable = testSpecsTable;
                if (loadDirectlyForEditing)
                {
                    GetMeasCodesFromTable();
                }
                else
                {
                    // Keys are built before the table is released, because in this mode lookups
                    // only know the codes in this list.
                    GetMeasCodesFromTable();
                    //Put the file system into random access file mode to minimize the memory consumption...
                    string filePath = null;
                    // The random-access file sits beside the cache file with the same base name
                    // and the extension .raf, e.g. a cache path ending in specs.bin gives
                    // specs.raf in the same folder.
                    string rafFilePath = string.Format("{0}\\{1}.raf", Path.GetDirectoryName(cacheFilePath), Path.GetFileNameWithoutExtension(cacheFilePath));
                    ToRandomAccessFile(testSpecsTable, rafFilePath);
                    RandomAccessFileStream = new FileStreamWithRandomAccess();
                    Dictionary<int, Dictionary<string, bool>> randomAccessColumns;
                    RandomAccessFileStream.Open(rafFilePath, null, null, 1, out randomAccessColumns, out filePath);

                    // The table is still set here, so Serialize writes TestSpecsTable for versions
                    // 9 and 10, which PrepareForEditing can deserialize later.
                    MemoryStream serializedData = Serialize();
                    //Save the serialized data to the file system.
                    DataTableFileStream = new FileStream(cacheFilePath, FileMode.Create);
                    serializedData.Position = 0;
                    DataTableFileStream.Write(serializedData.ToArray(), 0, (int)serializedData.Length);

                    serializedData.Dispose();
                    serializedData = null;
                    // Dropping both references and forcing a collection frees the table's memory;
                    // from here GetTestSpec reads from the random-access file.
                    TestSpecsTable = null;
                    testSpecsTable = null;
                    GC.Collect();
                }
            }
            else
            {
                throw new NotSupportedException("Test parameters/specs file version '" + FileFormatVersion.ToString() + "' is not supported in this version of NexTest in method TestSpecs.Load.");
            }
        }
        /// <summary>
        /// Returns an editable collection with an empty table; FileFormatVersion stays -1, so it
        /// must be set before Save.
        /// </summary>
        public static TestSpecs CreateEmptyCollection()
        {
            TestSpecs emptyCollection = new TestSpecs();
            emptyCollection.TestSpecsTable = emptyCollection.CreateTestSpecsDataTable();
            return emptyCollection;
        }
        #endregion
        /// <summary>
        /// Removes every grid row whose MeasCode cell equals the spec's code and returns the count;
        /// the index steps back after each removal so the row that slid into place is checked. For
        /// grids whose Name contains 'Global' and whose sort column is neither MeasCode nor
        /// Sorting, an unsorted grid included, the scan stops at the first non-matching row after a
        /// match.
        /// </summary>
        public int RemoveTestSpecFromDataGridView(TestSpec spec, ref DataGridView dataGridView)
        {
            int rowIndex = -1;
            int removals = 0;
            object meascode = null;
            string sortColumn = string.Empty;
            bool sortedRowsAtEnd = false;
            bool foundSpec = false;

            if (dataGridView.SortedColumn != null)
            {
                sortColumn = dataGridView.SortedColumn.Name;
            }
            //Additionally, need to check to see if sorted by one of the enhanced limit selector.
            if (dataGridView.Name.Contains("Global") && sortColumn != "MeasCode" && sortColumn != "Sorting")
            {
                sortedRowsAtEnd = true;
            }

            //Find the specification.
            for (rowIndex = 0; rowIndex < dataGridView.Rows.Count; rowIndex++)
            {
                meascode = dataGridView.Rows[rowIndex].Cells["MeasCode"].Value;
                if (meascode != null)
                {
                    if (meascode.ToString() == spec.MeasCode)
                    {
                        foundSpec = true;
                        dataGridView.Rows.RemoveAt(rowIndex);
                        ++removals;
                        --rowIndex;
                    }
                    else if (foundSpec & sortedRowsAtEnd)
                    {
                        break;
                    }
                }
            }
            return removals;
        }
        /// <summary>
        /// Turns specs into keys 'MeasCode|Product|ModelVersion|System|Feature' and selects
        /// matching rows. With limitsToSelect the same selectors are used for every spec; without
        /// it each spec contributes all its limits, e.g. spec M1 with base and product P limits
        /// gives 'M1|*|*|*|*' and 'M1|P|*|*|*'. A repeated key makes Dictionary.Add throw.
        /// </summary>
        public void SelectTestSpecsInDataGridView(Dictionary<string, TestSpec> specList, TestSpecLimits limitsToSelect, ref DataGridView dataGridView, int startingRowIndex)
        {
            TestSpecLimits[] limitsList = null;
            Dictionary<string, bool> specsAndLimits = new Dictionary<string, bool>();
            string limitKey = string.Empty;
            if (limitsToSelect != null)
            {
                limitsList = new TestSpecLimits[1] { limitsToSelect };
            }
            //Turn the spec list into a dictionary of spec|product|modelVersion|system|feature so that the correct rows will be selected.
            foreach (TestSpec spec in specList.Values)
            {
                if (limitsToSelect == null)
                {
                    limitsList = spec.GetAllLimits();
                }

                foreach (TestSpecLimits limits in limitsList)
                {
                    limitKey = string.Format("{0}|{1}|{2}|{3}|{4}", spec.MeasCode, limits.Product, limits.ModelVersion, limits.System, limits.Feature);
                    specsAndLimits.Add(limitKey, true);
                }
            }
            SelectTestSpecsInDataGridView(specsAndLimits, ref dataGridView, startingRowIndex);
        }
        /// <summary>
        /// Clears and re-tests each row from startingRowIndex on, removing keys from the caller's
        /// dictionary as they match. The scan stops once every key is found, leaving rows after
        /// that point and rows before the start index with their previous selection; the first
        /// selected row is scrolled into view.
        /// </summary>
        public void SelectTestSpecsInDataGridView(Dictionary<string, bool> specsAndLimitsToSelect, ref DataGridView dataGridView, int startingRowIndex)
        {
            DataGridViewRow firstSelectedRow = null;
            string limitKey = string.Empty;
            if (startingRowIndex == 0)
            {
                foreach (DataGridViewRow row in dataGridView.Rows)
                {
                    row.Selected = false;
                    limitKey = DataGridViewRowToLimitKey(row);
                    if (specsAndLimitsToSelect.ContainsKey(limitKey))
                    {
                        specsAndLimitsToSelect.Remove(limitKey);
                        row.Selected = true;
                        if (firstSelectedRow == null)
                        {
                            firstSelectedRow = row;
                        }
                    }
                    if (specsAndLimitsToSelect.Count == 0)
                    {
                        break;
                    }
                }
            }
            else
            {
                for (int rowIndex = startingRowIndex; rowIndex < dataGridView.Rows.Count; rowIndex++)
                {
                    DataGridViewRow row = dataGridView.Rows[rowIndex];
                    row.Selected = false;
                    limitKey = DataGridViewRowToLimitKey(row);
                    if (specsAndLimitsToSelect.ContainsKey(limitKey))
                    {
                        specsAndLimitsToSelect.Remove(limitKey);
                        row.Selected = true;
                        if (firstSelectedRow == null)
                        {
                            firstSelectedRow = row;
                        }
                    }
                    if (specsAndLimitsToSelect.Count == 0)
                    {
                        break;
                    }
                }
            }
            //Only make the first row visible.
            if (firstSelectedRow != null)
            {
                dataGridView.FirstDisplayedCell = firstSelectedRow.Cells[0];
            }
        }
        /// <summary>
        /// Builds the same key format SelectTestSpecsInDataGridView uses, with empty strings for
        /// null cells, e.g. 'M1||||' for a row with only a meas code.
        /// </summary>
        private string DataGridViewRowToLimitKey(DataGridViewRow row)
        {
            string measCode = string.Empty;
            string product = string.Empty;
            string modelVersion = string.Empty;
            string system = string.Empty;
            string feature = string.Empty;
            if (row.Cells["MeasCode"].Value != null)
            {
                measCode = row.Cells["MeasCode"].Value.ToString();
            }
            if (row.Cells["Product"].Value != null)
            {
                product = row.Cells["Product"].Value.ToString();
            }
            if (row.Cells["ModelVersion"].Value != null)
            {
                modelVersion = row.Cells["ModelVersion"].Value.ToString();
            }
            if (row.Cells["System"].Value != null)
            {
                system = row.Cells["System"].Value.ToString();
            }
            if (row.Cells["Feature"].Value != null)
            {
                feature = row.Cells["Feature"].Value.ToString();
            }
            return string.Format("{0}|{1}|{2}|{3}|{4}", measCode, product, modelVersion, system, feature);
        }
        /// <summary>
        /// Selects rows by mapping each matching table row to the grid row at the same index, so
        /// the grid's rows must be in the table's Rows order; existing selections are not cleared.
        /// </summary>
        private void SelectTestSpecsInGlobalDataGridView(Dictionary<string, TestSpec> specList, TestSpecLimits limitsToSelect, ref DataGridView dataGridView)
        {
            DataGridViewRow firstSelectedRow = null;
            TestSpecLimits[] limitsList = null;
            if (limitsToSelect != null)
            {
                limitsList = new TestSpecLimits[1] { limitsToSelect };
            }
            //then in new global test spec dgv just select all mathching meas codes and all rows subordinate to measCodeParent and check for exact match for product, modelversion, system, feature selections before selecting the row
            foreach (TestSpec spec in specList.Values)
            {
                if (limitsToSelect == null)
                {
                    limitsList = spec.GetAllLimits();
                }

                foreach (TestSpecLimits limits in limitsList)
                {
                    string filterExpression = string.Format("MeasCode='{0}' AND Product='{1}' AND ModelVersion='{2}' AND System='{3}' AND Feature='{4}'", spec.MeasCode, limits.Product, limits.ModelVersion, limits.System, limits.Feature);
                    DataRow[] rows = GetTestSpecRows(filterExpression);
                    if (rows.Length > 0)
                    {
                        int rowIndex = TestSpecsTable.Rows.IndexOf(rows[0]);
                        dataGridView.Rows[rowIndex].Selected = true;
                        if (firstSelectedRow == null)
                        {
                            firstSelectedRow = dataGridView.Rows[rowIndex];
                        }
                    }
                }
            }
            //Only make the first row visible.
            if (firstSelectedRow != null)
            {
                dataGridView.FirstDisplayedCell = firstSelectedRow.Cells[0];
            }
        }
        /// <summary>
        /// Clears all selections, then selects rows whose meas code is in specList; when
        /// limitsToSelect is given, a row must also match its product, model version, system and
        /// feature, with a null cell counting as a match.
        /// </summary>
        private void SelectTestSpecsInLocalDataGridView(Dictionary<string, TestSpec> specList, TestSpecLimits limitsToSelect, ref DataGridView dataGridView)
        {
            object meascode = null;
            DataGridViewRow firstSelectedRow = null;
            foreach (DataGridViewRow row in dataGridView.Rows)
            {
                row.Selected = false;
                meascode = row.Cells["MeasCode"].Value;
                if (meascode != null && specList.ContainsKey(meascode.ToString()))
                {
                    bool select = true;
                    if (limitsToSelect != null)
                    {
                        //In the local spec collection - also need to check for exact match on product, modelversion, system, and feature.
                        if (row.Cells["Product"].Value != null && row.Cells["Product"].Value.ToString() != limitsToSelect.Product)
                        {
                            select = false;
                        }
                        else if (row.Cells["ModelVersion"].Value != null && row.Cells["ModelVersion"].Value.ToString() != limitsToSelect.ModelVersion)
                        {
                            select = false;
                        }
                        else if (row.Cells["System"].Value != null && row.Cells["System"].Value.ToString() != limitsToSelect.System)
                        {
                            select = false;
                        }
                        else if (row.Cells["Feature"].Value != null && row.Cells["Feature"].Value.ToString() != limitsToSelect.Feature)
                        {
                            select = false;
                        }
                    }
                    if (select)
                    {
                        row.Selected = true;
                        if (firstSelectedRow == null)
                        {
                            firstSelectedRow = row;
                        }
                    }
                }
            }
            if (firstSelectedRow != null)
            {
                dataGridView.FirstDisplayedCell = firstSelectedRow.Cells[0];
            }
        }
        /// <summary>
        /// Finds the row by test link name or by meas code, optionally moves to the row with the
        /// limits' product searched from that index, then scrolls, selects the row and makes its
        /// first visible cell current. Returns false when no row matches.
        /// </summary>
        public bool SelectTestSpec(TestSpec spec, TestSpecLimits limits, ref DataGridView dataGridView, bool selectFromTestLinkName)
        {
            int rowIndex = int.MinValue;
            bool specWasSelected = false;
            DataGridViewRow row = null;
            if (selectFromTestLinkName)
            {
                //This may have been called from the test script editor control.
                row = Parameters.FindDataGridViewRow("Name", spec.Name, dataGridView);
            }
            else
            {
                //This will be called from the test specs view form now.
                row = Parameters.FindDataGridViewRow("MeasCode", spec.MeasCode, dataGridView);
            }
            //If found then select the row.
            if (row != null)
            {
                rowIndex = row.Index;

                //For older enhanced limits scripts added/opened in Multi-FIT when this was instantiated in MultiFIT.  May take another look at this later, but perhaps default product is not the best idea (but this works).
                if (limits != null)
                {
                    DataGridViewRow productRow = Parameters.FindDataGridViewRow("Product", limits.Product, dataGridView, rowIndex);
                    if (productRow != null)
                    {
                        row = productRow;
                    }
                }

                // Scrolling uses the index of the first row found, so a product row further down
                // may not sit at the top of the view.
                dataGridView.FirstDisplayedScrollingRowIndex = rowIndex;
                row.Selected = true;
                // The current cell must be a visible one, hence the check of the first two cells;
                // if neither is visible the current cell is left unchanged.
                if (row.Cells[0].Visible)
                {
                    dataGridView.CurrentCell = row.Cells[0];
                }
                else if (row.Cells[1].Visible)
                {
                    dataGridView.CurrentCell = row.Cells[1];
                }
                specWasSelected = true;
            }
            return specWasSelected;
        }
        /// <summary>
        /// Empties keys and rows but keeps the table's columns; requires a loaded table.
        /// </summary>
        public void Clear()
        {
            TestSpecObjects.Clear();
            TestSpecsTable.Clear();
        }
        /// <summary>
        /// Drops the table and keys, then closes and deletes the temporary cache and random-access
        /// files; failures while deleting are ignored so the rest of the cleanup still runs.
        /// </summary>
        public void Close()
        {
            TestSpecsTable = null;
            TestSpecObjects.Clear();
            if (DataTableFileStream != null && File.Exists(DataTableFileStream.Name))
            {
                DataTableFileStream.Close();
                try
                {
                    File.Delete(DataTableFileStream.Name);
                }
                catch
                {
                    // ignore closing if can't get rid of file stream...
                }
            }
            if (RandomAccessFileStream != null)
            {
                RandomAccessFileStream.Close();
                try
                {
                    File.Delete(RandomAccessFileStream.FilePath);
                }
                catch
                {
                    // ignore closing if can't get rid of file stream...
                }
            }
        }
        /// <summary>
        /// Lists specs that no TestParameters entry references and removes them. Result keys are
        /// spec.ToString(); a value is the removed spec, or null for an unused spec that was kept.
        /// Removal runs after the scan, since removing during the index loop would shift later
        /// keys. Progress goes to the worker: one step per TestParameters entry and per spec, then
        /// one per listed spec.
        /// </summary>
        public SortedList<string, TestSpec> RemoveAllUnusedTestSpecs(BackgroundWorker userInterfaceWorkerThread, bool onlyRemoveInvalidTestSpecs)
        {
            TestUiProgressUpdateInfo progressUpdateInfo = null;
            SortedList<string, TestSpec> removedTestSpecs = new SortedList<string, TestSpec>();
            string warning = null;
            if (userInterfaceWorkerThread != null)
            {
                progressUpdateInfo = new TestUiProgressUpdateInfo(TestUiProgressUpdateInfo.Task.InitializeProgress, "Searching for test specs not being used...", TestParameters.Count + TestSpecObjects.Count, null);
                userInterfaceWorkerThread.ReportProgress(0, progressUpdateInfo);
            }
            Dictionary<string, TestSpec> usedTestSpecs = new Dictionary<string, TestSpec>(TestSpecObjects.Count);
            foreach (TestParameters testParameters in TestParameters.GetAll())
            {
                foreach (TestSpec spec in testParameters.GetTestSpecs())
                {
                    if (!usedTestSpecs.ContainsKey(spec.MeasCode))
                    {
                        usedTestSpecs.Add(spec.MeasCode, spec);
                    }
                }
                if (userInterfaceWorkerThread != null)
                {
                    progressUpdateInfo = new TestUiProgressUpdateInfo(TestUiProgressUpdateInfo.Task.StepProgressBar, null, 0);
                    userInterfaceWorkerThread.ReportProgress(0, progressUpdateInfo);
                }
            }
            for (int measCodeIndex = 0; measCodeIndex < TestSpecObjects.Count; ++measCodeIndex)
            {
                TestSpec spec = GetTestSpec(measCodeIndex);
                if (!usedTestSpecs.ContainsKey(spec.MeasCode))
                {
                    // A spec is removed when every unused spec is wanted, or when
                    // IsParameterValueValid fails; a valid one is listed with a null value and
                    // kept.
                    if (!onlyRemoveInvalidTestSpecs || !spec.IsParameterValueValid(out warning))
                    {
                        removedTestSpecs.Add(spec.ToString(), spec);
                    }
                    else
                    {
                        removedTestSpecs.Add(spec.ToString(), null);
                    }
                }
                if (userInterfaceWorkerThread != null)
                {
                    progressUpdateInfo = new TestUiProgressUpdateInfo(TestUiProgressUpdateInfo.Task.StepProgressBar, null, 0);
                    userInterfaceWorkerThread.ReportProgress(0, progressUpdateInfo);
                }
            }
            if (userInterfaceWorkerThread != null)
            {
                progressUpdateInfo = new TestUiProgressUpdateInfo(TestUiProgressUpdateInfo.Task.InitializeProgress, "Removing test specs not being used from global cache.", removedTestSpecs.Count, null);
                userInterfaceWorkerThread.ReportProgress(0, progressUpdateInfo);
            }
            foreach (KeyValuePair<string, TestSpec> pair in removedTestSpecs)
            {
                if (pair.Value != null)
                {
                    RemoveTestSpec(pair.Value);
                }
                if (userInterfaceWorkerThread != null)
                {
                    progressUpdateInfo = new TestUiProgressUpdateInfo(TestUiProgressUpdateInfo.Task.StepProgressBar, null, 0);
                    userInterfaceWorkerThread.ReportProgress(0, progressUpdateInfo);
                }
            }
            return removedTestSpecs;
        }
        /// <summary>
        /// Collects the distinct product, model version, system and feature values from specs with
        /// more than one limits set, each dictionary mapping a value to itself; specs with a single
        /// limits set are skipped. Every spec is loaded through GetTestSpec, so in random-access
        /// mode each one is read from the file.
        /// </summary>
        public void GetEnhancedLimitsSelectors(out Dictionary<string, string> products, out Dictionary<string, string> modelVersions, out Dictionary<string, string> systems, out Dictionary<string, string> features)
        {
            products = new Dictionary<string, string>();
            modelVersions = new Dictionary<string, string>();
            systems = new Dictionary<string, string>();
            features = new Dictionary<string, string>();
            TestSpec spec = null;
            for (int index = 0; index < TestSpecObjects.Count; ++index)
            {
                spec = GetTestSpec(index);
                if (spec.Limits.Count > 1)
                {
                    foreach (TestSpecLimits limits in spec.GetAllLimits())
                    {
                        if (!products.ContainsKey(limits.Product))
                        {
                            products.Add(limits.Product, limits.Product);
                        }
                        if (!modelVersions.ContainsKey(limits.ModelVersion))
                        {
                            modelVersions.Add(limits.ModelVersion, limits.ModelVersion);
                        }
                        if (!systems.ContainsKey(limits.System))
                        {
                            systems.Add(limits.System, limits.System);
                        }
                        if (!features.ContainsKey(limits.Feature))
                        {
                            features.Add(limits.Feature, limits.Feature);
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Runs the full pass over all specs and returns only the products.
        /// </summary>
        public Dictionary<string, string> GetProductEnhancedLimitSelector()
        {
            Dictionary<string, string> products = null;
            Dictionary<string, string> modelVersions = null;
            Dictionary<string, string> systems = null;
            Dictionary<string, string> features = null;
            GetEnhancedLimitsSelectors(out products, out modelVersions, out systems, out features);
            return products;
        }
        /// <summary>
        /// Null specs and meas codes already registered are ignored, so the first object registered
        /// for a code is the one kept.
        /// </summary>
        public void RegisterChangedTestSpec(TestSpec spec)
        {
            if (spec != null && !SpecsChangedCache.ContainsKey(spec.MeasCode))
            {
                SpecsChangedCache.Add(spec.MeasCode, spec);
            }
        }

        /// <summary>
        /// Builds a new sorted list of all specs keyed by meas code, loading each through
        /// GetTestSpec, with an initial capacity of 5000 entries.
        /// </summary>
        public SortedList<string, TestSpec> Copy()
        {
            SortedList<string, TestSpec> specs = new SortedList<string, TestSpec>(5000);

            for (int index = 0; index < TestSpecObjects.Count; ++index)
            {
                TestSpec spec = GetTestSpec(index);
                specs.Add(spec.MeasCode, spec);
            }

            return specs;
        }
        /// <summary>
        /// Compares this collection with a base collection and writes tab-separated results to the
        /// writer and/or grid, either of which may be null. Sections: modified limits (blue for a
        /// changed high or low limit, red for limits in base missing here, green for limits here
        /// missing in base), deleted specs (base only) and added specs (here only). A deleted or
        /// added spec counts all its limits as deleted or added limits.
        /// </summary>
        public void CompareTo(TestSpecs baseTestSpecsToCompare, StreamWriter fileWriter, DataGridView dataGridView, out int totalModifiedTestSpecs, out int totalModifiedLimits, out int totalAddedLimits, out int totalDeletedLimits, out int totalAddedTestSpecs, out int totalDeletedTestSpecs)
        {
            TestSpec spec1 = null;
            TestSpec spec2 = null;
            SortedList<string, TestSpec> deleted = new SortedList<string, TestSpec>();
            SortedList<string, TestSpec> added = new SortedList<string, TestSpec>();
            char delimiter = '\t';
            Color textColor = Color.Black;
            Color backgroundColor = Color.White;
            int rowDividerHeight = -1;
            totalModifiedTestSpecs = 0;
            totalModifiedLimits = 0;
            totalAddedLimits = 0;
            totalDeletedLimits = 0;
            totalAddedTestSpecs = 0;
            totalDeletedTestSpecs = 0;

            if (dataGridView != null)
            {
                dataGridView.Rows.Clear();
                dataGridView.DefaultCellStyle.Font = new Font("Tahoma", 7, FontStyle.Bold);
            }
            
            WriteData("Modified Test Specs:", fileWriter, dataGridView, true, Color.White, Color.Blue, rowDividerHeight, delimiter);
            for (int index = 0; index < baseTestSpecsToCompare.Count; ++index)
            {
                spec1 = baseTestSpecsToCompare.GetTestSpec(index);
                spec2 = GetTestSpec(spec1.MeasCode);

                if (spec2 != null)
                {
                    // Before each spec the last grid row gets a divider of 6, and 2 between limits
                    // sets unless already thicker, which groups the rows by spec.
                    if (dataGridView != null && dataGridView.Rows.Count > 1)
                    {
                        dataGridView.Rows[dataGridView.Rows.Count - 1].DividerHeight = 6;
                    }
                    bool modified = false;
                    TestSpecLimits[] limits = spec1.GetAllLimits();
                    TestSpecLimits[] referenceLimits = spec2.GetAllLimits();

                    for (int limitsIndex = 0; limitsIndex < limits.Length; ++limitsIndex)
                    {
                        if (dataGridView != null && dataGridView.Rows.Count > 1 && dataGridView.Rows[dataGridView.Rows.Count - 1].DividerHeight < 2)
                        {
                            dataGridView.Rows[dataGridView.Rows.Count - 1].DividerHeight = 2;
                        }
                        TestSpecLimits limits1 = limits[limitsIndex];
                        // Each base limits set is looked up in this collection's spec by its four
                        // selectors.
                        TestSpecLimits limits2 = spec2.FindLimits(limits1.Product, limits1.ModelVersion, limits1.System, limits1.Feature);
                        if (limits2 != null)
                        {
                            bool limitsModified = false;
                            if (limits1.HighLimit != limits2.HighLimit)
                            {
                                modified = true;
                                limitsModified = true;
                                // Line layout: MeasCode, description, link name, limit name, base
                                // value, this value, product, model version, system, feature, e.g.
                                // M1, Supply, T1, HighLimit, 5, 5.5, *, *, *, * separated by tabs.
                                WriteData(string.Format("{1}{0}{2}{0}{3}{0}HighLimit{0}{4}{0}{5}{0}{6}{0}{7}{0}{8}{0}{9}", delimiter, spec1.MeasCode, spec1.MeasCodeDescription, spec1.Name, limits1.HighLimit, limits2.HighLimit, limits1.Product, limits1.ModelVersion, limits1.System, limits1.Feature), fileWriter, dataGridView, false, Color.Blue, backgroundColor, rowDividerHeight, delimiter);
                            }
                            if (limits1.LowLimit != limits2.LowLimit)
                            {
                                modified = true;
                                limitsModified = true;
                                WriteData(string.Format("{1}{0}{2}{0}{3}{0}LowLimit{0}{4}{0}{5}{0}{6}{0}{7}{0}{8}{0}{9}", delimiter, spec1.MeasCode, spec1.MeasCodeDescription, spec1.Name, limits1.LowLimit, limits2.LowLimit, limits1.Product, limits1.ModelVersion, limits1.System, limits1.Feature), fileWriter, dataGridView, false, Color.Blue, backgroundColor, rowDividerHeight, delimiter);
                            }
                            // A limits set counts once even when both its high and low limits
                            // changed.
                            if (limitsModified)
                            {
                                totalModifiedLimits = totalModifiedLimits + 1;
                            }
                        }
                        else
                        {
                            modified = true;
                            totalDeletedLimits = totalDeletedLimits + 1;
                            // Missing in this collection: the column for this side shows a marker
                            // text instead of a number.
                            WriteData(string.Format("{1}{0}{2}{0}{3}{0}HighLimit{0}{4}{0}*** Does not exist ***{0}{5}{0}{6}{0}{7}{0}{8}", delimiter, spec1.MeasCode, spec1.MeasCodeDescription, spec1.Name, limits1.HighLimit, limits1.Product, limits1.ModelVersion, limits1.System, limits1.Feature), fileWriter, dataGridView, false, Color.Red, backgroundColor, rowDividerHeight, delimiter);
                            WriteData(string.Format("{1}{0}{2}{0}{3}{0}LowLimit{0}{4}{0}*** Does not exist ***{0}{5}{0}{6}{0}{7}{0}{8}", delimiter, spec1.MeasCode, spec1.MeasCodeDescription, spec1.Name, limits1.LowLimit, limits1.Product, limits1.ModelVersion, limits1.System, limits1.Feature), fileWriter, dataGridView, false, Color.Red, backgroundColor, rowDividerHeight, delimiter);
                        }
                    }
                    //This is so custom limits that are in the reference test specs, but not resident in this test specs can be added to the comparison.
                    for (int referenceIndex = 0; referenceIndex < referenceLimits.Length; ++referenceIndex)
                    {
                        // Second pass finds limits present here but absent in base; they count as
                        // added limits and mark the spec as modified.
                        TestSpecLimits refenceLimits = referenceLimits[referenceIndex];
                        TestSpecLimits limits2 = spec1.FindLimits(refenceLimits.Product, refenceLimits.ModelVersion, refenceLimits.System, refenceLimits.Feature);
                        if (limits2 == null)
                        {
                            if (dataGridView != null && dataGridView.Rows.Count > 1 && dataGridView.Rows[dataGridView.Rows.Count - 1].DividerHeight < 2)
                            {
                                dataGridView.Rows[dataGridView.Rows.Count - 1].DividerHeight = 2;
                            }
                            modified = true;
                            totalAddedLimits = totalAddedLimits + 1;
                            WriteData(string.Format("{1}{0}{2}{0}{3}{0}HighLimit{0}*** Does not exist ***{0}{4}{0}{5}{0}{6}{0}{7}{0}{8}", delimiter, spec2.MeasCode, spec2.MeasCodeDescription, spec2.Name, refenceLimits.HighLimit, refenceLimits.Product, refenceLimits.ModelVersion, refenceLimits.System, refenceLimits.Feature), fileWriter, dataGridView, false, Color.Green, backgroundColor, rowDividerHeight, delimiter);
                            WriteData(string.Format("{1}{0}{2}{0}{3}{0}LowLimit{0}*** Does not exist ***{0}{4}{0}{5}{0}{6}{0}{7}{0}{8}", delimiter, spec2.MeasCode, spec2.MeasCodeDescription, spec2.Name, refenceLimits.LowLimit, refenceLimits.Product, refenceLimits.ModelVersion, refenceLimits.System, refenceLimits.Feature), fileWriter, dataGridView, false, Color.Green, backgroundColor, rowDividerHeight, delimiter);
                        }
                    }
                    if (modified)
                    {
                        totalModifiedTestSpecs = totalModifiedTestSpecs + 1;
                    }
                }
                else
                {
                    deleted.Add(spec1.MeasCode, spec1);
                    // All of the base spec's limits count as deleted limits.
                    totalDeletedLimits = totalDeletedLimits + spec1.Limits.Count;
                }
            }
            totalDeletedTestSpecs = deleted.Count;
            //Write deleted test spec info.
            WriteData("", fileWriter, dataGridView, false, Color.Black, Color.White, rowDividerHeight, delimiter);
            WriteData("Deleted Test Specs:", fileWriter, dataGridView, true, Color.White, Color.Firebrick, rowDividerHeight, delimiter);
            if (deleted.Count > 0)
            {
                foreach (TestSpec spec in deleted.Values)
                {
                    WriteData(string.Format("{1}{0}{2}{0}{3}", delimiter, spec.MeasCode, spec.MeasCodeDescription, spec.Name), fileWriter, dataGridView, false, Color.Red, Color.White, rowDividerHeight, delimiter);
                }
            }
            else
            {
                WriteData("None", fileWriter, dataGridView, false, Color.Black, Color.White, rowDividerHeight, delimiter);
            }

            //Write added test spec info.
            WriteData("", fileWriter, dataGridView, false, Color.Black, Color.White, rowDividerHeight, delimiter);
            WriteData("Added Test Specs:", fileWriter, dataGridView, true, Color.White, Color.DarkGreen, rowDividerHeight, delimiter);
            for (int index = 0; index < TestSpecObjects.Count; ++index)
            {
                // ContainsSpec checks only base's key list, so base specs are not loaded to find
                // added ones.
                if (!baseTestSpecsToCompare.ContainsSpec(TestSpecObjects.Keys[index]))
                {
                    spec1 = GetTestSpec(index);
                    totalAddedLimits = totalAddedLimits + spec1.Limits.Count;
                    added.Add(spec1.MeasCode, spec1);
                    WriteData(string.Format("{1}{0}{2}{0}{3}", delimiter, spec1.MeasCode, spec1.MeasCodeDescription, spec1.Name), fileWriter, dataGridView, false, Color.Green, Color.White, rowDividerHeight, delimiter);
                }
            }
            totalAddedTestSpecs = added.Count;
        }
        /// <summary>
        /// Writes data to the specified file writer and/or data grid view.
        /// </summary>
        /// <param name="dataToWrite"></param>
        /// <param name="fileWriter"></param>
        /// <param name="dataGridView"></param>
        /// <param name="header"></param>
        /// <param name="textColor"></param>
        /// <param name="backgroundColor"></param>
        /// <param name="rowDividerHeight"></param>
        /// <param name="delimiter"></param>
        private void WriteData(string dataToWrite, StreamWriter fileWriter, DataGridView dataGridView, bool header, Color textColor, Color backgroundColor, int rowDividerHeight, char delimiter)
        {
            // Writes the line to the file unchanged; in the grid the line is split on the
            // delimiter into cells, so a line with fewer parts fills fewer cells.
            if (fileWriter != null)
            {
                //Write the data to the specified file.
                fileWriter.WriteLine(dataToWrite);
            }
            if (dataGridView != null)
            {
                //Write the data to the specified data grid view.
                string[] cells = dataToWrite.Split(delimiter);
                int rowIndex = dataGridView.Rows.Add(cells);
                dataGridView.Rows[rowIndex].DefaultCellStyle.ForeColor = textColor;
                dataGridView.Rows[rowIndex].DefaultCellStyle.BackColor = backgroundColor;
                if (header)
                {
                    float size = dataGridView.DefaultCellStyle.Font.Size;
                    // Header rows use a font three points larger than the grid default, e.g. the
                    // 7-point Tahoma set by CompareTo gives 10-point headers.
                    dataGridView.Rows[rowIndex].DefaultCellStyle.Font = new Font("Tahoma", size + 3, FontStyle.Bold);
                }
                // A divider height of -1 leaves the row's divider as it is.
                if (rowDividerHeight > -1)
                {
                    dataGridView.Rows[rowIndex].DividerHeight = rowDividerHeight;
                }
            }
        }
        /// <summary>
        /// Returns null when the table has no row for the code; otherwise a spec built from all its
        /// rows, with spec-level fields taken from the base row.
        /// </summary>
        private TestSpec GetTestSpecFromDataTable(string measCode)
        {
            TestSpec spec = null;

            DataRow[] rows = GetTestSpecRows(string.Format("MeasCode='{0}'", measCode));

            if (rows != null && rows.Length > 0)
            {
                spec = new TestSpec();
                spec.MeasCode = measCode;
                foreach (DataRow row in rows)
                {
                    DataRowToTestSpecLimits(row, spec);
                }
            }
            return spec;
        }
        /// <summary>
        /// Builds a spec from the random-access file rows for the code; a non-null spec with at
        /// least MeasCode set is returned whenever the file's Count is positive, whatever rows
        /// ReadRowCells yields.
        /// </summary>
        private TestSpec GetTestSpecFromFile(string measCode)
        {
            TestSpec spec = null;

            if (RandomAccessFileStream.Count > 0)
            {
                spec = new TestSpec();
                spec.MeasCode = measCode;
                foreach (string[] row in RandomAccessFileStream.ReadRowCells(measCode))
                {
                    FileRowToTestSpecLimits(row, spec);
                }
            }
            return spec;
        }
        /// <summary>
        /// Cell positions follow the column order ToRandomAccessFile writes: 0 link name, 2
        /// description, 3 low, 4 high, 5 units, 6 to 9 selectors, 10 group, 11 use description.
        /// Only the base row sets spec-level fields, and Enum.Parse throws if the group text is not
        /// a SpecGroup name.
        /// </summary>
        private void FileRowToTestSpecLimits(string[] row, TestSpec spec)
        {
            string product = row[6];
            string modelVersion = row[7];
            string system = row[8];
            string feature = row[9];
            double highLimit = Convert.ToDouble(row[4]);
            double lowLimit = Convert.ToDouble(row[3]);
            string units = row[5].ToString();
            TestSpecLimits limits = new TestSpecLimits(product, modelVersion, system, feature, highLimit, lowLimit, units);
            if (limits.IsBaseLimits)
            {
                spec.Name = row[0].ToString();
                spec.MeasCodeDescription = row[2].ToString();
                spec.Units = row[5].ToString();
                spec.Group = (SpecGroup)Enum.Parse(typeof(SpecGroup), row[10].ToString());
                spec.TestUseDescription = row[11].ToString();
            }
            spec.AddLimits(limits);
        }
        /// <summary>
        /// Same mapping as the table path, applied to the rows Database.GetTestSpec returns;
        /// Database must be set.
        /// </summary>
        private TestSpec GetTestSpecFromDatabase(string measCode)
        {
            TestSpec spec = null;
            DataTable testSpecTable = Database.GetTestSpec(measCode);
            if (testSpecTable.Rows.Count > 0)
            {
                spec = new TestSpec();
                spec.MeasCode = measCode;
                foreach (DataRow row in testSpecTable.Rows)
                {
                    DataRowToTestSpecLimits(row, spec);
                }
            }
            return spec;
        }
        /// <summary>
        /// Maps one table row to a limits set and adds it; only a base-limits row sets name,
        /// description, units, group and use description on the spec.
        /// </summary>
        private void DataRowToTestSpecLimits(DataRow row, TestSpec spec)
        {
            string product = row["Product"].ToString();
            string modelVersion = row["ModelVersion"].ToString();
            string system = row["System"].ToString();
            string feature = row["Feature"].ToString();
            double highLimit = Convert.ToDouble(row["HighLimit"]);
            double lowLimit = Convert.ToDouble(row["LowLimit"]);
            string units = row["Units"].ToString();
            TestSpecLimits limits = new TestSpecLimits(product, modelVersion, system, feature, highLimit, lowLimit, units);
            if (limits.IsBaseLimits)
            {
                spec.Name = row["TestLinkName"].ToString();
                spec.MeasCodeDescription = row["MeasCodeDescription"].ToString();
                spec.Units = row["Units"].ToString();
                spec.Group = (SpecGroup)Enum.Parse(typeof(SpecGroup), row["Group"].ToString());
                spec.TestUseDescription = row["TestUseDescription"].ToString();
            }
            spec.AddLimits(limits);
        }
        /// <summary>
        /// Select runs on the whole table, ignoring the default view's filter and sort; if no table
        /// exists an empty one is created first, which also makes IsReadyForEditing true.
        /// </summary>
        public DataRow[] GetTestSpecRows(string filterExpression)
        {
            if (TestSpecsTable == null)
            {
                TestSpecsTable = CreateTestSpecsDataTable();
            }
            return TestSpecsTable.Select(filterExpression);
        }
        /// <summary>
        /// Copies the spec's description into all its rows, and with an attribute also link name,
        /// units, group and use description, keeping these per-spec columns equal across a spec's
        /// rows.
        /// </summary>
        public void UpdateTestSpecEnhancedLimitsAttributes(TestSpec spec, TestParameterAttribute attribute)
        {
            foreach (DataRow row in GetTestSpecRows(string.Format("MeasCode='{0}'", spec.MeasCode)))
            {
                row["MeasCodeDescription"] = spec.MeasCodeDescription;
                if (attribute != null)
                {
                    row["TestLinkName"] = spec.Name;
                    row["Units"] = attribute.Units;
                    row["Group"] = attribute.SpecGroup;
                    row["TestUseDescription"] = attribute.Description;
                }
            }
        }
        /// <summary>
        /// Applies one pasted grid row whose cells follow the table column order shifted by
        /// colOffset (1 when a Version column comes first). Returns 1 for an updated selector row,
        /// 2 for an updated base row, 3 for a new selector row and 4 for a new spec, and records
        /// the row's key in limitsUpdated. Throws for non-numeric limits, for a selector row
        /// without a base row, or for a new spec missing description, selector, units or use
        /// description.
        /// </summary>
        public int UpdateTestSpec(string[] clipboardCells, int colOffset, Dictionary<string, bool> limitsUpdated)
        {
            string measCode = string.Empty;
            string measDescription = string.Empty;
            string product = string.Empty;
            string modelVersion = string.Empty;
            string system = string.Empty;
            string feature = string.Empty;
            double lowLimit = double.NaN;
            double highLimit = double.NaN;
            string error = string.Empty;
            string filterExpression = string.Empty;
            bool isBaseLimits = false;
            DataRow[] rows = null;
            DataRow baseLimitsRow = null;
            DataRow limitsRow = null;
            int updateIndex = 0;
            TestSpec spec = null;

            measCode = clipboardCells[1 + colOffset];
            measDescription = clipboardCells[2 + colOffset];
            product = clipboardCells[6 + colOffset];
            modelVersion = clipboardCells[7 + colOffset];
            system = clipboardCells[8 + colOffset];
            feature = clipboardCells[9 + colOffset];
            try
            {
                // Both limits are parsed before any row is touched, so a non-numeric value leaves
                // the table unchanged.
                lowLimit = Convert.ToDouble(clipboardCells[3 + colOffset]);
                highLimit = Convert.ToDouble(clipboardCells[4 + colOffset]);
            }
            catch (Exception)
            {
                error = string.Format("Could not paste in row with meas code and selectors of '{0},{1},{2},{3},{4}' because could not convert high/low limits of '{5},{6}' to double values.  Make sure the high/low limits are numeric.", measCode, product, modelVersion, system, feature, clipboardCells[4 + colOffset], clipboardCells[3 + colOffset]);
                throw new Exception(error);
            }

            // Only all four selectors equal to '*' mark base limits; any other combination needs
            // the spec's base row, whose spec-level fields are copied into the row below.
            if (product == "*" && modelVersion == "*" && system == "*" && feature == "*")
            {
                isBaseLimits = true;
            }
            if (!isBaseLimits)
            {
                //Check to see if this is a brand new test specification.
                filterExpression = string.Format("MeasCode='{0}' AND Product='*' AND ModelVersion='*' AND System='*' AND Feature='*'", measCode);
                rows = GetTestSpecRows(filterExpression);
                if (rows.Length == 0)
                {
                    //This is an error since the base limits row should exist for a given test specification.
                    error = string.Format("Could not paste in row with meas code and selectors of '{0},{1},{2},{3},{4}' because no base limits exists for test spec meas code '{0}'.", measCode, product, modelVersion, system, feature);
                    throw new Exception(error);
                }
                else
                {
                    baseLimitsRow = rows[0];
                }
            }
            filterExpression = string.Format("MeasCode='{0}' AND Product='{1}' AND ModelVersion='{2}' AND System='{3}' AND Feature='{4}'", measCode, product, modelVersion, system, feature);
            rows = GetTestSpecRows(filterExpression);
            if (rows.Length == 0)
            {
                limitsRow = TestSpecsTable.NewRow();
                TestSpecsTable.Rows.Add(limitsRow);
                if (isBaseLimits)
                {
                    //This is a brand new test specification, so create a new test spec attribute and test spec object here.
                    TestParameterAttribute localTestParameterAttribute = new TestParameterAttribute();
                    localTestParameterAttribute.Name = clipboardCells[0 + colOffset];
                    localTestParameterAttribute.Units = clipboardCells[5 + colOffset];
                    localTestParameterAttribute.Description = clipboardCells[11 + colOffset];
                    // Enum.Parse throws for a group text that is not a SpecGroup name, before the
                    // blank-field checks run.
                    localTestParameterAttribute.SpecGroup = (SpecGroup)Enum.Parse(typeof(SpecGroup), clipboardCells[10 + colOffset]);

                    if (string.IsNullOrEmpty(measDescription))
                    {
                        error = string.Format("\r\nCould not paste in row with meas code and selectors of '{0},{1},{2},{3},{4}' because meas code description is blank.", measCode, product, modelVersion, system, feature);
                    }
                    else if (string.IsNullOrEmpty(product) || string.IsNullOrEmpty(modelVersion) || string.IsNullOrEmpty(system) || string.IsNullOrEmpty(feature))
                    {
                        error = string.Format("\r\nCould not paste in row with meas code and selectors of '{0},{1},{2},{3},{4}' because one of the selectors is blank.", measCode, product, modelVersion, system, feature);
                    }
                    else if (string.IsNullOrEmpty(localTestParameterAttribute.Units))
                    {
                        error = string.Format("\r\nCould not paste in row with meas code and selectors of '{0},{1},{2},{3},{4}' because units is blank.", measCode, product, modelVersion, system, feature);
                    }
                    else if (string.IsNullOrEmpty(localTestParameterAttribute.Description))
                    {
                        error = string.Format("\r\nCould not paste in row with meas code and selectors of '{0},{1},{2},{3},{4}' because test use description is blank.", measCode, product, modelVersion, system, feature);
                    }
                    if (!string.IsNullOrEmpty(error))
                    {
                        throw new Exception(error);
                    }
                    spec = new TestSpec(localTestParameterAttribute);
                    spec.MeasCode = measCode;
                    spec.MeasCodeDescription = measDescription;
                    // The new code is listed with a null placeholder so GetTestSpec builds the
                    // spec from its row.
                    if (!TestSpecObjects.ContainsKey(spec.MeasCode))
                    {
                        TestSpecObjects.Add(spec.MeasCode, null);
                    }

                    //Copy the new test spec fields into the limits row.
                    limitsRow["TestLinkName"] = localTestParameterAttribute.Name;
                    limitsRow["MeasCode"] = measCode;
                    limitsRow["MeasCodeDescription"] = measDescription;
                    limitsRow["Units"] = localTestParameterAttribute.Units;
                    limitsRow["Group"] = localTestParameterAttribute.SpecGroup;
                    limitsRow["TestUseDescription"] = localTestParameterAttribute.Description;

                    updateIndex = 4;
                }
                else
                {
                    updateIndex = 3;
                }
            }
            else
            {
                limitsRow = rows[0];
                if (isBaseLimits)
                {
                    updateIndex = 2;
                }
                else
                {
                    updateIndex = 1;
                }
            }
            if (isBaseLimits)
            {
                baseLimitsRow = limitsRow;
            }
            // For a selector row these copy spec-level fields from the base row. For a base row
            // baseLimitsRow is the row itself, so an existing base row keeps its link name,
            // description, units, group and use description and only its limits change, while a
            // new base row keeps the values set above.
            limitsRow["TestLinkName"] = baseLimitsRow["TestLinkName"];
            limitsRow["MeasCode"] = measCode;
            limitsRow["MeasCodeDescription"] = baseLimitsRow["MeasCodeDescription"];
            limitsRow["LowLimit"] = lowLimit;
            limitsRow["HighLimit"] = highLimit;
            limitsRow["Units"] = baseLimitsRow["Units"];
            limitsRow["Product"] = product;
            limitsRow["ModelVersion"] = modelVersion;
            limitsRow["System"] = system;
            limitsRow["Feature"] = feature;
            limitsRow["Group"] = baseLimitsRow["Group"];
            limitsRow["TestUseDescription"] = baseLimitsRow["TestUseDescription"];
            // For an existing spec, an object holding only the meas code is registered as changed.
            if (spec == null)
            {
                //This is used for the test limits changed notification; for new spec creation this is done up at that level...for now...may want to adjust the code later, but this is
                //what it is for now.
                spec = new TestSpec();
                spec.MeasCode = measCode;
            }
            RegisterChangedTestSpec(spec);
            if (updateIndex > 0)
            {
                // Every path reaches here with updateIndex 1 to 4, so each paste adds a key;
                // pasting the same meas code and selectors twice into one dictionary makes Add
                // throw.
                limitsUpdated.Add(string.Format("{0}|{1}|{2}|{3}|{4}", measCode, product, modelVersion, system, feature), true);
            }
            return updateIndex;
        }
        /// <summary>
        /// Defines the twelve columns in the order the random-access file, FileRowToTestSpecLimits
        /// and clipboard pastes rely on; Group is typed as the SpecGroup enum and both limits as
        /// double.
        /// </summary>
        private DataTable CreateTestSpecsDataTable()
        {
            DataTable table = new DataTable("TestSpecs");
            table.Columns.Add("TestLinkName", typeof(string));
            table.Columns.Add("MeasCode", typeof(string));
            table.Columns.Add("MeasCodeDescription", typeof(string));
            table.Columns.Add("LowLimit", typeof(double));
            table.Columns.Add("HighLimit", typeof(double));
            table.Columns.Add("Units", typeof(string));
            table.Columns.Add("Product", typeof(string));
            table.Columns.Add("ModelVersion", typeof(string));
            table.Columns.Add("System", typeof(string));
            table.Columns.Add("Feature", typeof(string));
            table.Columns.Add("Group", typeof(SpecGroup));
            table.Columns.Add("TestUseDescription", typeof(string));
            return table;
        }
        /// <summary>
        /// Rebuilds the key list with one null-valued entry per base row; two base rows with the
        /// same meas code make SortedList.Add throw, and a spec without a base row is not listed.
        /// </summary>
        private void GetMeasCodesFromTable()
        {
            TestSpecObjects.Clear();
            string filterExpression = "Product='*' AND ModelVersion='*' AND System='*' AND Feature='*'";
            foreach (DataRow row in GetTestSpecRows(filterExpression))
            {
                TestSpecObjects.Add(row["MeasCode"].ToString(), null);
            }
        }
        /// <summary>
        /// Sets only the default view's sort, which a bound grid shows; the table must exist.
        /// </summary>
        public void Sort(string sortCommand)
        {
            TestSpecsTable.DefaultView.Sort = sortCommand;
        }
        /// <summary>
        /// Opens the database, appends rows for every listed spec to the table GetAllTestSpecs
        /// returns and passes that table to SaveTestSpecs.
        /// </summary>
        public void ToDatabase(TestParametersDatabase database)
        {
            database.Open();
            DataTable dataTable = database.GetAllTestSpecs();
            for (int index = 0; index < Count; ++index)
            {
                GetTestSpec(index).InsertInDataTable(dataTable);
            }
            database.SaveTestSpecs(dataTable);
        }
        /// <summary>
        /// Writes one tab-separated line per row that has a meas code, in table column order, after
        /// deleting any older file. A value containing a tab or line break would shift the columns
        /// FileRowToTestSpecLimits reads. Errors are shown in a message box and not rethrown, so
        /// Load goes on to open whatever was written.
        /// </summary>
        private void ToRandomAccessFile(DataTable testSpecsTable, string filePath)
        {
            StreamWriter file = null;
            try
            {
                if (File.Exists(filePath))
                {
                    File.Delete(filePath);
                }
                file = new StreamWriter(filePath);
                foreach (DataRow row in testSpecsTable.Rows)
                {
                    if (row["MeasCode"] != null && !string.IsNullOrEmpty(row["MeasCode"].ToString()))
                    {
                        StringBuilder line = new StringBuilder();
                        line.Append(row["TestLinkName"]);
                        line.Append("\t");
                        line.Append(row["MeasCode"]);
                        line.Append("\t");
                        line.Append(row["MeasCodeDescription"]);
                        line.Append("\t");
                        line.Append(row["LowLimit"]);
                        line.Append("\t");
                        line.Append(row["HighLimit"]);
                        line.Append("\t");
                        line.Append(row["Units"]);
                        line.Append("\t");
                        line.Append(row["Product"]);
                        line.Append("\t");
                        line.Append(row["ModelVersion"]);
                        line.Append("\t");
                        line.Append(row["System"]);
                        line.Append("\t");
                        line.Append(row["Feature"]);
                        line.Append("\t");
                        line.Append(row["Group"]);
                        line.Append("\t");
                        line.Append(row["TestUseDescription"]);
                        file.WriteLine(line);
                    }
                }
            }
            catch (Exception exception)
            {
                MessageBox.Show(string.Format("Error saving test specs to file '{0}': {1}", filePath, exception.Message), "Test Specs Save Error", MessageBoxButtons.OK, MessageBoxIcon.Stop);
            }
            finally
            {
                if (file != null)
                {
                    file.Close();
                }
            }
        }
        /// <summary>
        /// Applies one difference so this collection takes the comparing side's value. Every branch
        /// ends with AddTestSpec, which rewrites the spec's rows, because changing a TestSpec
        /// object alone does not reach the table. A spec missing here is restored, a meas code
        /// change adds or merges the spec for the given product, description and limit changes are
        /// copied, limits missing here are added and limits only here are removed.
        /// </summary>
        public void Merge(TestParameterDifference testParameterDifference, TestParametersDatabase testParametersDatabase, string product)
        {
            if (testParameterDifference.TestSpecParameter == TestSpecParameterType.TestSpec && testParameterDifference.Difference == TestParameterDifference.DifferenceType.Deleted)
            {
                // The test parameter in the database is set to the comparing value before the spec
                // itself is restored.
                testParametersDatabase.SetTestParameter(testParameterDifference.TestName, testParameterDifference.ParameterName, testParameterDifference.ComparingParameterValue);
                AddTestSpec(testParameterDifference.ComparingTestSpec);
            }
            else if (testParameterDifference.TestSpecParameter == TestSpecParameterType.MeasCode)
            {
                testParametersDatabase.SetTestParameter(testParameterDifference.TestName, testParameterDifference.ParameterName, testParameterDifference.ComparingParameterValue);
                TestSpec spec = GetTestSpec(testParameterDifference.ComparingTestSpec.MeasCode);
                // TestSpec.IsNullOrEmpty decides between adding the comparing spec and merging it
                // into the existing one for the product.
                if (TestSpec.IsNullOrEmpty(spec))
                {
                    AddTestSpec(testParameterDifference.ComparingTestSpec);
                }
                else
                {
                    spec.Merge(testParameterDifference.ComparingTestSpec, product);
                    testParameterDifference.ThisTestSpec = spec;
                    AddTestSpec(spec);
                }
            }
            else if (testParameterDifference.TestSpecParameter == TestSpecParameterType.MeasCodeDescription)
            {
                TestSpec spec = GetTestSpec(testParameterDifference.ThisTestSpec.MeasCode);
                if (spec != null && !string.IsNullOrEmpty(spec.MeasCode))
                {
                    spec.MeasCodeDescription = testParameterDifference.ComparingTestSpec.MeasCodeDescription;
                    testParameterDifference.ThisTestSpec = spec;
                    AddTestSpec(testParameterDifference.ThisTestSpec);
                }
            }
            else if (testParameterDifference.TestSpecParameter == TestSpecParameterType.HighLimit || testParameterDifference.TestSpecParameter == TestSpecParameterType.LowLimit)
            {
                if (testParameterDifference.Difference  == TestParameterDifference.DifferenceType.Modified)
                {
                    TestSpec spec = GetTestSpec(testParameterDifference.ThisTestSpec.MeasCode);
                    if (spec != null && !string.IsNullOrEmpty(spec.MeasCode))
                    {
                        TestSpecLimits limits = spec.FindLimits(testParameterDifference.ComparingTestSpecLimits.Product, testParameterDifference.ComparingTestSpecLimits.ModelVersion, testParameterDifference.ComparingTestSpecLimits.System, testParameterDifference.ComparingTestSpecLimits.Feature);
                        // When no limits exist for these selectors, the comparing limits are added
                        // whole instead of updating a single value.
                        if (limits == null)
                        {
                            spec.AddLimits(testParameterDifference.ComparingTestSpecLimits);
                        }
                        else
                        {
                            if (testParameterDifference.TestSpecParameter == TestSpecParameterType.HighLimit)
                            {
                                limits.HighLimit = testParameterDifference.ComparingTestSpecLimits.HighLimit;
                            }
                            else if (testParameterDifference.TestSpecParameter == TestSpecParameterType.LowLimit)
                            {
                                limits.LowLimit = testParameterDifference.ComparingTestSpecLimits.LowLimit;
                            }
                        }
                        testParameterDifference.ThisTestSpec = spec;
                        AddTestSpec(spec);
                    }
                }
                else if (testParameterDifference.Difference == TestParameterDifference.DifferenceType.Deleted)
                {
                    TestSpec spec = GetTestSpec(testParameterDifference.ThisTestSpec.MeasCode);
                    if (spec != null && !string.IsNullOrEmpty(spec.MeasCode))
                    {
                        // Limits present on the comparing side but missing here are added back
                        // from the comparing side.
                        spec.AddLimits(testParameterDifference.ComparingTestSpecLimits);
                        testParameterDifference.ThisTestSpec = spec;
                        AddTestSpec(testParameterDifference.ThisTestSpec);
                    }
                }
                else if (testParameterDifference.Difference == TestParameterDifference.DifferenceType.Added)
                {
                    TestSpec spec = GetTestSpec(testParameterDifference.ThisTestSpec.MeasCode);
                    if (spec != null && !string.IsNullOrEmpty(spec.MeasCode))
                    {
                        // Limits present only here are removed by their four selectors before the
                        // spec's rows are rewritten.
                        spec.RemoveLimits(this, testParameterDifference.ThisTestSpecLimits.Product, testParameterDifference.ThisTestSpecLimits.ModelVersion, testParameterDifference.ThisTestSpecLimits.System, testParameterDifference.ThisTestSpecLimits.Feature);
                        testParameterDifference.ThisTestSpec = spec;
                        AddTestSpec(testParameterDifference.ThisTestSpec);
                    }
                }
            }
        }
    }
}
