using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Data;
using System.Drawing;

using System.Windows.Forms;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Reflection;

using Pritatro.NexTestEquipment.TestSet;
using Pritatro.DraleBex.Conversions;
using ZendaZa;


using QualcommCommands;

namespace BriveDor
{
    [Serializable]
    public class TestSpec : System.ICloneable, IParameter, IComparable
    {
        private static bool backgroundColorToggleState = false;
        public static string DEFAULT_LIMIT_SELECTOR = "+++ New Limit To Update +++";    

        private bool _activeLimitsEnhanced;
        private bool _activeLimitsOpen;

        #region Properties

        /// <summary>
        /// It could be useful to be able to determine the test spec group (ie. Category) by which this 
        /// test spec belongs to.
        /// </summary>
        public SpecGroup Group { get; set; }

        public string Name { get; set; }

        /// <summary>
        /// Meas code size does not have to be fixed but the QualcommQmssdk currently requires 8 characters
        /// to understand (including NULL?)
        /// </summary>
        public string MeasCode { get; set; }

        public string MeasCodeDescription { get; set; }

        public string TestUseDescription { get; set; }

        public static int MaxMeasCodeLength
        {
            get { return 8; }
        }

        public static int MaxMeasCodeDescriptionLength
        {
            get { return 50; }
        }

        public bool IsParameterValueValid()
        {
            throw new Exception("not implemented!");
        }

        /// <summary>
        /// Should call GetLimits() instead.
        /// </summary>
        public double HighLimit
        {
            get
            {
                // -9999.99 is the value used throughout this class for a limit that has not been
                // set; the constructors and Clear() store it as the base limits.
                double HighLimit = -9999.99;

                TestSpecLimits activeLimits = GetLimits();

                if (activeLimits != null)
                {
                    HighLimit = activeLimits.HighLimit;
                }
                return HighLimit;
            }
        }

        /// <summary>
        /// Should call GetLimits() instead.
        /// </summary>
        public double LowLimit
        {
            get
            {
                double LowLimit = -9999.99;

                TestSpecLimits activeLimits = GetLimits();

                if (activeLimits != null)
                {
                    LowLimit = activeLimits.LowLimit;
                }
                return LowLimit;
            }
        }

        public double BaseHighLimit
        {
            get
            {
                double HighLimit = -9999.99;

                // The base limits are the ones stored under the all-wildcard key "*|*|*|*".
                TestSpecLimits activeLimits = GetLimits("*", "*", "*", "*");

                if (activeLimits != null)
                {
                    HighLimit = activeLimits.HighLimit;
                }
                return HighLimit;
            }
        }

        /// <summary>
        /// Should call GetLimits() instead.
        /// </summary>
        public double BaseLowLimit
        {
            get
            {
                double LowLimit = -9999.99;

                TestSpecLimits activeLimits = GetLimits("*", "*", "*", "*");

                if (activeLimits != null)
                {
                    LowLimit = activeLimits.LowLimit;
                }
                return LowLimit;
            }

        }

        public string Units { get; set; }

        /// <summary>
        /// The measurements the spec is for; the Samsung radiated steps' object initializers name it.
        /// </summary>
        public List<string> Measurements { get; } = new List<string>();

        internal Dictionary<string, TestSpecLimits> Limits = new Dictionary<string, TestSpecLimits>(25);

        #endregion
        
        #region Constructor

        /// <summary>
        /// Default constructor.  Required by .NET to use this class in a Generic Collection.
        /// </summary>
        public TestSpec()
        {
            Group = SpecGroup.None_No_Stat_Analysis;
            Name = "";
            MeasCode = "";
            MeasCodeDescription = "";
            TestUseDescription = "";
            Units = "";

            // Every spec starts with a base limit entry, so the final fallback in GetLimits has a
            // key to find.
            AddLimits(-9999.99, -9999.99);
        }

        public TestSpec(TestParameterAttribute attribute)
        {
            SetAttributes(attribute, null);
            MeasCode = "";
            MeasCodeDescription = "";
            Units = attribute.Units;

            AddLimits(-9999.99, -9999.99);
        }

        #endregion

        public void SetAttributes(TestParameterAttribute attribute, string nameSuffix)
        {
            if (attribute != null)
            {
                Group = attribute.SpecGroup;
                TestUseDescription = attribute.Description;
                Units = attribute.Units;

                if (nameSuffix != null)
                {
                    Name = string.Format("{0}{1}", attribute.Name, nameSuffix);
                }
                else
                {
                    Name = attribute.Name;
                }
            }
        }

        public static bool IsNullOrEmpty(TestSpec spec)
        {
            if ((spec == null) || (string.IsNullOrEmpty(spec.MeasCode)))
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        #region Public Methods

        /// <summary>
        /// MemberwiseClone would leave the clone sharing the Limits dictionary with this spec, so
        /// the dictionary and every limits object in it are rebuilt. Group, Name and the other
        /// fields stay as the shallow copy made them.
        /// </summary>
        public object Clone()
        {
            // First do a shallow copy of the object
            TestSpec clone = (TestSpec)this.MemberwiseClone();

            // Then do a deep copy, especially on the objects in the Dictionary
            Dictionary<string, TestSpecLimits> cloneLimits = new Dictionary<string, TestSpecLimits>(25);

            foreach (KeyValuePair<string, TestSpecLimits> pair in this.Limits)
            {
                TestSpecLimits temp = (TestSpecLimits)pair.Value.Clone();
                cloneLimits.Add(pair.Key, temp);
            }

            clone.Limits = cloneLimits;

            return clone;
        }

        /// <summary>
        /// IMPORTANT:  You must call UtilitiesExporter.ConvertDataSetToXml() after calling this method
        /// to actually store the data in an XML file.  This method just adds the test spec to the
        /// table in memory.  Calling UtilitiesExporter.ConvertDataSetToXml() actually saves the 
        /// table to the XML file.
        /// </summary>
        internal void InsertInDataTable(DataTable testSpecsTable)
        {
            TestSpecLimits[] allLimits = GetAllLimits();

            foreach (TestSpecLimits limits in allLimits)
            {
                // Create a new data row for the table (must be done once per record)
                DataRow dataRow = testSpecsTable.NewRow();

                limits.ToDataTableRow(dataRow, this);

                // Insert the row in the table
                testSpecsTable.Rows.Add(dataRow);
            }
        }

        public override string ToString()
        {
            return (MeasCode + " - " + MeasCodeDescription);
        }

        public string ToString(string formatSpecifier)
        {
            string display;
            if (string.IsNullOrEmpty(formatSpecifier))
            {
                return ToString();
            }

            display = string.Format("MeasCode = {0}  |  Descript = {1} | Group = {2}\r\nTestUse = {3}\r\n",
                MeasCode, MeasCodeDescription, Group, TestUseDescription);
            
            int limitIndex = 1;

            foreach (TestSpecLimits limits in this.Limits.Values)
            {
                // Base limits that still hold the unset value -9999.99 for both limits are left
                // out of the text. All other limits are numbered from 1.
                if ((!limits.IsBaseLimits) || (limits.HighLimit != -9999.99) || (limits.LowLimit != -9999.99))
                {
                    display = string.Format("{0}Limit {1}:  {2}\r\n", display, limitIndex, limits.ToString(formatSpecifier));
                    limitIndex++;
                }  
           }

            return display;
        }       

        public void Clear()
        {
            MeasCode = string.Empty;
            MeasCodeDescription = string.Empty;

            Limits.Clear();

            AddLimits(-9999.99, -9999.99);
        }

        public TestSpecLimits[] GetAllLimits()
        {
            // Returns an empty array when the dictionary is empty, e.g. after
            // RemoveAllLimits(). Callers such as InsertInDataTable and Merge iterate over the
            // result.
            TestSpecLimits[] allLimits = new TestSpecLimits[0];
            int count = this.Limits.Values.Count;

            if (count > 0)
            {
                allLimits = new TestSpecLimits[count];
                Limits.Values.CopyTo(allLimits, 0);
            }

            return allLimits;
        }

        public void AddLimits(double highLimit, double lowLimit)
        {
            AddLimits("*", "*", "*", "*", highLimit, lowLimit);
        }

        public void AddLimits(string product, string modelVersion, string system, string feature,
                double highLimit, double lowLimit)
        {
            TestSpecLimits newLimits = new TestSpecLimits(product, modelVersion, system, feature, highLimit,
                                                     lowLimit, Units);

            // Removing first makes this an add-or-replace, so limits with the same selectors
            // overwrite the old ones instead of throwing a duplicate-key exception.
            Limits.Remove(newLimits.Key);
            Limits.Add(newLimits.Key, newLimits);
        }

        public void AddLimits(TestSpecLimits limits)
        {
            // The dictionary key comes from limits.Key, so it always matches the object that is
            // stored; RepairLimitKeys depends on this.
            Limits.Remove(limits.Key);
            Limits.Add(limits.Key, limits);
        }

        /// <summary>
        /// Returns the correct limits for the current product | model version | system | feature 
        /// selectors
        /// </summary>
        /// <returns></returns>
        private TestSpecLimits GetLimits()
        {
            return GetLimits(TestSpecs.Product, TestSpecs.ModelVersion, TestSpecs.System, TestSpecs.Feature);
        }

        /// <summary>
        /// I thought about using a SortedList instead, but this would not be faster than using
        /// the current dictionary since we are effectively doing a search either way.  It also doesn't 
        /// make sense to use a sorted list when the key value is always changing on a per-use-case basis.
        /// </summary>
        /// <returns></returns>
        private TestSpecLimits GetLimits(string product, string modelVersion, string system, string feature)
        {
            bool limitsFound = false;  
            TestSpecLimits activeLimits = null;

            // clear pre-calculated active limits.  
            _activeLimitsEnhanced = true;
            _activeLimitsOpen = false;

            string openlimitsProductWord = string.Empty;
            // Open limits are stored under the product name with "_OPENLIMITS" appended, e.g.
            // product "P1" gives "P1_OPENLIMITS|...". At each widening step the open key is tried
            // before the plain product key, so open limits win at equal specificity.
            openlimitsProductWord = String.Format("{0}_OPENLIMITS", product);

            //Search Open Limits for the given product.
            limitsFound = Limits.TryGetValue(String.Format("{0}|{1}|{2}|{3}", openlimitsProductWord, modelVersion, system, feature), out activeLimits);
           

            // If that search did not find specific limits, lets widen the search for specific 
            // limits to use.
            // 1) If no open limits were found, look for the exact product limits.
            
           
            if (!limitsFound)
            {
                limitsFound = Limits.TryGetValue(String.Format("{0}|{1}|{2}|{3}", product, modelVersion, system, feature), out activeLimits);
               
            }
            else
            {
                _activeLimitsOpen = true;
            }
            // 2) widen the search to look for the exact model version and match for wild
            //    card feature
            if (!limitsFound && (feature != "*"))
            {
                limitsFound = Limits.TryGetValue(String.Format("{0}|{1}|{2}|*", openlimitsProductWord, modelVersion, system), out activeLimits);
                
                if (!limitsFound)
                {
                limitsFound = Limits.TryGetValue(String.Format("{0}|{1}|{2}|*", product, modelVersion, system), out activeLimits);
                       
                }
                else
                {
                    _activeLimitsOpen = true;
                }

            }

            // 3) widen the search to look for the exact model version and match for wild
            //    card system and feature
            if (!limitsFound)
            {
                limitsFound = Limits.TryGetValue(String.Format("{0}|{1}|*|*", openlimitsProductWord, modelVersion), out activeLimits);

                if (!limitsFound)
                {
                limitsFound = Limits.TryGetValue(String.Format("{0}|{1}|*|*", product, modelVersion), out activeLimits);
   
                }
                else
                {
                    _activeLimitsOpen = true;
                }
            }

            // 4) widen the search to look for the exact system and match for wild
            //    card product, model version and match for wild card model version
            //    and feature
            if (!limitsFound)
            {
                limitsFound = Limits.TryGetValue(String.Format("{0}|*|{1}|*", openlimitsProductWord, system), out activeLimits);

                if (!limitsFound)
                {
                limitsFound = Limits.TryGetValue(String.Format("{0}|*|{1}|*", product, system), out activeLimits);
   
                }
                else
                {
                    _activeLimitsOpen = true;
                }
            }

            // 5) widen the search to look for the exact feature and match for wild
            //    card product, model version and match for wild card model version
            //    and system
            if (!limitsFound && (feature != "*"))
            {
                limitsFound = Limits.TryGetValue(String.Format("{0}|*|*|{1}", openlimitsProductWord, feature), out activeLimits);

                if (!limitsFound)
                {
                limitsFound = Limits.TryGetValue(String.Format("{0}|*|*|{1}", product, feature), out activeLimits);           
                }
                else
                {
                    _activeLimitsOpen = true;
                }
            }


            // 6) widen the search to look for the exact product and match for wild
            //    card model version, system and feature
            if (!limitsFound)
            {
                limitsFound = Limits.TryGetValue(String.Format("{0}|*|*|*", openlimitsProductWord), out activeLimits);

                if (!limitsFound)
                {
                limitsFound = Limits.TryGetValue(String.Format("{0}|*|*|*", product), out activeLimits);      
                }
                else
                {
                    _activeLimitsOpen = true;
                }
            }


            // 7) widen the search to look for the ALL limits
            if (!limitsFound)
            {
                // From here on the product part is always "*", so open limits are never looked up
                // at this level.
                limitsFound = Limits.TryGetValue(String.Format("*|*|{0}|*", system), out activeLimits);
            }

            // 8) widen the search to look for the ALL limits
            if (!limitsFound && (feature != "*"))
            {
                limitsFound = Limits.TryGetValue(String.Format("*|*|*|{0}", feature), out activeLimits);
            }

            // 9) widen the search to look for the ALL limits
            if (!limitsFound)
            {
                // Last fallback: the all-wildcard key is the base limits that every constructor
                // and Clear() add, so this lookup only misses after RemoveAllLimits() or a
                // RemoveLimits call for "*|*|*|*"; only this step marks the result as not
                // enhanced.
                limitsFound = Limits.TryGetValue(String.Format("*|*|*|*"), out activeLimits);
                //Since we searched through the dictionary all the way up, we know that we are using
                //non-enhanced limits which are regular product level limits.
                _activeLimitsEnhanced = false;
            }

            if (!limitsFound)
            {
                // Reached only when even the base key is missing. The HighLimit and LowLimit
                // properties therefore never fall back to -9999.99 by this path; they throw
                // instead.
                throw new TestApplicationException(TestAppErrorCode.CannotFindLimitsForTestSpec,
                    string.Format("Cannot find any limits for test spec '{0}' using selectors '{1},{2},{3},{4}' for test link name '{5}'.", this.ToString(), product, modelVersion, system, feature, Name),TraceEventType.Critical);
            }

            return activeLimits;
        }


        /// <summary>
        /// Using a full search to get limits sets up values used by this variable.
        /// Otherwise it defaults to false. The default mode i.e. OP-Mode is false.
        /// </summary>
        public bool ActiveLimitsEnhanced
        {
            get
            {
                //Set this variable to provide a shortcut to users of this class.
                //The user does not have to pass product,modelversion details explicitly each time he uses this 
                //variable.
                GetLimits();

                return _activeLimitsEnhanced;
            }
        }

        /// <summary>
        /// Using a full search to get limits sets up values used by this variable.
        /// Otherwise it defaults to false. The default mode i.e. OP-Mode is false.
        /// </summary>
        public bool ActiveLimitsOpen
        {
            get
            {
                //Set this variable to provide a shortcut to users of this class.
                //The user does not have to pass product,modelversion details explicitly each time he uses this 
                //variable.
                GetLimits();
               
                return _activeLimitsOpen;
            }
        }

        

        /// <summary>
        /// Exact key lookup only, with no wildcard widening. Returns null when there is no entry.
        /// </summary>
        public TestSpecLimits FindLimits(string product, string modelVersion, string system, string feature)
        {
            TestSpecLimits limits = null;

            Limits.TryGetValue(string.Format("{0}|{1}|{2}|{3}", product, modelVersion, system, feature), out limits);

            return limits;
        }

        public void RemoveLimits(TestSpecs testSpecsCollection, string product, string modelVersion, string 
            system, string feature)
        {
            Limits.Remove(string.Format("{0}|{1}|{2}|{3}", product, modelVersion, system, feature));
            // The entry is removed from this spec and from the given collection, so the two stay
            // in step.
            testSpecsCollection.RemoveTestSpecLimits(this, product, modelVersion, system, feature);
        }

        public void RemoveAllLimits()
        {
            Limits.Clear();
        }   

        /// <summary>
        /// OldName before rename: ToDTview
        /// Overload of base method to pass in the additional parameterDisabled parameter.  
        /// </summary>
        /// <param name="parameterProperty"></param>
        /// <param name="dataGridView"></param>
        /// <param name="parameterDisabled"></param>
        public void ToDataGridView(PropertyInfo parameterProperty, ref DataGridView dataGridView,
            bool parameterDisabled)
        {
            ToDataGridView(parameterProperty, ref dataGridView, -1, false, true, null, null,  parameterDisabled);
        }

        /// <summary>
        /// Adds a row to the test spec data grid view table and copies the conents of this test spec to it.  If a 
        /// test spec has multiple limits then a row will be added for each one of the limits.  Therefore a single 
        /// test spec could occupy multiple rows in the test data grid view table (if there are multiple sets of 
        /// limits).
        /// </summary>
        /// <param name="parameterProperty">The parameter property to update with the test spec.</param>
        /// <param name="dataGridView">The data grid view table.</param>
        /// <param name="startRowIndex">If startRowIndex is not -1 then rows are added starting at this position
        /// in the data grid view table.  If startRowIndex is -1 then rows are appended to the end of the table.</param>
        /// <param name="selectRows">True to highlight the row for highlight.  False to leave the row unhighlighted.</param>
        /// <param name="addRowsToDataGridView">True to actually add rows to the data grid table.  False to take 
        /// the rows from rowsToAddToDataGridView after finishing updating them.</param>
        /// <param name="rowsToAddToDataGridView">An empty list of DataGridViewRow objects to add rows to that were
        /// not actually added to the gridview but which will be added later after some more updates.</param>
        /// <param name="comparingVersion">Set to null if this is not a recursive call to this function to display
        /// the reference spec row.  Set to "Current Spec" if displaying the current spec.  Set to the spec version 
        /// name to overlay differences on the row.</param>
        /// <param name="parameterDisabled">True to display the test spec as disabled.  False to display as normal.</param>
        public void ToDataGridView(PropertyInfo parameterProperty, ref DataGridView dataGridView,
            int startRowIndex, bool selectRows, bool addRowsToDataGridView, List<DataGridViewRow> rowsToAddToDataGridView, 
            string comparingVersion, bool parameterDisabled)
        {
            bool validSpecValue = true;
            bool requiredInDataContainer = false;
            int colorScheme = 0;
            int index = -1;
            int divider = 2;
            string message = null;

            DataGridViewSortingOrder sortingOrder = DataGridViewSortingOrder.TestLinkNameThenMeasCodeThenSelectors;

            // This is a global spec so need to sort by MeasCode then Selectors instead
            if (dataGridView.Name.Contains("Global"))
            {
                sortingOrder = DataGridViewSortingOrder.MeasCodeThenSelectors;
            }

            if (parameterProperty != null)
            {
                // Get the attribute for the parameter property
                TestParameterAttribute testAttribute = null;
                testAttribute = (TestParameterAttribute)Parameters.GetParameterAttribute(parameterProperty);

                if (testAttribute != null)
                {
                    Units = testAttribute.Units;
                    Group = testAttribute.SpecGroup;
                    TestUseDescription = testAttribute.Description;
                    requiredInDataContainer = testAttribute.RequiredInDataContainer;

                    validSpecValue = IsParameterValueValid(out message);
                }
            }
            
            // A single set of limits is drawn with startRowIndex unchanged and the full divider.
            // With several sets, the keys are sorted so the rows come out in selector order, and
            // only the last row gets the divider that marks where this spec ends.
            if (this.Limits.Keys.Count == 1)
            {
                foreach (KeyValuePair<string, TestSpecLimits> pair in this.Limits)
                {
                    TestSpecLimits limits = pair.Value;

                    colorScheme = GetFontColorScheme(limits, validSpecValue, requiredInDataContainer, parameterDisabled);
                    ToDataGridView(limits, parameterProperty, ref dataGridView, startRowIndex, colorScheme, divider, sortingOrder,
                                   selectRows, addRowsToDataGridView, rowsToAddToDataGridView, comparingVersion);
                }
            }
            else            
            {
                // Do an alphabetical sort on the limits selectors to make it easier to locate specific 
                // limits in the GUI
                List<string> limitKeys = new List<string>(this.Limits.Keys);
                limitKeys.Sort();

                int limitsCount = 0;

                foreach (string key in limitKeys)
                {
                    TestSpecLimits limits = this.Limits[key];

                    colorScheme = GetFontColorScheme(limits, validSpecValue, requiredInDataContainer, parameterDisabled);

                    if (startRowIndex >= 0)
                    {
                        // Each limit goes in the row right after the previous one. With -1 the
                        // index stays -1 and every row is appended.
                        index = startRowIndex + limitsCount;
                    }

                    // don't color divide unless it's the last limit
                    if (limitsCount == limitKeys.Count - 1)
                    {
                        // Color the divider to make it easier to see where this test spec stops in the GUI
                        ToDataGridView(limits, parameterProperty, ref dataGridView, index, colorScheme, divider, sortingOrder,
                                      selectRows, addRowsToDataGridView, rowsToAddToDataGridView, comparingVersion);
                    }
                    else
                    {
                        ToDataGridView(limits, parameterProperty, ref dataGridView, index, colorScheme, 0, sortingOrder,
                                      selectRows, addRowsToDataGridView, rowsToAddToDataGridView, comparingVersion);
                    }

                    limitsCount++;
                }
            }
        }

        /// <summary>
        /// Determines color scheme used to display a row.
        /// </summary>
        /// <param name="limits"></param>
        /// <param name="validSpecValue"></param>
        /// <param name="requiredInDataContainer"></param>
        /// <param name="specDisabled"></param>
        /// <returns></returns>
        private int GetFontColorScheme(TestSpecLimits limits, bool validSpecValue, bool requiredInDataContainer,
                                       bool specDisabled)
        {
            int color = 0;

            // The disabled state takes priority. After that, base limits are black when valid,
            // gray when the spec is invalid and not required in the data container, and red when
            // it is required. Limits that are not base limits are blue. Scheme 4 (dark red) is
            // only set by the selector overload.
            if (specDisabled)
            {
                color = 5;
            }
            else if (limits.IsBaseLimits)
            {
                if (validSpecValue)
                {
                    color = 0;
                }
                else
                {
                    if (!requiredInDataContainer)
                    {
                        color = 3;
                    }
                    else
                    {
                        color = 2;
                    }
                }
            }
            else
            {
                color = 1;
            }

            return color;
        }
       
        /// <summary>
        /// OldName before rename: ToDTview
        /// Adds a row to the test spec data grid view table and copies the conents of this test spec to it.  If a test spec 
        /// has multiple limits then a row will be added for each one of the limits that matches the WW specifier 
        /// arguments.  Therefore a single test spec could occupy multiple rows in the test data grid view table 
        /// (if there are multiple sets of limits).
        /// </summary>
        /// <param name="parameterProperty">The parameter property to update with the test spec.</param>
        /// <param name="dataGridView">The data grid view table.</param>                
        /// <param name="startRowIndex">If startRowIndex is not -1 then rows are added starting at this position
        /// in the data grid view table.  If startRowIndex is -1 then rows are appended to the end of the table.</param>
        /// <param name="selectRows">True to highlight the row for highlight.  False to leave the row unhighlighted.</param>
        /// <param name="product">The product name to match.</param>
        /// <param name="modelVersion">The model version to match.  Include '*' to match any model version.</param>
        /// <param name="system">The system to match.  Include '*' to match any system.</param>
        /// <param name="feature">The feature to match.  Include '*' to match any feature.</param>
        /// <param name="addRowsToDataGridView">True to actually add rows to the data grid table.  False to take 
        /// the rows from rowsToAddToDataGridView after finishing updating them.</param>        
        /// <param name="rowsToAddToDataGridView">An empty list of DataGridViewRow objects to add rows to that were
        /// not actually added to the gridview but which will be added later after some more updates.</param>
        public void ToDataGridView(PropertyInfo parameterProperty, ref DataGridView dataGridView,
            int startRowIndex, bool selectRows, string product, string modelVersion, string system, string feature,
            bool addRowsToDataGridView, List<DataGridViewRow> rowsToAddToDataGridView)
        {
            int colorScheme = 4;
            int index = -1;
            string message = null;

            DataGridViewSortingOrder sortingOrder = DataGridViewSortingOrder.TestLinkNameThenMeasCodeThenSelectors;

            // This is a global spec so need to sort by MeasCode then Selectors instead
            if (dataGridView.Name.Contains("Global"))
            {
                sortingOrder = DataGridViewSortingOrder.MeasCodeThenSelectors;
            }

            if (parameterProperty != null)
            {
                // Get the attribute for the parameter property
                TestParameterAttribute testAttribute = null;
                testAttribute = (TestParameterAttribute)Parameters.GetParameterAttribute(parameterProperty);

                if (testAttribute != null)
                {
                    Units = testAttribute.Units;
                    Group = testAttribute.SpecGroup;
                    TestUseDescription = testAttribute.Description;
                    bool requiredInDataContainer = testAttribute.RequiredInDataContainer;

                    bool validSpecValue = IsParameterValueValid(out message);                    
                }
            }

            TestSpecLimits limits = null;                
            
            // GetLimits widens to wildcards and throws if nothing matches at all. The check below
            // keeps only an exact selector match, so a spec whose limits were found by widening
            // adds no row.
            limits = GetLimits(product, modelVersion, system, feature);

            bool limitsMatch = false;

            if (limits != null && product == limits.Product 
                && modelVersion == limits.ModelVersion 
                && system == limits.System 
                && feature == limits.Feature)
            {
                limitsMatch = true;
            }

            if (limitsMatch == true)
            {
                ToDataGridView(limits, parameterProperty, ref dataGridView, index, colorScheme, 2, sortingOrder,
                                     selectRows, addRowsToDataGridView, rowsToAddToDataGridView, null);
            }
            
        }

        /// <summary>
        /// Adds a row to the test spec data grid view table and copies the conents of this test spec to it.  If a
        /// test spec has multiple limits then a row will be added for each one of the limits.  Therefore a single
        /// test spec could occupy multiple rows in the test data grid view table (if there are multiple sets of
        /// limits).
        /// </summary>
        /// <param name="limits">The limits to display.</param>
        /// <param name="parameterProperty">The parameter property to update with the test spec.</param>
        /// <param name="dataGridView">The data grid view table.</param>
        /// <param name="rowIndex">If rowIndex is not -1 then rows are added starting at this position
        /// in the data grid view table.  If rowIndex is -1 then rows are appended to the end of the table.</param>
        /// <param name="colorScheme">Specifies the row color scheme to use for displaying the row.  This is one of
        /// the following 0 = Black (default color), 1 = Blue, 2 = Red, 3 = Gray, 4 = DarkRed, 5 = LightGray</param>
        /// <param name="dividerHeight">Specifies the height of the divider on the row.</param>
        /// <param name="sortingOrder">Specifies the sorting order to add the row in.</param>
        /// <param name="selectRow">True to highlight the row for highlight.  False to leave the row unhighlighted.</param>
        /// <param name="addRowsToDataGridView">True to actually add rows to the data grid table.  False to take
        /// the rows from rowsToAddToDataGridView after finishing updating them.</param>
        /// <param name="rowsToAddToDataGridView">An empty list of DataGridViewRow objects to add rows to that were
        /// not actually added to the gridview but which will be added later after some more updates.</param>
        /// <param name="comparingVersion">Set to null if this is not a recursive call to this function to display
        /// the reference spec row.  Set to "Current Spec" if displaying the current spec.  Set to the spec version 
        /// name to overlay differences on the row.</param>
        private void ToDataGridView(TestSpecLimits limits, PropertyInfo parameterProperty, ref DataGridView dataGridView, 
                                    int rowIndex, int colorScheme, int dividerHeight, DataGridViewSortingOrder sortingOrder,
                                    bool selectRow, bool addRowsToDataGridView, List<DataGridViewRow> rowsToAddToDataGridView, 
                                    string comparingVersion)
        {
            DataGridViewRow row = null;
            int specOffset = 0;
            bool isGlobal = false;

            if (dataGridView.Name.Contains("Global"))
            {
                isGlobal = true;
            }

            // Rows go straight into the grid when the grid is empty or when addRowsToDataGridView
            // is true. Otherwise a copy of the first row's layout goes into
            // rowsToAddToDataGridView, which must not be null in that case.
            if (dataGridView.Rows.Count == 0 || addRowsToDataGridView)
            {
                if (rowIndex == -1)
                {
                    // Add a row if the last row index isn't editable to show the new row
                    rowIndex = dataGridView.Rows.Add();                    
                }
                else
                {
                    dataGridView.Rows.Insert(rowIndex, 1);                   
                }

                row = dataGridView.Rows[rowIndex];
            }
            else
            {
                row = (DataGridViewRow)dataGridView.Rows[0].Clone();
                rowsToAddToDataGridView.Add(row);
            }

            // Add a cell for the version name
            if (!string.IsNullOrEmpty(comparingVersion))
            {
                row.Cells[0].Value = comparingVersion;
                row.Cells[0].ReadOnly = true;
                // Every later column shifts one to the right so the version name can take column
                // 0.
                specOffset = 1;
            }
            
            row.Cells[0 + specOffset].Value = this.Name;
            row.Cells[0 + specOffset].ReadOnly = true;
            
            row.Cells[1 + specOffset].Value = this.MeasCode;
            row.Cells[1 + specOffset].ReadOnly = false;

            // Gray and light gray rows (invalid or disabled specs) leave the description and limit
            // cells empty.
            if (colorScheme != 3 && colorScheme != 5)
            {
                row.Cells[2 + specOffset].Value = this.MeasCodeDescription;
            }

            row.Cells[2 + specOffset].ReadOnly = false;

            row.Cells[11 + specOffset].Value = this.TestUseDescription;
            row.Cells[11 + specOffset].ReadOnly = true;

            if (colorScheme != 3 && colorScheme != 5)
            {
               row.Cells[3 + specOffset].Value = limits.LowLimit;
            }

            row.Cells[3 + specOffset].ReadOnly = false;

            if (colorScheme != 3 && colorScheme != 5)
            {
                row.Cells[4 + specOffset].Value = limits.HighLimit;
            }

            row.Cells[4 + specOffset].ReadOnly = false;

            row.Cells[5 + specOffset].Value = this.Units;
            row.Cells[5 + specOffset].ReadOnly = true;

            row.Cells[10 + specOffset].Value = Group;
            row.Cells[10 + specOffset].ReadOnly = true;

            row.Cells[6 + specOffset].Value = limits.Product;
            // Global grids never let the selectors be edited. Elsewhere the selectors of the base
            // limits stay read-only, so "*|*|*|*" cannot be renamed.
            if (isGlobal)
            {
                row.Cells[6 + specOffset].ReadOnly = true;
            }
            else
            {
                row.Cells[6 + specOffset].ReadOnly = limits.IsBaseLimits;
            }

            row.Cells[7 + specOffset].Value = limits.ModelVersion;
            if (isGlobal)
            {
                row.Cells[7 + specOffset].ReadOnly = true;
            }
            else
            {
                row.Cells[7 + specOffset].ReadOnly = limits.IsBaseLimits;
            }

            row.Cells[8 + specOffset].Value = limits.System;
            if (isGlobal)
            {
                row.Cells[8 + specOffset].ReadOnly = true;
            }
            else
            {
                row.Cells[8 + specOffset].ReadOnly = limits.IsBaseLimits;
            }


            row.Cells[9 + specOffset].Value = limits.Feature;
            if (isGlobal)
            {
                row.Cells[9 + specOffset].ReadOnly = true;
            }
            else
            {
                row.Cells[9 + specOffset].ReadOnly = limits.IsBaseLimits;
            }

            row.Cells[12 + specOffset].Value = parameterProperty;
            row.Cells[12 + specOffset].ReadOnly = true;

            // I'm not using Name|MeasCode|Product|ModelVersion|System|Feature here because when using
            // multiple limits this would cause the test spec specific limits to not be sorted by
            // selectors.  Going through an example the test links would not be sorted and each of the
            // different limit value sets for a given test spec would be listed right after the test
            // spec name and then be followed by the other selectors in alphabetical/numerical order 
            // instead of having a list of limits sorted by their selectors, followed by the start of 
            // the next test spec in the list.
          
            if (sortingOrder == DataGridViewSortingOrder.TestLinkNameThenMeasCodeThenSelectors)
            {
                // The sort key puts the selectors last, e.g. "Link|ABC12345|*|*|*|*", so all limit
                // rows of one spec stay together and are ordered by their selectors.
                row.Cells[13 + specOffset].Value = Name + "|" + MeasCode + "|" + limits.Key;
            }
            else if (sortingOrder == DataGridViewSortingOrder.MeasCodeThenSelectors)
            {
                row.Cells[13 + specOffset].Value = MeasCode + "|" + limits.Key;
            }

            // Set cell and row colors
            if (colorScheme == 1)
            {
                row.DefaultCellStyle.ForeColor = Color.Blue;
            }
            else if (colorScheme == 2)
            {
                row.DefaultCellStyle.ForeColor = Color.Red;
            }
            else if (colorScheme == 3)
            {
                row.DefaultCellStyle.ForeColor = Color.Gray;
            }
            else if (colorScheme == 4)
            {
                row.DefaultCellStyle.ForeColor = Color.DarkRed;
            }
            else if (colorScheme == 5)
            {
                row.DefaultCellStyle.ForeColor = Color.LightGray;
            }

            if (comparingVersion != null)
            {
                // The background colour alternates between versions. The toggle is static, so it
                // is shared by all specs and grids and carries over from one call to the next.
                if (backgroundColorToggleState == true)
                {
                    row.DefaultCellStyle.BackColor = Color.AntiqueWhite;
                }
                else
                {
                    row.DefaultCellStyle.BackColor = Color.White;
                }

                // Check if a divider row must be added below this row to divide one version
                // from another.
                if (comparingVersion != "Base" && comparingVersion != "Current Spec")
                {
                    // A non-zero divider marks the last row of a compared version. It is made 5
                    // pixels high and switches the background colour for the next version.
                    if (dividerHeight > 0)
                    {
                        backgroundColorToggleState = !backgroundColorToggleState;
                        dividerHeight = 5;
                    }
                }
            }

            row.DividerHeight = dividerHeight;

            if (selectRow)
            {
                row.Selected = true;
            }
        }

        public bool SetFromDataGridView(string testLinkName, string measCode, DataGridView dataGridView)
        {
            return SetFromDataGridView(testLinkName, measCode, dataGridView, null);
        }

        public bool SetFromDataGridView(string testLinkName, string measCode, DataGridView dataGridView, DataGridViewRow row)
        {
            double lowLimit = -9999.99;
            double highLimit = -9999.99;
            string product = string.Empty;
            string modelVersion = string.Empty;
            string system = string.Empty;
            string feature = string.Empty;
            string sortColumnName = "MeasCode";
            bool testSpecDone = false;
            bool found = false;

            if (dataGridView.SortedColumn != null)
            {
                sortColumnName = dataGridView.SortedColumn.Name;
            }

            // Need to sort on MeasCode for global test specs
            if (dataGridView.Name.Contains("Global") && sortColumnName != "MeasCode"
                && sortColumnName != "Sorting")
            {
                throw new Exception("Test specs data grid table must be sorted by MeasCode to set specs from the data grid table.");
            }

            if (row == null)
            {
                if (!string.IsNullOrEmpty(testLinkName))
                {
                    row = Parameters.FindDataGridViewRow("Name", testLinkName, dataGridView);
                }
                else if (!string.IsNullOrEmpty(measCode))
                {
                    row = Parameters.FindDataGridViewRow("MeasCode", measCode, dataGridView);
                }
            }

            if (row != null)
            {
                found = true;

                if (row.Cells["MeasCode"].Value != null)
                {
                    MeasCode = row.Cells["MeasCode"].Value.ToString();
                }

                if (row.Cells["MeasCodeDescription"].Value != null)
                {
                    MeasCodeDescription = row.Cells["MeasCodeDescription"].Value.ToString();
                }

                // The limits are rebuilt entirely from the grid, so a spec whose rows have no
                // "*|*|*|*" entry ends up without base limits.
                Limits.Clear();

                int rowIndex = row.Index;

                while (!testSpecDone)
                {
                    // The selector cells must hold values; a null here throws.
                    product = row.Cells["Product"].Value.ToString();
                    modelVersion = row.Cells["ModelVersion"].Value.ToString();
                    system = row.Cells["System"].Value.ToString();
                    feature = row.Cells["Feature"].Value.ToString();

                    // An empty limit cell keeps the value from the previous row (or -9999.99 on
                    // the first row), so one blank can copy the row above.
                    if (row.Cells["HighLimit"].Value != null)
                    {
                        highLimit = Convert.ToDouble(row.Cells["HighLimit"].Value.ToString());
                    }

                    if (row.Cells["LowLimit"].Value != null)
                    {
                        lowLimit = Convert.ToDouble(row.Cells["LowLimit"].Value.ToString());
                    }

                    AddLimits(product, modelVersion, system, feature, highLimit, lowLimit);

                    rowIndex++;

                    if (rowIndex < dataGridView.Rows.Count)
                    {
                        row = dataGridView.Rows[rowIndex];

                        if (row.Cells["MeasCode"].Value != null)
                        {
                            // The rows of a spec end at the first row with a different or empty
                            // MeasCode, or at the end of the grid.
                            if (row.Cells["MeasCode"].Value.ToString() != MeasCode)
                            {
                                testSpecDone = true;
                            }
                        }
                        else
                        {
                            testSpecDone = true;
                        }
                    }
                    else
                    {
                        testSpecDone = true;
                    }
                }
            }

            return found;
        }

        public void Initialize(object[] initValues)
        {
            // Currently there is no point in implementing this function for test specs since there
            // is not a good way to get 1 or more specific instances of an object from an array 
            // provided to AddValue (ie MeasCode, MeasCodeDescription, Limits).
        }

        /// <summary>
        /// OldName before rename: InValid
        /// </summary>
        /// <param name="errorMessage"></param>
        /// <returns></returns>
        public bool IsParameterValueValid(out string errorMessage)
        {
            bool result = true;
            errorMessage = null;

            if (string.IsNullOrEmpty(MeasCode))
            {
                result = false;
                errorMessage = "No test spec defined because MeasCode is blank.";
            }
            else if (string.IsNullOrEmpty(MeasCodeDescription))
            {
                result = false;
                errorMessage = "MeasCodeDescription cannot be blank.";
            }
            else if (MeasCode.Length < 3 || MeasCode.Length > MaxMeasCodeLength)
            {
                result = false;
                errorMessage = string.Format("MeasCode length is invalid.  MeasCode length must be 3 to {0} characters.",
                    MaxMeasCodeLength);
            }

            return result;
        }

        /// <summary>
        /// Determines if the meas code is set and has exactly the maximum meas code length.
        /// </summary>
        /// <returns>Returns true if the meas code is valid.</returns>
        public bool IsMeasCodeValid()
        {
            if (!string.IsNullOrEmpty(MeasCode))
            {
                if (MeasCode.Length == MaxMeasCodeLength)
                {
                    return true;
                }
            }

            return false;
        }

        public bool AddMissingLimits(TestSpec spec)
        {
            bool anyAdded = false;

            // Existing limits with the same selectors are kept unchanged; only selectors that are
            // missing here are copied in.
            foreach (TestSpecLimits limits in spec.Limits.Values)
            {
                TestSpecLimits match = FindLimits(limits.Product, limits.ModelVersion, limits.System, limits.Feature);

                if (match == null)
                {
                    AddLimits(limits.Product, limits.ModelVersion, limits.System, limits.Feature, limits.HighLimit,
                        limits.LowLimit);

                    anyAdded = true;
                }
            }

            return anyAdded;
        }

        public int CompareTo(object specToCompareObj)
        {
            // Compare returns a bit mask and not an ordering, so this only tells equal (0) from
            // different. It is not a consistent sort order, and a non-TestSpec argument throws on
            // the cast.
            TestSpec specToCompare = (TestSpec)specToCompareObj;

            return Compare(specToCompare);
        }

        /// <summary>
        /// Compares this spec to another spec to see if they are the same.
        /// </summary>
        /// <param name="specToCompare"></param>
        /// <returns>Return 0 if they are the same.  Returns > 0 if they are different.  
        /// 1 = MeasCode not the same
        /// 2 = MeasCodeDescription not the same
        /// 4 = Limits missing
        /// 8 = Limits different
        /// 16 = Limits added
        /// 32 = Miscellaneous                
        /// </returns>
        public int Compare(TestSpec specToCompare)
        {
            int result = 0;

            if (MeasCode != specToCompare.MeasCode)
            {
                result |= 0x01;
            }

            if (MeasCodeDescription != specToCompare.MeasCodeDescription)
            {
                result |= 0x02;
            }

            foreach (TestSpecLimits limits in Limits.Values)
            {
                TestSpecLimits match = specToCompare.FindLimits(limits.Product, limits.ModelVersion,
                    limits.System, limits.Feature);

                if (match != null)
                {
                    if (limits.CompareTo(match) != 0)
                    {
                        result |= 0x08;
                    }
                }
                else
                {
                    result |= 0x04;
                }
            }

            foreach (TestSpecLimits addedLimits in specToCompare.Limits.Values)
            {
                TestSpecLimits match = this.FindLimits(addedLimits.Product, addedLimits.ModelVersion,
                    addedLimits.System, addedLimits.Feature);

                if (match == null)
                {
                    result |= 0x10;
                    break;
                }
            }


            // Check for miscellaneous changes
            if (Units != specToCompare.Units || Name != specToCompare.Name ||
                TestUseDescription != specToCompare.TestUseDescription || Group != specToCompare.Group)
            {
                result |= 0x20;

            }

            return result;
        }

        public List<TestParameterDifference> Compare(TestSpec specToCompare, string testName, string testLinkName)
        {
            List<TestParameterDifference> differences = new List<TestParameterDifference>();

            if (MeasCode != specToCompare.MeasCode)
            {
                differences.Add(new TestParameterDifference(testName, testLinkName,TestParameterDifference.DifferenceType.Modified,
                    MeasCode, specToCompare.MeasCode, TestSpecParameterType.MeasCode, this, specToCompare, null, null));
                // When the MeasCodes differ, only that single difference is reported and nothing
                // else is compared.
                return differences;
            }

            if (MeasCodeDescription != specToCompare.MeasCodeDescription)
            {
                differences.Add(new TestParameterDifference(testName, testLinkName, TestParameterDifference.DifferenceType.Modified,
                    MeasCodeDescription, specToCompare.MeasCodeDescription, TestSpecParameterType.MeasCodeDescription, this, 
                    specToCompare, null, null));
            }

            foreach (TestSpecLimits limits in Limits.Values)
            {
                TestSpecLimits match = specToCompare.FindLimits(limits.Product, limits.ModelVersion,
                    limits.System, limits.Feature);

                if (match != null)
                {
                    if (limits.HighLimit != match.HighLimit)
                    {
                        differences.Add(new TestParameterDifference(testName, testLinkName, TestParameterDifference.DifferenceType.Modified,
                            limits.HighLimit.ToString(), match.HighLimit.ToString(), TestSpecParameterType.HighLimit, this, specToCompare, limits, match));
                    }

                    if (limits.LowLimit != match.LowLimit)
                    {
                        differences.Add(new TestParameterDifference(testName, testLinkName, TestParameterDifference.DifferenceType.Modified,
                            limits.LowLimit.ToString(), match.LowLimit.ToString(), TestSpecParameterType.LowLimit, this, specToCompare, limits, match));
                    }
                }
                else
                {
                    differences.Add(new TestParameterDifference(testName, testLinkName, TestParameterDifference.DifferenceType.Added,
                        limits.HighLimit.ToString(), "***DoesNotExist***", TestSpecParameterType.HighLimit, this, specToCompare, 
                        limits, null));
                    // Limits found only in this spec are reported as Added, and those found only
                    // in specToCompare as Deleted. Each is reported as two entries, one for the
                    // high limit and one for the low limit.
                    differences.Add(new TestParameterDifference(testName, testLinkName, TestParameterDifference.DifferenceType.Added,
                        limits.LowLimit.ToString(), "***DoesNotExist***", TestSpecParameterType.LowLimit, this, specToCompare, 
                        limits, null));
                }
            }

            foreach (TestSpecLimits addedLimits in specToCompare.Limits.Values)
            {
                TestSpecLimits match = this.FindLimits(addedLimits.Product, addedLimits.ModelVersion,
                    addedLimits.System, addedLimits.Feature);

                if (match == null)
                {
                    differences.Add(new TestParameterDifference(testName, testLinkName, TestParameterDifference.DifferenceType.Deleted,
                        "***DoesNotExist***", addedLimits.HighLimit.ToString(), TestSpecParameterType.HighLimit, this, specToCompare,
                        null, addedLimits));
                    differences.Add(new TestParameterDifference(testName, testLinkName, TestParameterDifference.DifferenceType.Deleted,
                        "***DoesNotExist***", addedLimits.LowLimit.ToString(), TestSpecParameterType.LowLimit, this, specToCompare,
                        null, addedLimits));
                }
            }

            return differences;
        }

        public void SynchronizeAttributes(TestSpec specToSyncFrom)
        {
            Name = specToSyncFrom.Name;
            Units = specToSyncFrom.Units;
            Group = specToSyncFrom.Group;
            TestUseDescription = specToSyncFrom.TestUseDescription;

            MeasCode = specToSyncFrom.MeasCode;
            MeasCodeDescription = specToSyncFrom.MeasCodeDescription;
        }

        /// <summary>
        /// Fixes test spec limits whose dictionary keys don't match their internal class member variables.
        /// These mismatches are caused by a previous bug in the limits comparison tool overlay test spec
        /// caused when new limits are added (not updated an existing the limits).
        /// </summary>
        /// <param name="totalSpecLimitsRepaired">Outputs the total number of corrupted limits
        /// that were repaired.</param>
        public void RepairLimitKeys(out int totalSpecLimitsRepaired)
        {
            List<KeyValuePair<string, TestSpecLimits>> corruptedLimits = new List<KeyValuePair<string,TestSpecLimits>>();

            totalSpecLimitsRepaired = 0;

            // Corrupt entries are collected first and re-keyed afterwards, because changing the
            // dictionary while enumerating it would throw.
            foreach(KeyValuePair<string, TestSpecLimits> specLimits in this.Limits)
            {
                if (specLimits.Key != specLimits.Value.Key)
                {
                    corruptedLimits.Add(specLimits);
                    totalSpecLimitsRepaired++;
                }
            }

            foreach(KeyValuePair<string, TestSpecLimits> specLimits in corruptedLimits)
            {
                this.Limits.Remove(specLimits.Key);
                // AddLimits uses the limits' own Key, so the entry moves to the key it should have
                // and replaces whatever was already stored there.
                this.AddLimits(specLimits.Value);
            }
        }

        /// <summary>
        /// Gets the meas code band character that the test spec should be using on the current signal
        /// type with the current band.  Returns a signal specific band character if the signal type
        /// and band uses a different band character than the default (ie GSM signal with DCS band should use
        /// a 'D' in the meas code band character.
        /// </summary>
        /// <param name="signal">The signal type to check.</param>
        /// <param name="band">The band to check.</param>
        /// <returns>The test spec meas code band character.</returns>
        public static string GetMeasCodeBandCharacter(SignalType signal, RfBand band)
        {
            // When a signal type is both CDMA and GSM, the CDMA checks run first. A band with no
            // mapping gives an empty string, not an exception.
            if (Conversion.DoesSignalTypeHaveCdma(signal))
            {
                if (band == RfBand.CELLULAR_BC0)
                {
                    return "C";
                }
                else if (band == RfBand.CELLULAR_BC2)
                {
                    return "P";
                }
                else if (band == RfBand.CELLULAR_BC10)
                {
                    return "A";
                }
            }

            if (Conversion.DoesSignalTypeHaveGsm(signal))
            {
                if (band == RfBand.GSM_900)
                {
                    return "G";
                }
                else if (band == RfBand.GSM_850)
                {
                    return "C";
                }
                else if (band == RfBand.GSM_1800)
                {
                    return "D";
                }
                else if (band == RfBand.GSM_1900)
                {
                    return "P";
                }
            }

            return "";
        }

        /// <summary>
        /// Gets the meas code band 2 characters that the test spec should be using on the current signal
        /// type with the current band.
        /// </summary>
        /// <param name="signal">The signal type to check.</param>
        /// <param name="band">The band to check.</param>
        /// <param name="path">The receive path to check.</param>
        /// <returns>The test spec meas code band 2 characters.</returns>
        public static string GetMeasCodeBand2Characters(SignalType signal, RfBand band, RxPath path)
        {
            if (Conversion.DoesSignalTypeHaveCdma(signal) == true)
            {
                if (path == RxPath.Primary)
                {
                    if (band == RfBand.CELLULAR_BC0)
                    {
                        return "CC";
                    }
                    else if (band == RfBand.CELLULAR_BC2)
                    {
                        return "CP";
                    }
                    else if (band == RfBand.ForwardOnly)
                    {
                        return "F0";
                    }
                    else if (band == RfBand.CELLULAR_BC10)
                    {
                        return "CA";
                    }
                    else
                    {
                        // For CDMA, an unmapped band throws on every receive path, unlike GSM,
                        // which returns an empty string. Any other CDMA path falls through to the
                        // checks below.
                        throw new Exception("Band " + band.ToString() +
                            " is not supported in GetMeasCodeBand2Characters function");

                    }
                }
                else if (path == RxPath.Rx1)
                {
                    if (band == RfBand.CELLULAR_BC0)
                    {
                        return "C1";
                    }
                    else if (band == RfBand.CELLULAR_BC2)
                    {
                        return "P1";
                    }
                    else if (band == RfBand.ForwardOnly)
                    {
                        return "F1";
                    }
                    else if (band == RfBand.CELLULAR_BC10)
                    {
                        return "A1";
                    }
                    else
                    {
                        throw new Exception("Band " + band.ToString() +
                            " is not supported in GetMeasCodeBand2Characters function");

                    }
                }
                else if (path == RxPath.Rx2)
                {
                    if (band == RfBand.CELLULAR_BC0)
                    {
                        return "C2";
                    }
                    else if (band == RfBand.CELLULAR_BC2)
                    {
                        return "P2";
                    }
                    else if (band == RfBand.ForwardOnly)
                    {
                        return "F2";
                    }
                    else if (band == RfBand.CELLULAR_BC10)
                    {
                        return "A2";
                    }
                    else
                    {
                        throw new Exception("Band " + band.ToString() +
                            " is not supported in GetMeasCodeBand2Characters function");

                    }
                }
                else if (path == RxPath.Rx_3)
                {
                    if (band == RfBand.CELLULAR_BC0)
                    {
                        return "C3";
                    }
                    else if (band == RfBand.CELLULAR_BC2)
                    {
                        return "P3";
                    }
                    else if (band == RfBand.ForwardOnly)
                    {
                        return "F3";
                    }
                    else if (band == RfBand.CELLULAR_BC10)
                    {
                        return "A3";
                    }
                    else
                    {
                        throw new Exception("Band " + band.ToString() +
                            " is not supported in GetMeasCodeBand2Characters function");

                    }
                }
            }

            if (Conversion.DoesSignalTypeHaveLte(signal))
            {
                // The LTE code is taken from the band enum name after its first five characters,
                // with a leading zero added when only one character is left. For example, a name
                // ending in "7" gives "07", and one ending in "41" gives "41".
                string lteBand = band.ToString().Substring(5);

                if (lteBand.Length == 1)
                {
                    lteBand = "0" + lteBand;
                }

                return lteBand;
            }
            else if (Conversion.DoesSignalTypeHaveWcdma(signal))
            {

                if (path == RxPath.Primary)
                {

                    if (band == RfBand.WCDMA_BC1)
                    {
                        return "KC";
                    }
                    else if (band == RfBand.WCDMA_BC2)
                    {
                        return "TC";
                    }
                    else if (band == RfBand.Wcdma_2100_Extended)
                    {
                        return "AC";
                    }
                    else if (band == RfBand.WCDMA_BC6)
                    {
                        return "MC";
                    }
                    else if (band == RfBand.WCDMA_BC5)
                    {
                        return "VC";
                    }
                    else if (band == RfBand.WCDMA_BC8)
                    {
                        return "WC";
                    }
                    else if (band == RfBand.Wcdma_2000)
                    {
                        return "NC";
                    }
                    else if (band == RfBand.WCDMA_BC11)
                    {
                        return "JC";
                    }
                    else if (band == RfBand.Wcdma_850_DC)
                    {
                        return "LC";
                    }
                    else if (band == RfBand.WCDMA_BC7)
                    {
                        return "RC";
                    }
                    else
                    {
                        throw new ArgumentException("Band '" + band.ToString() + " is not supported in GetMeasCodeBand2Characters function");
                    }
                }
                else
                {
                    if (band == RfBand.WCDMA_BC1)
                    {
                        return "KD";
                    }
                    else if (band == RfBand.WCDMA_BC2)
                    {
                        return "TD";
                    }
                    else if (band == RfBand.Wcdma_2100_Extended)
                    {
                        return "AD";
                    }
                    else if (band == RfBand.WCDMA_BC6)
                    {
                        return "MD";
                    }
                    else if (band == RfBand.WCDMA_BC5)
                    {
                        return "VD";
                    }
                    else if (band == RfBand.WCDMA_BC8)
                    {
                        return "WD";
                    }
                    else if (band == RfBand.Wcdma_2000)
                    {
                        return "ND";
                    }
                    else if (band == RfBand.WCDMA_BC11)
                    {
                        return "JD";
                    }
                    else if (band == RfBand.Wcdma_850_DC)
                    {
                        return "LD";
                    }
                    else if (band == RfBand.WCDMA_BC7)
                    {
                        return "RD";
                    }
                    else
                    {
                        throw new ArgumentException("Band '" + band.ToString() + " is not supported in GetMeasCodeBand2Characters function");
                    }
                }
            }
            else if (Conversion.DoesSignalTypeHaveTdScdma(signal))
            {
                // TD-SCDMA bands not listed here fall through to the GSM check and may return an
                // empty string.
                switch (band)
                {
                    case RfBand.TDSCDMA_BC34:
                        return "T0";

                    case RfBand.Td_Scdma_B:
                        return "T1";

                    case RfBand.Td_Scdma_B_Extended:
                        return "T2";

                    case RfBand.Td_Scdma_B_Ext_Ext:
                        return "T3";

                    case RfBand.Td_Scdma_B_Ext_Ext_Ext:
                        return "T4";

                    case RfBand.Td_Scdma_B_Ext_Ext_Ext_Ext:
                        return "T5";

                    case RfBand.Td_Scdma_B_Ext_850:
                        return "T6";

                    case RfBand.Td_Scdma_B_Ext_900:
                        return "T7";

                    case RfBand.Td_Scdma_B_Extended_Plus_A:
                        return "T8";

                    case RfBand.Td_Scdma_B_Ext_Ext_Plus_A:
                        return "T9";

                    //central_tdscdma
                    case RfBand.Td_Scdma_B_CN1:
                        return "TA";

                    case RfBand.Td_Scdma_B_CN2:
                        return "TB";

                }
            }

            if (Conversion.DoesSignalTypeHaveGsm(signal))
            {
                if (path == RxPath.Primary)
                {
                    if (band == RfBand.GSM_900)
                    {
                        return "GG";
                    }
                    else if (band == RfBand.GSM_850)
                    {
                        return "GC";
                    }
                    else if (band == RfBand.GSM_1800)
                    {
                        return "GD";
                    }
                    else if (band == RfBand.GSM_1900)
                    {
                        return "GP";
                    }

                }
                else if (path == RxPath.Rx2)
                {
                    if (band == RfBand.GSM_900)
                    {
                        return "SG";
                    }
                    else if (band == RfBand.GSM_850)
                    {
                        return "SC";
                    }
                    else if (band == RfBand.GSM_1800)
                    {
                        return "SD";
                    }
                    else if (band == RfBand.GSM_1900)
                    {
                        return "SP";
                    }
                }
            }

            return "";
        }

        /// <summary>
        /// Gets the meas code PCL character to be used based on the power control level.
        /// </summary>
        /// <param name="pcl">The current power control level.</param>
        /// <returns>The PCL character.</returns>
        public static string GetMeasCodePclCharacter(int pcl)
        {
            if (pcl < 16)
            {
                // Levels 0 to 15 become one hex digit, e.g. 10 gives "A" and 15 gives "F". The
                // letters for 16 to 19 skip H and I. Any other value gives an empty string.
                return pcl.ToString("X");
            }
            else if (pcl == 16)
            {
                return "G";
            }
            else if (pcl == 17)
            {
                return "J";
            }
            else if (pcl == 18)
            {
                return "K";
            }
            else if (pcl == 19)
            {
                return "L";
            }

            return "";
        }

        public static string GetMeasCodeSlotCharacter(int slot, Modulation modulation, GsmSlotConfig slotConfig)
        {
            string slotChar = "_";
            // The fourth character of the slot config name is read as a digit. Slot 1 gets "A" or
            // "F" only when that digit is above 1. Otherwise CW falls back to "E" and GPSK to "_".
            if (slot == 1 && modulation == Modulation.CW
                && Convert.ToInt32(slotConfig.ToString().Substring(3, 1)) > 1)
            {
                slotChar = "A";
            }
            else if (slot == 2 && modulation == Modulation.CW)
            {
                slotChar = "B";
            }
            else if (slot == 3 && modulation == Modulation.CW)
            {
                slotChar = "C";
            }
            else if (slot == 4 && modulation == Modulation.CW)
            {
                slotChar = "D";
            }
            else if (slot == 1 && modulation == Modulation.GMSK
                && Convert.ToInt32(slotConfig.ToString().Substring(3, 1)) > 1)
            {
                slotChar = "F";
            }
            else if (slot == 2 && modulation == Modulation.GMSK)
            {
                slotChar = "G";
            }
            else if (slot == 3 && modulation == Modulation.GMSK)
            {
                slotChar = "H";
            }
            else if (slot == 4 && modulation == Modulation.GMSK)
            {
                slotChar = "J";
            }
            else if (modulation == Modulation.CW)
            {
                slotChar = "E";
            }
            return slotChar;
        }

        /// <summary>
        /// Merges one spec into this spec.  Does not add limits that currently match the limits in the spec being merged in.
        /// </summary>
        /// <param name="specToMerge">The spec whose data is to be merged into this spec.</param>
        /// <param name="product">The product whose limits are merged.  Empty or '*' merges all products.</param>
        /// <returns>Returns true if any limits were added or changed.</returns>
        public bool Merge(TestSpec specToMerge, string product)
        {
            bool hasChanged = false;

            // Nothing is merged when the MeasCodes differ. A changed description alone is copied
            // but does not set hasChanged.
            if (MeasCode == specToMerge.MeasCode)
            {
                if (!MeasCodeDescription.Equals(specToMerge.MeasCodeDescription))
                {
                    MeasCodeDescription = specToMerge.MeasCodeDescription;
                }

                foreach (TestSpecLimits limitsToMerge in specToMerge.GetAllLimits())
                {
                    if (string.IsNullOrEmpty(product) || product == "*" || limitsToMerge.Product == product)
                    {
                        bool addLimits = false;

                        TestSpecLimits matchingLimits = FindLimits(limitsToMerge.Product, limitsToMerge.ModelVersion, limitsToMerge.System,
                            limitsToMerge.Feature);

                        if (matchingLimits != null)
                        {
                            if (matchingLimits.CompareTo(limitsToMerge) != 0)
                            {
                                addLimits = true;
                            }
                        }
                        else
                        {
                            addLimits = true;
                        }

                        if (addLimits)
                        {
                            // The merged limits object itself is stored, not a copy, so both specs
                            // share it afterwards.
                            AddLimits(limitsToMerge);
                            hasChanged = true;
                        }
                    }
                }
            }

            return hasChanged;
        }

        /// <summary>
        /// Serializes the current TestSpec instance into binary format and returns it in a MemoryStream object.
        /// </summary>
        /// <returns>A MemoryStream object containing the serialized form of the current instance.</returns>
        public MemoryStream SerializeToBinary()
        {
            MemoryStream memoryStream = new MemoryStream();
            BinaryFormatter binaryFormatter = new BinaryFormatter();
            binaryFormatter.Serialize(memoryStream, this);
            return memoryStream;
        }

        /// <summary>
        /// Deserializes a binary-serialized TestSpec from a MemoryStream into a TestSpec instance.
        /// Only types from the core library and this assembly may be deserialized.
        /// </summary>
        /// <param name="memoryStream">A MemoryStream containing the serialized form of a TestSpec instance.</param>
        /// <returns>Deserialized TestSpec from the MemoryStream.</returns>
        public static TestSpec Deserialize(MemoryStream memoryStream)
        {
            BinaryFormatter binaryFormatter = new BinaryFormatter();
            // The binder rejects any type outside the core library and this assembly before it is
            // created.
            binaryFormatter.Binder = new TestSpecSerializationBinder();
            return (TestSpec)binaryFormatter.Deserialize(memoryStream);
        }

        public void ToList(string parameterName, ref SortedList<string, string> parameterList)
        {
            // SortedList.Add throws if parameterName is already in the list.
            parameterList.Add(parameterName, MeasCode);
        }

        #endregion

        /// <summary>
        /// The data grid view table used for sorting the limits.
        /// </summary>
        private enum DataGridViewSortingOrder
        {
            TestLinkNameThenMeasCodeThenSelectors = 0,
            MeasCodeThenSelectors = 1
        }

        /// <summary>
        /// Restricts binary deserialization to types of the core library and this assembly.
        /// </summary>
        private sealed class TestSpecSerializationBinder : SerializationBinder
        {
            public override Type BindToType(string assemblyName, string typeName)
            {
                string shortName = new AssemblyName(assemblyName).Name;

                if (shortName != typeof(object).Assembly.GetName().Name &&
                    shortName != typeof(TestSpec).Assembly.GetName().Name)
                {
                    throw new SerializationException(string.Format("Type '{0}' from assembly '{1}' is not allowed.",
                        typeName, assemblyName));
                }

                return Type.GetType(string.Format("{0}, {1}", typeName, assemblyName), true);
            }
        }
    }
}
