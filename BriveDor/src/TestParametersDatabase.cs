using System;
using System.Collections.Generic;
using System.Data;
using System.Data.OleDb;
using System.Diagnostics;
using System.Windows.Forms;
using System.ComponentModel;
using Pritatro.DraleBex.Conversions;
using System.IO;

namespace BriveDor
{
	public class TestParametersDatabase : IDisposable
    {
        static string TestSelectionTableName = "TestSelectionTable";
        static string TestParameterTableName = "TestParametersTable";
        static string TestSiteParameterTableName = "TestSiteParametersTable";
		static string TestSpecsTableName = "TestSpecsTable";

		public int DatabaseVersion { get; private set; }

		public string DatabasePath = String.Empty;
		private OleDbConnection DataBaseConnection;
		private OleDbDataAdapter TestSelectionAdapter;
		private OleDbDataAdapter TestParametersAdapter;
		private OleDbDataAdapter TestSiteParametersAdapter;
		private OleDbDataAdapter TestSpecsAdapter;
		private OleDbDataAdapter TestSpecsEditingAdapter;
		private bool disposed = false;
		private string ErrorMessage = String.Empty;
		private SortBy _testSelectionSortBy;
		private SortOrder _testSelectionSortOrder;
		private DataTable TestSelectionTable;
		private DataTable FindAndReplaceDataTable;

		public TestParametersDatabase()
		{
			// Set default TestListBox sorting.
			TestSelectionSortBy = SortBy.TestName;
			TestSelectionSortOrder = SortOrder.Ascending;
		}
		
		// by default, connection pooling is disabled.  When you have multiple shell clients that use
		// different databases, they perform poor when using the same connection pool.  Connection pooling
		// really only reduces the overhead of sending and filtering window messages between shell clients.
		public ConnectionState Open() { return Open(false); }

		// pass in true to enable connection pooling.
		public ConnectionState Open(bool enableConnectionPooling)
		{
			string connectionString = String.Empty;
			if (enableConnectionPooling)
			{
				connectionString = "Provider=Microsoft.JET.OLEDB.4.0;data source=" + DatabasePath + ";OLE DB Services=-1";
			}
			else
			{
				connectionString = "Provider=Microsoft.JET.OLEDB.4.0;data source=" + DatabasePath;
			}

			// Adapters and the version are set up only for a connection created in this call;
			// reopening a closed connection reuses the existing ones.
			bool creatingNewOleDbConnection = false;

			// Create connection if:
			//    1) Connection does not already exist.
			//    2) Connection connection string is different than new request.
			if ((DataBaseConnection == null) ||
				(connectionString != DataBaseConnection.ConnectionString))
			{
				if (DataBaseConnection != null)
				{
					// Connection exists, but you want to change the connectionPooling setting.
					// Dispose of existing connection and create new one.
					DataBaseConnection.Close();
					DataBaseConnection.Dispose();
					DataBaseConnection = null;
				}

				// When the file is missing, no connection is made and State stays Broken, so the
				// calls below are skipped and Broken is returned.
				if (File.Exists(DatabasePath))
				{
					DataBaseConnection = new OleDbConnection(connectionString);

					creatingNewOleDbConnection = true;
				}
			}

            // Update current connection state.
			if (State == ConnectionState.Closed)
			{
				DataBaseConnection.Open();
			}

            // Open all db table adapters.
            if ((State == ConnectionState.Open) && creatingNewOleDbConnection)
            {
                // One adapter per table is reused by every command, so each call overwrites the
                // adapter's select, insert, update or delete command.
                TestSelectionAdapter = new OleDbDataAdapter();
                TestParametersAdapter = new OleDbDataAdapter();
                TestSiteParametersAdapter = new OleDbDataAdapter();
				TestSpecsAdapter = new OleDbDataAdapter();
				TestSpecsEditingAdapter = new OleDbDataAdapter();

                // All adapters share one handler, which records the last row error in
                // ErrorMessage.
                TestSelectionAdapter.RowUpdated += OnRowUpdated;
                TestParametersAdapter.RowUpdated += OnRowUpdated;
                TestSiteParametersAdapter.RowUpdated += OnRowUpdated;
				TestSpecsAdapter.RowUpdated += OnRowUpdated;
				TestSpecsEditingAdapter.RowUpdated += OnRowUpdated;

                // Uses its own throwaway adapter, so none of the per-table adapters gets a Version
                // select command.
                DataTable databaseVersionDataTable = GetData("Version", "DatabaseVersion", null, null, new OleDbDataAdapter(), false);

                // Reads the first row only; an empty Version table makes Rows[0] throw.
                DatabaseVersion = Convert.ToInt32(databaseVersionDataTable.Rows[0]["DatabaseVersion"]);

				disposed = false;
            }

			return State;
		}

		public void Close()
		{
			if (State == ConnectionState.Open)
			{
				DataBaseConnection.Close();
			}
		}

		public SortBy TestSelectionSortBy
		{
			set
			{
				// Clearing the cache makes the next index or count read rebuild it with the new
				// sort.
				TestSelectionTable = null;
				_testSelectionSortBy = value;
			}

			get { return _testSelectionSortBy; }
		}

		public SortOrder TestSelectionSortOrder
		{
			set
			{
				TestSelectionTable = null;
				_testSelectionSortOrder = value;
			}

			get { return _testSelectionSortOrder; }
		}

		internal void Move(string newDatabaseFilePath)
		{
			// The copy has to come first: Dispose deletes the file at DatabasePath, so after it
			// the copy is the only file left, and it is reopened.
			File.Copy(DatabasePath, newDatabaseFilePath);

			Dispose();

			DatabasePath = newDatabaseFilePath;

			Open();
		}


		public bool CompactAndRepair()
		{
			throw new Exception("not implemented!");
		}

        public void Dispose()
        {
            // Perform app level disposing
            Dispose(true);

            // Make sure no further disposing will occur
            // (Object could be in a partially disposed state)
            GC.SuppressFinalize(this);
        }

		protected virtual void Dispose(bool disposing)
        {
            // Runs only once per open connection; Open resets disposed when it builds a new
            // connection, so a later Dispose cleans up again.
            if ((!disposed) && (DataBaseConnection != null) && (disposing))
            {
                // Dispose of OleDb objects
                TestSelectionAdapter.Dispose();
                TestParametersAdapter.Dispose();
                TestSiteParametersAdapter.Dispose();
				TestSpecsAdapter.Dispose();
				TestSpecsEditingAdapter.Dispose();

                DataBaseConnection.Close();
                DataBaseConnection.Dispose();

                // Delete temporary database.
                try
                {
                    // Dispose removes the database file itself, not only the connection. Anything
                    // that needs the data must copy or stream the file before this runs.
                    File.Delete(DatabasePath);
                }
                catch (Exception e)
                {
                    string message = e.Message;
                }

				DataBaseConnection = null;
				DatabaseVersion = -1;
				disposed = true;
            }
        }

		public ConnectionState State
		{
			get
			{
				// Broken stands for "no connection object", e.g. after Dispose or when the file
				// did not exist. Open and Close only act on Open or Closed.
				ConnectionState state = ConnectionState.Broken;
				if (DataBaseConnection != null)
				{
					state = DataBaseConnection.State;
				}

				return state;
			}
		}

		public MemoryStream ToMemoryStream()
		{
			return Conversion.FileToMemoryStream(DatabasePath);
		}

		public static void MemoryStreamToDatabaseFile(MemoryStream memoryStream, string databaseFile)
		{
			Conversion.MemoryStreamToFile(memoryStream, databaseFile);
		}

        private bool GetTestId(string testName, out int testId, out string testNameInDatabase)
        {
            bool success = false;
            testNameInDatabase = null;
            // int.MinValue matches no row, so a query by a test that was not found returns an
            // empty table instead of failing.
            testId = int.MinValue;
            DataTable results = GetData(TestSelectionTableName, "*", String.Format("TestName = '{0}'", EscapeSqlText(testName)), null, TestSelectionAdapter, false);

            if (results.Rows.Count > 0)
            {
                testId = Convert.ToInt32(results.Rows[0]["TestId"]);
                // Returns the name as stored, which the caller then uses for the result table;
                // when no row is found, the argument is passed back unchanged.
                testNameInDatabase = results.Rows[0]["TestName"].ToString();
                success = true;
            }
            else
            {
                testNameInDatabase = testName;
            }

            return success;
        }

        private bool GetTestId(string testName, out int testId)
        {
            bool success = false;
            testId = int.MinValue;
            DataTable results = GetData(TestSelectionTableName, "TestId", String.Format("TestName = '{0}'", EscapeSqlText(testName)), null, TestSelectionAdapter, false);

            if (results.Rows.Count > 0)
            {
                testId = Convert.ToInt32(results.Rows[0]["TestId"]);
                success = true;
            }

            return success;
        }

		/// <param name="testId">
		///  Either pass in a testId of -1 and query by the testName, or pass in 
		///  a testId of equal to or greater than zero and query by the testId(faster).
		/// </param>
		/// <param name="testName">
		///  Either pass in a testName of empty string and query by the testId, or pass
		///  in a valid test name to query by the testName
		/// </param>
		public DataTable GetTestParameters(ref string testName, int testId, string parameterName)
        {
            // testName is replaced by the stored name through ref; when the name is not found,
            // testId becomes int.MinValue and no rows come back.
            if (!String.IsNullOrEmpty(testName))
            {
                GetTestId(testName, out testId, out testName);
            }

            string query = String.Empty;
            
			if (String.IsNullOrEmpty(parameterName))
			{
				query = String.Format("SELECT * from {0} WHERE testId = {1}", TestParameterTableName, testId);
			}
			else
			{
				query = String.Format("SELECT * from {0} WHERE testId = {1} AND TestParameterName = '{2}'", TestParameterTableName, testId, EscapeSqlText(parameterName));
			}

			OleDbCommand selectCommand = new OleDbCommand(query, DataBaseConnection);
			TestParametersAdapter.SelectCommand = selectCommand;
			DataTable result = new DataTable(testName);
			TestParametersAdapter.Fill(result);

            return result;
        }

		/// <param name="testId">
		///  Either pass in a testId of -1 and query by the testName, or pass in 
		///  a testId of equal to or greater than zero and query by the testId(faster).
		/// </param>
		/// <param name="testName">
		///  Either pass in a testName of empty string and query by the testId, or pass
		///  in a valid test name to query by the testName
		/// </param>
		public DataTable GetTestSiteParameters(string testName, int testId, string parameterName)
		{
			if (!String.IsNullOrEmpty(testName))
			{
				GetTestId(testName, out testId);
			}

			string query = String.Empty;

			if (String.IsNullOrEmpty(parameterName))
			{
				query = String.Format("SELECT * from {0} WHERE testId = {1}", TestSiteParameterTableName, testId);
			}
			else
			{
				query = String.Format("SELECT * from {0} WHERE testId = {1} AND TestParameterName = '{2}'", TestSiteParameterTableName, testId, EscapeSqlText(parameterName));
			}

			OleDbCommand selectCommand = new OleDbCommand(query, DataBaseConnection);
			TestSiteParametersAdapter.SelectCommand = selectCommand;
			DataTable result = new DataTable(testName);
			TestSiteParametersAdapter.Fill(result);

			return result;
		}

		/// <summary>
		/// If the test name already exists in the database, then the test in the database
		/// will be updated with the specified test parameter values.  Otherwise the
		/// new test will be added to the database.
		/// </summary>
        /// <param name="testName">Test Name</param>
        /// <param name="parameterList">Test Parameter name/values.</param>
        /// <param name="siteParameterList">Site parameter name/values.</param>
		public void UpdateTestParameters(string testName, int testId, SortedList<string, string> parameterList, SortedList<string, string> siteParameterList)
		{
            string parameterName = String.Empty;
            string parameterValue = String.Empty;
            bool addingNewTest = false;

			try
			{
				// With an empty name, no test row is added or updated and the testId passed in is
				// used as-is for the parameters.
				if (!string.IsNullOrEmpty(testName))
				{
					// If not adding new test, then we're updating test.
					if (GetTestId(testName, out testId))
					{
						// The indexer throws KeyNotFoundException unless parameterList has
						// TEST_PARAMETERS_DATE_MODIFIED and TEST_PARAMETERS_VERSION; a new test
						// also needs TEST_FUNCTION.
						UpdateTestSelectionInfo(testName, "", parameterList["TEST_PARAMETERS_DATE_MODIFIED"], parameterList["TEST_PARAMETERS_VERSION"]);
					}
					else  // Must be adding new test.
					{
						AddTest(testName, "", parameterList["TEST_FUNCTION"], parameterList["TEST_PARAMETERS_DATE_MODIFIED"], parameterList["TEST_PARAMETERS_VERSION"]);
						// The insert does not return the new key, so the id is read back by name
						// before any parameter is written under it.
						GetTestId(testName, out testId);
						addingNewTest = true;
					}
				}

				// Iterate parameters and update/add/delete parameters according to the command
				// that is encoded in the parameter value.
				foreach (KeyValuePair<string, string> parameterNameValuePair in parameterList)
				{
					parameterName = parameterNameValuePair.Key;
					parameterValue = parameterNameValuePair.Value;

					if (parameterValue == "END_OF_ARRAY")
					{
						// A marker key ends in a two-digit index, e.g. "TEST_MIN_05" gives index 5
						// and prefix "TEST_MIN". Deletion starts at that index itself and then
						// moves up.
						int lastIndexUsed = Convert.ToInt32(parameterName.Substring(parameterName.Length - 2));

						// Remove orphaned test parameter array indexes.
						// (ie. end of array indicates the last index of the array.  Remove all test parameters that were already in the database that have array indexes greater than this last index.)
						DeleteOrphanedTestParameterArrayIndexes(testId, parameterName.Substring(0, parameterName.Length - 3), lastIndexUsed);
					}
					else if (addingNewTest)
					{
						InsertTestParameter(testId, parameterName, parameterValue, TestParameterTableName);
					}
					else
					{
						if (UpdateTestParameter(testId, parameterName, parameterValue, TestParameterTableName) == 0)
						{
							// No test parameters were updated because they do not exist.
							// Need to add the parameter.
							InsertTestParameter(testId, parameterName, parameterValue, TestParameterTableName);
						}
					}
				}


				// Perform the same actions as above, but for the test site parameters.
				if (siteParameterList != null)
				{
					// To get replace prefix (Site 1: "_for_site_0")
					SortedList<string, string> parameterPrefixes = new SortedList<string,string>();
					foreach (KeyValuePair<string, string> parameterNameValuePair in siteParameterList)
					{
						string prefix = null;
						// A key "TEST_MIN_5650_for_site_0" yields prefix
						// "TEST_MIN_5650_for_site_". Keys without "_for_site_" add no prefix and
						// are not cleared before saving.
						int prefixStartingIndex = parameterNameValuePair.Key.IndexOf("_for_site_", 0);

						if (prefixStartingIndex >= 0)
						{
							prefix = String.Format("{0}_for_site_", parameterNameValuePair.Key.Substring(0, prefixStartingIndex));

							if (!parameterPrefixes.ContainsKey(prefix))
							{
								parameterPrefixes.Add(prefix, parameterNameValuePair.Key);
							}
						}
					}

					foreach (string prefix in parameterPrefixes.Keys)
					{
						// Remove all of the site test parameters associated with the site being saved.
						RemoveSiteParameters(null, testId, prefix);    // This gives us a clean slate.  Gives us a chance to removed unused site parameters.
					}

					// Save all of the site parameters.
					foreach (KeyValuePair<string, string> parameterNameValuePair in siteParameterList)
					{
						parameterName = parameterNameValuePair.Key;
						parameterValue = parameterNameValuePair.Value;

						if (addingNewTest)
						{
							InsertTestParameter(testId, parameterName, parameterValue, TestSiteParameterTableName);
						}
						else
						{
							// Just attempt to do update.  If update fails because test parameter doesn't exist in database, then attempt insert.
							if (UpdateTestParameter(testId, parameterName, parameterValue, TestSiteParameterTableName) == 0)
							{
								// No test parameters were updated because they do not exist.
								// Need to add the parameter.
								InsertTestParameter(testId, parameterName, parameterValue, TestSiteParameterTableName);
							}
						}
					}
				}
			}
			catch (Exception e)
			{
				// An empty parameterName means the failure came before the parameter loop, so
				// there is no parameter or value to add to the message.
				if (String.IsNullOrEmpty(parameterName))
				{
					throw e;
				}

				throw new Exception(String.Format("Error inserting test '{0}' parameter '{1}' with value of '{2}' into database: {3}",
														testName, parameterName, parameterValue, e.Message));
			}
		}
		

		/// <summary>
		/// This is a public interface for saving a single test parameter value from a source other than the TEC file serializer.
		/// If the test does not exist in the database, nothing is saved.
		/// </summary>
		/// <param name="testName"></param>
		/// <param name="parameterName"></param>
		/// <param name="parameterValue"></param>
		public void SetTestParameter(string testName, string parameterName, string parameterValue)
		{
			int testId = -1;
			// An unknown test saves nothing and raises no error.
			if(GetTestId(testName, out testId))
			{
				// UpdateTestParameter will return non-zero indicates test parameter exists
				// in database.  Otherwise, we need to insert test parameter.
				if (UpdateTestParameter(testId, parameterName, parameterValue, TestParameterTableName) == 0)
				{
					InsertTestParameter(testId, parameterName, parameterValue, TestParameterTableName);
				} 
			}
		}

		/// <summary>
		/// This is a public interface for saving a single test site parameter value from a source other than the TEC file serializer.
		/// If the test does not exist in the database, nothing is saved.
		/// </summary>
		/// <param name="testName"></param>
		/// <param name="parameterName"></param>
		/// <param name="parameterValue"></param>
		public void SetTestSiteParameter(string testName, string parameterName, string parameterValue)
		{
			int testId = -1;
			if(GetTestId(testName, out testId))
			{
				// UpdateTestParameter will return non-zero indicates test parameter exists
				// in database.  Otherwise, we need to insert test parameter.
				if (UpdateTestParameter(testId, parameterName, parameterValue, TestSiteParameterTableName) == 0)
				{
					InsertTestParameter(testId, parameterName, parameterValue, TestSiteParameterTableName);
				} 
			}
		}

		/// <summary>
		/// Update a test parameter's value in the database.
		/// </summary>
		private int UpdateTestParameter(int testId, string parameterName, string parameterValue, string tableName)
		{
			OleDbCommand updateCommand = new OleDbCommand("", DataBaseConnection);
			
			// IMPORTANT.  For the Jet OleDB database provider, the update is dependent upon the order
			// added to the command using the Parameters.Add function.  The commandText parameters
			// must match the order added to the Parameters(esp. the where clause).
			updateCommand.Parameters.Add(new OleDbParameter("@testParameterValue", parameterValue));
			updateCommand.Parameters.Add(new OleDbParameter("@testId", testId));
			updateCommand.Parameters.Add(new OleDbParameter("@testParameterName", parameterName));

			updateCommand.CommandText = String.Format("UPDATE {0} SET testParameterValue=@testParameterValue WHERE testId=@testId AND testParameterName=@testParameterName;", tableName);

			TestParametersAdapter.UpdateCommand = updateCommand;
			// Returns the rows affected; callers read 0 as "parameter not stored yet" and insert
			// instead.
			return TestParametersAdapter.UpdateCommand.ExecuteNonQuery();
		}

		/// <summary>
		/// Add a test parameter for the specified test to the database.
		/// </summary>
		private int InsertTestParameter(int testId, string parameterName, string parameterValue, string tableName)
		{
			OleDbCommand insertCommand = new OleDbCommand(String.Empty, DataBaseConnection);
			// Added in the same order as the column list and VALUES placeholders, because that
			// order is how the provider binds them.
			insertCommand.Parameters.Add(new OleDbParameter("@testId", testId));
			insertCommand.Parameters.Add(new OleDbParameter("@testParameterName", parameterName));
			insertCommand.Parameters.Add(new OleDbParameter("@testParameterValue", parameterValue));

			insertCommand.CommandText = String.Format("INSERT INTO {0} (testId,testParameterName,testParameterValue) " +
							"VALUES (@testId,@testParameterName,@testParameterValue);", tableName);

			TestParametersAdapter.InsertCommand = insertCommand;

			return TestParametersAdapter.InsertCommand.ExecuteNonQuery();
		}

		/// <summary>
		/// The TEC file only stores the parameter array indexes that are currently used.
		/// When a test is updated in the database, the test parameter array indexes could
		/// become orphaned, ie.the array could have shrunk.  This function will remove
		/// test parameters that have been orphaned.
		/// </summary>
		/// <param name="testId"></param>
		/// <param name="parameterNamePrefix"></param>
		public void DeleteOrphanedTestParameterArrayIndexes(int testId, string parameterNamePrefix, int startingIndexToDelete)
		{
			int indexToDelete = startingIndexToDelete;
			bool endOfArray = false;
			string parameterNameToDelete = String.Empty;

			while (!endOfArray)
			{
				// The index is always at least two digits: prefix "TEST_MIN" with index 5 gives
				// "TEST_MIN_05", and index 100 gives "TEST_MIN_100".
				parameterNameToDelete = String.Format("{0}_{1:00}", parameterNamePrefix, indexToDelete);
				OleDbCommand deleteCommand = new OleDbCommand(String.Format("DELETE from {0} WHERE TestId = {1} AND TestParameterName = '{2}'",
						TestParameterTableName, testId, EscapeSqlText(parameterNameToDelete)), DataBaseConnection);

				TestParametersAdapter.DeleteCommand = deleteCommand;
				// Stops at the first index with no row, so any gap in the stored indexes ends the
				// cleanup. At least one DELETE is always issued.
				if (TestParametersAdapter.DeleteCommand.ExecuteNonQuery() == 0)
				{
					endOfArray = true;
				}

				indexToDelete++;
			}
		}

		/// <summary>
		/// Find all parameters in the database that are not in the interested parameter list
		/// and then delete them from the database.  This is useful for removing parameters that
		/// are no longer being used when the parameters are intended to be passed into a c# test function.
		/// </summary>
		/// <param name="testName"></param>
		/// <param name="activeParameters"></param>
		public List<string> DeleteOrphanedTestParameters(string testName, SortedList<string, string> activeParameters)
		{
			List<string> deletedTestParameters = new List<string>();
			int testId = -1;
			if (GetTestId(testName, out testId))
			{
				// Only the main parameter table is examined; site parameters are left as they are.
				// An unknown test returns an empty list.
				DataTable siteParameters = GetData(TestParameterTableName, "TestParameterName", String.Format("TestId = {0}", testId), "TestParameterName ASC", TestParametersAdapter, false);
				foreach (DataRow resultRow in siteParameters.Rows)
				{
					string parameterName = resultRow["TestParameterName"].ToString();
					if (!activeParameters.ContainsKey(parameterName))
					{
						RemoveTestParameter(null, testId, parameterName);
						deletedTestParameters.Add(parameterName);
					}
				}
			}

			return deletedTestParameters;
		}

		/// <summary>
		/// Add a new test to the database.
		/// </summary>
		private int AddTest(string testName, string testDescription, string testFunction, string dateModified, string version)
		{
			OleDbCommand insertCommand = new OleDbCommand("", DataBaseConnection);

			insertCommand.Parameters.Add(new OleDbParameter("@TestName", testName));
			insertCommand.Parameters.Add(new OleDbParameter("@TestDescription", testDescription));
			insertCommand.Parameters.Add(new OleDbParameter("@TestFunction", testFunction));
			insertCommand.Parameters.Add(new OleDbParameter("@DateModified", dateModified));
			insertCommand.Parameters.Add(new OleDbParameter("@Version", version));

			insertCommand.CommandText = String.Format("INSERT INTO {0} (" +
					"TestName," +
					"TestDescription," +
					"TestFunction," +
					"DateModified," +
					"Version) " +
					"VALUES (" +
					"@TestName,@TestDescription,@TestFunction,@DateModified,@Version);", TestSelectionTableName);

			TestSelectionAdapter.InsertCommand = insertCommand;

			return TestSelectionAdapter.InsertCommand.ExecuteNonQuery();
        }

		/// <summary>
		/// Rename test.
		/// </summary>
		public int RenameTest(string oldTestName, string newTestName)
		{
			int updateResult = 0;
            int testId = -1;
            if (GetTestId(oldTestName, out testId))
			{
				OleDbCommand updateCommand = new OleDbCommand("", DataBaseConnection);

				// Only the new name is bound. The id is formatted into the text, so the single
				// parameter lines up with the single placeholder.
				updateCommand.Parameters.Add(new OleDbParameter("@TestName", newTestName));

				updateCommand.CommandText = String.Format("UPDATE {0} SET TestName=@testName WHERE TestId={1};", TestSelectionTableName, testId);

				TestSelectionAdapter.UpdateCommand = updateCommand;

				updateResult = TestSelectionAdapter.UpdateCommand.ExecuteNonQuery();
			}

			return updateResult;
		}

		/// <summary>
		/// Update test.
		/// </summary>
		private int UpdateTestSelectionInfo(string testName, string testDescription, string dateModified, string version)
		{
			OleDbCommand updateCommand = new OleDbCommand(String.Empty, DataBaseConnection);

			updateCommand.Parameters.Add(new OleDbParameter("@TestDescription", testDescription));
			updateCommand.Parameters.Add(new OleDbParameter("@DateModified", dateModified));
			updateCommand.Parameters.Add(new OleDbParameter("@Version", version));
			// TestName is added last because its placeholder is in the WHERE clause after the
			// three SET placeholders. Jet binds by position, not by name.
			updateCommand.Parameters.Add(new OleDbParameter("@TestName", testName));

			updateCommand.CommandText = String.Format("UPDATE {0} SET TestDescription=@TestDescription,DateModified=@DateModified,Version=@Version WHERE TestName=@testName;",
							TestSelectionTableName);

			TestSelectionAdapter.UpdateCommand = updateCommand;

			return TestSelectionAdapter.UpdateCommand.ExecuteNonQuery();
		}

		/// <summary>
		/// Remove the specified test and all of its parameters from the database.
		/// </summary>
		/// <param name="testName"></param>
		public bool RemoveTest(string testName)
		{
            int testId = int.MinValue;
            bool success = GetTestId(testName, out testId);

			if (success)
			{
				// Parameters go first so that no rows stay behind under an id that no longer has a
				// test row.
				RemoveTestParameters(null, testId);

				OleDbCommand deleteCommand = new OleDbCommand(String.Format("DELETE from {0} WHERE TestId = {1}", TestSelectionTableName, testId), DataBaseConnection);

				TestSelectionAdapter.DeleteCommand = deleteCommand;
				TestSelectionAdapter.DeleteCommand.ExecuteNonQuery();
			}

			return success;
		}

		/// <summary>
		/// Remove all parameters for the specified test from the database
		/// </summary>
		/// <param name="testName">Either pass in a valid test name or null.  If null, then query by testId instead of testName.</param>
		/// <param name="testId">
		///  Either pass in a testId of -1 and query by the testName, or pass in 
		///  a testId of equal to or greater than zero and query by the testId(faster).
		/// </param>
		public void RemoveTestParameters(string testName, int testId)
		{
			bool success = true;

			// A null or empty name means the testId argument is used directly; an unknown name
			// deletes nothing.
			if (!String.IsNullOrEmpty(testName))
			{
				success = GetTestId(testName, out testId);
			}

			if (success)
			{
				// Normal test parameters.
				OleDbCommand deleteCommand = new OleDbCommand(String.Format("DELETE from {0} WHERE TestId = {1}", TestParameterTableName, testId), DataBaseConnection);
				TestParametersAdapter.DeleteCommand = deleteCommand;
				TestParametersAdapter.DeleteCommand.ExecuteNonQuery();

				// Site test parameters.
				deleteCommand = new OleDbCommand(String.Format("DELETE from {0} WHERE TestId = {1}", TestSiteParameterTableName, testId), DataBaseConnection);
				TestSiteParametersAdapter.DeleteCommand = deleteCommand;
				TestSiteParametersAdapter.DeleteCommand.ExecuteNonQuery();
			}
		}

		/// <summary>
		/// Remove the specified test parameter for the specified test from the database
		/// </summary>
        /// <param name="testName">Either pass in a valid test name or null.  If null, then query by testId instead of testName.</param>
        /// <param name="testId">
        ///  Either pass in a testId of -1 and query by the testName, or pass in 
        ///  a testId of equal to or greater than zero and query by the testId(faster).
        /// </param>
		/// <param name="parameterName">Test parameter name.</param>
		public void RemoveTestParameter(string testName, int testId, string parameterName)
		{
			bool success = true;

			if (!String.IsNullOrEmpty(testName))
			{
				success = GetTestId(testName, out testId);
			}

			if (success)
			{
				OleDbCommand deleteCommand = new OleDbCommand(String.Format("DELETE from {0} WHERE TestId = {1} AND TestParameterName = '{2}'", TestParameterTableName, testId, EscapeSqlText(parameterName)), DataBaseConnection);

				TestParametersAdapter.DeleteCommand = deleteCommand;
				TestParametersAdapter.DeleteCommand.ExecuteNonQuery();
			}
		}

        /// <summary>
        /// Remove all site parameters for the specificed test from the database that contain the
        /// specified site parameter prefix in the name.
        /// </summary>
        /// <param name="testName">Name of test.  Null if testId being passed in instead.</param>
        /// <param name="testId">
        ///  Either pass in a testId of -1 and query by the testName, or pass in 
        ///  a testId of equal to or greater than zero and query by the testId(faster).
        /// </param>
        /// <param name="siteParameterPrefix">Site parameter prefix.  ie. "TEST_MIN_5650_for_site_0", the prefix would be "TEST_MIN_5650_for_site_"</param>
        /// <returns>Number of site parameters deleted from database.</returns>
        public int RemoveSiteParameters(string testName, int testId, string siteParameterPrefix)
        {
            int numberOfSiteParametersDeleted = 0;
            bool success = true;

            if (!String.IsNullOrEmpty(testName))
            {
                success = GetTestId(testName, out testId);
            }

            if (success)
            {
                // With the '%' wildcard syntax used here, '_' also matches any single character,
                // so the underscores in a prefix such as "TEST_MIN_5650_for_site_" are not
                // literal.
                OleDbCommand deleteCommand = new OleDbCommand(String.Format("DELETE from {0} WHERE TestId = {1} AND TestParameterName LIKE '{2}%'", 
                    TestSiteParameterTableName, testId, EscapeSqlText(siteParameterPrefix)), DataBaseConnection);

                TestSiteParametersAdapter.DeleteCommand = deleteCommand;
                numberOfSiteParametersDeleted = TestSiteParametersAdapter.DeleteCommand.ExecuteNonQuery();
            }

            return numberOfSiteParametersDeleted;
        }

		/// <summary>
		/// Remove the specified site parameter for the specified test from the database
		/// </summary>
		/// <param name="testName">Either pass in a valid test name or null.  If null, then query by testId instead of testName.</param>
		/// <param name="testId">
		///  Either pass in a testId of -1 and query by the testName, or pass in 
		///  a testId of equal to or greater than zero and query by the testId(faster).
		/// </param>
		/// <param name="siteParameterName">Test parameter name.</param>
		public void RemoveSiteParameter(string testName, int testId, string siteParameterName)
		{
			bool success = true;

			if (!String.IsNullOrEmpty(testName))
			{
				success = GetTestId(testName, out testId);
			}

			if (success)
			{
				OleDbCommand deleteCommand = new OleDbCommand(String.Format("DELETE from {0} WHERE TestId = {1} AND TestParameterName = '{2}'",
						TestSiteParameterTableName, testId, EscapeSqlText(siteParameterName)), DataBaseConnection);

				TestSiteParametersAdapter.DeleteCommand = deleteCommand;
				TestSiteParametersAdapter.DeleteCommand.ExecuteNonQuery();
			}
		}

		/// <summary>
		/// Return all test names from database.  If no test names stored in database table, then empty list is returned.
		/// </summary>
		public List<string> GetAllTestNames()
		{
			List<string> testNames = new List<string>();
            // An unopened database gives an empty list, not an exception.
            if (State == ConnectionState.Open)
            {
                DataTable result = GetData(TestSelectionTableName, "TestName", null, "TestName ASC", TestSelectionAdapter, false);

                foreach (DataRow resultRow in result.Rows)
                {
                    testNames.Add(resultRow["TestName"].ToString());
                }
            }

			return testNames;
		}

		/// <summary>
		/// Get the test spec rows associated with the specified meas code.
		/// </summary>
		/// <param name="measCode"></param>
		/// <returns></returns>
		public DataTable GetTestSpec(string measCode)
        {
			DataTable measCodeDataTable = GetData(TestSpecsTableName, "*", String.Format("MeasCode = '{0}'", EscapeSqlText(measCode)), null, TestSpecsAdapter, false);
			return measCodeDataTable;
		}

		/// <summary>
		/// Returns all test specs.  Enables client to perform tracking of all changes to dataTable.
		/// Use this function to get test specs when you need to alter the data table and save the
		/// changes into the database.
		/// </summary>
		/// <returns></returns>
		public DataTable GetAllTestSpecs()
		{
			return GetData(TestSpecsTableName, "*", null, null, TestSpecsEditingAdapter, true);
		}

		/// <summary>
		/// Return all platform independent measCodes stored in the database.  These should not be
		/// directly modified by the client.
		/// </summary>
		/// <returns></returns>
		public DataTable GetAllMeasCodes()
		{
			// Rows with '*' in all four fields are the specs that apply to every product, model,
			// system and feature.
			return GetData(TestSpecsTableName, "MeasCode", "Product='*' AND ModelVersion='*' AND System='*' AND Feature='*'", null, TestSpecsAdapter, false);
		}

		#region SortedListBox helper routines

		/// <summary>
		/// Get the test name for the test at the interested index.
		/// </summary>
		/// <param name="index"></param>
		/// <returns></returns>
		public string GetTestName(int index)
		{
			string testName = String.Empty;
			string testFunction = String.Empty;
			string version = String.Empty;
			string dateModified = String.Empty;

			GetTestSelectionInfo(index, out testName, out testFunction, out version, out dateModified);

			return testName;
		}

		/// <summary>
		/// Get the selection info of the test stored at the interested index.
		/// If the index is out of range, an argument exception is thrown.  
		/// </summary>
		/// <param name="index">index in list box</param>
		/// <param name="testName">Name of the test.</param>
		/// <param name="testFunction">test function DLL that the test calls into.</param>
		/// <param name="version">Version number of the test.</param>
		/// <param name="dateModified">Last modified date stamp of the test.</param>
		public void GetTestSelectionInfo(int index,
			out string testName, out string testFunction, out string version, out string dateModified)
		{
			testName = String.Empty;
			testFunction = String.Empty;
			version = String.Empty;
			dateModified = String.Empty;

			if (TestSelectionTable == null)
			{
				// When the database cannot be opened, the cache stays null and the row access
				// below throws.
				UpdateTestSelectionTable();
			}

			// Only indexes at or past the end get the ArgumentException; a negative index fails
			// inside the row collection. Indexes refer to the cached, sorted table, not the
			// database order.
			if (index < TestSelectionTable.Rows.Count)
			{
				testName = TestSelectionTable.Rows[index]["TestName"].ToString();
				testFunction = TestSelectionTable.Rows[index]["TestFunction"].ToString();
				version = TestSelectionTable.Rows[index]["Version"].ToString();
				dateModified = TestSelectionTable.Rows[index]["DateModified"].ToString();
			}
			else
			{
				throw new ArgumentException(String.Format("GetTestSelectionInfo error: index {0} is out of range.  Test selection table row count is currently at {1}.",
						index, TestSelectionTable.Rows.Count), "index");
			}
		}

		/// <summary>
		/// Returns the first matching test name which beings with the interested string, if any.
		/// </summary>
		/// <param name="testNameBeginsWith"></param>
		/// <returns></returns>
		public string GetWithTestNameBeginsWith(string testNameBeginsWith)
		{
			string getTestWithNameBeginsWith = String.Empty;

			if (Open() == ConnectionState.Open)
			{
				if (TestSelectionTable == null)
				{
					UpdateTestSelectionTable();
				}

				foreach (DataRow resultRow in TestSelectionTable.Rows)
				{
					string testName = resultRow["TestName"].ToString();
					// Only the stored name is lowered, so the argument must already be lowercase
					// to match. An empty argument matches the first row.
					if (testName.ToLower().IndexOf(testNameBeginsWith) == 0)
					{
						getTestWithNameBeginsWith = testName;
						break;
					}
				}
			}

			return getTestWithNameBeginsWith;
		}

		/// <summary>
		/// Re-reads the database and copies all of the test list box info into a local data table, 
		/// which is then kept in memory.  Call this function only when the table has changed, because
		/// it should be re-sorted, categorized, filtered, etc. when it is used.
		/// </summary>
		public void UpdateTestSelectionTable()
		{
			if (Open() == ConnectionState.Open)
			{
				if (TestSelectionSortBy == SortBy.None)
				{
					TestSelectionTable = GetData(TestSelectionTableName, "*", null, null, TestSelectionAdapter, false);
				}
				else
				{
					string order = "ASC";
					if (TestSelectionSortOrder == SortOrder.Descending)
					{
						order = "DESC";
					}

					// The enum member name is used as the column name, so SortBy members must
					// match TestSelectionTable column names. For example, TestName with Descending
					// gives "TestName DESC".
					string orderString = String.Format("{0} {1}", TestSelectionSortBy, order);
					if (TestSelectionSortBy != SortBy.TestName)
					{
						// Sort by Test Name after we sort by whatever else the user wants.
						orderString += ", TestName ASC";
					}

					TestSelectionTable = GetData(TestSelectionTableName, "*", null, orderString, TestSelectionAdapter, false);
				}
			}
		}
		#endregion

		public int TestCount
		{
			get
			{
				int testCount = 0;
				
				if ((TestSelectionTable == null) && (State == ConnectionState.Open))
				{
					UpdateTestSelectionTable();
				}
				
				if (TestSelectionTable != null)
				{
					// Don't update, because could have been set to empty table to force update.
					testCount = TestSelectionTable.Rows.Count;  
				}

				return testCount;
			}
		}

		public void SaveTestSpecs(DataTable testSpecsTable)
		{
			try
			{
				// Expects the table from GetAllTestSpecs, because only TestSpecsEditingAdapter has
				// the builder commands that save its changes.
				TestSpecsEditingAdapter.Update(testSpecsTable);
			}
			catch (Exception e)
			{
				// A message recorded by OnRowUpdated, which includes the command and parameter
				// values, takes precedence over the exception text.
				if (String.IsNullOrEmpty(ErrorMessage))
				{
					ErrorMessage = e.Message;
				}

				throw new Exception("Error saving test specs: " + ErrorMessage);
			}
		}

		#region Helper routines

		/// <param name="tableName"></param>
		/// <param name="column"></param>
		/// <param name="filter"></param>
		/// <param name="order"></param>
		/// <param name="adapter"></param>
		/// <param name="trackDataTableChanges">Make this DataTable trackable for future updates to DB, use sparingly because has performance impact.</param>
		/// <returns></returns>
		private DataTable GetData(string tableName, string column, string filter, string order, OleDbDataAdapter adapter, bool trackDataTableChanges)
		{
			string query = String.Empty;
			DataTable result = null;

			// column, filter and order are pasted into the SQL text, so callers must escape any
			// literal values they contain.
			query = String.Format("SELECT {0} from {1}", column, tableName);
			if (!String.IsNullOrEmpty(filter))
			{
				query = String.Format("{0} WHERE {1}", query, filter);
			}
			if (!String.IsNullOrEmpty(order))
			{
				query = String.Format("{0} ORDER BY {1}", query, order);
			}

			OleDbCommand selectCommand = new OleDbCommand(query, DataBaseConnection);
			adapter.SelectCommand = selectCommand;

			if (trackDataTableChanges)
			{
				// The builder generates insert, update and delete commands for this adapter from
				// the select, which needs a primary key column in the result. Brackets quote
				// column names that contain spaces or reserved words.
				OleDbCommandBuilder oleDbCommandBuilder = new OleDbCommandBuilder(adapter);
				oleDbCommandBuilder.QuotePrefix = "[";
				oleDbCommandBuilder.QuoteSuffix = "]";
			}

			result = new DataTable(tableName);
			adapter.Fill(result);

			return result;
		}

		/// <summary>
		/// Doubles single quotes so that a value can be placed inside a quoted SQL text literal.
		/// </summary>
		private static string EscapeSqlText(string value)
		{
			if (value == null)
			{
				return null;
			}

			// For example, it's becomes it''s. A null input stays null, which String.Format writes
			// as nothing.
			return value.Replace("'", "''");
		}


		public int GetTestIndex(string testName)
		{
			int indexOfTestName = -1;

			if (TestSelectionTable == null)
			{
				UpdateTestSelectionTable();
			}

			DataRow testInfo = FindDataRow(TestSelectionTable, "TestName", testName);
			if (testInfo != null)
			{
				// The position in the cached, sorted table, which is the same index
				// GetTestSelectionInfo and GetTestName take; -1 when absent.
				indexOfTestName = TestSelectionTable.Rows.IndexOf(testInfo);
			}

			return indexOfTestName;
		}

		public bool ContainsTest(string testName)
		{
            if (TestSelectionTable == null)
            {
                UpdateTestSelectionTable();
            }

            if (FindDataRow(TestSelectionTable, "TestName", testName) == null)
			{
				return false;
			}
			
			return true;
		}

		private DataRow FindDataRow(DataTable dataTable, string columnName, object key)
		{
			DataRow result = null;

			DataColumn[] primaryKeyColumn = new DataColumn[1];
			primaryKeyColumn[0] = dataTable.Columns[columnName];

			try
			{
				// Setting the key changes the caller's table and fails with ArgumentException when
				// the column holds duplicates. Other ArgumentExceptions are swallowed and null is
				// returned.
				dataTable.PrimaryKey = primaryKeyColumn;
				// DataTable lookups are case-insensitive unless CaseSensitive is set, so a name
				// matches rows that differ only in case.
				result = dataTable.Rows.Find(key);
			}
			catch (ArgumentException e)
			{
				if (e.Message.Contains("unique values"))
				{
					throw new ArgumentException(String.Format(
							"Error trying to find '{0}' in column '{1}' of data table '{2}'.  Column '{1}' has duplicate names.  Please remove the duplicate name in this column of this data table in the database.",
							key, columnName, dataTable));
				}
			}

			return result;
		}

		public List<string> GetAllTestsUsingTestSpec(TestSpec spec, Dictionary<string, bool> testsToSkip)
		{
			List<string> testNameList = new List<string>();
			// A test is listed once for each parameter row whose value equals the meas code, so a
			// test may appear more than once. testsToSkip must not be null.
			DataTable testsUsingTestSpecMeasCode = GetData(TestParameterTableName, "TestId", String.Format("TestParameterValue = '{0}'", EscapeSqlText(spec.MeasCode)), null, TestParametersAdapter, false);

			foreach (DataRow row in testsUsingTestSpecMeasCode.Rows)
			{
				int testId = Convert.ToInt32(row["TestId"]);
				DataTable allTestNamesUsingTestSpecMeasCode = GetData(TestSelectionTableName, "TestName", String.Format("TestId = {0}", testId), null, TestSelectionAdapter, false);

				if (allTestNamesUsingTestSpecMeasCode.Rows.Count > 0)
				{
					string testName = allTestNamesUsingTestSpecMeasCode.Rows[0]["TestName"].ToString();

					if (!testsToSkip.ContainsKey(testName))
					{
						testNameList.Add(testName);
					}
				}
			}

			return testNameList;
		}

		/// <summary>
		/// This function is responsible for tracking any errors that occur while
		/// updating the database.  This happens when OID set and client is updating
		/// data outside of OLE program - colliding/invalid data may exist for OID.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="args"></param>
		protected void OnRowUpdated(object sender, OleDbRowUpdatedEventArgs args)
		{
			if (args.Status == UpdateStatus.ErrorsOccurred)
			{
				if (args.Command == null)
				{
					ErrorMessage = args.Errors.Message;
				}
				else
				{
					// Produces e.g. "msg\r\nCommand: UPDATE ...\r\nParameters: 5,abc,", with a
					// trailing comma after each parameter value.
					ErrorMessage = String.Format("{0}\r\nCommand: {1}\r\nParameters: ", 
							args.Errors.Message, args.Command.CommandText);

					foreach (OleDbParameter parameter in args.Command.Parameters)
					{
						ErrorMessage = String.Format("{0}{1},", ErrorMessage, parameter.Value);
					}
				}

				// Setting RowError marks the failed row so the caller can find it in the table
				// after Update throws.
				args.Row.RowError = ErrorMessage;
			}
		}

        #endregion

        #region Find and Replace routines

		/// <summary>
		/// Get all test parameters that match the interested name and value criterias.
		/// </summary>
		/// <param name="parameterNameMatchCriteria"></param>
		/// <param name="parameterValueMatchCriteria"></param>
		public DataTable GetTestParameters(string parameterNameMatchCriteria, string parameterValueMatchCriteria, BackgroundWorker backgroundWorker)
		{
            // Both criteria are LIKE patterns passed straight through with only quotes doubled, so
            // callers supply their own '%' and '_' wildcards. The full rows are kept in
            // FindAndReplaceDataTable with change tracking, because
            // SetTestParametersFromFindAndReplace edits and saves that same table.
            string filter = String.Format("TestParameterName LIKE '{0}' AND TestParameterValue LIKE '{1}'", EscapeSqlText(parameterNameMatchCriteria), EscapeSqlText(parameterValueMatchCriteria));
			FindAndReplaceDataTable = GetData(TestParameterTableName, "*", filter, null, TestParametersAdapter, true);

            if (backgroundWorker != null)
            {
                // The progress bar is set to the number of matches; each row then reports its
                // zero-based position.
                TestUiProgressUpdateInfo progressInfo = new TestUiProgressUpdateInfo(TestUiProgressUpdateInfo.Task.InitializeProgress, "Finding parameters...", FindAndReplaceDataTable.Rows.Count);
                backgroundWorker.ReportProgress(0, progressInfo);
            }

            DataTable testParametersDataTable = new DataTable("TestParameters");
            testParametersDataTable.Columns.Add("TestName", typeof(string));
            testParametersDataTable.Columns.Add("TestParameterName", typeof(string));
            testParametersDataTable.Columns.Add("TestParameterValue", typeof(string));

			// Get test name for each parameter.
			int testId = Int32.MinValue;
			string testName = String.Empty;
            int progressReportStep = 0;
			foreach (DataRow parameterRow in FindAndReplaceDataTable.Rows)
			{
				int parameterTestId = Convert.ToInt32(parameterRow["TestId"]);
				if (parameterTestId != testId)
				{
					// Rows[0] throws when a parameter's TestId has no row in the test table.
					testName = GetData(TestSelectionTableName, "TestName", String.Format("TestId = {0}", parameterTestId), null, TestSelectionAdapter, false).Rows[0]["TestName"].ToString();
				}

                string[] parameterNames = new string[] { testName, parameterRow["TestParameterName"].ToString(), parameterRow["TestParameterValue"].ToString() };
				testParametersDataTable.Rows.Add(parameterNames);

                if (backgroundWorker != null)
                {
                    TestUiProgressUpdateInfo progressInfo = new TestUiProgressUpdateInfo(TestUiProgressUpdateInfo.Task.UpdateProgressBar, null, progressReportStep);
                    backgroundWorker.ReportProgress(0, progressInfo);
                }
                
                progressReportStep++;
			}

			return testParametersDataTable;
		}

		/// <param name="findAndReplaceParametersToSave"></param>
		public void SetTestParametersFromFindAndReplace(Dictionary<string, string> findAndReplaceParametersToSave)
		{
			int testId = -1;
			foreach(KeyValuePair<string,string> entry in findAndReplaceParametersToSave)
			{
				// Keys are "testName,parameterName", e.g. "Leakage,TEST_MIN_05" gives test
				// "Leakage" and parameter "TEST_MIN_05". Entries whose test or parameter is not in
				// the last find result, or matches more than one row, are skipped.
				string[] testNameAndTestParameterName = entry.Key.Split(new char[] { ',' });
				if (GetTestId(testNameAndTestParameterName[0], out testId))
				{
					DataRow[] entryMatch = FindAndReplaceDataTable.Select(String.Format("TestId = {0} AND TestParameterName = '{1}'", testId, EscapeSqlText(testNameAndTestParameterName[1])));
					if (entryMatch.Length == 1)
					{
						entryMatch[0]["TestParameterValue"] = entry.Value;
					}
				}
			}

			// Only rows changed above are written, through the commands the builder attached to
			// TestParametersAdapter in GetData. FindAndReplaceDataTable is disposed afterwards, so
			// the find step must run again before another save.
			TestParametersAdapter.UpdateCommand = null;
			TestParametersAdapter.Update(FindAndReplaceDataTable);

			FindAndReplaceDataTable.Dispose();
		}
		#endregion

		public static bool OpenEquipmentConfigurationDatabase(string fileName)
		{
			bool isOpen = false;

			if (String.IsNullOrEmpty(fileName))
			{
				OpenFileDialog openFileDialog = new OpenFileDialog();

				const string DefaultOpenDirectory = @"c:\prod\database";
                if (Directory.Exists(DefaultOpenDirectory))
                {
                    openFileDialog.InitialDirectory = DefaultOpenDirectory;
                }

				openFileDialog.Title = "Select equipment configuration database to open";
				openFileDialog.Filter = "Equipment configuration databases (*.mdb)|*.mdb|All files (*.*)|*.*";
				
				if (openFileDialog.ShowDialog() == DialogResult.OK)
				{
					fileName = openFileDialog.FileName;
				}
			}

			if (!String.IsNullOrEmpty(fileName))
			{
				Process process = new Process();
				process.StartInfo.FileName = BriveDor.ExecuteShell.ResolveProgram("shell.exe");
				process.StartInfo.Arguments = "/configOnly:1 /dataFileName:\"" + fileName + "\"";

				// Returns true once the separate process has started, not once the database is
				// open in it. A cancelled dialog returns false.
				process.Start();

				isOpen = true;
			}

			return isOpen;
		}

        #region Comparing

        /// <summary>
        /// Compare this equipment configurations file to the interested comparing database.  All test parameters will be compared for every test in this database
        /// unless the testToCompare argument contains an array of strings of test names to compare.
        /// </summary>
		/// <param name="testsToCompare">Tests to compare.  Either this array should be null for all tests or it should be set with one or more test strings to compare.</param>
        /// <param name="comparingDatabase">(Source code managed file)</param>
		/// <param name="thisTestSpecsCollection">Test specs used to look up meas codes of this database.</param>
		/// <param name="comparingTestSpecsCollection">Test specs used to look up meas codes of the comparing database.</param>
        /// <returns></returns>
		public Dictionary<string, TestParameterDifferences> Compare(List<string> testsToCompare, string thisTestName, string comparingTestName, TestParametersDatabase comparingDatabase,
			TestSpecs thisTestSpecsCollection, TestSpecs comparingTestSpecsCollection, BackgroundWorker backgroundWorker)
        {
			bool compareAllTests = false;
			bool compareSpecificTest = false;
			Dictionary<string, TestParameterDifferences> allTestDifferences = new Dictionary<string, TestParameterDifferences>();
			Dictionary<string, bool> testsAlreadyCompared = new Dictionary<string, bool>();
            
			// More efficient to test for these instead of some generic filtering system.
            if ((!String.IsNullOrEmpty(thisTestName)) && (!String.IsNullOrEmpty(comparingTestName)))
            {
				testsToCompare = new List<string>();
				testsToCompare.Add(thisTestName);
				compareSpecificTest = true;
            }
			else if (testsToCompare == null)
			{
				testsToCompare = GetAllTestNames();
				// Tests that exist only in the comparing database are reported as deleted only in
				// this mode.
				compareAllTests = true;
			}

			if (backgroundWorker != null)
			{
				TestUiProgressUpdateInfo progressInfo = new TestUiProgressUpdateInfo(TestUiProgressUpdateInfo.Task.InitializeProgress, "Running test parameters compare", 0);
				progressInfo.MaxProgressSteps = testsToCompare.Count;
				backgroundWorker.ReportProgress(0, progressInfo);
			}


			// Opens the comparing database's connection; GetTestParameters and GetAllTestNames on
			// it need an open connection.
			comparingDatabase.Open();
			foreach (string testName in testsToCompare)
			{
				if (!testsAlreadyCompared.ContainsKey(testName) && !String.IsNullOrEmpty(testName))
				{
					// The progress step below still runs for duplicates and empty names, so the
					// bar reaches testsToCompare.Count.
					testsAlreadyCompared.Add(testName, true);  // Don't compare the same test twice in case user puts same test in various levels within hierarchy.

					string thisTestNameMatch = testName;
					DataTable thisTestParameters = GetTestParameters(ref thisTestNameMatch, -1, null);
				   
                    if (!compareSpecificTest)
					{
						// This is anticipating that test name of comparing test may not equal 'this' test name.
						comparingTestName = testName;
					}
				   
					// comparingTestName comes back as the name stored in the comparing database.
					DataTable comparingTestParameters = comparingDatabase.GetTestParameters(ref comparingTestName, -1, null);

					if (thisTestParameters.Rows.Count > 0 && comparingTestParameters.Rows.Count > 0)
					{
						// Compare Test Parameters
						CompareTest(testName, thisTestParameters, comparingTestParameters, thisTestSpecsCollection, comparingTestSpecsCollection, false, allTestDifferences);

						// Compare Test Site Parameters
						thisTestParameters = GetTestSiteParameters(testName, -1, null);
						comparingTestParameters = comparingDatabase.GetTestSiteParameters(comparingTestName, -1, null);
						CompareTest(testName, thisTestParameters, comparingTestParameters, null, null, true, allTestDifferences);
					}
					else if (comparingTestParameters.Rows.Count < 1 && thisTestParameters.Rows.Count > 0)
					{
                        TestParameterDifferences testParameterDifferences = new TestParameterDifferences();
						testParameterDifferences.TestName = testName;
						testParameterDifferences.IsTestAdded = true;
						allTestDifferences.Add(testName, testParameterDifferences);
					}
					else if (thisTestParameters.Rows.Count < 1 && comparingTestParameters.Rows.Count > 0)
					{
						// Test deleted.
                        TestParameterDifferences testParameterDifferences = new TestParameterDifferences();
						testParameterDifferences.TestName = testName;
						testParameterDifferences.IsTestDeleted = true;
						allTestDifferences.Add(testName, testParameterDifferences);
					}
				}

				if (backgroundWorker != null)
				{
					backgroundWorker.ReportProgress(0, new TestUiProgressUpdateInfo(TestUiProgressUpdateInfo.Task.StepProgressBar));
				}
			}

			// Find deleted tests.
			if (compareAllTests)
			{
				if (backgroundWorker != null)
				{
					TestUiProgressUpdateInfo progressInfo = new TestUiProgressUpdateInfo(TestUiProgressUpdateInfo.Task.InitializeProgress, "Running test parameters compare", 0);
					// TestCount may rebuild the comparing database's selection cache.
					progressInfo.MaxProgressSteps = comparingDatabase.TestCount;
					backgroundWorker.ReportProgress(0, progressInfo);
				}

				List<string> comparedNames = comparingDatabase.GetAllTestNames();
				foreach (string testName in comparedNames)
				{
					if (!testsAlreadyCompared.ContainsKey(testName))
					{
						// Test deleted.
                        TestParameterDifferences testParameterDifferences = new TestParameterDifferences();
						testParameterDifferences.TestName = testName;
						testParameterDifferences.IsTestDeleted = true;
						allTestDifferences.Add(testName, testParameterDifferences);
					}

					if (backgroundWorker != null)
					{
						backgroundWorker.ReportProgress(0, new TestUiProgressUpdateInfo(TestUiProgressUpdateInfo.Task.StepProgressBar));
					}
				}
			}

			return allTestDifferences;
        }


        /// <summary>
        /// Compare the two data tables.  We have two, one for test parameters and one for test site parameters.
        /// </summary>
        /// <param name="testName"></param>
        /// <param name="thisTestParametersDataTable"></param>
        /// <param name="comparingTestParametersDataTable"></param>
        /// <param name="isSiteParameters"></param>
        /// <param name="allTestsParameterDifferences"></param>
		private void CompareTest(string testName, DataTable thisTestParametersDataTable, DataTable comparingTestParametersDataTable, TestSpecs thisTestSpecsCollection, TestSpecs comparingTestSpecsCollection, bool isSiteParameters,
            Dictionary<string, TestParameterDifferences> allTestsParameterDifferences)
        {
			List<TestParameterDifference> testParameterSpecDifferences = null;
			Dictionary<string, string> thisTestParameters = new Dictionary<string,string>();
			Dictionary<string, string> comparingTestparameters;

			foreach (DataRow thisTestParameter in thisTestParametersDataTable.Rows)
			{
				// Dictionary.Add throws when one test has the same parameter name twice.
				thisTestParameters.Add(thisTestParameter["TestParameterName"].ToString(), thisTestParameter["TestParameterValue"].ToString());
			}

			comparingTestparameters = new Dictionary<string, string>();
			foreach (DataRow comparingTestparameter in comparingTestParametersDataTable.Rows)
			{
				comparingTestparameters.Add(comparingTestparameter["TestParameterName"].ToString(), comparingTestparameter["TestParameterValue"].ToString());
			}

			foreach (KeyValuePair<string, string> thisParameter in thisTestParameters)
            {
				string comparingParameterValue = null;

				if (thisParameter.Key == "TEST_PARAMETERS_VERSION" || 
					thisParameter.Key == "TEST_PARAMETERS_DATE_MODIFIED" ||
					thisParameter.Key == "SITE_BYPASS")
				{
					if (comparingTestparameters.ContainsKey(thisParameter.Key))
					{
						// Removing the key here stops the loop below from reporting it as deleted.
						// Only SITE_BYPASS is skipped there, so version or date keys that exist
						// only on the comparing side still show as deleted.
						comparingTestparameters.Remove(thisParameter.Key);
					}
					
					// Skip these parameters.
					// They will not be in legacy files.
					// They should not show up in the diff.
                    continue;
				}

				bool doesComparingParameterExist = comparingTestparameters.TryGetValue(thisParameter.Key, out comparingParameterValue);

				// When the value resolves to a spec, the spec differences are reported in place of
				// a plain value difference. Site parameters never take this path.
				if (!isSiteParameters && CompareTestSpecParameter(testName, thisParameter.Key, thisParameter.Value, comparingParameterValue, thisTestSpecsCollection, comparingTestSpecsCollection, out testParameterSpecDifferences))
				{
					foreach (TestParameterDifference testParameterSpecDifference in testParameterSpecDifferences)
					{
						AddTestParameterDifferenceToCollection(allTestsParameterDifferences, testParameterSpecDifference);
					}

					// If spec comparing routine detects a modified/deleted parameter, it will be reported on here.
					// Otherwise, the parameter will be reported on directly below this code block.
					if (doesComparingParameterExist)
					{
						comparingTestparameters.Remove(thisParameter.Key);	// Items removed in this loop will have to be serached for in next loop to find deleted items.
					}
				}
				else if (doesComparingParameterExist)
                {
					if (!String.Equals(thisParameter.Value, comparingParameterValue)) 
                    {
                        // Test parameter modified.
						TestParameterDifference testParameterDiff = new TestParameterDifference(testName, thisParameter.Key, TestParameterDifference.DifferenceType.Modified,
								thisParameter.Value, comparingParameterValue, isSiteParameters);

						AddTestParameterDifferenceToCollection(allTestsParameterDifferences, testParameterDiff);
                    }
                    
					comparingTestparameters.Remove(thisParameter.Key);	// Items removed in this loop will have to be serached for in next loop to find deleted items.
				}
				else 
				{
					// Test parameter added.
					TestParameterDifference testParameterDiff = new TestParameterDifference(testName, thisParameter.Key, TestParameterDifference.DifferenceType.Added,
								thisParameter.Value, null, isSiteParameters);
					AddTestParameterDifferenceToCollection(allTestsParameterDifferences, testParameterDiff);
				}
            }

			// Because of design, we shouldn't need to do a nested iteration over the whole loop(removing items during the above loop).
			// Once above(this) loop is done, all of the test parameters that were in comparing database that are no longer in this database are deleted.
			foreach (KeyValuePair<string, string> comparingParameter in comparingTestparameters)
			{
				// Everything left here was not matched by name in the loop above, so it exists
				// only in the comparing database.
				if (comparingParameter.Key == "SITE_BYPASS")
				{
					continue;
				}

				if (!isSiteParameters && CompareTestSpecParameter(testName, comparingParameter.Key, null, comparingParameter.Value, thisTestSpecsCollection, comparingTestSpecsCollection, out testParameterSpecDifferences))
				{
					foreach (TestParameterDifference testParameterSpecDifference in testParameterSpecDifferences)
					{
						AddTestParameterDifferenceToCollection(allTestsParameterDifferences, testParameterSpecDifference);
					}
				}
				else
				{
					// Test parameter deleted.
					TestParameterDifference testParameterDiff = new TestParameterDifference(testName, comparingParameter.Key, TestParameterDifference.DifferenceType.Deleted,
															null, comparingParameter.Value, isSiteParameters);
					AddTestParameterDifferenceToCollection(allTestsParameterDifferences, testParameterDiff);
				}
				
			}
        }

        /// <summary>
        /// Determine if test parameters are test specs.  If so, compare the respective specs and add them to the testParameterSpecDifferences collection;
        /// </summary>
        private bool CompareTestSpecParameter(string testName, string parameterName, string thisParameterValue, string comparingParameterValue, TestSpecs thisTestSpecsCollection, TestSpecs comparingTestSpecsCollection, out List<TestParameterDifference> parameterSpecDifferences)
        {
            bool isTestSpecParameter = false;
			parameterSpecDifferences = null;
            TestSpec thisTestSpecParameter = null;
            TestSpec comparingTestSpecParameter = null;

			// Test Spec must not be null and must be the appropriate length.
			if (!String.IsNullOrEmpty(thisParameterValue) && thisParameterValue.Length == TestSpec.MaxMeasCodeLength)
			{
				thisTestSpecParameter = thisTestSpecsCollection.GetTestSpec(thisParameterValue);
				if (thisTestSpecParameter != null)
				{
					if (String.IsNullOrEmpty(thisTestSpecParameter.MeasCode))
					{
						// No meas test spec as this parameter is empty or 'n/a'.
						thisTestSpecParameter = null;
					}
				}
			}

			if (!String.IsNullOrEmpty(comparingParameterValue) && comparingParameterValue.Length == TestSpec.MaxMeasCodeLength)
			{
				comparingTestSpecParameter = comparingTestSpecsCollection.GetTestSpec(comparingParameterValue);
				if (comparingTestSpecParameter != null)
				{
					if (String.IsNullOrEmpty(comparingTestSpecParameter.MeasCode))
					{
						// No meas test spec as this parameter is empty or 'n/a'.
						comparingTestSpecParameter = null;
					}
				}
			}

			// The parameter may no longer exist in this database while its spec still exists
			// in this spec collection.
			if (String.IsNullOrEmpty(thisParameterValue) && comparingTestSpecParameter != null)
			{
				// Run this in case the file comparing performs modifications or deletions, to track those
				// deleted or modified parameters.
				thisTestSpecParameter = thisTestSpecsCollection.GetTestSpec(comparingTestSpecParameter.MeasCode);
			}

			// A true return always comes with a list, which may be empty; a false return leaves it
			// null.
			if (thisTestSpecParameter != null || comparingTestSpecParameter != null)
			{
				isTestSpecParameter = true;

				parameterSpecDifferences = new List<TestParameterDifference>();
				if (!String.IsNullOrEmpty(thisParameterValue) && !String.IsNullOrEmpty(comparingParameterValue))
				{
					// Modified.
					if ((thisTestSpecParameter == null || comparingTestSpecParameter == null) && (!thisParameterValue.Equals(comparingParameterValue)))
					{
						TestParameterDifference testSpecMeasCodeDifference = new TestParameterDifference(testName, parameterName, TestParameterDifference.DifferenceType.Modified, thisParameterValue, comparingParameterValue, TestSpecParameterType.MeasCode, thisTestSpecParameter, comparingTestSpecParameter);
						parameterSpecDifferences.Add(testSpecMeasCodeDifference);
					}
				}
				else if (String.IsNullOrEmpty(comparingParameterValue))
				{
					// Added.
					TestParameterDifference testSpecMeasCodeDifference = new TestParameterDifference(testName, parameterName, TestParameterDifference.DifferenceType.Added, thisParameterValue, null, TestSpecParameterType.MeasCode, thisTestSpecParameter, null);
					parameterSpecDifferences.Add(testSpecMeasCodeDifference);
				}
				else if (String.IsNullOrEmpty(thisParameterValue))
				{
					// Deleted.
					TestParameterDifference testSpecMeasCodeDifference = new TestParameterDifference(testName, parameterName, TestParameterDifference.DifferenceType.Deleted, null, comparingParameterValue, TestSpecParameterType.MeasCode, null, comparingTestSpecParameter);
					parameterSpecDifferences.Add(testSpecMeasCodeDifference);
				}
			}

			if (thisTestSpecParameter != null && comparingTestSpecParameter != null)
			{
				// Find all of the differences between the two specs.
                List<TestParameterDifference> testSpecsDifferences = thisTestSpecParameter.Compare(comparingTestSpecParameter, testName, parameterName);

				if (testSpecsDifferences.Count > 0)
                {
                    parameterSpecDifferences.AddRange(testSpecsDifferences);
                }
			}
			else if (thisTestSpecParameter != null && comparingTestSpecParameter == null)
            {
                // Added spec.
                TestParameterDifference testSpecAddedDifference = new TestParameterDifference(testName, parameterName, TestParameterDifference.DifferenceType.Added, thisTestSpecParameter.MeasCode, null, TestSpecParameterType.TestSpec, thisTestSpecParameter, null);
                parameterSpecDifferences.Add(testSpecAddedDifference);
            }
            else if (thisTestSpecParameter == null && comparingTestSpecParameter != null)
            {
                // Deleted spec.
                TestParameterDifference testSpecAddedDifference = new TestParameterDifference(testName, parameterName, TestParameterDifference.DifferenceType.Deleted, null, comparingTestSpecParameter.MeasCode, TestSpecParameterType.TestSpec, null, comparingTestSpecParameter);
                parameterSpecDifferences.Add(testSpecAddedDifference);
            }      
            
            return isTestSpecParameter;
        }

		private void AddTestParameterDifferenceToCollection(Dictionary<string, TestParameterDifferences> tecFileTestDifferences, TestParameterDifference testParameterDifference)
		{
			// Add test parameter to list of parameters in file(to add test parameter differences to).
			TestParameterDifferences allTestDifferences = null;
			// The per-test entry is created on the first difference, so tests with no differences
			// get no entry.
			if (!tecFileTestDifferences.TryGetValue(testParameterDifference.TestName, out allTestDifferences))
			{
				allTestDifferences = new TestParameterDifferences();
				allTestDifferences.TestName = testParameterDifference.TestName;
				tecFileTestDifferences.Add(testParameterDifference.TestName, allTestDifferences);
			}

            allTestDifferences.DifferencesList.Add(testParameterDifference);
		}
		#endregion


		private void DisplayErrorMessage(string errorMessage)
		{
			MessageBox.Show(errorMessage,
							"Test Database Error",
							MessageBoxButtons.OK, MessageBoxIcon.Hand);
		}
    }
}
