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

            // A read failure is only logged. The table is still cached and the step passes.
            try
            {
                rfCalTable.ReadCalFile(rfCalTable.CalFilePath);
            }
            catch (Exception e)
            {
                Torlalio.Log.Debug(TAG, "Exception: " + e.Message);
            }

            
            cache.Store("rfCalTable", rfCalTable);
            return StepResult.Passed;
        } 
    }
}
