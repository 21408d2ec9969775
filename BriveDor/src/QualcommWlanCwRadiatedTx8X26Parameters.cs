/*
 * Holds the settings for the 8X26 transmit tool and adds no fields of its own. Every value lives
 * in the Gen6 base, and both constructors, including the deserialization one, defer to it.
 */
using System;
using Pritatro.NexTestEquipment.TestSet;
using QualcommCommands;

namespace BriveDor
{
	[Serializable]
	public class QualcommWlanCwRadiatedTx8X26Parameters: QualcommWlanRadiatedTxGen6Parameters
	{
		/// <summary> 
		/// The constructor. 
		/// </summary> 
		public QualcommWlanCwRadiatedTx8X26Parameters()
		{

		}

		/// <summary> 
		/// Constructor used for deserialization. 
		/// </summary> 
		public QualcommWlanCwRadiatedTx8X26Parameters(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
			: base(info, context)
		{
		}
	}
}
