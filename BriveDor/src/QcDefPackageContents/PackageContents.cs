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

    public class PackageItem : BriveDor.IPackageItem
    {
        [XmlAttribute]
        public string UnpackedLocation { get; set; }

        [XmlAttribute]
        public string ItemType { get; set; }
    }

    /// <summary>
    /// The package's files by their unpacked location.
    /// </summary>
    public class PackageItems : BriveDor.PackageItemDictionary<PackageItem>
    {
    }
}
