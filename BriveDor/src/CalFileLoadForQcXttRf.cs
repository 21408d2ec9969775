/*
 * Loads a 5G-format loss table from the CalFileForQcXtt resource, creating an empty file if none
 * exists, and caches it as "rfCalTable". Unlike the other loaders, a read error is only logged, so
 * the table is cached anyway. Only after storing it does the step run WriteLossToCalinfo2010Rf
 * with the same device and cache. It returns Passed whatever that run returns.
 */
using System;
using System.IO;
using ZendaZa;

namespace BriveDor
{
    public class CalFileLoadForQcXttRf : RfTest
    {
        private string TAG
        {
            get { return this.GetType().Name; }
        }
        
        protected override StepResult TestRun(IDevice device, ICache cache)
        {            
            Torlalio.Log.Info(TAG, "Load loss from CalFile...");
            RFCalTable rfCalTable = new RFCalTable(LossTableFormat.LossTable_5G);            

            rfCalTable.CalFilePath = Torlalio.File.ResourceNameToFilePath("RFFiles.CalFileForQcXtt", ".txt");// you can use the full path.

            try
            {
                if (!File.Exists(rfCalTable.CalFilePath))
                {
                    File.Create(rfCalTable.CalFilePath).Dispose();
                }

                rfCalTable.ReadCalFile(rfCalTable.CalFilePath);
            }
            catch (Exception ex)
            {
                Torlalio.Log.Debug(TAG, "Exception: " + ex.Message);
            }

            cache.Store("rfCalTable", rfCalTable);

            Torlalio.Log.Info(TAG, "Write loss to Calinfo2010.cfg...");
            WriteLossToCalinfo2010Rf writeLossToCalinfoTest = new WriteLossToCalinfo2010Rf();
            writeLossToCalinfoTest.Run(device, cache);

            return StepResult.Passed;
        }
    }
}
