/*
 * Declares the settable parameters for an RF path step: an Rx and a Tx path string, an equipment
 * port and a path type for each direction, and a pass/fail status spec. Each property's
 * TestParameter attribute gives its external name, its default and whether it must be in the data
 * container. The DisableParametersNotBeingUsed override uses each direction's path type to enable
 * or disable that direction's path and port.
 */
using System;
using System.ComponentModel;
using System.Runtime.Serialization;

using Pritatro.NexTestEquipment.TestSet;
using ZendaZa;

namespace BriveDor
{
	/// <summary>
	/// Serializable; the streaming constructor below lets instances round-trip through
	/// SerializationInfo.
	/// </summary>
	[Serializable()]
	public class SetRfPathParameters : TestParameters
	{
		#region TEST PARAMETERS

		/// <summary>
		/// Enabled only while RxRfPathType is not None.
		/// </summary>
		[TestParameter(
			Name="RX_RF_PATH",
			Units="",
			DefaultValue="",
            SiteParameter=false,
			Configurable=true,
			RequiredInDataContainer=true,
			ValidRangeList="",
			DependentParameters="",
			Description="Rx (downlink) RF path to set.")]
		public string		RxRfPath			{ get; set; }	

		[TestParameter(
			Name="TX_RF_PATH",
			Units="",
			DefaultValue="",
            SiteParameter=false,
			Configurable=true,
			RequiredInDataContainer=true,
			ValidRangeList="",
			DependentParameters="",
			Description="Tx (uplink) RF path to set.")]
		public string		TxRfPath			{ get; set; }	

		/// <summary>
		/// Switched together with RX_RF_PATH; both are disabled when RxRfPathType is None.
		/// </summary>
		[TestParameter(
			Name="RX_RF_PORT",
			Units="",
			DefaultValue="",
            SiteParameter=false,
			Configurable=true,
			RequiredInDataContainer=true,
			ValidRangeList="",
			DependentParameters="",
			Description="Rx (downlink) RF port to set on test equipment.")]
		public RxRfPort		RxRfPort {get;set;}

		[TestParameter(
			Name="TX_RF_PORT",
			Units="",
			DefaultValue="",
            SiteParameter=false,
			Configurable=true,
			RequiredInDataContainer=true,
			ValidRangeList="",
			DependentParameters="",
			Description="Tx (uplink) RF port to set on test equipment.")]
		public TxRfPort		TxRfPort {get;set;}

		/// <summary>
		/// Defaults to Primary and is not required in the data container, so the Rx path and port
		/// stay enabled unless this is set to None.
		/// </summary>
		[TestParameter(
			Name="RX_RF_PATH_TYPE",
			Units="",
			DefaultValue="Primary",
            SiteParameter=false,
			Configurable=true,
			RequiredInDataContainer=false,
			ValidRangeList="",
			DependentParameters="",
			Description="Rx (downlink) RF path type.  Set to None if not setting the Rx path.")]
		public RfPathType RxRfPathType { get; set; }

		/// <summary>
		/// Controls the Tx path and port in the same way, independently of the Rx type.
		/// </summary>
		[TestParameter(
			Name="TX_RF_PATH_TYPE",
			Units="",
			DefaultValue="Primary",
            SiteParameter=false,
			Configurable=true,
			RequiredInDataContainer=false,
			ValidRangeList="",
			DependentParameters="",
			Description="Tx (downlink) RF path type.  Set to None if not setting the Tx path.")]
		public RfPathType TxRfPathType { get; set; }


		#endregion

		#region DEPENDENT TEST PARAMETERS

		#endregion

		#region RESULT TEST SPECS

		#region STATUS
		/// <summary>
		/// Result spec for the overall pass/fail status, placed in the Status_No_Stat_Analysis
		/// group.
		/// </summary>
		[TestParameter(
			Name="STATUS",
			Units="P/F",
			DefaultValue="",
            SiteParameter=false,
			Configurable=true,
			RequiredInDataContainer=true,
			ValidRangeList="",
			DependentParameters="",
            Description="Test overall status spec.",
            SpecGroup=SpecGroup.Status_No_Stat_Analysis)]
		public TestSpec StatusSpec { get; set; }

		#endregion

		#endregion

		#region Constructors

		public SetRfPathParameters() : base()
		{
		}

		/// <summary>
		/// Deserialization constructor; it adds nothing beyond the base restore.
		/// </summary>
		public SetRfPathParameters(SerializationInfo info, StreamingContext context) : base(info, context) 
		{ 
		}

		#endregion

		#region Overriden methods

		protected override void DisableParametersNotBeingUsed()
		{
			// Base handling runs first, so the enable and disable calls below are applied after it
			// for these four parameters.
			base.DisableParametersNotBeingUsed();

            // Each direction is checked on its own, so Rx set to None with Tx at Primary disables
            // RX_RF_PATH and RX_RF_PORT while TX_RF_PATH and TX_RF_PORT stay enabled.
            if (RxRfPathType == RfPathType.None)
            {
                DisableParameter(Parameters.GetPropertyName(() => this.RxRfPath));
                DisableParameter(Parameters.GetPropertyName(() => this.RxRfPort));
            }
            else
            {
                // Enabling explicitly restores parameters disabled on an earlier call if the type
                // has since changed from None.
                EnableParameter(Parameters.GetPropertyName(() => this.RxRfPath));
                EnableParameter(Parameters.GetPropertyName(() => this.RxRfPort));
            }
            if (TxRfPathType == RfPathType.None)
            {
                DisableParameter(Parameters.GetPropertyName(() => this.TxRfPath));
                DisableParameter(Parameters.GetPropertyName(() => this.TxRfPort));
            }
            else
            {
                EnableParameter(Parameters.GetPropertyName(() => this.TxRfPath));
                EnableParameter(Parameters.GetPropertyName(() => this.TxRfPort));
            }

		}
		#endregion
	}
}
