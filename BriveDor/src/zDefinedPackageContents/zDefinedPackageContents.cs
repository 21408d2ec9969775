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
