/*
 * Gives a separate Gen6 radiated WLAN transmit tool type that takes the 8X26 parameter type and
 * passes it unchanged to the base.
 */
using testcommandsharp;
using PnPDeviceManagement;
using Pritatro.NexTestEquipment.TestSet;
using Moto;
using System.Management.Instrumentation;

namespace BriveDor
{
	public class QualcommWlanCwRadiatedTx8X26 : QualcommWlanRadiatedTxGen6
	{
		public QualcommWlanCwRadiatedTx8X26(QualcommWlanCwRadiatedTx8X26Parameters inputParameters)
			: base(inputParameters)
		{

		}
	}
}
