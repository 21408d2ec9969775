/*
 * Wraps the overall result of the unnamed collection, with no name given, in a one-item list;
 * errorMessage always comes back empty.
 */
using System.Collections.Generic;

namespace DalbeVan
{
    public partial class Test
    {
        public List<ResultItem> OverallResultHandler(out string errorMessage)
        {
            errorMessage = "";
            string overallErrorMessage;
            return new List<ResultItem>() { GetOverallResult("Unnamed DataSetCollection", out overallErrorMessage, null) };
        }
    }
}
