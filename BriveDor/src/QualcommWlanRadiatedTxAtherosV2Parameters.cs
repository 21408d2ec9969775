using System;
using System.Runtime.Serialization;

namespace BriveDor
{
    /// <summary>
    /// This class builds off of QualcommWlanRadiatedTxAtherosParameters class, but removes the Load From File piece
    /// </summary>
    [Serializable()]
    public class QualcommWlanRadiatedTxAtherosV2Parameters : QualcommWlanRadiatedTxAtherosParameters
    {
        public QualcommWlanRadiatedTxAtherosV2Parameters()
        {
            // Both constructors run CustomInitialize, including the one used when the object is
            // deserialized.
            CustomInitialize();
        }

        /// <summary>
        /// This is the constructor used for deserialization; it runs the base constructor first,
        /// then CustomInitialize.
        /// </summary>
        public QualcommWlanRadiatedTxAtherosV2Parameters(SerializationInfo info, StreamingContext context) : base(info, context)
        {
            CustomInitialize();
        }
    }
}
