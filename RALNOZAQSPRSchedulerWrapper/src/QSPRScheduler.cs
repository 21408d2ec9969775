/*
 * Exposes a COM-visible scheduler that drives the test kernels and turns their callbacks into COM
 * events and plugin calls. The constructor builds the inner Scheduler, starts the kernels, wires
 * the broadcaster delegates to private handlers and creates the plugin manager. Each test message
 * first passes through HandleMessages, which updates the scenario handler, registry and QTM info
 * and raises the SimPlugin events. It then goes to HandleTestMessages, which queues it and decides
 * under a mutex whether the queue goes to every plugin or only to test-tree plugins. Queue,
 * scenario handler and registry live in the inner scheduler's QTMData, not in this object.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading;
using System.Xml.Serialization;

using RALNOZA.GlobalVariableManager;
using RALNOZA.QSPR;
using RALNOZA.QsprShared;
using RALNOZA.QsprShared.Config;
using RALNOZA.QsprShared.GlobalData;
using RALNOZA.QsprShared.Trace;
using RALNOZA.QsprTestObjects;
using RALNOZA.QsprTestObjects.Loops;
using RALNOZA.QsprTestObjects.Registry;
using RALNOZA.QsprTestObjects.Tests.Base;
using RALNOZA.QTMDotNetKernelInterface;
using RALNOZA.QTMInterface;

namespace RALNOZA.QSPRSchedulerWrapper
{
	[ProgId("QSPR.Scheduler")]
	[ComSourceInterfaces(typeof(ISchedulerEvents))]
	[ComVisible(true)]
	[ClassInterface(ClassInterfaceType.None)]
	public class QSPRScheduler : IScheduler
	{
		#region [COM event delegates]
		/// <summary>
		/// The delegates are hidden from COM, so only the events built on them reach COM clients
		/// through the ISchedulerEvents source interface.
		/// </summary>
		[ComVisible(false)]
		public delegate void OnDebugMessageEventHandler(string strWin, string strText, int traceLevel, bool NoEndOfLine);

		[ComVisible(false)]
		public delegate void OnRealTimeParamMsgEventHandler(string messageType, string id, string name = "", string value = "", string units = "", string lowerLimit = "", string upperLimit = "", byte pluginTypes = (byte)QTPluginType.PluginType.Both, string pluginNames = "");
		[ComVisible(false)]
		public delegate void OnRealTimeMessageEventHandler(string messageType, GenericTestData data = null, byte pluginTypes = (byte)QTPluginType.PluginType.Both, string pluginNames = "");
		[ComVisible(false)]
		public delegate void OnRealTimeCustomMsgEventHandler(object messageData, byte pluginTypes = (byte)QTPluginType.PluginType.Both, string pluginNames = "");
		[ComVisible(false)]
		public delegate void OnTestMessageEventHandler(int messageType, QSPRTestMessage messageData);

		[ComVisible(false)]
		public delegate void OnTestMsgEventHandler(int messageType, ITestMessage messageData);

		[ComVisible(false)]
		public delegate void OnGlobalVariableChangedEventHandler(string gvName, string gvValue);

		[ComVisible(false)]
		public delegate void OnOnTplMessageEventHandler(string windowName, int command, ITPLInfo tplInfo);

		[ComVisible(false)]
		public delegate void OnHtmlMessageEventHandler(string windowName, string textStr);
		#endregion [COM event delegates]

		#region [Event Handlers]
		public event OnDebugMessageEventHandler OnDebugMessage;
		public event OnRealTimeParamMsgEventHandler OnRealTimeParamMessage;
		public event OnRealTimeMessageEventHandler OnRealTimeMessage;
		public event OnRealTimeCustomMsgEventHandler OnRealTimeCustomMessage;
		public event OnTestMessageEventHandler OnTestMessage;
		public event OnTestMsgEventHandler OnTestMsg;
		public event OnGlobalVariableChangedEventHandler OnGlobalVariableChanged;
		public event OnOnTplMessageEventHandler OnTplMessage;
		public event OnHtmlMessageEventHandler OnHtmlMessage;
		#endregion [Event Handlers]

		/// <summary>
		/// Created last in the constructor, after the kernels and delegates are set up; every HTML,
		/// TPL, debug-window and test-message forward goes through it.
		/// </summary>
		private QsprPluginManager qsprPluginManager;

		/// <summary>
		/// Inner scheduler that owns the kernels, the message broadcaster, global status and
		/// QTMData; almost every member of this class reads or writes through it.
		/// </summary>
		internal Scheduler _scheduler;

		private bool errorsExist;

		private TimeSpan totalTime = TimeSpan.Zero;
		/// <summary>
		/// Created unowned; HandleTestMessages takes it on entry and releases it in finally, so
		/// queue updates and plugin dispatch from different threads run one at a time.
		/// </summary>
		private Mutex messageMutex = new Mutex(false);
		/// <summary>
		/// Holds a copy of the message queue for each retry that starts while messages are already
		/// on hold; each exit or completion of a retry pops one copy and puts it back at the front
		/// of the queue.
		/// </summary>
		private Stack<ArrayList> retryMsgStack = new Stack<ArrayList>();

		#region SimPlugin automation
		private string lastCallInfo = "";
		private string lastError = "No Error";
		#endregion SimPlugin automation

		/// <summary>
		/// Creates the handler the first time it is read and stores it in QTMData, so the getter
		/// does not return null even after null was assigned; the cast assumes anything assigned is
		/// a ScenarioHandler.
		/// </summary>
		public ScenarioHandler scenarioHandler
		{
			get
			{
				if (_scheduler.QTMData.scenarioHandler == null)
				{
					_scheduler.QTMData.scenarioHandler = new ScenarioHandler();
				}
				return (ScenarioHandler)_scheduler.QTMData.scenarioHandler;
			}
			set
			{
				_scheduler.QTMData.scenarioHandler = value;
			}
		}

		/// <summary>
		/// Lazily created and kept in QTMData like scenarioHandler; HandleMessages passes every
		/// test message to it.
		/// </summary>
		public QTMRegistry theRegistry
		{
			get
			{
				if (_scheduler.QTMData.theRegistry == null)
				{
					_scheduler.QTMData.theRegistry = new QTMRegistry();
				}
				return (QTMRegistry)_scheduler.QTMData.theRegistry;
			}
			set
			{
				_scheduler.QTMData.theRegistry = value;
			}
		}

		private GlobalStatus GlobalStatus
		{
			get
			{
				return _scheduler.GlobalStatus;
			}
			set
			{
				_scheduler.GlobalStatus = value;
			}
		}

		/// <summary>
		/// Pending MsgData items waiting for plugin dispatch; created on first use, and the
		/// instance stored in QTMData is the one shared with the inner scheduler.
		/// </summary>
		private ArrayList messageQueue
		{
			get
			{
				if (_scheduler.QTMData.messageQueue == null)
				{
					_scheduler.QTMData.messageQueue = new ArrayList();
				}
				return _scheduler.QTMData.messageQueue;
			}
			set
			{
				_scheduler.QTMData.messageQueue = value;
			}
		}

		#region [Constructor]
		/// <summary>
		/// Passing null makes the other constructor fall back to the default plugin directory.
		/// </summary>
		public QSPRScheduler()
			: this(null)
		{
		}

		/// <summary>
		/// The order matters: the kernels and delegates need _scheduler, and the delegates are
		/// registered before the plugin manager exists, so callbacks that arrive before creation
		/// finishes would find qsprPluginManager null.
		/// </summary>
		public QSPRScheduler(string pluginDirectory)
		{
			/// Initializing the .NET scheduler
			this._scheduler = new Scheduler();

			/// Initialize the various kernels
			this.InitializeKernels();

			this.InitializeDelegates();

			if (pluginDirectory == null)
			{
				/// Initialize the plugin manager
				string defaultPluginDir = Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), @"..\QSPRPlugins");

				this.qsprPluginManager = new QsprPluginManager(this, defaultPluginDir);
			}
			else
			{
				this.qsprPluginManager = new QsprPluginManager(this, pluginDirectory);
			}
			// Registers the linked-tree callback so QTMData can have global variables updated when
			// a linked tree loads its configuration.
			this._scheduler.QTMData.UpdateGVForLinkTree = UpdateGlobalVbleForLinkedTree;
		}
		#endregion [Constructor]

		#region Properties
		public string LastError
		{
			get
			{
				return this.lastError;
			}
		}

		/// <summary>
		/// Gives the flag as 1 or 0 instead of a bool.
		/// </summary>
		public int ErrorsExist
		{
			get
			{
				if (this.errorsExist)
				{
					return 1;
				}
				return 0;
			}
		}

		public QsprPluginManager QSPRPluginMgr
		{
			get
			{
				return this.qsprPluginManager;
			}
		}
		#endregion Properties

		/// <summary>
		/// This creates a new test tree object. Use SaveAs to save the tree
		/// </summary>
		/// <returns></returns>
		public QSPRTestTree NewXTT()
		{
			// An empty name gives a tree with no file behind it.
			return new QSPRTestTree("", this);
		}

		/// <summary>
		/// This opens the test tree
		/// </summary>
		/// <param name="treename">Name of the test tree to open</param>
		/// <returns></returns>
		public QSPRTestTree OpenXTT(string treename)
		{
			return new QSPRTestTree(treename, this);
		}

		/// <summary>
		/// This loads the workspace configuration file
		/// </summary>
		/// <param name="wsConfigFileName">Workspace config file name to open</param>
		public void LoadWorkspaceConfig(string wsConfigFileName)
		{
			TraceMessage.WriteAlways("RALNOZA.QSPRSchedulerWrapper.QSPRScheduler", "LoadWorkspaceConfig");
			System.IO.FileStream streamReader = null;

			// After this block WConfig has a value on every path: deserialised when the file
			// exists and reads, a default WorkspaceConfig when the file is missing or anything
			// throws, including LoadFeatureConfig or a malformed XML file.
			try
			{
				/// initialize the global dll config data
				LoadFeatureConfig();

				XmlSerializer serializer = new XmlSerializer(typeof(WorkspaceConfig));
				if (File.Exists(wsConfigFileName))
				{
					streamReader = new FileStream(wsConfigFileName, FileMode.Open, FileAccess.Read, FileShare.Read);
					if (streamReader != null)
					{
						TraceMessage.WriteAlways("RALNOZA.QSPRSchedulerWrapper.QSPRScheduler.LoadWorkspaceConfig", "Loading config from " + wsConfigFileName);
						this._scheduler.QTMData.WConfig = (WorkspaceConfig)serializer.Deserialize(streamReader);
						streamReader.Close();
					}
				}
				else
				{
					TraceMessage.WriteAlways("RALNOZA.QSPRSchedulerWrapper.QSPRScheduler.LoadWorkspaceConfig", "No config file found reverting to default config ");
					this._scheduler.QTMData.WConfig = new WorkspaceConfig();
				}
			}
			catch (Exception e)
			{
				this._scheduler.QTMData.WConfig = new WorkspaceConfig();
				TraceMessage.WriteAlways("RALNOZA.QSPRSchedulerWrapper.QSPRScheduler.LoadWorkspaceConfig", "LoadWConfig " + e.ToString(), TraceMessageType.Error);
			}
			finally
			{
				if (streamReader != null)
				{
					streamReader.Close();
				}

				// Runs on every path, including after an exception, so the hive kernel settings
				// always follow the WConfig that was just set.
				this.ConfigureHiveKernel();
			}
		}

		/// <summary>
		/// This saves the workspace configuration file
		/// </summary>
		/// <param name="wsConfigFileName">Workspace config file name to save as</param>
		public void SaveWorkspaceConfig(string wsConfigFileName)
		{
			// StreamWriter creates or overwrites the file; nothing here catches exceptions, so an
			// unwritable path or a serialisation failure reaches the caller.
			TextWriter tw = new StreamWriter(wsConfigFileName);
			XmlSerializer serializer = new XmlSerializer(typeof(WorkspaceConfig));
			serializer.Serialize(tw, this._scheduler.QTMData.WConfig);
			tw.Close();
		}

		#region Global Variable
		public void GetGlobalVariable(string gvName, out string value)
		{
			value = "";

			this._scheduler.Env.GlobalVariable.GetGlobalVariable(gvName, out value);
		}

		public void SetGlobalVariable(string gvName, string value)
		{
			this._scheduler.Env.GlobalVariable.SetGlobalVariable(gvName, value);
		}
		#endregion Global Variable

		/// <summary>
		/// This closes the scheduler
		/// </summary>
		public void Close()
		{
			// The hive tool exit command and mutTest close come first, then the four kernels shut
			// down in hive, script, .NET, LabVIEW order.
			this._scheduler.KernelMgr.HandleHiveTestToolsClick("Exit");

			this._scheduler.mutTest.Close();

			this._scheduler.KernelMgr.ShutdownHiveKernel();
			this._scheduler.KernelMgr.ShutdownScriptKernel();
			this._scheduler.KernelMgr.ShutdownDotNetKernel();
			this._scheduler.KernelMgr.ShutdownLabVIEWKernel();
		}

		/// <summary>
		/// Returns 1 when Close completes and 0 when it throws, swallowing the exception.
		/// </summary>
		public int Exit()
		{
			try
			{
				this.Close();
				return 1;
			}
			catch
			{
				return 0;
			}
		}

		/// <summary>
		/// This unloads suite dll
		/// </summary>
		/// <param name="dllName"></param>
		public void UnloadSuiteDLL(string dllName)
		{
			this._scheduler.KernelMgr.UnloadHiveTest(dllName, true);
		}

		/// <summary>
		/// Returns the configuration entries read for the linked tree, and through overwriteConfigs
		/// the earlier values of the global variables it replaced. An empty file name returns an
		/// empty list and dictionary without reading anything; exceptions are traced and the
		/// entries gathered so far are returned.
		/// </summary>
		public ArrayList UpdateGlobalVbleForLinkedTree(string ConfigFileName, out Dictionary<string, string> overwriteConfigs)
		{
			ArrayList configs = new ArrayList();
			overwriteConfigs = new Dictionary<string, string>();
			if (ConfigFileName != "")
			{
				try
				{
					configs = this.GetTesterConfigurationForLinkedTree(ConfigFileName);
					if (configs != null && configs.Count > 0)
					{
						foreach (TesterConfigurationInfo configItem in configs)
						{
							// A variable not yet defined is always set. A defined one with
							// OverwriteWhenLinked false is changed only while a test runs, and its
							// old value is recorded first so it can be restored. For example, A=1
							// with a linked value of 2 records A→1 in overwriteConfigs and sets A
							// to 2. A defined variable with OverwriteWhenLinked true is left as
							// is.
							if (this._scheduler.Env.GlobalVariable.Contains(configItem.Name))
							{
								if (!configItem.OverwriteWhenLinked)
								{
									if (this._scheduler.GlobalStatus.TestRunning)
									{
										string value = null;
										this._scheduler.Env.GlobalVariable.GetGlobalVariable(configItem.Name, out value);
										// Only the first old value per name is kept, so a
										// duplicate entry in the list cannot overwrite the
										// recorded original.
										if (value != null && !overwriteConfigs.ContainsKey(configItem.Name))
										{
											overwriteConfigs.Add(configItem.Name, value);
										}
										this._scheduler.Registry.SetGlobalVariable(configItem.Name, configItem.Value);
									}
								}
							}
							else
							{
								this._scheduler.Registry.SetGlobalVariable(configItem.Name, configItem.Value);
							}
						}
					}
				}
				catch (Exception e)
				{
					TraceMessage.Write("RALNOZA.QTMApplication.WPFTestTreeWindowColl", "UpdateGlobalVbleForLinkedTree " + e.Message, TraceMessageType.Error);
				}
			}
			return configs;
		}

		/// <summary>
		/// Reads the TreeFileName global variable and passes it with the file name to
		/// ConvertToAbsolute, then returns an empty list; null is returned only if building that
		/// list throws.
		/// </summary>
		public ArrayList GetTesterConfigurationForLinkedTree(string ConfigFileName)
		{
			string strTreeName;
			this._scheduler.Env.GlobalVariable.GetGlobalVariable("TreeFileName", out strTreeName);
			PathUtils.ConvertToAbsolute(strTreeName, ConfigFileName);
			TraceMessage.Write(this.ToString(), "GetTesterConfigurationForLinkedTree");
			try
			{
				ArrayList configInfo = new ArrayList();
				return configInfo;
			}
			catch (Exception e)
			{
				TraceMessage.Write(this.ToString(), "GetTesterConfigurationForLinkedTree " + e.Message, TraceMessageType.Error);
			}
			return null;
		}
		#region Private Methods
		/// <summary>
		/// Each kernel starts in its own try block, so a failing kernel is reported on the console
		/// and the remaining kernels still start. Its flag in the static QTMData.Kernels is set
		/// only after its initialiser returns.
		/// </summary>
		private void InitializeKernels()
		{
			#region Hive Kernel
			try
			{
				this._scheduler.KernelMgr.InitializeHiveKernel(this._scheduler.TestMsgBroadCaster);
				QTMData.Kernels.HiveKernel = true;
			}
			catch (Exception e)
			{
				System.Console.WriteLine("Exception loading HiveKernel: " + System.Environment.NewLine + e);
			}
			#endregion Hive Kernel

			#region Script Kernel
			try
			{
				this._scheduler.KernelMgr.InitializeScriptKernel(this._scheduler.TestMsgBroadCaster);
				QTMData.Kernels.ScriptKernel = true;
			}
			catch (Exception e)
			{
				System.Console.WriteLine("Exception loading ScriptKernel: " + System.Environment.NewLine + e);
			}
			#endregion Script Kernel

			#region LabVIEW Kernel
			try
			{
				this._scheduler.KernelMgr.InitializeLabVIEWKernel(this._scheduler.TestMsgBroadCaster);
				QTMData.Kernels.LabViewKernel = true;
			}
			catch (Exception e)
			{
				System.Console.WriteLine("Exception loading LabVIEWKernel: " + System.Environment.NewLine + e);
			}
			#endregion LabVIEW Kernel

			#region DotNet Kernel
			try
			{
				this._scheduler.KernelMgr.InitializeDotNetKernel(this._scheduler.TestMsgBroadCaster);
				QTMData.Kernels.DotNetKernel = true;
			}
			catch (Exception e)
			{
				System.Console.WriteLine("Exception loading DotNetKernel: " + System.Environment.NewLine + e);
			}
			#endregion DotNet Kernel
		}

		/// <summary>
		/// Only switches features on; a false setting leaves the kernel as it already was. Needs
		/// WConfig to be set, which LoadWorkspaceConfig guarantees before calling.
		/// </summary>
		private void ConfigureHiveKernel()
		{
			if (GlobalStatus.AutomationMode)
				this._scheduler.KernelMgr.IsInAutomation(true);

			if (this._scheduler.QTMData.WConfig.EnableHiveTracing)
				this._scheduler.KernelMgr.SetTracingForHiveKernel(true);

			if (this._scheduler.QTMData.WConfig.EnableSUITEOutParam)
				this._scheduler.KernelMgr.EnableSUITEOutParams(true);
		}

		/// <summary>
		/// Connects every broadcaster callback to a handler in this class. Test messages arrive on
		/// two paths, broadcaster and inner scheduler, and both end in OnTestMessages.
		/// </summary>
		private void InitializeDelegates()
		{
			//! Initialize debug message handler.
			this._scheduler.TestMsgBroadCaster.SetMessageDelegate(new MessageDelegate(this.OnTestMessages));
			this._scheduler.TestMsgBroadCaster.SetTextOutDelegate(new TextOutDelegate(this.OnTextOut));
			this._scheduler.TestMsgBroadCaster.SetOnGenericMessageDelegate(new GenericMessageDelegate(this.OnGenericMsg));
			this._scheduler.TestMsgBroadCaster.SetOnGenericParamMessageDelegate(new GenericParamMessageDelegate(this.OnGenericParamMessage));
			this._scheduler.TestMsgBroadCaster.SetOnCustomMessageDelegate(new CustomMessageDelegate(this.OnCustomMsg));

			this._scheduler.TestMsgBroadCaster.SetOnTpl2WindowDelegate(new Tpl2WindowDelegate(this.OnTPL2WindowMsg));
			this._scheduler.TestMsgBroadCaster.SetOnHTMLWindowDelegate(new HTMLWindowDelegate(this.OnHTMLWindowMsg));

			//Hanlding Clearing and saving debug messages when triggered
			this._scheduler.TestMsgBroadCaster.SetClearDebugMessageDelegate(new ClearDebugMsgDelegate(this.OnClearDebugMsg));
			this._scheduler.TestMsgBroadCaster.SetSaveDebugMessageDelegate(new SaveDebugMsgDelegate(this.OnSaveDebugMsg));
			this._scheduler.TestMsgBroadCaster.SetClearAllDebugDelegate(new ClearAllDebugMsgDelegate(this.OnClearAllDebugMsg));
			this._scheduler.TestMsgBroadCaster.SetSaveAllDebugDelegate(new SaveAllDebugMsgDelegate(this.OnSaveAllDebugMsg));

			this._scheduler.SetMessageDelegate(new MessageDelegate(this.OnTestMessages));

			this._scheduler.Env.GlobalVariable.OnGlobalVariableChange += GlobalVariable_OnGlobalVariableChange;
		}

		/// <summary>
		/// Forwards global variable changes to COM subscribers; with no subscriber the change is
		/// dropped.
		/// </summary>
		private void GlobalVariable_OnGlobalVariableChange(object sender, GlobalVariableEventArgs e)
		{
			if (this.OnGlobalVariableChanged != null)
			{
				this.OnGlobalVariableChanged(e.GVName, e.GVValue);
			}
		}

		/// <summary>
		/// Passes parameter messages through unchanged, with the same defaults as the COM delegate,
		/// when anyone is subscribed.
		/// </summary>
		private void OnGenericParamMessage(string messageType, string id, string name = "", string value = "", string units = "", string lowerLimit = "", string upperLimit = "", byte pluginTypes = (byte)(QTPluginType.PluginType.Both), string pluginNames = "")
		{
			if (this.OnRealTimeParamMessage != null)
			{
				this.OnRealTimeParamMessage(messageType, id, name, value, units, lowerLimit, upperLimit, pluginTypes, pluginNames);
			}
		}

		private void OnGenericMsg(string messageType, GenericTestData data = null, byte pluginTypes = (byte)(QTPluginType.PluginType.Both), string pluginNames = "")
		{
			if (this.OnRealTimeMessage != null)
			{
				this.OnRealTimeMessage(messageType, data, pluginTypes, pluginNames);
			}
		}

		private void OnCustomMsg(object messageData, byte pluginTypes = (byte)(QTPluginType.PluginType.Both), string pluginNames = "")
		{
			if (this.OnRealTimeCustomMessage != null)
			{
				this.OnRealTimeCustomMessage(messageData, pluginTypes, pluginNames);
			}
		}

		/// <summary>
		/// The COM event gets only the window name and text, while the plugin manager also gets the
		/// command. The plugin manager is called whether or not the event has subscribers.
		/// </summary>
		private void OnHTMLWindowMsg(string windowName, HTMLCommand command, string TextStr)
		{
			if (this.OnHtmlMessage != null)
			{
				this.OnHtmlMessage(windowName, TextStr);
			}

			this.QSPRPluginMgr.HandleHTMLMsg(windowName, command, TextStr);
		}

		/// <summary>
		/// The Tpl2Info is turned into a TPLInfo only when the event has subscribers; the plugin
		/// manager always gets the original object.
		/// </summary>
		private void OnTPL2WindowMsg(string windowName, Tpl2Command command, Tpl2Info commandInfo)
		{
			if (this.OnTplMessage != null)
			{
				// A null filter list becomes an empty array, so subscribers never receive null.
				string[] filterList = new string[0];
				if (commandInfo.FilterList != null)
				{
					filterList = commandInfo.FilterList.ToArray();
				}
				string dateTimeString = "";
				// hh is the 12-hour clock and the format has no AM/PM marker, so 15:05:07.042
				// gives a time part of 03:05:07:042.
				dateTimeString = commandInfo.SystemTime.ToString("MM_dd_yyyy_hh:mm:ss:fff");
				this.OnTplMessage(windowName, (int)command, new TPLInfo(commandInfo.ContextName, commandInfo.ContextType, filterList, commandInfo.FilterValue, commandInfo.Message, commandInfo.SaveFileName, dateTimeString, commandInfo.TestName));
			}

			this.QSPRPluginMgr.HandleTPL2Msg(windowName, command, commandInfo);
		}

		private void OnClearAllDebugMsg()
		{
			this.QSPRPluginMgr.HandleClearAllDebugMsg();
		}

		private void OnSaveDebugMsg(string strWindowName, bool appendText)
		{
			this.QSPRPluginMgr.HandleSaveDebugMsg(strWindowName, appendText);
		}

		private void OnClearDebugMsg(string strWindowName)
		{
			this.QSPRPluginMgr.HandleClearDebugMsg(strWindowName);
		}

		private void OnSaveAllDebugMsg(bool appendText)
		{
			this.QSPRPluginMgr.HandleSaveAllDebugMsg(appendText);
		}

		/// <summary>
		/// Replaces the static feature configuration and exports it as a struct into
		/// GlobalInformation.RunTimeConfig for code that reads it from there.
		/// </summary>
		private void LoadFeatureConfig()
		{
			QTMData.FeatureConfigInfo = new FeatureConfig();
			GlobalInformation.RunTimeConfig = QTMData.FeatureConfigInfo.ExportToStruct();
		}

		/// <summary>
		/// TraceLevel is sent as its integer value because the COM delegate takes an int.
		/// </summary>
		private void OnTextOut(string strWin, string strText, TraceLevel traceLevel, bool NoEndOfLine)
		{
			if (this.OnDebugMessage != null)
			{
				this.OnDebugMessage(strWin, strText, (int)traceLevel, NoEndOfLine);
			}
		}
		#endregion Private Methods

		private void OnTestMessages(TestMsgType msgType, TestMessage message)
		{
			this.HandleMessages(msgType, message);
		}

		/// <summary>
		/// Copies the fields of a TestMessage into a new MsgData stamped with the current time.
		/// TestFullPath is taken from Message, and both TestName and RealName from RealName. Each
		/// message is copied twice, once in HandleMessages and once in HandleTestMessages, so the
		/// two copies are separate objects with slightly different times.
		/// </summary>
		private MsgData GetMsgDataFromTestMsg(TestMessage testMsg)
		{
			MsgData newMsg = new MsgData();

			newMsg.ParamResult = testMsg.Object;
			newMsg.TestFullPath = testMsg.Message;
			newMsg.Result = testMsg.Result;
			newMsg.time = DateTime.Now;
			newMsg.TestIndex = testMsg.TestIndex;
			newMsg.NodeRID = testMsg.NodeRID;
			newMsg.UnitIndex = testMsg.UnitIndex;
			newMsg.SerialNumber = testMsg.SerialNumber;
			newMsg.ErrorCode = testMsg.ErrorCode;
			newMsg.IsLinkedRoot = testMsg.IsLinkedRoot;
			newMsg.TestName = testMsg.RealName;
			newMsg.TestCaseInfo.TestCaseID = testMsg.TestCaseID;
			newMsg.TestCaseInfo.DisplayId = testMsg.DisplayID;
			newMsg.TestCaseInfo.TestCaseRefID = testMsg.TestCaseRefID;
			newMsg.TestCaseInfo.TestCaseName = testMsg.TestCaseName;
			newMsg.BlockedCRNumber = testMsg.BlockedCRNumber;
			newMsg.DoNotSendToPlugins = testMsg.DoNotSendToPlugins;
			newMsg.TestPathInTree = testMsg.TestPathInTree;
			newMsg.ResultDetails = testMsg.ResultDetails;
			newMsg.TestCaseInfo.IsApprovedTestPlan = testMsg.IsApprovedTestPlan;
			newMsg.TestCaseInfo.TestPlanVersion = testMsg.TestPlanVersion;
			newMsg.RealName = testMsg.RealName;
			newMsg.ContainerInfo = testMsg.ContainerInfo;
			newMsg.TestStartTime = testMsg.TestStartTime;
			newMsg.TestStopTime = testMsg.TestStopTime;
			newMsg.LimitsEnforced = testMsg.LimitsEnforced;
			newMsg.CurrentLoopIteration = testMsg.CurrentLoopIteration;
			newMsg.MaxLoopIteration = testMsg.MaxLoopIteration;

			return newMsg;
		}

		#region Test message for SimPlugin
		/// <summary>
		/// Lets HandleMessages skip building SimPlugin messages when neither event has a
		/// subscriber.
		/// </summary>
		private bool TestMessageHasListeners()
		{
			return (this.OnTestMessage != null) || (this.OnTestMsg != null);
		}

		/// <summary>
		/// The same message object goes to both events, with the type as an int; OnTestMsg gets it
		/// through its ITestMessage interface.
		/// </summary>
		private void SendTestMessage(TestMsgTypes messageType, QSPRTestMessage message)
		{
			if (this.OnTestMessage != null)
			{
				this.OnTestMessage((int)messageType, message);
			}

			if (this.OnTestMsg != null)
			{
				this.OnTestMsg((int)messageType, message);
			}
		}
		#endregion Test message for SimPlugin

		/// <summary>
		/// The scenario handler, registry and QTM info see every message before the type-specific
		/// SimPlugin events are raised. HandleTestMessages then queues and dispatches the message,
		/// and it always runs last.
		/// </summary>
		private void HandleMessages(TestMsgType msgType, TestMessage message)
		{
			DateTime oTestStartedTime = DateTime.Now;
			MsgData newMsg = this.GetMsgDataFromTestMsg(message);
			this.scenarioHandler.ProcessMessage(msgType, message, this._scheduler.RootFolder);
			this.theRegistry.OnTestMessage(msgType, message.Message, message.Result);
			this._scheduler.Env.QTMInfo.OnMsgFromQTM(msgType, newMsg);
			switch (msgType)
			{
				case TestMsgType.TEST_EXCEPTION_MSG:
					// Abort is kept over Fail, so an exception after an abort leaves the overall
					// result as Abort.
					if (this.GlobalStatus.GlobalTestResult != TestResult.Abort)
					{
						this.GlobalStatus.GlobalTestResult = TestResult.Fail;
					}
					break;
				case TestMsgType.TEST_PHONE_STARTED:
					oTestStartedTime = DateTime.Now;
					#region OnUnitStart
					if (this.TestMessageHasListeners())
					{
						QSPRTestMessage simPluginMessage = new QSPRTestMessage();
						simPluginMessage.MessageItems.Add("SN", message.Message);
						// For unit start the message object is expected to be a PhoneStart; its
						// count is sent as TestCount.
						PhoneStart ph = (PhoneStart)(message.Object);
						simPluginMessage.MessageItems.Add("NodeRID", message.NodeRID.ToString());
						simPluginMessage.MessageItems.Add("TestCount", ph.count.ToString());
						simPluginMessage.MessageItems.Add("TestIndex", message.TestIndex);

						this.SendTestMessage(TestMsgTypes.ON_UNIT_START, simPluginMessage);
					}
					#endregion OnUnitStart
					break;
				case TestMsgType.TEST_PHONE_ENDED:
					TimeSpan duration = DateTime.Now - oTestStartedTime;
					this.totalTime = duration;

					#region OnUnitEnd
					if (this.TestMessageHasListeners())
					{
						QSPRTestMessage simPluginMessage = new QSPRTestMessage();
						simPluginMessage.MessageItems.Add("SN", message.SerialNumber);
						simPluginMessage.MessageItems.Add("ErrorCode", message.ErrorCode);
						simPluginMessage.MessageItems.Add("TestResult", message.Result.ToString());
						simPluginMessage.MessageItems.Add("TestIndex", message.TestIndex);
						simPluginMessage.MessageItems.Add("NodeRID", message.NodeRID.ToString());

						this.SendTestMessage(TestMsgTypes.ON_UNIT_END, simPluginMessage);
					}
					#endregion OnUnitEnd
					break;
				case TestMsgType.TEST_MSG_STARTED:
					#region onTestStart
					if (this.TestMessageHasListeners())
					{
						QSPRTestMessage simPluginMessage = new QSPRTestMessage();
						simPluginMessage.MessageItems.Add("SN", message.SerialNumber);
						simPluginMessage.MessageItems.Add("TestName", message.Message);
						simPluginMessage.MessageItems.Add("TestIndex", message.TestIndex);
						simPluginMessage.MessageItems.Add("TestFullPath", message.TestPathInTree);
						// For test start the message object holds the start time, and its ToString
						// is sent as StartTime.
						simPluginMessage.MessageItems.Add("StartTime", message.Object.ToString());
						simPluginMessage.MessageItems.Add("Status", "Started");
						simPluginMessage.MessageItems.Add("NodeRID", message.NodeRID.ToString());
						simPluginMessage.MessageItems.Add("LoopDetails", this.GlobalStatus.LoopDetails);
						this.SendTestMessage(TestMsgTypes.ON_TEST_START, simPluginMessage);
					}
					#endregion onTestStart
					break;
				case TestMsgType.TEST_MSG_FOLDER_START:

					#region onFolderStart
					if (this.TestMessageHasListeners())
					{
						QSPRTestMessage simPluginMessage = new QSPRTestMessage();
						simPluginMessage.MessageItems.Add("TestName", message.Message);
						simPluginMessage.MessageItems.Add("Status", "Started");
						this.SendTestMessage(TestMsgTypes.ON_FOLDER_START, simPluginMessage);
					}
					#endregion onFolderStart
					break;
				case TestMsgType.TEST_MSG_ENDED:
					#region onTestEnd
					if (this.TestMessageHasListeners())
					{
						QSPRTestMessage simPluginMessage = new QSPRTestMessage();
						simPluginMessage.MessageItems.Add("SN", message.SerialNumber);
						simPluginMessage.MessageItems.Add("TestName", message.Message);
						simPluginMessage.MessageItems.Add("TestIndex", message.TestIndex);
						simPluginMessage.MessageItems.Add("TestFullPath", message.TestPathInTree);
						simPluginMessage.MessageItems.Add("RealName", message.RealName);
						simPluginMessage.MessageItems.Add("TestResult", message.Result.ToString());
						simPluginMessage.MessageItems.Add("Status", message.Result.ToString());
						simPluginMessage.MessageItems.Add("Duration", message.Duration.ToString());
						simPluginMessage.MessageItems.Add("LoopDetails", this.GlobalStatus.LoopDetails);

						// Container name and version are added only when not null, so subscribers
						// must handle their absence.
						if (message.ContainerInfo.FileName != null)
						{
							simPluginMessage.MessageItems.Add("TestContainerName", message.ContainerInfo.FileName);
						}

						if (message.ContainerInfo.Version != null)
						{
							simPluginMessage.MessageItems.Add("TestContainerVersion", message.ContainerInfo.Version);
						}
						simPluginMessage.MessageItems.Add("NodeRID", message.NodeRID.ToString());
						simPluginMessage.MessageItems.Add("ErrorCode", message.ErrorCode);

						// LimitsEnforced is sent only when true; a missing key means false.
						if (message.LimitsEnforced == true)
						{
							simPluginMessage.MessageItems.Add("LimitsEnforced", message.LimitsEnforced.ToString());
						}

						// For test end the message object is expected to be an ArrayList of
						// ParamValue. Each parameter becomes an OutputParam_<name> item.
						ArrayList outputParams = (ArrayList)message.Object;
						foreach (ParamValue res in outputParams)
						{
							string outputParamKeyName = "OutputParam_" + res.ParamName;
							// A single value is sent as its text, with null as an empty string.
							// Several values are joined with _,_ and the trailing separator is
							// cut: values 1, null, 3 build 1_,__,_3_,_ and end as 1_,__,_3. An
							// empty value list gives an empty string.
							if (res.Value.Count == 1)
							{
								if (res.Value[0] != null)
								{
									simPluginMessage.MessageItems.Add(outputParamKeyName, res.Value[0].ToString());
								}
								else
								{
									simPluginMessage.MessageItems.Add(outputParamKeyName, "");
								}
							}
							else
							{
								string result = "";
								foreach (object o in res.Value)
								{
									if (o != null)
									{
										result += o.ToString() + "_,_";
									}
									else
									{
										result += "_,_";
									}
								}

								if (result.EndsWith("_,_"))
								{
									result = result.Remove(result.Length - "_,_".Length);
								}
								simPluginMessage.MessageItems.Add(outputParamKeyName, result);
							}
						}
						this.SendTestMessage(TestMsgTypes.ON_TEST_RESULT, simPluginMessage);
					}
					#endregion onTestEnd
					break;
				case TestMsgType.TEST_MSG_FOLDER_END:
					#region onFolderEnd
					if (this.TestMessageHasListeners())
					{
						QSPRTestMessage simPluginMessage = new QSPRTestMessage();
						simPluginMessage.MessageItems.Add("TestName", message.Message);
						simPluginMessage.MessageItems.Add("Status", message.Result.ToString());
						this.SendTestMessage(TestMsgTypes.ON_FOLDER_END, simPluginMessage);
					}
					#endregion onFolderEnd
					break;
				case TestMsgType.TEST_GENERATE_REPORT_MSG:
					break;
				case TestMsgType.TEST_REPORT_WRITTEN:
					break;
			}
			// Set on every message before dispatch.
			this.GlobalStatus.ProcessTestResultsPlugIns = true;
			this.HandleTestMessages(msgType, message);
		}

		/// <summary>
		/// Returns a filtered copy and leaves the given queue untouched; the caller clears the
		/// original after sending.
		/// </summary>
		private ArrayList GetMessagesForPlugins(ArrayList messageQueue)
		{
			ArrayList msgQueue = new ArrayList();
			foreach (MsgData msg in messageQueue)
			{
				if (msg.DoNotSendToPlugins)
				{
					continue; //dont add the message
				}
				msgQueue.Add(msg);
			}
			return msgQueue;
		}

		/// <summary>
		/// Every message is first turned into a MsgData that records its type. The switch then
		/// queues it or not and sets two flags. sendMessageQueueToPlugins sends the filtered queue
		/// to all plugin types and empties it; sendAllMessageToPlugins alone sends a copy to
		/// test-tree plugins and keeps the queue. Types with neither flag only wait in the queue
		/// for a later flush.
		/// </summary>
		private void HandleTestMessages(TestMsgType msgType, TestMessage testMsg)
		{
			try
			{
				this.messageMutex.WaitOne();
				TraceMessage.Write(this.ToString(), "HandleTestMessage " + msgType.ToString());
				bool sendMessageQueueToPlugins = false;
				bool sendAllMessageToPlugins = false;

				MsgData msg = this.GetMsgDataFromTestMsg(testMsg);
				msg.msgType = msgType;

				switch (msgType)
				{
					// Drops everything pending and keeps only this message, which goes out with
					// the next flush.
					case TestMsgType.TEST_MSG_CLEAR_MSG_QUEUE:
						{
							this.messageQueue.Clear();
							this.messageQueue.Add(msg);
						}
						break;
					case TestMsgType.TEST_MSG_RETRY_STARTED:
						{
							sendAllMessageToPlugins = true;

							// When a retry starts while messages are already on hold (a retry
							// inside a retry), the pending queue is copied onto the stack.
							// Otherwise it is flushed now, so results from before the retry go out
							// before the hold begins.
							if (this.GlobalStatus.TestMsgHold)
							{
								this.retryMsgStack.Push((ArrayList)this.messageQueue.Clone());
							}
							else
							{
								sendMessageQueueToPlugins = true;
							}

							this.GlobalStatus.TestMsgHold = true;
						}
						break;
					case TestMsgType.TEST_MSG_IN_RETRY:
						{
							// Throws away the messages of the attempt that is being retried.
							this.messageQueue.Clear();
						}
						break;
					case TestMsgType.TEST_MSG_EXIT_RETRY:
						{
							if (this.retryMsgStack.Count > 0)
							{
								// Puts the queue saved when this retry level started back ahead of
								// the newer messages.
								this.messageQueue.InsertRange(0, this.retryMsgStack.Pop());
							}
						}
						break;
					case TestMsgType.TEST_MSG_RETRY_COMPLETE:
						{
							// Ends the hold and flushes everything collected during the retry. The
							// saved queue is put back at the front below, before the flush after
							// the switch.
							sendMessageQueueToPlugins = true;
							sendAllMessageToPlugins = true;
							this.GlobalStatus.TestMsgHold = false;
							//Calculate testresult for retried test
							if (this.GlobalStatus.GlobalTestResult != TestResult.Pass)
							{
								for (int i = this.messageQueue.Count - 1; i >= 0; i--)
								{
									MsgData testMessage = (MsgData)this.messageQueue[i];
									if (testMessage.msgType == TestMsgType.TEST_MSG_ENDED && testMessage.Result != TestResult.Skip)
									{
										this.GlobalStatus.GlobalTestResult = testMessage.Result;
										break;
									}
								}
							}

							if (this.retryMsgStack.Count > 0)
							{
								this.messageQueue.InsertRange(0, this.retryMsgStack.Pop());
							}
						}
						break;
					case TestMsgType.TEST_MSG_STARTED:
					case TestMsgType.TEST_MSG_ENDED:
					case TestMsgType.TEST_PHONE_STARTED:
					case TestMsgType.TEST_PHONE_ENDED:
					case TestMsgType.TEST_MSG_REFRESH_START:
					case TestMsgType.TEST_START_FOLDER_REVIEW:
					case TestMsgType.TEST_END_FOLDER_REVIEW:
					case TestMsgType.TEST_SCRIPT_USER_MESSAGE:
					case TestMsgType.TEST_SCRIPT_MESSAGE:
					case TestMsgType.TEST_MSG_LOOP_ITERATION:
						{
							// Started and ended test messages are flushed only when nothing is on
							// hold, so during a retry they build up until it completes. The other
							// types in this group flush the queue even during a hold.
							msg.LoopDetails = this.GlobalStatus.LoopDetails;
							msg.TesterConfiguration = this._scheduler.GetTesterConfig();

							this.messageQueue.Add(msg);

							sendAllMessageToPlugins = true;
							if (msgType == TestMsgType.TEST_MSG_STARTED || msgType == TestMsgType.TEST_MSG_ENDED)
							{
								if (!this.GlobalStatus.TestMsgHold)
								{
									sendMessageQueueToPlugins = true;
								}
							}
							else
							{
								sendMessageQueueToPlugins = true;
							}
						}
						break;
					case TestMsgType.TEST_FOLDER_START:
					case TestMsgType.TEST_FOLDER_END:
						{
							msg.TesterConfiguration = this._scheduler.GetTesterConfig();
							// Adds the linked loop to the loop details: LoopDetails A__1 with
							// linked loop L and value 2 gives A__1_._L__2, and empty LoopDetails
							// gives L__2.
							if (!string.IsNullOrEmpty(this._scheduler.LinkedLoopName) || !string.IsNullOrEmpty(this._scheduler.LinkedLoopValue))
							{
								if (string.IsNullOrEmpty(this.GlobalStatus.LoopDetails))
									msg.LoopDetails = this._scheduler.LinkedLoopName + "__" + this._scheduler.LinkedLoopValue;
								else
									msg.LoopDetails = this.GlobalStatus.LoopDetails + "_._" + this._scheduler.LinkedLoopName + "__" + this._scheduler.LinkedLoopValue;
							}
							else
								msg.LoopDetails = this.GlobalStatus.LoopDetails;
							this.messageQueue.Add(msg);

							sendAllMessageToPlugins = true;

							if (!this.GlobalStatus.TestMsgHold)
							{
								sendMessageQueueToPlugins = true;
							}
						}
						break;
					case TestMsgType.TEST_START_LINKED_TEST:
					case TestMsgType.TEST_END_LINKED_TEST:
						{
							string strTestCaseExecutionMode = null;
							// Uses the static QTMGlobalVariable, not the scheduler's environment.
							// Only in SkipAllManual mode (case ignored) is the message's
							// ParamResult read as loop values and stored as LOOPDETAILS_<loop
							// name>.
							if (GlobalVariableManager.QTMGlobalVariable.GetGlobalVariable("TestCaseExecutionMode", out strTestCaseExecutionMode))
							{
								if (String.Compare(strTestCaseExecutionMode, "SkipAllManual", true) == 0)
								{
									structLoopValues sCondValues = (structLoopValues)msg.ParamResult;
									GlobalVariableManager.QTMGlobalVariable.SetGlobalVariable("LOOPDETAILS_" + sCondValues.sLoopName, sCondValues.sLoopValue);
									msg.LoopDetails = this.GlobalStatus.LoopDetails;
								}
							}

							// Linked test messages are queued and sent only to test-tree plugins;
							// the queue itself is not flushed.
							this.messageQueue.Add(msg);

							sendAllMessageToPlugins = true;
							break;
						}
					// Snapshots set the LOOPDETAILS global variables and are queued without
					// sending anything; they reach plugins with the next flush.
					case TestMsgType.TEST_CONDITIONAL_SNAPSHOT:
						{
							structLoopValues loopValues = (structLoopValues)msg.ParamResult;
							this._scheduler.Env.GlobalVariable.SetGlobalVariable("LOOPDETAILS_" + loopValues.sLoopName, loopValues.sLoopValue);
							this._scheduler.Env.GlobalVariable.SetGlobalVariable("LOOPDETAILS", this.GlobalStatus.LoopDetails);

							msg.LoopDetails = this.GlobalStatus.LoopDetails;
							this.messageQueue.Add(msg);
						}
						break;
					case TestMsgType.TEST_LOOPSTART_SNAPSHOT:
						{
							this._scheduler.Env.GlobalVariable.SetGlobalVariable("LOOPDETAILS", this.GlobalStatus.LoopDetails);
							msg.LoopDetails = this.GlobalStatus.LoopDetails;
							this.messageQueue.Add(msg);
						}
						break;
					case TestMsgType.TEST_MSG_PLUGIN_MESSAGE:
						{
							//Purposely non-filtered Send all messages to Test Tree Plugins
							sendAllMessageToPlugins = true;
							//Send current messagequeue without any filtering to Test Plugins
							sendMessageQueueToPlugins = true;
							this.messageQueue.Add(msg);
							break;
						}

					case TestMsgType.TEST_MSG_DATALOGGING_GENERIC:
						//Purposely non-filtered Send all messages to Test Tree Plugins
						sendAllMessageToPlugins = true;
						//Send current messagequeue without any filtering to Test Plugins
						//Also send data logging messages without any filtering to Test Plugins
						sendMessageQueueToPlugins = true;
						this.messageQueue.Add(msg);
						break;
					case TestMsgType.TEST_MSG_DATALOGGING_HANDSHAKE:
						sendAllMessageToPlugins = true;
						sendMessageQueueToPlugins = true;
						this.messageQueue.Add(msg);
						break;
					case TestMsgType.TEST_MSG_DATALOGGING_SHAREDMEM_WRITE:
					case TestMsgType.TEST_MSG_DATALOGGING_SHAREDMEM_READ:
						sendAllMessageToPlugins = true;
						sendMessageQueueToPlugins = true;
						this.messageQueue.Add(msg);
						break;
					// Report messages are not queued; test-tree plugins get a copy of the current
					// queue.
					case TestMsgType.TEST_GENERATE_REPORT_MSG:
					case TestMsgType.TEST_REPORT_WRITTEN:
						sendMessageQueueToPlugins = false;
						sendAllMessageToPlugins = true;
						break;
					// Neither queued nor sent, so this message reaches no plugin.
					case TestMsgType.TEST_DISPLAY_CALIB_STARTED:
						break;
					default:
						{
							//Do -NOT- send messages to plugins, just queue them up.
							this.messageQueue.Add(msg);
						}
						break;
				}
				try
				{
					// A message marked DoNotSendToPlugins cannot trigger a full flush. When
					// sendAllMessageToPlugins is also set it falls to the test-tree branch, where
					// the unfiltered copy still contains it.
					if (sendMessageQueueToPlugins && !msg.DoNotSendToPlugins)
					{
						this.GlobalStatus.ProcessTestResultsPlugIns = true;
						QSPRPluginMgr.OnMsg(GetMessagesForPlugins(messageQueue), (byte)(QTPluginType.PluginType.Both), msg);
						messageQueue.Clear();
						TraceMessage.Write(this.ToString(), "HandleTestMessage Processing- Done ");
					}
					else if (sendAllMessageToPlugins)
					{
						// send only messages to test tree plugins
						QSPRPluginMgr.OnMsg((ArrayList)messageQueue.Clone(), (byte)(QTPluginType.PluginType.TestTree), msg);
						TraceMessage.Write(this.ToString(), "HandleTestMessage Processing for test trees only - Done ");
					}
				}
				catch (Exception e)
				{
					TraceMessage.Write(this.ToString(), "HandleTestMessage Processing" + e.Message, TraceMessageType.Error);
				}
			}
			catch (Exception e)
			{
				TraceMessage.Write(this.ToString(), "HandleTestMessage Outermost " + msgType.ToString() + " " + e, TraceMessageType.Error);
			}
			finally
			{
				// Releases the mutex on every path; it must run on the thread that called WaitOne,
				// since a Mutex belongs to its owning thread.
				this.messageMutex.ReleaseMutex();
			}
		}
	}
}
