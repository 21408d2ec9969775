/*
 * Declares the configurable settings for a QMSL connection step: how to connect, which COM port,
 * whether to log and where, whether to check that the DUT is alive and whether to put it into FTM,
 * plus the mandatory status spec. Each setting is a property whose TestParameter attribute gives
 * its name, default and whether it must appear in the data container.
 * DisableParametersNotBeingUsed switches the COM port and log path settings on or off to follow
 * the connection mode and logging state.
 */
using System;
using System.Linq.Expressions;
using System.Runtime.Serialization;

namespace BriveDor
{
    /// <summary>
    /// If we create ANY set and retrieve methods, then we write a custom constructor to call CustomInitialize so these do not get overwritten by
    /// the pattern instantiator - 2-18-11
    /// </summary>
    [Serializable]
    public class QmslConnectParameters : TestParameters
    {
        /// <summary>
        /// Its value decides through DisableParametersNotBeingUsed whether COM_PORT is enabled.
        /// </summary>
        [TestParameter(Name = "CONNECTION_MODE", Units = "", DefaultValue = "UserDefinedTransport", SiteParameter = false,
            Configurable = true, RequiredInDataContainer = true, Description = "How to connect to QMSL.  Only used when connection to QMSL is being performed.")]
        public QMSL_Interfacing.ConnectionType ConnectionMode { set; get; }

        /// <summary>
        /// Enabled for the ComPort and QmUsbComportName modes and disabled for UserDefinedTransport
        /// and ConnectToFirstPhoneFound.
        /// </summary>
        [TestParameter(Name = "COM_PORT", Units = "", DefaultValue = "",
            SiteParameter = false, Configurable = true, RequiredInDataContainer = true,
            Description = "Com port to connect to when ConnectionMode is set to ComPort.")]
        public uint ComPort { set; get; }

        [TestParameter(Name = "QMSL_LOGGING", Units = "", DefaultValue = "Off",
            SiteParameter = false, Configurable = true, RequiredInDataContainer = false,
            Description = "Turn on/off QMSL logging.")]
        public OnOffState QmslLoggingState { set; get; }

        /// <summary>
        /// Only enabled while QMSL_LOGGING is not Off.
        /// </summary>
        [TestParameter(Name = "QMSL_LOG_FILE_PATH", Units = "", DefaultValue = @"C:\prod\log\QMSL_Log.txt",
            SiteParameter = false, Configurable = true, RequiredInDataContainer = false,
            Description = "QMSL log file path (full path).")]
        public string QmslLogFilePath { set; get; }

        [TestParameter(Name = "CHECK_IF_DUT_CONNECTED", Units = "", DefaultValue = "Yes",
            SiteParameter = false, Configurable = true, RequiredInDataContainer = true,
            Description = "If Yes, will call QMSL API to check if DUT is connected (alive).")]
        public YesNoParameter CheckIfDutConnected { set; get; }

        [TestParameter(Name = "PUT_DUT_IN_FTM_MODE", Units = "", DefaultValue = "No",
            SiteParameter = false, Configurable = true, RequiredInDataContainer = true,
            Description = "If Yes, will call QMSL API to put DUT into factory test mode (FTM).")]
        public YesNoParameter PutDutInFtmMode { set; get; }

        //////SPECS
        /// Mandatory Parameters - Each parameter class MUST contain at least 1 parameter of TestSpec Type
        [TestParameter(Name = "STATUS", Units = "P/F", DefaultValue = "", SiteParameter = false,
            Configurable = true, RequiredInDataContainer = true,
            Description = "Test overall status spec.", SpecGroup = SpecGroup.Status)]
        public TestSpec StatusSpec
        {
            get;
            set;
        }

        #region Constructor and Initialize Methods

        /// <summary>
        /// Both this and the deserialization constructor call CustomInitialize, so any setup placed
        /// there runs on either path.
        /// </summary>
        public QmslConnectParameters()
        {
            CustomInitialize();
        }

        /// <summary>
        /// The base constructor restores the serialized values first, then CustomInitialize runs on
        /// top of them.
        /// </summary>
        public QmslConnectParameters(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
            CustomInitialize();
        }

        /// <summary>
        /// Does nothing, so construction adds nothing beyond the base class.
        /// </summary>
        protected override void CustomInitialize()
        {
        }
        #endregion

        public override void UpdateArraySizes()
        {
            base.UpdateArraySizes();
        }

        /// <summary>
        /// No array parameters are declared, so validation always succeeds with an empty message.
        /// </summary>
        public override bool ValidateArraySizes(out string errorMessage)
        {
            errorMessage = String.Empty;
            return true;
        }

        protected override void AutoBuildTestSpecMeasCodes()
        {
            base.AutoBuildTestSpecMeasCodes();
        }

        protected override void AutoBuildTestSpecLimits()
        {
            base.AutoBuildTestSpecLimits();
        }

        /// <summary>
        /// The base rules run first, then this override sets the two dependent settings; a
        /// connection mode outside the four listed leaves COM_PORT as the base left it.
        /// </summary>
        protected override void DisableParametersNotBeingUsed()
        {
            base.DisableParametersNotBeingUsed();

            if ((QMSL_Interfacing.ConnectionType)ConnectionMode == QMSL_Interfacing.ConnectionType.UserDefinedTransport || (QMSL_Interfacing.ConnectionType)ConnectionMode == QMSL_Interfacing.ConnectionType.ConnectToFirstPhoneFound)
            {
                // The property name comes from a lambda rather than a string literal.
                DisableParameter(Parameters.GetPropertyName<uint>(() => ComPort));
            }
            else if ((QMSL_Interfacing.ConnectionType)ConnectionMode == QMSL_Interfacing.ConnectionType.ComPort || (QMSL_Interfacing.ConnectionType)ConnectionMode == QMSL_Interfacing.ConnectionType.QmUsbComportName)
            {
                EnableParameter(Parameters.GetPropertyName<uint>(() => ComPort));
            }


            // Any logging state other than Off enables the log path.
            if (QmslLoggingState == OnOffState.Off)
            {
                DisableParameter(Parameters.GetPropertyName<string>(() => QmslLogFilePath));
            }
            else
            {
                EnableParameter(Parameters.GetPropertyName<string>(() => QmslLogFilePath));
            }
        }

               
    }
}
