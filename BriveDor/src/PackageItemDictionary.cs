using System.Collections.Generic;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;

namespace BriveDor
{
    /// <summary>
    /// An item of a default package's contents list: the file it unpacks to.
    /// </summary>
    public interface IPackageItem
    {
        string UnpackedLocation { get; }
    }

    /// <summary>
    /// A package's files by their unpacked location, read and written as the list of its items.
    /// </summary>
    public class PackageItemDictionary<TItem> : Dictionary<string, TItem>, IXmlSerializable where TItem : IPackageItem
    {
        private static readonly XmlSerializer ItemSerializer = new XmlSerializer(typeof(TItem));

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
                TItem item = (TItem)ItemSerializer.Deserialize(reader);
                this[item.UnpackedLocation] = item;
            }
            reader.ReadEndElement();
        }

        public void WriteXml(XmlWriter writer)
        {
            foreach (TItem item in Values)
            {
                ItemSerializer.Serialize(writer, item);
            }
        }
    }
}
