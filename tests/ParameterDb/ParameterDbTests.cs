using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using BriveDor;
using Xunit;

namespace Tests.ParameterDb
{
    // The parameter, recipe and spec databases of 010 (TestParameters and friends) on the Jet stand-in (stubs/JetOleDb).
    // They share TestParameters' static collections, so they run one after another in this class.
    public class ParameterDbTests : IDisposable
    {
        private readonly string dir = Path.Combine(Path.GetTempPath(), "paramdb_" + Guid.NewGuid().ToString("N")) + "/";

        public ParameterDbTests()
        {
            Directory.CreateDirectory(dir);
            TestParameters.WorkingDirectory = dir;
            Parameters.DataContainerToUse = DataContainerSource.Database;
            TestParameters.CreateEmptyTestConfigurationsCollection();
        }

        public void Dispose()
        {
            Directory.Delete(dir, true);
        }

        private static TestParameters NewTest(string name, int txChannel)
        {
            return new TestParameters { TestName = name, TestFunction = "Test", TxChannel = txChannel, RxChannel = 1, Version = "1.0", LastUpdatedDateTime = DateTime.Now };
        }

        private static string Value(TestParametersDatabase database, string testName, string parameterName)
        {
            DataTable parameter = database.GetTestParameters(ref testName, -1, parameterName);
            return parameter.Rows.Count == 0 ? null : parameter.Rows[0]["TestParameterValue"].ToString();
        }

        [Fact]
        public void ParameterDatabase_AddSaveLoadRenameFind()
        {
            TestParameters.Add(NewTest("Leakage", 512));
            TestParameters.Add(NewTest("Sensitivity", 128));
            string errorMessage, warningMessage;
            Assert.True(TestParameters.Save("station", null, null, null, null, false, false, out errorMessage), errorMessage);

            Assert.True(TestParameters.Load(dir + "station.tec", null, false, out errorMessage, out warningMessage), errorMessage);
            Assert.Equal(new[] { "Leakage", "Sensitivity" }, TestParameters.GetAllTestNames());
            Assert.Equal(128, TestParameters.Get("Sensitivity").TxChannel);

            TestParameters.RenameTest("Leakage", "LeakageCurrent");
            Assert.True(TestParameters.ContainsTest("LeakageCurrent"));
            Assert.False(TestParameters.ContainsTest("Leakage"));

            List<Parameters> found;
            List<List<PropertyInfo>> foundParameters;
            TestParameters.Find("512", MatchCriteria.ExactMatch, false, LookIn.ParameterValue, out found, out foundParameters);
            Assert.Equal("LeakageCurrent", ((TestParameters)Assert.Single(found)).TestName);
            Assert.Equal("TxChannel", Assert.Single(foundParameters[0]).Name);
        }
    }
}
