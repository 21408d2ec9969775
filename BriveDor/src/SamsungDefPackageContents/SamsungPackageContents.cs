using System.Xml.Serialization;

namespace SamsungDefPackageContents
{
    /// <summary>
    /// zPackageContents.xml of a Samsung RF default package: the files the package unpacks, each
    /// with its size, e.g.
    /// &lt;SamsungPackageContents&gt;&lt;Contents&gt;&lt;PackageItem UnpackedLocation="lte_final_param.txt" ByteSize="120" /&gt;&lt;/Contents&gt;&lt;/SamsungPackageContents&gt;
    /// </summary>
    public class SamsungPackageContents
    {
        public PackageItems Contents = new PackageItems();
    }

    public class PackageItem : BriveDor.IPackageItem
    {
        [XmlAttribute]
        public string UnpackedLocation { get; set; }

        [XmlAttribute]
        public long ByteSize { get; set; }
    }

    /// <summary>
    /// The package's files by their unpacked location.
    /// </summary>
    public class PackageItems : BriveDor.PackageItemDictionary<PackageItem>
    {
    }
}
