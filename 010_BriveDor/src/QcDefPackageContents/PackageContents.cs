using System.Collections.Generic;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;

namespace QcDefPackageContents
{
    /// <summary>
    /// packagecontents.xml of a Qualcomm NV default package (.def_zip): each file the package
    /// unpacks, with its kind (a fileTypes name), e.g.
    /// &lt;PackageContents&gt;&lt;Contents&gt;&lt;PackageItem UnpackedLocation="Xtt\Cal5g.xtt" ItemType="Cal5gXtt" /&gt;&lt;/Contents&gt;&lt;/PackageContents&gt;
    /// </summary>
    public class PackageContents
    {
        public PackageItems Contents = new PackageItems();
    }

    public class PackageItem
    {
        [XmlAttribute]
        public string UnpackedLocation { get; set; }

        [XmlAttribute]
        public string ItemType { get; set; }
    }

    /// <summary>
    /// The package's files by their unpacked location.
    /// </summary>
    public class PackageItems : Dictionary<string, PackageItem>, IXmlSerializable
    {
        private static readonly XmlSerializer ItemSerializer = new XmlSerializer(typeof(PackageItem));

        public XmlSchema GetSchema()
        {
            return null;
        }

        public void ReadXml(XmlReader reader)
        {
            bool empty = reader.IsEmptyElement;
            reader.ReadStartElement();
            if (empty)
            {
                return;
            }
            while (reader.MoveToContent() == XmlNodeType.Element)
            {
                PackageItem item = (PackageItem)ItemSerializer.Deserialize(reader);
                this[item.UnpackedLocation] = item;
            }
            reader.ReadEndElement();
        }

        public void WriteXml(XmlWriter writer)
        {
            foreach (PackageItem item in Values)
            {
                ItemSerializer.Serialize(writer, item);
            }
        }
    }
}
