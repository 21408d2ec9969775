/*
 * Adds two configurable test parameters to the WCDMA non-signaling parameter set and converts the
 * base ReceiverPath setting into the receiver-chain enums used by Qualcomm commands. The
 * serialization constructor passes the stored values to the base class, so a saved object can be
 * rebuilt from SerializationInfo. When unused parameters are disabled, BER coordination is turned
 * on or off to follow MeasureBer.
 */
using System;
using System.Runtime.Serialization;

namespace BriveDor
{
    [Serializable]
    public class QualcommWcdmaNonsignalingParameters : WcdmaNonsignalingParameters
    {
        [TestParameter(Name = "BER_COORDINATION", Units = "", DefaultValue = "", SiteParameter = false, Configurable = true, RequiredInDataContainer = true,
            ValidRangeList = "", DependentParameters = "", Description = "Single-ended BER coordination (asynchronous or synchronous).  Older chipsets usually require to run in asynchronous mode.")]
        public EventCoordination BerCoordination { get; set; }

        [TestParameter(Name = "ADDITIONAL_WAIT_TIME_SECONDS", Units = "Seconds", DefaultValue = "0", SiteParameter = false, Configurable = true, RequiredInDataContainer = false,
                ValidRangeList = ">=0", DependentParameters = "", Description = "Command timeout.")]
        public double AdditionalWaitTimeSec { get; set; }

        public QualcommWcdmaNonsignalingParameters()
        {
        }

        public QualcommWcdmaNonsignalingParameters(SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
            : base(info, context)
        {
        }

        protected override void DisableParametersNotBeingUsed()
        {
            // The base class updates its own parameters first, then BerCoordination is set here.
            base.DisableParametersNotBeingUsed();

            // BerCoordination is disabled only when MeasureBer is No and is enabled for any other
            // value.
            if (MeasureBer == YesNoParameter.No)
            {
                DisableParameter(Parameters.GetPropertyName(() => BerCoordination));
            }
            else
            {
                EnableParameter(Parameters.GetPropertyName(() => BerCoordination));
            }
        }

        public QualcommCommands.WcdmaGetRxLevel.RxChainType ReceiverPathForCmd
        {
            get
            {
                // Only Diversity maps to the diversity chain, and every other receiver path,
                // including Both, becomes Primary.
                if (ReceiverPath == ReceiverPath.Diversity)
                    return QualcommCommands.WcdmaGetRxLevel.RxChainType.Diversity;
                else
                    return QualcommCommands.WcdmaGetRxLevel.RxChainType.Primary;
            }
        }

        public QualcommCommands.SetRxChain.ChainType RxChain
        {
            get
            {
                // Primary is the result for any receiver path that none of the checks below
                // matches.
                QualcommCommands.SetRxChain.ChainType ret = QualcommCommands.SetRxChain.ChainType.Primary;
                if (ReceiverPath == ReceiverPath.MainWithNoDiversity)
                    ret = QualcommCommands.SetRxChain.ChainType.MainWithNoDiversity;
                else if (ReceiverPath == ReceiverPath.Diversity)
                    ret = QualcommCommands.SetRxChain.ChainType.Diversity;
                else if (ReceiverPath == ReceiverPath.Both || ReceiverPath == ReceiverPath.SimultaneousVoice || ReceiverPath == ReceiverPath.Both)
                    ret = QualcommCommands.SetRxChain.ChainType.Both;

                return ret;
            }
        }
    }
}
