/*
 * Resolves named items from an XML data set into DsItem values, trying each alias that
 * SUITE_XML_Schema.Aliases lists for a name. CreateItem searches inputs and then outputs, while
 * CreateInput and CreateOutput each search one side. All of them rely on _tryGetItemAlias, which
 * returns null with a message on a miss, so the caller decides whether to try the other side or
 * throw ParseErrorException. The list builders call the single-item methods once per name, in the
 * order given.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace DalbeVan.New
{
    /// <summary>
    /// Plain list of resolved items in the order they were added. CreateInputs, CreateOutputs and
    /// NameTemplate fill it.
    /// </summary>
    public class DsItemList : List<IDsItem>
    {
    }

    class DsItem : IDsItem
    {
        public string Name { get; }

        public string Value { get; set; }
        public string UpperLimit { get; set; }
        public string LowerLimit { get; set; }
        public string Status { get; set; }

        /// <summary>
        /// Used for output items, whose value, limits and status are set one at a time after
        /// construction.
        /// </summary>
        private DsItem(string itemName)
        {
            Name = itemName;
        }

        public DsItem(string itemName, string itemValue)
        {
            Name = itemName;
            Value = itemValue;
        }

        /// <summary>
        /// Inputs are searched before Outputs, so a name found in both resolves to the input.
        /// </summary>
        public static IDsItem CreateItem(Test test, DataSetCollection dsc, DataSet ds, string itemName)
        {
            string errorMessage = "";
            if (ds.Inputs == null)
                throw new ParseErrorException(test, "Fatal error - Talvavan XML Inputs array missing");
            // The errorMessage from the outputs search replaces this one; both searches build the
            // same text from the alias list.
            var item = _tryGetItemAlias(test, itemName, out errorMessage, ds.Inputs, null);
            if (item != null) return item;

            item = _tryGetItemAlias(test, itemName, out errorMessage, null, ds.Outputs);
            if (item != null) return item;

            throw new ParseErrorException(test, errorMessage + " in DataSetCollection " + (dsc.Name ?? "DSC_UNNAMED"));
        }

        /// <summary>
        /// Exactly one of inputs or outputs must be given. Aliases are tried in list order, and on
        /// a miss the method returns null with errorMessage listing every alias.
        /// </summary>
        private static DsItem _tryGetItemAlias(Test test, string name, out string errorMessage, Inputs inputs = null, Outputs outputs = null)
        {
            if (inputs == null && outputs == null)
                throw new ArgumentException("One of 'inputs' or 'outputs' must not be null");
            if (inputs != null && outputs != null)
                throw new ArgumentException("Only one of 'inputs' or 'outputs' may be specified");

            errorMessage = "";
            if (inputs != null)
            {
                // Inputs are the outer loop here, so the first input that matches any alias wins,
                // even when its alias comes later in the alias list. A null DI array is searched
                // as empty. Input items carry only a value, so their limits and status stay null.
                foreach (var input in inputs.DI ?? new DI[0])
                {
                    // The alias lookup throws if name has no entry in Aliases.
                    foreach (var alias in SUITE_XML_Schema.Aliases[name])
                    {
                        if (input.N == alias)
                            return new DsItem(alias) { Value = input.V };
                    }
                }
            }
            else if (outputs != null)
            {
                // Aliases are the outer loop for outputs, so an earlier alias beats a later one
                // wherever the matching results sit.
                foreach (string alias in SUITE_XML_Schema.Aliases[name])
                {
                    foreach (var output in outputs.Result ?? new Result[0])
                    {
                        if (output.DI.N == alias)
                        {
                            DsItem item = new DsItem(output.DI.N);
                            item.Value = output.DI.V;
                            if (output.Limits == null)
                            {
                                // With no limits, the bounds are ±99999999 and the status is PASS,
                                // so the item always passes.
                                item.UpperLimit = "99999999";
                                item.LowerLimit = "-99999999";
                                item.Status = "PASS";
                            }
                            else
                            {
                                // Each missing bound falls back on its own, so a Limits with only
                                // Max still gets the default lower bound.
                                item.UpperLimit = output.Limits.Max ?? "99999999";
                                item.LowerLimit = output.Limits.Min ?? "-99999999";
                                // The pass/fail text is copied as given, not mapped to PASS or
                                // FAIL.
                                item.Status = output.Limits.PassFail == null ? "PASS" : output.Limits.PassFail.DI.V;
                            }
                            return item;
                        }
                    }
                }
            }
            // Reached only when nothing matched. With aliases A and B the message reads "Unable to
            // find any of A,B", because TrimEnd drops the trailing comma.
            var aliases = SUITE_XML_Schema.Aliases[name];
            if (aliases.Count() == 1)
            {
                errorMessage = "Unable to find " + aliases[0];
            }
            else
            {
                string msg = "";
                foreach (var n in aliases)
                {
                    msg += n + ",";
                }
                msg = msg.TrimEnd(',');
                errorMessage = "Unable to find any of " + msg;
            }
            return null;
        }
        /// <summary>
        /// Names are resolved in order, and a repeated name gives a repeated entry. The first
        /// missing name throws, so no partial list is returned.
        /// </summary>
        public static DsItemList CreateInputs(Test test, DataSet ds, params string[] names)
        {
            DsItemList list = new DsItemList();
            foreach (string name in names)
            {
                list.Add(CreateInput(test, ds, name));
            }
            return list;
        }
        /// <summary>
        /// Unlike CreateItem, a miss here never falls back to outputs.
        /// </summary>
        public static IDsItem CreateInput(Test test, DataSet ds, string inputName)
        {
            if (ds.Inputs == null)
                throw new ParseErrorException(test, "Fatal error - Talvavan XML Inputs array missing");

            string errorMessage = "";
            DsItem item = _tryGetItemAlias(test, inputName, out errorMessage, ds.Inputs, null);
            if (item != null) return item;

            throw new ParseErrorException(test, errorMessage + " in ds.Inputs");
        }
        public static DsItemList CreateOutputs(Test test, DataSet ds, params string[] names)
        {
            DsItemList list = new DsItemList();
            foreach (string name in names)
            {
                list.Add(CreateOutput(test, ds, name));
            }
            return list;
        }
        public static IDsItem CreateOutput(Test test, DataSet ds, string outputName)
        {
            // Checked here because a null Outputs would otherwise reach _tryGetItemAlias with both
            // sides null and throw ArgumentException instead of ParseErrorException.
            if (ds.Outputs == null)
                throw new ParseErrorException(test, "Fatal error - Talvavan XML Outputs array missing");

            string errorMessage = "";
            DsItem item = _tryGetItemAlias(test, outputName, out errorMessage, null, ds.Outputs);
            if (item != null) return item;

            throw new ParseErrorException(test, errorMessage + " in ds.Outputs");
        }
    }
}
