using System.Collections.Generic;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;

namespace zDefinedPackageContents
{
    /// <summary>
    /// zpackagecontents.xml of a defined RF default package (zDefinedRfParamManager): the files the
    /// package unpacks, each with its size, e.g.
    /// &lt;zDefinedPackageContentsClass&gt;&lt;Contents&gt;&lt;PackageItem UnpackedLocation="MTK_RF_CFG_FILE.cfg" ByteSize="120" /&gt;&lt;/Contents&gt;&lt;/zDefinedPackageContentsClass&gt;
    /// </summary>
    public class zDefinedPackageContentsClass
    {
        public PackageItems Contents = new PackageItems();
    }

    public class PackageItem
    {
        [XmlAttribute]
        public string UnpackedLocation { get; set; }

        [XmlAttribute]
        public long ByteSize { get; set; }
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
