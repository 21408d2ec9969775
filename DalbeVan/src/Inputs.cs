/*
 * Indexes the input DIs by their N, giving names that appear more than once a bracketed occurrence
 * number.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace DalbeVan
{
    public class Inputs
    {
        [XmlElement("DI")]
        public DI[] DI;

        [XmlIgnore()]
        public Dictionary<string, DI> inputDictionary { get; private set; }

        public void AdditionalParsing()
        {
            Dictionary<string, int[]> dupes = new Dictionary<string, int[]>(); // 0: count, 1: key#
            inputDictionary = new Dictionary<string, DI>();
            // A null DI array yields an empty dictionary.
            foreach (DI result in DI == null ? new DI[0] : DI)
                if (dupes.ContainsKey(result.N)) dupes[result.N][0]++;
                else dupes.Add(result.N, new int[] { 1, 0 });
            // Names A, B, A become keys A[0], B, A[1]; the counting pass must finish first so that
            // the first A already knows it is duplicated.
            foreach (DI input in DI == null ? new DI[0] : DI)
            {
                if (dupes[input.N][0] == 1) inputDictionary.Add(input.N, input);
                else inputDictionary.Add(input.N + "[" + dupes[input.N][1]++ + "]", input);
                input.AdditionalParsing();
            }
        }
    }
}
