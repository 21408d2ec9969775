/*
 * Test step that takes the command object stored under "tcmd" in the cache, asks it to connect to
 * the BlanNetworkInterface, then calls SetDeviceEnum with the modem network adapter descriptor
 * type. The numbered subclasses reuse this step unchanged.
 */
using ZendaZa;
using PnPDeviceManagement;

namespace BriveDor
{
	public class ConnectToBlanNetworkInterface : RfTest
	{
		private string TAG
		{
			get
			{
				// Uses the runtime type, so each numbered subclass logs under its own full name.
				return GetType().FullName;
			}
		}
		/// <summary>
		/// Connect to blank network interface
		/// </summary>
		/// <param name="device"></param>
		/// <param name="cache"></param>
		/// <returns></returns>
		protected override StepResult TestRun(IDevice device, ICache cache)
		{
			ITestCommand TextCmd = cache.Read<ITestCommand>("tcmd");
			if (TextCmd != null)
				TextCmd.ConnectToNetworkInterface(NetworkInterfaceType.BlanNetworkInterface);
			else
			{
				Moto.Log.Error(TAG, "tcmd is null");
				return StepResult.Failed;
			}

			SetDeviceEnum(device, InterfaceDescriptorTypeHelper.INTERFACE_DESCRIPTOR_TYPE.NDTF_MODEM_NETWORK_ADAPTER);
			return StepResult.Passed;
		}
	}

	public class ConnectToBlanNetworkInterface_2 : ConnectToBlanNetworkInterface
	{
	}

	public class ConnectToBlanNetworkInterface_3 : ConnectToBlanNetworkInterface
	{
	}

	public class ConnectToBlanNetworkInterface_4 : ConnectToBlanNetworkInterface
	{
	}
}
