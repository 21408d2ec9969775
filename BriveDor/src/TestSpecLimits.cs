/*
 * Holds one set of high and low measurement limits that apply to a scope of product, model
 * version, system and feature, where "*" acts as a wildcard and Feature reads as "*" while unset.
 * Key joins the four scope values, and a set with "*" in all four counts as base limits;
 * IsRowBaseLimits makes the same check on a grid row. ToLimits builds an instance from a DataRow,
 * and ToDataTableRow writes one back, adding fields taken from a TestSpec. CompareTo works as an
 * equality test rather than an ordering.
 */
using System; using System.IO; using System.Xml; using System.Xml.Serialization; using System.Collections.Generic; using System.Text; using System.Windows.Forms; using System.Data; namespace BriveDor {[System.Serializable] public class TestSpecLimits :System.IComparable, System.ICloneable {public const System.Double DefaultLimit =  -9999.99; private System.String _feature; public System.String Product  { get ; set ; } public System.String ModelVersion  { get ; set ; } public System.String System  { get ; set ; } public System.Double HighLimit  { get ; set ; } public System.Double LowLimit  { get ; set ; } public System.String Units  { get ; set ; } public System.String Feature  { get { if (_feature == null) {_feature = "*" ;} return _feature;} set { _feature = value;} } public TestSpecLimits (System.String product, System.String modelVersion, System.String system, System.String feature, System.Double highLimit, System.Double lowLimit, System.String units) {Product = product ;ModelVersion = modelVersion ;System = system ; Feature = feature ;HighLimit = highLimit ;LowLimit = lowLimit ;Units = units ;}
 /// <summary>
 /// Key example: Product "A", ModelVersion "2", System "S" and Feature never set gives "A|2|S|*".
 /// In IsRowBaseLimits, a null cell counts the same as "*".
 /// </summary>
 public System.String  Key { get {return string.Format ("{0}|{1}|{2}|{3}" , this . Product , this . ModelVersion , this . System , this . Feature ) ;}} public System.Boolean  IsBaseLimits { get {if (Product == "*" && ModelVersion == "*" && System == "*" && Feature == "*")return true ; return false ;}} public static System.Boolean  IsRowBaseLimits (System.Windows.Forms.DataGridViewRow row) {System.Boolean result;
 // The else-if chain stops at the first scope cell that holds something other than "*", so a row
 // with a null Product and Feature "X" yields false.
 result = true ; if (row . Cells [ "Product" ] . Value != null && row . Cells [ "Product" ] . Value . ToString () != "*")result = false ; else if (row . Cells [ "ModelVersion" ] . Value != null && row . Cells [ "ModelVersion" ] . Value . ToString () != "*")result = false ; else if (row . Cells [ "System" ] . Value != null && row . Cells [ "System" ] . Value . ToString () != "*")result = false ; else if (row . Cells [ "Feature" ] . Value != null && row . Cells [ "Feature" ] . Value . ToString () != "*")result = false ; return result ;} public static TestSpecLimits  ToLimits (System.Data.DataRow row) {
 TestSpecLimits result;
 System.String product = row [ "Product" ] . ToString () ; System.String modelVersion = row [ "ModelVersion" ] . ToString () ; System.String system = row [ "System" ] . ToString () ; System.String feature = row [ "Feature" ] . ToString () ; System.Double highLimit = global::System.Convert.ToDouble (row [ "HighLimit" ]) ; System.Double lowLimit = global::System.Convert.ToDouble (row [ "LowLimit" ]) ; System.String units = row [ "Units" ] . ToString () ; result =new TestSpecLimits (product, modelVersion, system, feature, highLimit, lowLimit, units) ; return result ;} public void  ToDataTableRow (System.Data.DataRow row, TestSpec spec) {
 // The target row must have all twelve named columns. Units comes from the TestSpec, not from this
 // object's own Units.
 row [ "TestLinkName" ] = spec . Name ; row [ "MeasCode" ] = spec . MeasCode ; row [ "MeasCodeDescription" ] = spec . MeasCodeDescription ; row [ "LowLimit" ] = LowLimit ; row [ "HighLimit" ] = HighLimit ; row [ "Units" ] = spec . Units ; row [ "Product" ] = Product ; row [ "ModelVersion" ] = ModelVersion ; row [ "System" ] = System ; row [ "Feature" ] = Feature ; row [ "Group" ] = spec . Group ; row [ "TestUseDescription" ] = spec . TestUseDescription ;
 }
 public override System.String  ToString () { return Key ;} public System.String  ToString (System.String formatSpecifier) {return string.Format ("Product = {0} | Model = {1} | System = {2} | Feature = {3} | LowLimit = {4} | HighLimit = {5} | Units = {6}" , Product , ModelVersion , System , Feature , LowLimit , HighLimit , Units ) ;} public System.Int32  CompareTo (System.Object limitsToCompareObj) {System.Int32 result;
 // Returns 0 only when all seven values match, with the limits compared by exact double equality.
 // Any difference gives 1, never a negative value.
 result = 1 ; TestSpecLimits limitsToCompare = (TestSpecLimits)limitsToCompareObj ; if (Product == limitsToCompare . Product && ModelVersion == limitsToCompare . ModelVersion && System == limitsToCompare . System && Feature == limitsToCompare . Feature && HighLimit == limitsToCompare . HighLimit && LowLimit == limitsToCompare . LowLimit && Units == limitsToCompare . Units)result = 0 ; return result ;}
/// <summary>
/// MemberwiseClone makes a shallow copy, but every field is a string or a double, so changing a
/// property on the clone leaves the original unchanged.
/// </summary>
public System.Object  Clone () { return MemberwiseClone () ;}
}}
