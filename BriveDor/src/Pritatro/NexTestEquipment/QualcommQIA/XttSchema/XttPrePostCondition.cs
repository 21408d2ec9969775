/*
 * Maps XTT pre- and post-condition blocks for XmlSerializer. A shared base holds the expression,
 * the branching settings and a list of conditions. Every value is kept as raw text, so nothing
 * here checks or converts numbers or flags.
 */
namespace Pritatro.NexTestEquipment.QualcommQIA.XttSchema
{
    using System;
    using System.Xml.Serialization;

    /// <summary>
    /// Registers TestPreCondition with the serializer so a Conditions entry of that type can be
    /// read and written, marked by an xsi:type attribute.
    /// </summary>
    [XmlInclude(typeof(TestPreCondition))]
    public class PreCondition : XttPrePostCondition
    {
    }

    [XmlInclude(typeof(TestPostCondition))]
    public class PostCondition : XttPrePostCondition
    {
    }

    public class XttPrePostCondition
    {
        [XmlElement]
        public string Expression { get; set; }

        /// <summary>
        /// Items sit inside a Conditions wrapper element; an absent wrapper leaves the array null.
        /// </summary>
        [XmlArray(ElementName = "Conditions")]
        public BaseCondition[] Conditions { get; set; }

        [XmlElement]
        public string NegateResult { get; set; }

        [XmlElement]
        public string Action { get; set; }

        [XmlElement]
        public string BranchTestIndex { get; set; }

        [XmlElement]
        public string BranchOnTestName { get; set; }

        [XmlElement]
        public string BranchByTestName { get; set; }

        [XmlElement]
        public string Enabled { get; set; }
    }

    /// <summary>
    /// Fields stay null when their element is absent from the XML.
    /// </summary>
    public class BaseCondition
    {
        [XmlElement]
        public string Name { get; set; }
        [XmlElement]
        public string GlobalVariableName { get; set; }
        [XmlElement]
        public string GlobalVariableValue { get; set; }
        [XmlElement]
        public string GlobalVariableSign { get; set; }
        [XmlElement]
        public string TestConditionType { get; set; }
        [XmlElement]
        public string ParameterName { get; set; }
        [XmlElement]
        public string ParameterSign { get; set; }
        [XmlElement]
        public string ParameterValue { get; set; }
        [XmlElement]
        public string CompareToType { get; set; }
        [XmlElement]
        public string Result { get; set; }
        [XmlElement]
        public string ParameterIndex { get; set; }
        [XmlElement]
        public string TestIndex { get; set; }
    }

    public class TestPreCondition : BaseCondition
    {
    }

    public class TestPostCondition : BaseCondition
    {
    }
}
