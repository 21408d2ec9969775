/*
 * Carries one context's name and type, filter list and value, message, save file name, system time
 * and test name to COM clients. Every value is set once in the constructor and exposed through
 * get-only properties behind ITPLInfo.
 */
using System.Runtime.InteropServices;

namespace RALNOZA.QSPRSchedulerWrapper
{
    /// <summary>
    /// As with ParameterInfo, COM clients see only the ITPLInfo members, because no class interface
    /// is generated.
    /// </summary>
    [ProgIdAttribute("QSPR.TPLInfo")]
    [ComVisible(true)]
    [ClassInterfaceAttribute(ClassInterfaceType.None)]
    public class TPLInfo : ITPLInfo
    {
        private string contextName;
        private string contextType;
        private string[] filterList;
        private string filterValue;
        private string message;
        private string saveFileName;
        private string systemTime;
        private string testName;

        /// <summary>
        /// Keeps the caller's filterList array reference rather than a copy, so if the caller later
        /// changes its elements, FilterList shows those changes.
        /// </summary>
        public TPLInfo(string contextName, string contextType, string[] filterList, string filterValue, string message, string saveFileName, string systemTime, string testName)
        {
            this.contextName = contextName;
            this.contextType = contextType;
            this.filterList = filterList;
            this.filterValue = filterValue;
            this.message = message;
            this.saveFileName = saveFileName;
            this.systemTime = systemTime;
            this.testName = testName;
        }
        public string ContextName
        {
            get { return contextName; }
        }

        public string ContextType
        {
            get { return contextType; }
        }

        /// <summary>
        /// Returns the stored array itself, so a caller can change its elements even though the
        /// property has no setter.
        /// </summary>
        public string[] FilterList
        {
            get { return filterList; }
        }

        public string FilterValue
        {
            get { return filterValue; }
        }

        public string Message
        {
            get { return message; }
        }

        public string SaveFileName
        {
            get { return saveFileName; }
        }

        public string SystemTime
        {
            get { return systemTime; }
        }

        public string TestName
        {
            get { return testName; }
        }
    }
}
