using System;
using Pritatro.NexTestEquipment.TestSet;

namespace BriveDor
{
    /// <summary>
    /// Parameters for the Qualcomm Wlan radiated power measurement that uses the Atheros chipset.
    /// </summary>
    [Serializable]
    public class QualcommWlanRadiatedTxAtherosV2_2Parameters : QualcommWlanRadiatedTxAtherosParameters
    {
        /// <summary>Amount of time in seconds to delay after enabling the transmitter.</summary>
        [TestParameter(Name = "DELAY_AFTER_TX_ON", Units = "Seconds", DefaultValue = "0", SiteParameter = false, Configurable = true,
                           RequiredInDataContainer = true, ValidRangeList = ">=0", DependentParameters = "",
                           Description="Amount of time in seconds to delay after enabling the transmitter.")]
        public double DelayAfterTXOn { get; set; }


        /// <summary>
        /// Default constructor.
        /// </summary>
        public QualcommWlanRadiatedTxAtherosV2_2Parameters()
        {
            // Both constructors call CustomInitialize, so deserialized and newly built objects get
            // the same set-up.
            CustomInitialize();
        }

        /// <summary>
        /// Constructor to support deserialization.
        /// </summary>
        /// <param name="info">An object containing the Serialization Information</param>
        /// <param name="context">Context info for serialization (i.e. "Remoting, Persistance, etc..")</param>
        public QualcommWlanRadiatedTxAtherosV2_2Parameters(System.Runtime.Serialization.SerializationInfo info,
            System.Runtime.Serialization.StreamingContext context)
            : base(info, context)
        {
            CustomInitialize();
        }
     

    }
}
