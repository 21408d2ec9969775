/*
 * Drives a QPST automation server over late-bound COM IDispatch. The constructor creates the
 * server object, and each public operation looks up a member's DISPID by name with GetDispId, then
 * calls it through Invoke. Failures come back as -1 with a message rather than as exceptions. The
 * state property gates the calls: Closed (set when creation fails or after quit) blocks every
 * operation, the two connect methods refuse while Connected, and removePort requires Connected.
 * ComPortData holds one row of the port list that getComPortList copies out of the server's
 * result.
 */
namespace Pritatro.NexTestEquipment.QualcommQIA
{
	using System;
	using System.Collections.Generic;
	using System.Runtime.InteropServices;
	using System.Runtime.InteropServices.ComTypes;

	public class QPSTAutomation
	{
		/// <summary>
		/// Set only by the constructor; it stays null when server creation fails, and GetDispId and
		/// Invoke then throw.
		/// </summary>
		private IDispatch dispatch;
		private const int LOCALE_SYSTEM_DEFAULT = 0x0800;
		private const ushort DISPATCH_PROPERTYPUT = 0x4;
		private const int DISPID_PROPERTYPUT = -3;
		private const int SizeOfNativeVariant = 16;

		/// <summary>
		/// Set by the constructor to Initialized or Closed, then changed by the connect methods,
		/// removePort and quit; every public operation checks it first.
		/// </summary>
		public QPSTAutomationState state { get; private set; }

		public enum QPSTAutomationState
		{
			Initialized,
			Connected,
			Disconnected,
			Closed,
		}

		/// <summary>
		/// Filled by getComPortList, pruned by removePort and emptied by quit.
		/// </summary>
		private List<ComPortData> comPortList;
		public List<ComPortData> ComPortList
		{
			get
			{
				return this.comPortList;
			}
			private set
			{
				this.comPortList = value;
			}
		}

		public enum CommonErrors
		{
			Unknown = 0,
		}

		/// <summary>
		/// Values match the IDispatch::Invoke wFlags bits; Invoke rejects any value not defined
		/// here, so combined flags such as 3 are refused.
		/// </summary>
		private enum InvokeFlags : ushort
		{
			DISPATCH_METHOD = 1,
			DISPATCH_PROPERTYGET = 2,
			DISPATCH_PROPERTYPUT = 4,
		}

		/// <summary>
		/// Never throws: any failure to resolve or create the server leaves state Closed, after
		/// which every public method returns -1 without touching COM.
		/// </summary>
		public QPSTAutomation()
		{
			this.ComPortList = new List<ComPortData>();

			try
			{
				Type qpstAutomation = null;
				qpstAutomation = ProgIdType.Get("QPSTAtmnServer.Application");
				this.dispatch = (IDispatch)Activator.CreateInstance(qpstAutomation);

				this.state = QPSTAutomationState.Initialized;
			}
			catch (Exception)
			{
				this.state = QPSTAutomationState.Closed;
				return;
			}
		}

		/// <summary>
		/// Returns 0 on success and -1 with errorMessage filled on failure, the convention of every
		/// public operation here.
		/// </summary>
		public int show(out String errorMessage)
		{
			errorMessage = String.Empty;
			if (this.state == QPSTAutomationState.Closed)
			{
				errorMessage = "QPST COM connection is closed, QPSTAutomation object should be set to null and re-initialized.";
				return -1;
			}

			try
			{
				int disp_ShowWindow = this.GetDispId("ShowWindow");
				this.Invoke<object>(InvokeFlags.DISPATCH_METHOD, disp_ShowWindow);
			}
			catch (Exception ex)
			{
				errorMessage = String.Format("QPST ShowWindow function encountered an error.  Exception details follow\r\n{0}", ex.Message);
				return -1;
			}

			return 0;
		}

		public int hide(out String errorMessage)
		{
			errorMessage = String.Empty;
			if (this.state == QPSTAutomationState.Closed)
			{
				errorMessage = "QPST COM connection is closed, QPSTAutomation object should be set to null and re-initialized.";
				return -1;
			}

			try
			{
				int disp_HideWindow = this.GetDispId("HideWindow");
				this.Invoke<object>(InvokeFlags.DISPATCH_METHOD, disp_HideWindow);
			}
			catch (Exception ex)
			{
				errorMessage = String.Format("QPST HideWindow function encountered an error.  Exception details follow\r\n{0}", ex.Message);
				return -1;
			}

			return 0;
		}

		/// <summary>
		/// The list is emptied before the server call, so a failure partway through the loop leaves
		/// only the ports read before the error. Each value is read late-bound through dynamic, per
		/// index from 0 to PortCount - 1; a PortCount of 0 gives an empty list and returns 0.
		/// </summary>
		public int getComPortList(out String errorMessage)
		{
			dynamic ret = null;
			errorMessage = String.Empty;
			if (this.state == QPSTAutomationState.Closed)
			{
				errorMessage = "QPST COM connection is closed, QPSTAutomation object should be set to null and re-initialized.";
				return -1;
			}

			try
			{
				if (this.ComPortList == null)
				{
					this.ComPortList = new List<ComPortData>();
				}
				else
				{
					this.ComPortList.Clear();
				}
				int disp_GetCOMPortList = this.GetDispId("GetCOMPortList");
				ret = this.Invoke<object>(InvokeFlags.DISPATCH_METHOD, disp_GetCOMPortList);
				int portCount = ret.PortCount;
				for (int i = 0; i < portCount; i++)
				{
					ComPortData cpdObj = new ComPortData();
					cpdObj.PortName = ret.PortName(i);
					cpdObj.PortType = ret.PortType(i);
					cpdObj.AssignedToQpst = ret.AssignedToQPST(i);
					cpdObj.DeviceDescription = ret.DeviceDescription(i);
					cpdObj.QcSerialNumber = ret.QcSerialNumber(i);
					cpdObj.SerialNumber = ret.SerialNumber(i);
					ComPortList.Add(cpdObj);
				}
			}
			catch (Exception ex)
			{
				errorMessage = String.Format("QPST GetComPortList function encountered an error.  Exception details follow\r\n{0}", ex.Message);
				return -1;
			}

			return 0;
		}

		/// <summary>
		/// Arguments go to the server as (ip, port); state becomes Connected only after the call
		/// returns without error, so a failed attempt can be retried.
		/// </summary>
		public int connectOutgoingIp(String ip, int port, out string errorMessage)
		{
			errorMessage = String.Empty;
			if (this.state == QPSTAutomationState.Closed)
			{
				errorMessage = "QPST COM connection is closed, QPSTAutomation object should be set to null and re-initialized.";
				return -1;
			}
			if (this.state == QPSTAutomationState.Connected)
			{
				errorMessage = "QPST PORT connection is connected, QPSTAutomation object should not re-connect";
				return -1;
			}

			try
			{
				object[] arguments = { ip, port };
				int disp_DIAGConnectWifi = this.GetDispId("StartOutgoingDiagConnection");
				this.Invoke<object>(InvokeFlags.DISPATCH_METHOD, disp_DIAGConnectWifi, arguments);
				this.state = QPSTAutomationState.Connected;
			}
			catch (Exception ex)
			{
				errorMessage = String.Format("QPST StartOutgoingDiagConnection function encountered an error.  Exception details follow\r\n{0}", ex.Message);
				return -1;
			}

			return 0;
		}

		/// <summary>
		/// Same gating as connectOutgoingIp, but calls the server's AddPort with (port, portLabel).
		/// </summary>
		public int connectDIAGport(String port, String portLabel, out string errorMessage)
		{
			errorMessage = String.Empty;
			if (this.state == QPSTAutomationState.Closed)
			{
				errorMessage = "QPST COM connection is closed, QPSTAutomation object should be set to null and re-initialized.";
				return -1;
			}
			if (this.state == QPSTAutomationState.Connected)
			{
				errorMessage = "QPST PORT connection is connected, QPSTAutomation object should not re-connect";
				return -1;
			}

			try
			{
				object[] arguments = { port, portLabel };
				int disp_DIAGConnectWifi = this.GetDispId("AddPort");
				this.Invoke<object>(InvokeFlags.DISPATCH_METHOD, disp_DIAGConnectWifi, arguments);
				this.state = QPSTAutomationState.Connected;
			}
			catch (Exception ex)
			{
				errorMessage = String.Format("QPST StartOutgoingDiagConnection function encountered an error.  Exception details follow\r\n{0}", ex.Message);
				return -1;
			}

			return 0;
		}

		/// <summary>
		/// The local entry is removed only after the server call succeeds, matching names
		/// case-insensitively; state then becomes Disconnected, so a connect method may be called
		/// again.
		/// </summary>
		public int removePort(String portName, out string errorMessage)
		{
			errorMessage = String.Empty;
			if (this.state == QPSTAutomationState.Closed)
			{
				errorMessage = "QPST COM connection is closed, QPSTAutomation object should be set to null and re-initialized.";
				return -1;
			}
			if (this.state != QPSTAutomationState.Connected)
			{
				errorMessage = "QPST PORT is not connecteed, must connect before disconnecting";
				return -1;
			}

			try
			{
				object[] arguments = { portName };
				int disp_DIAGClearConnection = this.GetDispId("RemovePort");
				this.Invoke<object>(InvokeFlags.DISPATCH_METHOD, disp_DIAGClearConnection, arguments);
				this.ComPortList.RemoveAll(x => x.PortName.Equals(portName, StringComparison.OrdinalIgnoreCase));
				this.state = QPSTAutomationState.Disconnected;
			}
			catch (Exception ex)
			{
				errorMessage = String.Format("QPST RemovePort function encountered an error.  Exception details follow\r\n{0}", ex.Message);
				return -1;
			}

			return 0;
		}

		/// <summary>
		/// Clears the local list before calling Quit. Once Quit succeeds the state is Closed and
		/// the object can't be reused; if Quit fails the list is already empty and the state is
		/// unchanged.
		/// </summary>
		public int quit(out String errorMessage)
		{
			errorMessage = String.Empty;
			if (this.state == QPSTAutomationState.Closed)
			{
				errorMessage = "QPST COM connection is closed, QPSTAutomation object should be set to null and re-initialized.";
				return -1;
			}

			try
			{
				if (this.ComPortList == null)
				{
					this.ComPortList = new List<ComPortData>();
				}
				else
				{
					this.ComPortList.Clear();
				}
				int disp_Quit = this.GetDispId("Quit");
				this.Invoke<object>(InvokeFlags.DISPATCH_METHOD, disp_Quit);
				this.state = QPSTAutomationState.Closed;
			}
			catch (Exception ex)
			{
				errorMessage = String.Format("QPST GetComPortList function encountered an error.  Exception details follow\r\n{0}", ex.Message);
				return -1;
			}

			return 0;
		}

		[DllImport("oleaut32.dll", EntryPoint = "VariantClear", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
		private static extern int VariantClear(IntPtr pvarg);
		/// <summary>
		/// Marshals args into a native DISPPARAMS, calls IDispatch.Invoke, and turns a nonzero
		/// HRESULT into an ArgumentException carrying the server's description when one was given.
		/// Every allocation is recorded in ptrsToFree or variantReleases, so the finally block
		/// releases it whether the call succeeds or throws.
		/// </summary>
		private T Invoke<T>(InvokeFlags invokeFlags, int dispId, params object[] args)
		{
			if (this.dispatch == null)
			{
				throw new ArgumentNullException("source");
			}

			if (!Enum.IsDefined(typeof(InvokeFlags), invokeFlags))
			{
				throw new ArgumentOutOfRangeException("invokeFlags");
			}

			if (args == null)
			{
				throw new ArgumentNullException("args");
			}

			List<IntPtr> ptrsToFree = new List<IntPtr>();
			IntPtr rgdispidNamedArgs;

			int cNamedArgs;
			// A property put needs one named argument, DISPID_PROPERTYPUT, which marks the value
			// being assigned; none of the public methods here use this path.
			if (invokeFlags == InvokeFlags.DISPATCH_PROPERTYPUT)
			{
				if (args.Length < 1)
				{
					throw new ArgumentException("At least one argument must be specified for " +
						"DISPATCH_PROPERTYPUT");
				}

				IntPtr rgdispidNamedArgsInternal = Marshal.AllocCoTaskMem(2 * sizeof(int));
				Marshal.WriteInt64(rgdispidNamedArgsInternal, DISPID_PROPERTYPUT);
				ptrsToFree.Add(rgdispidNamedArgsInternal);

				rgdispidNamedArgs = rgdispidNamedArgsInternal;
				cNamedArgs = 1;
			}
			else
			{
				rgdispidNamedArgs = IntPtr.Zero;
				cNamedArgs = 0;
			}

			List<IntPtr> variantReleases = new List<IntPtr>();

			IntPtr rgvarg;
			if (args.Length == 0)
			{
				rgvarg = IntPtr.Zero;
			}
			else
			{
				// Reverse the arguments, as per DISPPARAMS docs.
				rgvarg = Marshal.AllocCoTaskMem(SizeOfNativeVariant * args.Length);
				ptrsToFree.Add(rgvarg);
				for (int i = 0; i < args.Length; i++)
				{
					// Example: args {ip, port} gives slot 0 = port and slot 1 = ip, since the
					// slots are filled from the last argument back.
					object curarg = args[(args.Length - 1) - i];
					IntPtr curdispIntPtr = new IntPtr(rgvarg.ToInt64() + (SizeOfNativeVariant * i));
					Marshal.GetNativeVariantForObject(curarg, curdispIntPtr);
					variantReleases.Add(curdispIntPtr);
				}
			}

			System.Runtime.InteropServices.ComTypes.DISPPARAMS dispParams = new System.Runtime.InteropServices.ComTypes.DISPPARAMS()
			{
				cArgs = args.Length,
				rgvarg = rgvarg,
				cNamedArgs = cNamedArgs,
				rgdispidNamedArgs = rgdispidNamedArgs,
			};

			try
			{
				Guid dummy = new Guid("{00000000-0000-0000-0000-000000000000}");
				uint notused;
				object ret;
				// The EXCEPINFO goes as raw memory (Mono cannot marshal its BSTR fields); only its
				// description is read back.
				int excepInfoSize = Marshal.SizeOf(typeof(System.Runtime.InteropServices.ComTypes.EXCEPINFO));
				IntPtr excepInfo = Marshal.AllocCoTaskMem(excepInfoSize);
				ptrsToFree.Add(excepInfo);
				// Zeroing the block means a server that fills nothing leaves the description
				// pointer at zero, so no string is read or freed.
				Marshal.Copy(new byte[excepInfoSize], 0, excepInfo, excepInfoSize);
				int hr = this.dispatch.Invoke(dispId, ref dummy, LOCALE_SYSTEM_DEFAULT,
					(ushort)invokeFlags, ref dispParams, out ret, excepInfo, out notused);
				IntPtr description = Marshal.ReadIntPtr(excepInfo, (int)Marshal.OffsetOf(typeof(System.Runtime.InteropServices.ComTypes.EXCEPINFO), "bstrDescription"));
				string bstrDescription = null;
				if (description != IntPtr.Zero)
				{
					bstrDescription = Marshal.PtrToStringBSTR(description);
					// The BSTR belongs to the caller after Invoke, so it is freed once copied into
					// a managed string.
					Marshal.FreeBSTR(description);
				}

				if (hr != 0)
				{
					string errmsg = "Failing attempting to invoke method with DispId " + dispId + ": ";
					// A null or whitespace-only description becomes "Unspecified error".
					if ((bstrDescription ?? "").Trim() == "")
					{
						errmsg += "Unspecified error";
					}
					else
					{
						errmsg += bstrDescription;
					}

					CommonErrors hrdesc = GetErrorMessageForHResult(hr);
					if (hrdesc != CommonErrors.Unknown)
					{
						errmsg += " [" + hrdesc.ToString() + "]";
					}

					throw new ArgumentException(errmsg);
				}

				// Every caller uses T as object, so the cast accepts any result, null included.
				return (T)ret;
			}
			finally
			{
				// Variants are cleared before the block holding them is freed, so any strings or
				// references they own are released first.
				foreach (IntPtr releases in variantReleases)
				{
					VariantClear(releases);
				}

				foreach (IntPtr toFree in ptrsToFree)
				{
					Marshal.FreeCoTaskMem(toFree);
				}
			}
		}

		/// <summary>
		/// Resolves one member name to its DISPID; callers look it up again on every operation,
		/// with no caching. A nonzero HRESULT throws ArgumentException naming the member, which the
		/// public methods catch and report through errorMessage.
		/// </summary>
		public int GetDispId(string name)
		{
			if (this.dispatch == null)
			{
				throw new ArgumentNullException("source");
			}

			if (string.IsNullOrEmpty(name))
			{
				throw new ArgumentNullException("Null/blank name specified");
			}

			int[] dispIds = new int[1];
			Guid dummy = new Guid("{00000000-0000-0000-0000-000000000000}");
			int hr = this.dispatch.GetIDsOfNames(ref dummy, new string[] { name }, 1,
				LOCALE_SYSTEM_DEFAULT, dispIds);

			if (hr != 0)
			{
				string errmsg = "Invalid member \"" + name + "\"";
				CommonErrors hrdesc = GetErrorMessageForHResult(hr);
				if (hrdesc != CommonErrors.Unknown)
				{
					errmsg += " [" + hrdesc.ToString() + "]";
				}

				throw new ArgumentException(errmsg);
			}

			return dispIds[0];
		}

		/// <summary>
		/// Returns the CommonErrors member whose value equals hrRet when one is defined, otherwise
		/// Unknown, which callers treat as adding no suffix to the message.
		/// </summary>
		private static CommonErrors GetErrorMessageForHResult(int hrRet)
		{
			if (Enum.IsDefined(typeof(CommonErrors), hrRet))
			{
				return (CommonErrors)hrRet;
			}

			return CommonErrors.Unknown;
		}
	}

	/// <summary>
	/// Holds one port's values as copied from the server's list result; AssignedToQpst keeps the
	/// server's integer as returned.
	/// </summary>
	public class ComPortData
	{
		private string portName;
		private string portType;
		private int assignedToQpst;
		private string deviceDescription;
		private string qcSerialNumber;
		private string serialNumber;

		public string PortName
		{
			get
			{
				return portName;
			}
			set
			{
				portName = value;
			}
		}

		public string PortType
		{
			get
			{
				return portType;
			}
			set
			{
				portType = value;
			}
		}

		public int AssignedToQpst
		{
			get
			{
				return assignedToQpst;
			}
			set
			{
				assignedToQpst = value;
			}
		}

		public string DeviceDescription
		{
			get
			{
				return deviceDescription;
			}
			set
			{
				deviceDescription = value;
			}
		}

		public string QcSerialNumber
		{
			get
			{
				return qcSerialNumber;
			}
			set
			{
				qcSerialNumber = value;
			}
		}

		public string SerialNumber
		{
			get
			{
				return serialNumber;
			}
			set
			{
				serialNumber = value;
			}
		}
	}
}
