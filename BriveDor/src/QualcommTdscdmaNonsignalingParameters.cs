/*
 * Adds a BER coordination setting to a TD-SCDMA nonsignaling parameter set and keeps it enabled
 * only while BER is measured. The override runs the base class's disabling first, then sets this
 * one parameter from MeasureBer.
 */
using System;
using System.ComponentModel;
using System.Runtime.Serialization;
using System.Linq.Expressions;

namespace BriveDor
{
    [Serializable]
    public class QualcommTdscdmaNonsignalingParameters : TdscdmaNonsignalingParameters
    {
        [TestParameter(Name = "BER_COORDINATION", DefaultValue = "", Description = "Single-ended BER coordination (asynchronous or synchronous).  Older chipsets usually require to run in asynchronous mode.", ValidRangeList = "", Units = "", Configurable = true, SiteParameter = false, DependentParameters = "", RequiredInDataContainer = true)]
        public EventCoordination BerCoordination { get; set; }

        public QualcommTdscdmaNonsignalingParameters() : base () {}
        /// <summary>
        /// Deserialization is left wholly to the base constructor; BerCoordination is not read from
        /// info here.
        /// </summary>
        public QualcommTdscdmaNonsignalingParameters(SerializationInfo info, StreamingContext context) : base (info, context) {}

        protected override void DisableParametersNotBeingUsed()
        {
            base.DisableParametersNotBeingUsed();

            // Any MeasureBer value other than No enables the setting, so each call overwrites its
            // earlier state.
            if (MeasureBer == YesNoParameter.No)
            {
                DisableParameter(Parameters.GetPropertyName<EventCoordination>(() => BerCoordination));
            }
            else
            {
                EnableParameter(Parameters.GetPropertyName<EventCoordination>(() => BerCoordination));
            }
        }
    }
}
