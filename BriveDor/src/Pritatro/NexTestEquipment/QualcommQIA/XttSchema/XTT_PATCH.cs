namespace Pritatro.NexTestEquipment.QualcommQIA.XttSchema
{
    using System.Collections.Generic;
    using System.Linq;
    using System.Xml.Serialization;
    using System.IO;

    /// <summary>
    /// Represents the partial XTT schema that gets stored on file in XML
    /// </summary>
    [XmlRoot(Namespace = "", IsNullable = false)]
    [XmlType(AnonymousType = true)]
    public class XTT_PATCH
    {
        /// <summary>
        /// Holds only the file name, compared with XttRoot.XttFileName before a patch is opened or
        /// applied.
        /// </summary>
        [XmlElement]
        public string Xtt { get; set; }

        [XmlElement]
        public ParamData[] ParamData { get; set; }
        public static XTT_PATCH Create(string xttFileName, List<ParamData> paramData)
        {
            // Keep only the file name, without the path.
            return new XTT_PATCH { Xtt = Path.GetFileName(xttFileName), ParamData = paramData.ToArray() };
        }

        /// <summary>
        /// XTT Poc file API create from file on disk.
        /// </summary>
        /// <param name="patchFileName"></param>
        /// <returns></returns>
        public static XTT_PATCH Parse(string patchFileName)
        {
            XTT_PATCH patch = null;
            XmlSerializer serializer = new XmlSerializer(typeof(XTT_PATCH));
            using (FileStream fs = new FileStream(patchFileName, FileMode.Open, FileAccess.Read))
            {
                patch = (XTT_PATCH)serializer.Deserialize(fs);
            }
            return patch;
        }

        /// <summary>
        /// XTT Patch API add a parameter to patch, to allow adding one off'ish in code
        /// </summary>
        /// <param name="pd"></param>
        public void Add(ParamData pd)
        {
            List<ParamData> pds;
            if (ParamData == null)
            {
                pds = new List<ParamData>();
            }
            else
            {
                // The array is copied and replaced rather than resized, keeping ParamData an array
                // for XmlSerializer.
                pds = ParamData.ToList();
            }
            pds.Add(pd);
            ParamData = pds.ToArray();
        }

        /// <summary>
        /// XTT Patch API remove a parameter to patch by its key
        /// </summary>
        /// <param name="pd"></param>
        public void Remove(ParamData pd)
        {
            if (ParamData == null)
            {
                return;
            }
            var pds = ParamData.ToList();
            for (int i = 0; i < ParamData.Length; i++)
            {
                // Matches by test-plus-parameter key; only the first match is removed.
                if (ParamData[i].GetKey() == pd.GetKey())
                {
                    pds.Remove(ParamData[i]);
                    break;
                }
            }
            ParamData = pds.ToArray();
        }

        /// <summary>
        /// Writes the patch to file.
        /// </summary>
        /// <param name="patchFileName"></param>
        public void Store(string patchFileName)
        {
            XmlSerializer serializer = new XmlSerializer(typeof(XTT_PATCH));
            // FileMode.Create truncates an existing patch file.
            using (FileStream fs = new FileStream(patchFileName, FileMode.Create, FileAccess.Write))
            {
                serializer.Serialize(fs, this);
            }
        }
    }
}
