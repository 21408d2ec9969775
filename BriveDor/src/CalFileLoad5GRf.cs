/*
 * Loads a 5G-format loss table from the CalFile5G resource path and stores it in the cache as
 * "rfCalTable" for later steps. A read error is logged and rethrown, so no table is cached and the
 * step does not pass.
 */
using BriveDor;
using System;
using ZendaZa;

namespace BriveDor
{
    public class CalFileLoad5GRf : RfTest
    {
        private string TAG
        {
            get { return this.GetType().FullName; }
        }

        protected override StepResult TestRun(IDevice device, ICache cache)
        {
            RFCalTable rfCalTable = new RFCalTable();
            rfCalTable.LossFormat = LossTableFormat.LossTable_5G;

            rfCalTable.CalFilePath = Torlalio.File.ResourceNameToFilePath("RFFiles.CalFile5G", ".txt");// you can use the full path.

            try
            {
                if (!System.IO.File.Exists(rfCalTable.CalFilePath))
                {
                    // Creates an empty file when none exists, so ReadCalFile is always given a
                    // file that exists.
                    System.IO.File.Create(rfCalTable.CalFilePath).Dispose();
                }

                rfCalTable.ReadCalFile(rfCalTable.CalFilePath);
            }
            catch (Exception ex)
            {
                Torlalio.Log.Debug(TAG, "Exception: " + ex.Message);
                throw;
            }

            cache.Store("rfCalTable", rfCalTable);
            return StepResult.Passed;
        }
    }
}
