/*
 * Lets a caller ask a handler whether it applies to a test and, if so, run it for results.
 */
using System.Collections.Generic;

namespace DalbeVan.New.Handlers
{
    public interface ITestHandler
    {
        bool IsMatch();
        void Run(out List<ResultItem> results);
    }
}
