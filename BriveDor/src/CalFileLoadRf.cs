using System;
using ZendaZa;

namespace BriveDor
{
    /// <summary>
    /// Loads the default RF loss table and caches it under "rfCalTable".
    /// </summary>
    public class CalFileLoadRf : RfTest
    {
        private string TAG
        {
            get { return this.GetType().FullName; }
        }
        protected override StepResult TestRun(IDevice device, ICache cache)
        {
            RFCalTable rfCalTable = new RFCalTable();

            rfCalTable.CalFilePath = Torlalio.File.ResourceNameToFilePath("RFFiles.CalFile", ".txt");// you can use the full path.

            // A read failure is logged and rethrown, so no table is cached and the step does not pass.
            try
            {
                rfCalTable.ReadCalFile(rfCalTable.CalFilePath);
            }
            catch (Exception e)
            {
                Torlalio.Log.Debug(TAG, "Exception: " + e.Message);
                throw;
            }

            
            cache.Store("rfCalTable", rfCalTable);
            return StepResult.Passed;
        } 
    }
}
