/*
 * XML-serialization classes for configuration, image, unit and exception data. After
 * deserialization, AdditionalParsing passes down the tree to each DI item, and the array fields
 * treat a missing element list as empty. Exceptions.AdditionalParsing turns the first listed
 * exception into a thrown QSPRException.
 */
using System;

namespace DalbeVan
{
    public class SWConfigInfo
    {
        [System.Xml.Serialization.XmlElement()]
        public Versions Versions;
        /// <summary>
        /// Versions must be present, or this call throws.
        /// </summary>
        public void AdditionalParsing()
        {
            Versions.AdditionalParsing();
        }
    }
    public class EquipmentConfig
    {
        [System.Xml.Serialization.XmlElement()]
        public DI[] DI;
        public void AdditionalParsing()
        {
            // The ?? new DI[0] lets a missing DI list run through the loop as empty.
            foreach (var item in DI ?? new DI[0])
                item.AdditionalParsing();
        }
    }
    public class PCConfig
    {
        [System.Xml.Serialization.XmlElement()]
        public DI[] DI;
        public void AdditionalParsing()
        {
            foreach (var item in DI ?? new DI[0])
                item.AdditionalParsing();
        }
    }
    public class Versions
    {
        [System.Xml.Serialization.XmlElement()]
        public DI[] DI;
        public void AdditionalParsing()
        {
            foreach (var item in DI ?? new DI[0])
            {
                item.AdditionalParsing();
            }
        }
    }
    /// <summary>
    /// Inside namespace DalbeVan, this class name hides System.Exception for unqualified uses.
    /// </summary>
    public class Exception
    {
        [System.Xml.Serialization.XmlAttribute()]
        public string Name;
        [System.Xml.Serialization.XmlElement()]
        public string Description;
    }
    public class Exceptions
    {
        [System.Xml.Serialization.XmlElement()]
        public Exception[] Exception;
        public void AdditionalParsing()
        {
            // The throw exits on the first entry, so only that one is reported; an empty array
            // returns normally.
            foreach (var exc in Exception)
            {
                throw new QSPRException(exc.Name, exc.Description);
            }
        }
    }
    public class Image
    {
        [System.Xml.Serialization.XmlElement()]
        public DI DI;
        [System.Xml.Serialization.XmlElement()]
        public string Filename;
        [System.Xml.Serialization.XmlElement()]
        public string UNCFilename;
        public void AdditionalParsing()
        {
            DI.AdditionalParsing();
        }
    }
    public class UUT
    {
        [System.Xml.Serialization.XmlElement()]
        public string ID;
        [System.Xml.Serialization.XmlElement()]
        public string SWBuildID;
        [System.Xml.Serialization.XmlElement()]
        public string Type;
        [System.Xml.Serialization.XmlElement()]
        public string BasebandID;
        public void AdditionalParsing()
        {
        }

    }
    public class DI
    {
        /// <summary>
        /// Bound to an XML attribute named "invalid"; N and V are child elements, which ToString
        /// shows as "N - V".
        /// </summary>
        [System.Xml.Serialization.XmlAttribute()]
        public Boolean invalid;
        [System.Xml.Serialization.XmlElement()]
        public string N;
        [System.Xml.Serialization.XmlElement()]
        public string V;
        public void AdditionalParsing()
        {
        }
        public override string ToString()
        {
            return string.Format("{0} - {1}", N, V);
        }

    }
}
