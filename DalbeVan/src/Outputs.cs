/*
 * Indexes the output Results by Name, numbering repeated names in brackets, and lets each Result
 * prepare its limits.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace DalbeVan
{
    public class Outputs
    {
        [XmlElement("Result")]
        public Result[] Result;

        [XmlIgnore()]
        public Dictionary<string, Result> ResultDictionary { get; private set; }

        public void AdditionalParsing()
        {
            Dictionary<string, int[]> dupes = new Dictionary<string, int[]>(); // 0: count, 1: key#
            ResultDictionary = new Dictionary<string, Result>();
            // A null Result array yields an empty dictionary.
            foreach (Result result in Result == null ? new Result[0] : Result)
                if (dupes.ContainsKey(result.Name)) dupes[result.Name][0]++;
                else dupes.Add(result.Name, new int[] { 1, 0 });
            // Names X, Y, X give keys X[0], Y, X[1]; counting must finish before keys are built so
            // that the first X is already tagged.
            foreach (Result result in Result == null ? new Result[0] : Result)
            {
                if (dupes[result.Name][0] == 1) ResultDictionary.Add(result.Name, result);
                else ResultDictionary.Add(result.Name + "[" + dupes[result.Name][1]++ + "]", result);
                // Each Result then fills in missing bounds in its own Limits.
                result.AdditionalParsing();
            }
        }
    }
}
