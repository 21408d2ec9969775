/*
 * Picks the handler for one test and runs it. The constructor builds a fixed, ordered list of
 * handlers over the same Test, and Run gives the work to the first handler whose IsMatch returns
 * true. A ParseErrorException from that handler becomes a ParseError plus an empty result list and
 * is not rethrown. ParseError holds a test name and a message that are read-only from outside.
 */
using DalbeVan.New.Handlers;
using System.Collections.Generic;
using DalbeVan;
using DalbeVan.New;
using DalbeVan.New.Handlers.Base;
using ResultItem = DalbeVan.ResultItem;

namespace DalbeVan
{
    public class TestRunner
    {
        private readonly Test _test;
        private readonly List<ITestHandler> _handlerList;

        public TestRunner(Test test)
        {
            _test = test;
            // Order matters because Run stops at the first match. Any handler whose match rule
            // overlaps a later one must stay ahead of it.
            _handlerList =
                new List<ITestHandler>
                {
                    new InitBseHandler(_test),
                    new MmwTxMaxPowerHandler(_test),
                    new MmwTxModHandler(_test),
                    new MmwFdrsbHandler(_test),
                    new MmwRxResultsHandler(_test),
                    new MmwTxResultsHandler(_test),
                    new Sub6IdcRxRsbHandler(_test),
                    new Sub6IdcTxRsbHandler(_test),
                    new Sub6UnconnectedV2Handler(_test),
                    new Sub6ConnectedV2Handler(_test),
                    new Sub6RfvfsAclrHandler(_test),
                    new LteConnectedV2Handler(_test),
                    new LteUnconnectedV2Handler(_test),
                    new LTE_AllPathVerification(_test),
                    new LteRfvfsRFCalVerificationHandler(_test),
                    new LteRfvfsMaxPowerHandler(_test),
                    new LteRfvfsAclrHandler(_test),
                    new LteRfvfsEstimatedSensitivityHandler(_test),
                    new LteRfvfsTxQualityHandler(_test),
                    new WcdmaUnconnectedV2Handler(_test),
                    new WcdmaRfvfsSlotPowerHandler(_test),
                    new CdmaUnconnectedV2Handler(_test),
                    new EdgeEstimatedSensitivityHandler(_test),
                    new WcdmaEscV4CalHandler(_test),
                    new WcdmaEscV4FBRxCalHandler(_test),
                    new LteEscV4CalHandler(_test),
                    new LteEscV4FBRxCalHandler(_test),
                    new WcdmaConnectedCalHandler(_test),
                    new WcdmaUnconnectedCalHandler(_test),
                    new LteConnectedCalHandler(_test),
                    new LteUnconnectedCalHandler(_test),
                    new LteConnectedRxRSBCalHandler(_test),
                    new LteUnconnectedIP2CalHandler(_test),
                    new LteNsvfsTxQualityHandler(_test),
                    new LteNsvfsSEMHandler(_test),
                    new LteNsvfsAclrHandler(_test),
                    new LteNsvfsPowerHandler(_test),
                    new LteNsvfsOBWHandler(_test),
                    new LteNsvfsSensitivityHandler(_test),
                    new LteNsvfsRFCalVerificationHandler(_test)

                };
        }

        /// <summary>
        /// Returns true as soon as a handler matches, even if it failed with a parse error. In that
        /// case pe is set; otherwise pe is null. Returns false with an empty list and a null pe
        /// when nothing matches. Exceptions other than ParseErrorException propagate to the caller.
        /// </summary>
        public bool Run(out List<ResultItem> results, out ParseError pe)
        {
            pe = null;
            results = new List<ResultItem>();
            foreach (var handler in _handlerList)
            {
                if (handler.IsMatch())
                {
                    try
                    {
                        handler.Run(out results);
                    }
                    catch (ParseErrorException ex)
                    {
                        pe = ex.ParseError;
                        // Results are reset so that a caller always sees an empty list next to a
                        // non-null pe, whatever the failing handler left in results.
                        results = new List<ResultItem>();
                    }
                    return true;
                }
            }
            return false;
        }
    }

    /// <summary>
    /// An immutable pair of test name and message, set once through the constructor.
    /// </summary>
    public class ParseError
    {
        public string TestName { get; private set; }
        public string Message { get; private set; }

        public ParseError(string testName, string message)
        {
            TestName = testName; Message = message;
        }
    }

}
