/*
 * Holds the description of one test for COM clients through ITestInfo: its test name, real name,
 * DLL name, index and parameter information, all fixed at construction and exposed read-only.
 */
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;

using RALNOZA.QsprTestObjects;
using RALNOZA.QsprTestObjects.Parameters;
using qsprSchedulerInterface;


namespace RALNOZA.QSPRSchedulerWrapper
{
    [ProgId("QSPR.TestInfo")]
    [ClassInterface(ClassInterfaceType.None)]
    [ComVisible(true)]
    public class TestInfo : ITestInfo
    {
        string testName;
        string realName;
        string dllName;
        string testIndex;
        IParameterInfo[] parameters;

        /// <summary>
        /// Converts the parameter collection into ParameterInfo wrappers, one per element in
        /// enumeration order; an empty collection gives an empty array.
        /// </summary>
        public TestInfo(string testName, string realName, string dllName, string testIndex, ParameterCollection parameters)
        {
            this.testName = testName;
            this.realName = realName;
            this.dllName = dllName;
            this.testIndex = testIndex;
            this.parameters = GetParameterInfoArray(parameters);
        }

        /// <summary>
        /// Stores the given array reference itself, so later changes the caller makes to that array
        /// show through Parameters.
        /// </summary>
        public TestInfo(string testName, string realName, string dllName, string testIndex, IParameterInfo[] parameters)
        {
            this.testName = testName;
            this.realName = realName;
            this.dllName = dllName;
            this.testIndex = testIndex;
            this.parameters = parameters;
        }

        #region ITestInfo Members

        public string TestName
        {
            get { return testName; }
        }

        public string RealName
        {
            get { return realName; }
        }

        public string DLLName
        {
            get { return dllName; }
        }

        public string TestIndex
        {
            get { return testIndex; }
        }

        /// <summary>
        /// Returns the stored array, not a copy, so although the property is read-only, its
        /// elements can still be replaced through it.
        /// </summary>
        public IParameterInfo[] Parameters
        {
            get { return parameters; }
        }

        #endregion

        /// <summary>
        /// Builds a list first because the collection's size is not read, then turns it into the
        /// array that the Parameters property hands out.
        /// </summary>
        private IParameterInfo[] GetParameterInfoArray(ParameterCollection parameters)
        {
            var parameterList = new List<IParameterInfo>();

            foreach (ParameterCls parameter in parameters)
            {
                parameterList.Add(new ParameterInfo(parameter));
            }

            return parameterList.ToArray();
        }
    }
}
