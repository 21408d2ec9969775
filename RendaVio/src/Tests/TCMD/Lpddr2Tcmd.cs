namespace RendaVio.Tests.TCMD {

    using global::Moto;

    ///-------------------------------------------------------------------------------------------------
    /// <summary>   An Lpddr2 tcmd. </summary>
    /// <seealso cref="TcmdTest"/>
    ///-------------------------------------------------------------------------------------------------
    public class Lpddr2Tcmd : TcmdTest {

        ///-------------------------------------------------------------------------------------------------
        /// <summary>   The tag. </summary>
        ///-------------------------------------------------------------------------------------------------
        private string TAG => GetType().FullName;

        ///-------------------------------------------------------------------------------------------------
        /// <summary>   The test run. </summary>
        /// <param name="device">   The device. </param>
        /// <param name="cache">    The cache. </param>
        /// <returns>   An ZendaZa.StepResult. </returns>
        ///-------------------------------------------------------------------------------------------------
        protected override ZendaZa.StepResult TestRun(ZendaZa.IDevice device, ZendaZa.ICache cache) {

            // Both lists must match: at least one token from flags1 and at least one from flags2.
            string[] flags1 = { "SDRAM", "Reserved" };
            // The "M" tokens are substrings of the "MB" tokens, so the "MB" entries never change
            // the result.
            string[] flags2 = { "1024M", "2048M", "3072M", "4096M", "1024MB", "2048MB", "3072MB", "4096MB" };

            // The reply is hex and is decoded to ASCII text before the token search.
            string response = tcmd.TstMsd("000704");
            byte[] hexBuffer = Convert.HexToBytes(response);
            string input = Convert.BytesToAscii(hexBuffer);

            // flags2 is searched only when flags1 matched.
            bool match = FindToken(flags1, input);
            if (match)
                match = FindToken(flags2, input);

            return ToTestResult(match);
        }

        ///-------------------------------------------------------------------------------------------------
        /// <summary>   Searches for the first token. </summary>
        /// <param name="possibleTokens">   The possible tokens. </param>
        /// <param name="text">             The text. </param>
        /// <returns>
        ///     True if any of the tokens was found, false if not.
        /// </returns>
        ///-------------------------------------------------------------------------------------------------
        private bool FindToken(string[] possibleTokens, string text) {
            // Matching is a case-insensitive substring test, so "1024M" also matches text such as
            // "11024M"; an empty token list returns false.
            foreach (var token in possibleTokens)
                if (text.ToLowerInvariant().Contains(token.ToLowerInvariant()))
                    return true;
            return false;
        }
    }
}
