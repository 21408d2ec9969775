/*
 * Extends the CDMA nonsignaling test parameter set with four settings: uplink power control
 * override, receiver path control type, an additional wait and event detection. It also derives
 * values from base-class settings. The error-rate measurement name and its threshold are both
 * chosen by checking MeasureSer first, then MeasureFer, and the SER threshold depends on the radio
 * configuration. RxChain turns the receiver path into the chain type used by the SetRxChain
 * command.
 */
using System;
using System.Linq;
using System.Runtime.Serialization;
using Pritatro.NexTestEquipment.TestSet;
using System.Xml.Serialization;
using System.ComponentModel;
using System.Drawing.Design;
using System.Management.Instrumentation;

namespace BriveDor
{
	/// <summary>
	/// CDMA Nonsignaling test parameters.
	/// </summary>
	[Serializable]
	public class QualcommCdmaNonsignalingParameters : CdmaNonsignalingParameters
	{
		
		[TestParameter(Name = "UPLINK_POWER_CONTROL_OVERRIDE", Units = "",
			DefaultValue = "No", SiteParameter = false, Configurable = true,
			RequiredInDataContainer = true, ValidRangeList = "",
			DependentParameters = "",
			Description = "Set to Yes to override the power control bits and set DUT uplink power level to specified value using test command.  Specified power level value is EXPECTED_UPLINK_POWER if UPLINK_POWER_CONTROL_STATE=On; if UPLINK_POWER_CONTROL_STATE=Off, than value to set is taken from open loop equation.")]
		public YesNoParameter UplinkPowerControlOverride { get; set; }



		[TestParameter(Name = "RECEIVER_PATH_CONTROL", Units = "",
			DefaultValue = "CommonModemApi", SiteParameter = false, Configurable = true,
			RequiredInDataContainer = true, ValidRangeList = "",
			DependentParameters = "",
			Description = "Receiver path control type to use.")]
		public ReceiverPathControlType ReceiverPathControl { get; set; }


		/// <summary>
		/// The declared valid range is zero or more, and the default of 0 adds no wait.
		/// </summary>
		[TestParameter(Name = "ADDITIONAL_WAIT_TIME_SECONDS", Units = "Seconds",
		DefaultValue = "0", SiteParameter = false, Configurable = true,
		RequiredInDataContainer = false, ValidRangeList = ">=0",
		DependentParameters = "",
		Description = "Command timeout.")]
		public double AdditionalWaitTimeSec { get; set; }

		[TestParameter(Name = "Do_Cdma_Event_Detection", Units = "",
			DefaultValue = "true", SiteParameter = false, Configurable = true,
			RequiredInDataContainer = true, ValidRangeList = "",
			DependentParameters = "",
			Description = "If True, will enable CDMA log configuration")]
		public bool DoCdmaEventDetection { get; set; }
		/// <summary>
		/// Initializes a new instance of the <see cref="QualcommCdmaNonsignalingParameters"/> class.
		/// </summary>
		public QualcommCdmaNonsignalingParameters()
		{ }

		/// <summary>
		/// Initializes a new instance of the <see cref="QualcommCdmaNonsignalingParameters"/> class.
		/// </summary>
		/// <param name="info">A SerializationInfo object containing the information required to serialize the new
		/// object.</param>
		/// <param name="context">A StreamingContext object containing the source and destination of the serialized
		/// stream associated with the new object.</param>
		public QualcommCdmaNonsignalingParameters(SerializationInfo info, StreamingContext context)
			: base(info, context)
		{ }


		/// <summary>
		/// Maps each of RC1 to RC5 to a fixed upper SER limit, so RC3 gives 19.4 and RC2 gives 4.
		/// Any other radio configuration throws NotSupportedException. That exception also reaches
		/// callers of RxErrorRateAtSensitivityThreshold whenever MeasureSer is Yes.
		/// </summary>
		public double Ser3gpp2HighLimit
		{
			get
			{
				if (RadioConfiguration == CdmaRadioConfiguration.RC1)
				{
					return 10.5;
				}
				if (RadioConfiguration == CdmaRadioConfiguration.RC2)
				{
					return 4;
				}
				if (RadioConfiguration == CdmaRadioConfiguration.RC3)
				{
					return 19.4;
				}
				if (RadioConfiguration == CdmaRadioConfiguration.RC4)
				{
					return 10.4;
				}
				if (RadioConfiguration == CdmaRadioConfiguration.RC5)
				{
					return 13.8;
				}
				else
				{
					throw new NotSupportedException(
						string.Format("Ser3gpp2HighLimit error: No SER 3gpp2 high limit is defined for Radio " +
							"configuration '{0}'", RadioConfiguration));
				}
			}
		}

		/// <summary>
		/// SER takes precedence, so when MeasureSer and MeasureFer are both Yes the name is "SER".
		/// When neither is Yes the name is an empty string.
		/// </summary>
		public override string RxSensitivityErrorRateMeasurementName
		{
			get
			{
				if (MeasureSer == YesNoParameter.Yes)
				{
					return "SER";
				}
				else if (MeasureFer == YesNoParameter.Yes)
				{
					return "FER";
				}
				else
					return "";
			}
		}

		/// <summary>
		/// Follows the same precedence as RxSensitivityErrorRateMeasurementName, so the threshold
		/// always matches the reported measurement. With MeasureSer Yes and RC4 the result is 10.4.
		/// With only MeasureFer Yes it is the fixed 0.5. With neither it is NaN, which fails every
		/// numeric comparison.
		/// </summary>
		public override double RxErrorRateAtSensitivityThreshold
		{
			get
			{
				if (MeasureSer == YesNoParameter.Yes)
				{
					return Ser3gpp2HighLimit;
				}
				else if (MeasureFer == YesNoParameter.Yes)
				{
					return 0.5;
				}
				else
					return double.NaN;
			}
		}



		public override bool CheckIfTestShouldRun()
		{
			throw new Exception("Not implemented!");
		}

		public QualcommCommands.SetRxChain.ChainType RxChain
		{
			get
			{
				// AllowModemDecide is the result for any ReceiverPath value not matched by the
				// checks below.
				var chain = QualcommCommands.SetRxChain.ChainType.AllowModemDecide;
				if (this.ReceiverPath == BriveDor.ReceiverPath.MainWithNoDiversity)
				{
					chain = QualcommCommands.SetRxChain.ChainType.MainWithNoDiversity;
				}
				else if (this.ReceiverPath == BriveDor.ReceiverPath.Diversity)
				{
					chain = QualcommCommands.SetRxChain.ChainType.Diversity;
				}
				else if (this.ReceiverPath == BriveDor.ReceiverPath.Both ||
					this.ReceiverPath == BriveDor.ReceiverPath.SimultaneousVoice ||
					this.ReceiverPath == BriveDor.ReceiverPath.Both)
				{

					// SimultaneousVoice requests both chains here, the same as Both.
					chain = QualcommCommands.SetRxChain.ChainType.Both;
				}

				// Only MainWithNoDiversity, Diversity, Both and SimultaneousVoice change the
				// chain. Each of them maps to exactly one chain type.
				return chain;
			}
		}
	}


}
