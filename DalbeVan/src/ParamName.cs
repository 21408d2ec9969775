/*
 * Builds parameter names by joining parts with underscores: a technology, an optional type, a base
 * name, each input's prefix and value, and the output's prefix. Also defines an exception that
 * reports which collection and data set index held bad data.
 */
using System;
using System.Collections.Generic;

namespace DalbeVan
{
    public static class ParamName
    {
        public static string MakeName(string technology, string baseName, List<DsItemName> inputNames, DsItemName outputResultName, string linearizerType = "")
        {
            // Spaces become underscores and the type is uppercased, and a non-empty type gets a
            // trailing separator; technology LTE, type "fast cal", base Tx, one input with prefix
            // B and value 1, and output prefix P give LTE_FAST_CAL_Tx_B1_P.
            linearizerType = linearizerType.Replace(" ", "_").ToUpper();
            if (!String.IsNullOrEmpty(linearizerType)) linearizerType += "_";
            string name = technology + "_" + linearizerType + baseName;

            foreach(DsItemName inputItem in inputNames)
                name += "_" + inputItem.Prefix + inputItem.Value;
            name += "_" + outputResultName.Prefix;

            return name;
        }

        public static string MakeGsmName(List<DsItemName> inputNames, DsItemName outputResultName)
        {
            // The first input contributes only its uppercased value and no prefix, so at least one
            // input is required.
            string name = inputNames[0].Value.ToUpper() + "_RFVFS";
            for (int i = 1; i < inputNames.Count; i++)
                name += "_" + inputNames[i].Prefix + inputNames[i].Value;
            name += "_" + outputResultName.Prefix; 
            return name;
        } 
    }
  
    public class QcXmlDataException : System.Exception
    {
        public QcXmlDataException(string qscName, int dsIndex, string msg)
            : base(String.Format("{0}\n\nDataSetCollection = {1}\nDataSet Index = {2}", msg, qscName, dsIndex)) { }
    }
}
