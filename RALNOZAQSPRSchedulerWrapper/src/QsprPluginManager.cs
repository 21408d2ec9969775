/*
 * Routes scheduler messages to two groups of loaded plugins, test-result and debug-window, chosen
 * per message by bit flags in pluginTypes. Plugins come from a MEF loader over a directory, and
 * each loaded or added plugin gets its own PluginMessenger. Batched message lists go through that
 * messenger, so each plugin handles its lists in order on its own worker, while the real-time
 * event handlers and the debug-window command handlers call plugins directly on the caller's
 * thread. Unless the configured option is "Auto Update", batches are held per group and released
 * together when one ends a test or group.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using RALNOZA.QsprSchedulerClient;
using RALNOZA.QsprTestObjects;
using RALNOZA.QsprShared.LoadBalanceData;
using RALNOZA.QsprShared.GlobalData;
using RALNOZA.QsprShared.Config;
using RALNOZA.QTMInterface;

namespace RALNOZA.QSPRSchedulerWrapper
{
    public class QsprPluginManager
    {
        private MefPluginLoader pluginLoader;
        /// <summary>
        /// Null until LoadDebugPlugins runs; the dispatch paths check for null and skip the group,
        /// while AddDebugPlugin and the Handle methods depend on it being set.
        /// </summary>
        private List<DebugWindowPlugIn> debugPlugins;
        /// <summary>
        /// Null until LoadTestResultPlugins runs; AddTestResultPlugin and
        /// LoadPluginSettingsFromTree read it without a null check.
        /// </summary>
        private List<TestResultPlugin> testResultPlugins;
        private Scheduler scheduler;
        /// <summary>
        /// Has no storage of its own: reads and writes go straight through to the scheduler's
        /// GlobalStatus, so the scheduler must be assigned first.
        /// </summary>
        private QsprShared.GlobalData.GlobalStatus globalStatus
        {
            get
            {
                return scheduler.GlobalStatus;
            }
            set
            {
                scheduler.GlobalStatus = value;
            }
        }
        /// <summary>
        /// Holds test-result batches, each an ArrayList of MsgData, between calls to
        /// OnTestResultMsg when not in "Auto Update" mode; it is emptied whenever a batch that ends
        /// a test or group arrives.
        /// </summary>
        Queue mQueue = new Queue();
        // Held apart from mQueue, so a batch sent to both types is held once for each.
        Queue mDebugQueue = new Queue();
        /// <summary>
        /// One messenger per plugin instance, keyed by the default equality of BasePlugin;
        /// Dictionary.Add throws on a second entry for the same key, so a plugin can be registered
        /// only once.
        /// </summary>
        private Dictionary<BasePlugin, PluginMessenger> messengersByPlugin = new Dictionary<BasePlugin, PluginMessenger>();

        public QsprPluginManager(QSPRScheduler qsprScheduler, string pluginDirectory)
        {
            // Takes the inner scheduler from the wrapper, while the event subscriptions below stay
            // on the wrapper itself.
            scheduler = qsprScheduler._scheduler;

            pluginLoader = new MefPluginLoader();
            // If the directory does not exist the loader keeps its empty container, so later Load
            // calls return empty lists.
            pluginLoader.Load(pluginDirectory);

            //subscribe to event handlers
            qsprScheduler.OnRealTimeParamMessage += scheduler_OnRealTimeParamMessage;
            qsprScheduler.OnRealTimeMessage += scheduler_OnRealTimeMessage;
            qsprScheduler.OnRealTimeCustomMessage += scheduler_OnRealTimeCustomMessage;
        }

        #region Generic Message Handling
        /// <summary>
        /// Runs on whatever thread raises the event and calls each plugin synchronously, not
        /// through its messenger; an exception from a plugin is not caught here and stops delivery
        /// to the plugins after it.
        /// </summary>
        void scheduler_OnRealTimeParamMessage(string messageType, string id, string name = "", string value = "", string units = "", string lowerLimit = "", string upperLimit = "", byte pluginTypes = (byte)PluginType.All, string pluginNames = "")
        {
            // Both flags are checked independently, so a message flagged for both types (such as
            // PluginType.All) reaches the loaded test-result plugins and then the loaded debug
            // plugins.
            if ((pluginTypes & (byte)PluginType.TestResult) == (byte)PluginType.TestResult  && testResultPlugins != null)
            {
                foreach (TestResultPlugin plugin in testResultPlugins)
                {
                    plugin.OnGenericParamMessage(messageType, id, name, value, units, lowerLimit, upperLimit);
                }
            }
            if ((pluginTypes & (byte)PluginType.DebugWindow) == (byte)PluginType.DebugWindow && debugPlugins != null)
            {
                foreach (DebugWindowPlugIn plugin in debugPlugins)
                {
                    plugin.OnGenericParamMessage(messageType, id, name, value, units, lowerLimit, upperLimit);
                }

            }   
        }

        /// <summary>
        /// Uses the same flag test as the param handler: with both bits set, the test-result
        /// plugins get the message first, then the debug plugins; data defaults to null and is
        /// passed on unchanged.
        /// </summary>
        void scheduler_OnRealTimeMessage(string messageType, GenericTestData data = null, byte pluginTypes = (byte)PluginType.All, string pluginNames = "")
        {
            if ((pluginTypes & (byte)PluginType.TestResult) == (byte)PluginType.TestResult && testResultPlugins != null)
            {
                foreach (TestResultPlugin plugin in testResultPlugins)
                {
                    plugin.OnGenericMessage(messageType, data);
                }
            }
            if ((pluginTypes & (byte)PluginType.DebugWindow) == (byte)PluginType.DebugWindow && debugPlugins != null)
            {
                foreach (DebugWindowPlugIn plugin in debugPlugins)
                {
                    plugin.OnGenericMessage(messageType, data);
                }

            }
        }

        /// <summary>
        /// Passes the same messageData object to every selected plugin, so all of them share one
        /// instance.
        /// </summary>
        void scheduler_OnRealTimeCustomMessage(object messageData, byte pluginTypes = (byte)PluginType.All, string pluginNames = "")
        {
            if ((pluginTypes & (byte)PluginType.TestResult) == (byte)PluginType.TestResult && testResultPlugins != null)
            {
                foreach (TestResultPlugin plugin in testResultPlugins)
                {
                    plugin.OnCustomMessage(messageData);
                }
            }
            if ((pluginTypes & (byte)PluginType.DebugWindow) == (byte)PluginType.DebugWindow && debugPlugins != null)
            {
                foreach (DebugWindowPlugIn plugin in debugPlugins)
                {
                    plugin.OnCustomMessage(messageData);
                }

            }
        }
        #endregion

        /// <summary>
        /// The indexer throws KeyNotFoundException for a plugin that was never loaded or added.
        /// SendMsg only queues the work and returns, so the plugin's OnMsg runs later on its
        /// messenger's worker.
        /// </summary>
        private void SendMessageToPlugin(ArrayList messages, BasePlugin plugin)
        {
            messengersByPlugin[plugin].SendMsg(messages);
        }

        /// <summary>
        /// Works in two passes. First every test-result plugin gets a fresh, empty ConfigInfo named
        /// after its Name, so plugins absent from the config end up with empty settings. Then each
        /// config entry goes to the first plugin whose Caption matches. The plugins must already be
        /// loaded.
        /// </summary>
        internal void LoadPluginSettingsFromTree(PluginConfig pluginConfig)
        {
            var _pluginConfigTestResi = new ArrayList();
            _pluginConfigTestResi = pluginConfig.TestResultsConfig;

            foreach (TestResultPlugin tmpPlugIn in testResultPlugins)
            {
                ConfigInfo tConfig = new ConfigInfo();
                tConfig.PlugInConfigNames = new ArrayList();
                tConfig.PlugInConfigValues = new ArrayList();
                tConfig.PlugInName = tmpPlugIn.Name;
                tmpPlugIn.PlugInConfigInfo = tConfig;
            }
            foreach (ConfigInfo tempConfig in _pluginConfigTestResi)
            {
                string PlugInName = tempConfig.PlugInName;
                // One configured name is replaced with another before matching, so entries stored
                // under the first name reach the plugin whose caption is the second.
                if (PlugInName == "UltraResults") PlugInName = "QSPRTestResults";

                // Entries that match no caption are dropped. If two entries match the same plugin,
                // the later one wins because it overwrites the earlier assignment.
                TestResultPlugin targetPlugIn =
                    testResultPlugins.Where<TestResultPlugin>(x => x.Caption == PlugInName).FirstOrDefault();
                if (targetPlugIn != null)
                    targetPlugIn.PlugInConfigInfo = tempConfig;
            }
        }

        /// <summary>
        /// Debug plugins are served before test-result plugins here, the reverse of the order in
        /// the real-time handlers.
        /// </summary>
        public void OnMsg(System.Collections.ArrayList messageQueue, byte pluginTypes, MsgData lastMessage)
        {
            if ((pluginTypes & (byte)PluginType.DebugWindow) == (byte)PluginType.DebugWindow)
            {
                OnDebugMsg(messageQueue, lastMessage);
            }

            if ((pluginTypes & (byte)PluginType.TestResult) == (byte)PluginType.TestResult)
            {
                OnTestResultMsg(messageQueue, lastMessage);
            }
        }

        public void OnTestResultMsg(System.Collections.ArrayList messageQueue, MsgData lastMessage)
        {
            try
            {
                ArrayList pluginMessages, queueMsg, pluginMessageCopy, pluginMessageCopy2;
                //QTM will collect queues of messages as well as last message,
                //putting in the queue is to have enough messages for logical
                //user interface
                if (scheduler.QTMData.WConfig.TestResultMessageProcessingOption != "Auto Update")
                {
                    // Any option other than exactly "Auto Update" selects hold-and-release mode.
                    // The batch is queued before the end check, so it is part of the release it
                    // triggers.
                    mQueue.Enqueue(messageQueue);
                    // Example: batches A, B and C arrive, and only C's last message is EndTest. A
                    // and B are only enqueued; on C the loop drains all three in order, keeps the
                    // messages not marked DoNotSendToPlugins and sends the merged list. If every
                    // message is marked, the queue is still emptied but nothing is sent.
                    if (lastMessage.msgType == TestMsgType.EndTest ||
                      lastMessage.msgType == TestMsgType.EndGroup)
                    {
                        pluginMessages = new ArrayList();
                        //the queue can contain more than one end test/group
                        while (mQueue.Count > 0)
                        {
                            queueMsg = (ArrayList)mQueue.Dequeue();
                            foreach (MsgData pluginMessage in queueMsg)
                            {
                                if (!pluginMessage.DoNotSendToPlugins)
                                    pluginMessages.Add(pluginMessage);
                            }
                        }
                        // What goes out is a copy of the collected pluginMessages from all held
                        // batches.
                        if (pluginMessages.Count > 0)
                        {
                            if (testResultPlugins != null)
                            {
                                foreach (TestResultPlugin _plugin in testResultPlugins)
                                {
                                    // The type is matched by the runtime type's full name as a
                                    // string. The global variable is set before that plugin's
                                    // messages are queued, so it is already in place when the
                                    // plugin's worker runs.
                                    if (_plugin.GetType().ToString() == "XmlForDB.XmlForDB")
                                    {
                                        scheduler.Env.GlobalVariable.SetGlobalVariableObject("XML4DB_WRITING", "TRUE");
                                    }

                                    // Each plugin gets its own shallow copy: the list is separate,
                                    // so one plugin changing it cannot affect another plugin or
                                    // this loop, but the MsgData items inside are shared.
                                    pluginMessageCopy = (ArrayList)pluginMessages.Clone();
                                    SendMessageToPlugin(pluginMessageCopy, _plugin);
                                }
                            }
                        }
                    } //endif endtest
                }
                else
                {
                    //Operate on the messageQueue
                    if (testResultPlugins != null)
                    {
                        foreach (TestResultPlugin _plugin in testResultPlugins)
                        {
                            if (_plugin.GetType().ToString() == "XmlForDB.XmlForDB")
                            {
                                scheduler.Env.GlobalVariable.SetGlobalVariableObject("XML4DB_WRITING", "TRUE");
                            }

                            // In auto mode the incoming batch goes out at once, with no
                            // DoNotSendToPlugins filtering and no holding, one shallow copy per
                            // plugin.
                            pluginMessageCopy2 = (ArrayList)messageQueue.Clone();
                            SendMessageToPlugin(pluginMessageCopy2, _plugin);
                        }
                    }
                }
                // Cleared once dispatch is queued, even if plugins are still running. If anything
                // above throws, the empty catch skips this line and the flag keeps its previous
                // value.
                globalStatus.ProcessTestResultsPlugIns = false;
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Replaces the list rather than appending to it. Messengers of previously loaded plugins
        /// stay in the dictionary, and an instance that is already registered makes Add throw.
        /// </summary>
        public List<TestResultPlugin> LoadTestResultPlugins(List<string> pluginNamesToLoad = null)
        {
            testResultPlugins = pluginLoader.GetExportedValues<TestResultPlugin>(pluginNamesToLoad).ToList();

            foreach (var plugin in testResultPlugins)
            {
                messengersByPlugin.Add(plugin, new PluginMessenger(plugin));
            }
            return testResultPlugins;
        }

        /// <summary>
        /// LoadTestResultPlugins must run first, as the list is null until then. The added plugin
        /// also gets a messenger, so batched messages reach it.
        /// </summary>
        public void AddTestResultPlugin(TestResultPlugin plugin)
        {
            testResultPlugins.Add(plugin);
            messengersByPlugin.Add(plugin, new PluginMessenger(plugin));
        }

        /// <summary>
        /// Mirrors OnTestResultMsg for debug plugins, using mDebugQueue and the
        /// DebugWindowUpdateOption setting, but sets no global variable and leaves GlobalStatus
        /// untouched.
        /// </summary>
        public void OnDebugMsg(System.Collections.ArrayList messageQueue, MsgData lastMessage)
        {
            try
            {
                ArrayList pluginMessages, queueMsg, pluginMessageCopy, pluginMessageCopy2;
                //QTM will collect queues of messages as well as last message,
                //putting in the queue is to have enough messages for logical
                //user interface
                if (scheduler.QTMData.WConfig.DebugWindowUpdateOption != "Auto Update")
                {
                    mDebugQueue.Enqueue(messageQueue);
                    if (lastMessage.msgType == TestMsgType.EndTest ||
                      lastMessage.msgType == TestMsgType.EndGroup)
                    {
                        pluginMessages = new ArrayList();
                        //the queue can contain more than one end test/group
                        while (mDebugQueue.Count > 0)
                        {
                            queueMsg = (ArrayList)mDebugQueue.Dequeue();
                            foreach (MsgData pluginMessage in queueMsg)
                            {
                                if (!pluginMessage.DoNotSendToPlugins)
                                    pluginMessages.Add(pluginMessage);
                            }
                        }
                        if (pluginMessages.Count > 0)
                        {
                            if (debugPlugins != null)
                            {
                                foreach (DebugWindowPlugIn _plugin in debugPlugins)
                                {
                                    pluginMessageCopy = (ArrayList)pluginMessages.Clone();
                                    SendMessageToPlugin(pluginMessageCopy, _plugin);
                                }
                            }
                        }
                    } //endif endtest
                }
                else
                {
                    //Operate on the messageQueue
                    if (debugPlugins != null)
                    {
                        foreach (DebugWindowPlugIn _plugin in debugPlugins)
                        {
                            pluginMessageCopy2 = (ArrayList)messageQueue.Clone();
                            SendMessageToPlugin(pluginMessageCopy2, _plugin);
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        public List<DebugWindowPlugIn> LoadDebugPlugins(List<string> pluginNamesToLoad = null)
        {
            // Works like LoadTestResultPlugins for the debug group. The returned list is the same
            // instance the manager dispatches to, so changes made by the caller affect dispatch.
            debugPlugins = pluginLoader.GetExportedValues<DebugWindowPlugIn>(pluginNamesToLoad).ToList();

            foreach (var plugin in debugPlugins)
            {
                messengersByPlugin.Add(plugin, new PluginMessenger(plugin));
            }
            return debugPlugins;
        }
        /// <summary>
        /// Has the same precondition as AddTestResultPlugin: LoadDebugPlugins must run first.
        /// </summary>
        public void AddDebugPlugin(DebugWindowPlugIn plugin)
        {
            debugPlugins.Add(plugin);
            messengersByPlugin.Add(plugin, new PluginMessenger(plugin));
        }
        /// <summary>
        /// Calls plugins directly on the caller's thread. The inner catch lets the remaining
        /// plugins run when one throws, and the outer catch absorbs the failure when debugPlugins
        /// is still null.
        /// </summary>
        public void HandleTPL2Msg(string windowName, Tpl2Command command, Tpl2Info commandInfo)
        {
            try
            {
                foreach (DebugWindowPlugIn _plugin in debugPlugins)
                {
                    try
                    {
                        _plugin.OnTpl2Message(windowName, command, commandInfo);
                    }
                    catch (Exception ex)
                    {
                       //Do nothing
                    }
                }
            }
            catch (Exception ex)
            {
              //Do nothing
            }
        }

        /// <summary>
        /// Follows the same pattern as HandleTPL2Msg, forwarding an HTML command to every debug
        /// plugin.
        /// </summary>
        public void HandleHTMLMsg(string windowName, HTMLCommand command, string commandInfo)
        {
            try
            {
                foreach (DebugWindowPlugIn _plugin in debugPlugins)
                {
                    try
                    {
                        _plugin.OnHTMLMessage(windowName, command, commandInfo);
                    }
                    catch (Exception ex)
                    {
                     //Do nothing
                    }
                }
            }
            catch (Exception ex)
            {
              //Do nothing
            }
        }

        /// <summary>
        /// Targets one window: the first debug plugin whose Caption equals windowName. No match
        /// does nothing, and a plugin exception is swallowed.
        /// </summary>
        public void HandleClearDebugMsg(string windowName)
        {
            DebugWindowPlugIn _plugin;
            try
            {
                _plugin = debugPlugins.Where<DebugWindowPlugIn>(x => x.Caption == windowName).FirstOrDefault();
                if (_plugin != null)
                    _plugin.MenuMessages("Clear Debug Windows");
            }
            catch (Exception ex)
            {
               //Do nothing
            }
        }

        public void HandleSaveDebugMsg(string windowName, bool appendText)
        {
            DebugWindowPlugIn _plugin;
            try
            {
                _plugin = debugPlugins.Where<DebugWindowPlugIn>(x => x.Caption == windowName).FirstOrDefault();
                if (_plugin != null)
                {
                    // AppendText is set before the save command, so the plugin reads the new value
                    // when it saves.
                    _plugin.AppendText = appendText;
                    _plugin.MenuMessages("Save Debug Windows");
                }
            }
            catch (Exception ex)
            {
               //Do nothing
            }
        }

        /// <summary>
        /// Sends the clear command to every debug plugin and continues past any plugin that throws.
        /// </summary>
        public void HandleClearAllDebugMsg()
        {
            try
            {
                foreach (DebugWindowPlugIn plugin in debugPlugins)
                {
                    try
                    {
                        plugin.MenuMessages("Clear Debug Windows");
                    }
                    catch (Exception ex)
                    {
                       //Do nothing
                    }
                }
            }
            catch (Exception ex)
            {
               //Do nothing
            }
        }

        public void HandleSaveAllDebugMsg(bool appendText)
        {
            try
            {
                foreach (DebugWindowPlugIn plugin in debugPlugins)
                {
                    try
                    {
                        // Set on each plugin just before its save, so every plugin saves with the
                        // same append choice.
                        plugin.AppendText = appendText;
                        plugin.MenuMessages("Save Debug Windows");
                    }
                    catch (Exception ex)
                    {
                       //Do nothing
                    }
                }
            }
            catch (Exception ex)
            {
               //Do nothing
            }
        }
    }
}
