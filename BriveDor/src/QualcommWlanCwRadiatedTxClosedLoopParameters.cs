/*
 * Holds the settings for the closed-loop transmit tool. It adds no members, so every property that
 * the channel 1 closed-loop test sets, such as Band, Channel, ExpectedTxPower and the
 * power-control mode, comes from the Gen6 parameter base. Deserialization is passed to that base.
 */
using QualcommCommands;
using System;
using Pritatro.NexTestEquipment.TestSet;

namespace BriveDor
{
    [Serializable]
    public class QualcommWlanCwRadiatedTxClosedLoopParameters : QualcommWlanRadiatedTxGen6Parameters
    {
        /// <summary>
        /// The constructor.
        /// </summary>
        public QualcommWlanCwRadiatedTxClosedLoopParameters()
        {

        }
        /// <summary>
        /// Constructor used for deserialization.
        /// </summary>
        public QualcommWlanCwRadiatedTxClosedLoopParameters(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
            : base(info, context)
        {
        }

    }
}
