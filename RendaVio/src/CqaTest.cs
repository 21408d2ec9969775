/*
 * Base for tests that drive an on-device activity through the comm server. Run takes the comm
 * server and user from the cache and returns Aborted if the user has quit; otherwise it sends
 * START before the test runs. After the test, Run outputs every recorded TELL reply. All Tell
 * overloads end in TellCommand, which retries NACK replies and stores each reply. Audit setup
 * stops the activity, teardown restarts it, and Dispose sends STOP if the activity is still marked
 * started.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Moto;
using ZendaZa;

namespace RendaVio
{
    public abstract class CqaTest : CitTest
    {
        #region Properties

        /// <summary>
        /// True between START and STOP, so Dispose sends STOP only for an activity still running.
        /// </summary>
        private bool activityStarted;

        /// <summary>
        /// Name sent with START, STOP and every TELL; each subclass picks its activity.
        /// </summary>
        protected abstract string ActivityName { get; }

        /// <summary>Tag used for logging</summary>
        private string TAG { get { return GetType().FullName; } }

        /// <summary>
        /// Set in Run from the cache entry "commServer"; every START, STOP and TELL goes through
        /// it, so none can be sent before Run.
        /// </summary>
        protected ICommServerClient commServer { get; private set; }

        /// <summary>
        /// Press and release flags gathered per two-character key code; it is never cleared, so
        /// keys seen in one CheckKeys call still count in later calls on the same instance.
        /// </summary>
        private Dictionary<string, KeyAction> keysPressed = new Dictionary<string, KeyAction>();

        #endregion

        #region Enums

        /// <summary>
        /// Press and release are separate bits, so OR-ing them across reports gives
        /// PressedAndReleased (0x03) once both are seen, in either order.
        /// </summary>
        [FlagsAttribute]
        private enum KeyAction
        {
            Unknown = 0,
            Pressed = 0x01,
            Released = 0x02,
            PressedAndReleased = Pressed | Released,
        }

        #endregion

        #region Overridden methods

        public override StepResult Run(IDevice device, ICache cache)
        {
            commServer = cache.Read<ICommServerClient>("commServer");
            // Unlike commServer, citUser is read with a null default, and the quit check is
            // skipped when it is absent.
            citUser = cache.Read<ICitUser>("citUser", null);

            if(citUser != null && citUser.QuitTesting == true)
                return StepResult.Aborted;

            StartActivity();
            var result = base.Run(device, cache);

            // One OutputData call per stored TELL reply, in sorted key order.
            foreach(var results in resultsList.Values)
            {
                OutputData(results.ToList());
            }

            return result;
        }

        protected virtual void StartActivity()
        {
            commServer.SendCommand("START", ActivityName);
            activityStarted = true;
        }

        protected virtual void StopActivity()
        {
            commServer.SendCommand("STOP", ActivityName);
            activityStarted = false;
        }

        /// <summary>
        /// Setup stops and teardown restarts the activity, which also keeps activityStarted in step
        /// for Dispose.
        /// </summary>
        protected override void DefaultAuditSetup()
        {
            StopActivity();
        }

        protected override void DefaultAuditTeardown()
        {
            StartActivity();
        }

        /// <summary>
        /// Last reply per TELL, keyed by the command text joined directly to its data; an identical
        /// repeated TELL overwrites the earlier entry, e.g. GET_READING with no data is stored
        /// under "GET_READING".
        /// </summary>
        private SortedList<string, SortedList<string, string>> resultsList =
                new SortedList<string, SortedList<string, string>>();

        protected SortedList<string, string> Tell(string tellCommand)
        {
            return Tell(tellCommand, string.Empty);
        }

        /// <summary>
        /// The name becomes the sole key of a SortedList, so a null name throws
        /// ArgumentNullException.
        /// </summary>
        protected SortedList<string, string> Tell(string tellCommand, string tellDataName, string tellDataValue)
        {
            var tellDetails = new SortedList<string, string>();
            tellDetails[tellDataName] = tellDataValue;

            return Tell(tellCommand, tellDetails);
        }

        /// <summary>
        /// Pairs are joined in sorted key order as name=value separated by spaces, e.g. {B=2, A=1}
        /// becomes "A=1 B=2"; a null or empty list sends empty data.
        /// </summary>
        protected SortedList<string, string> Tell(string tellCommand, SortedList<string, string> tellDetails)
        {
            var tellData = string.Empty;

            if(tellDetails != null && tellDetails.Count > 0)
            {
                foreach(var tellDataName in tellDetails.Keys)
                {
                    tellData += string.Format("{0}={1} ", tellDataName, tellDetails[tellDataName]);
                }

                tellData = tellData.TrimEnd();
            }

            return Tell(tellCommand, tellData);
        }

        protected SortedList<string, string> Tell(string tellCommand, string tellData)
        {
            return TellCommand(ActivityName, tellCommand, tellData);
        }

        protected SortedList<string, string> TellCommand(string activity, string tellCommand, string tellData)
        {
            var results = new SortedList<string, string>();
            // Up to three attempts: an ArgumentOutOfRangeException, asserted to come from a NACK,
            // uses one attempt and retries at once, and the third is rethrown; other exceptions
            // leave on the first try.
            var tries = 3;
            while(tries > 0)
            {
                try
                {
                    results = commServer.SendCommand(
                            string.Format("TELL {0} {1}",
                            activity,
                            tellCommand),
                        tellData);
                }
                catch(ArgumentOutOfRangeException e)
                {
                    Log.Assert(TAG, e.Message.Contains("NACK"), "TELL exception should be from NACK response");
                    tries--;
                    if(tries < 1)
                        throw;
                    Log.Error(TAG, "NACK received for TELL command " + tellCommand);
                    continue;
                }
                break;
            }
            // Only a successful send reaches here, because the last failure is rethrown.
            resultsList[tellCommand + tellData] = results;
            return results;
        }

        /// <summary>
        /// If oldName is absent nothing changes; an existing newName entry is overwritten.
        /// </summary>
        protected void ResultRename(SortedList<string, string> results, string oldName, string newName)
        {
            if(results.ContainsKey(oldName))
            {
                results[newName] = results[oldName];
                results.Remove(oldName);
            }
        }

        protected StepResult CheckKeys(IDevice device, SortedList<string, string> results, string codeSet)
        {
            // The model details must list the expected key codes under codeSet, comma-separated;
            // without them the step throws rather than failing.
            if(device.ModelDetails.ContainsKey(codeSet) == false)
                throw new NotSupportedException(string.Format("KeyCodes not found in model details for " + device.Model));
            var keyCodes = device.ModelDetails[codeSet];

            var keyCodeList = new List<string>(keyCodes.Split(','));

            // A reply with no KEYS entry fails at once and adds nothing to keysPressed.
            if(results.ContainsKey("KEYS") == false)
                return StepResult.Failed;

            var keyActions = results["KEYS"].Split(',');

            var overallResult = StepResult.Passed;

            foreach(var keyAction in keyActions)
            {
                // Each item holds a two-character key code and a two-character action, e.g. "1A00"
                // is key 1A pressed and "1A01" is it released.
                Log.Assert(TAG, keyAction.Length == 4, "Key action string should be 4 digits: " + keyAction);
                string keyCode = keyAction.Substring(0, 2);
                string action = keyAction.Substring(2, 2);

                Log.Assert(TAG, keyCodeList.Contains(keyCode), string.Format("Key code {0} should be in the key list: {1}", keyCode, keyCodes));

                var value = KeyAction.Unknown;
                if(action == "00")
                    value = KeyAction.Pressed;
                else if(action == "01")
                    value = KeyAction.Released;
                else
                {
                    Log.Warning(TAG, "Unrecognized key action: " + action);
                    continue;
                }

                if(!keysPressed.ContainsKey(keyCode))
                {
                    keysPressed[keyCode] = value;
                }
                else
                {
                    // OR-ing keeps earlier flags, so press and release can arrive in different
                    // replies or calls.
                    keysPressed[keyCode] = keysPressed[keyCode] | value;
                }
            }

            // Every listed key needs both flags; a key missing or only half seen fails the whole
            // check, yet every key is still logged, e.g. 1A with only Pressed logs "Key check 1A -
            // Pressed: Failed".
            foreach(var keyCode in keyCodeList)
            {
                var keyResult = KeyAction.Unknown;
                var testResult = StepResult.Failed;
                if(keysPressed.ContainsKey(keyCode))
                {
                    keyResult = keysPressed[keyCode];
                }
                if(keyResult == KeyAction.PressedAndReleased)
                {
                    testResult = StepResult.Passed;
                }
                else
                {
                    overallResult = StepResult.Failed;
                }
                // The state is part of the name, so one key logged in different states gets
                // separate entries.
                var logName = "KeyCheck" + keyCode + keyResult;
                logInfoList[logName] = string.Format("Key check {0} - {1}: {2}", keyCode, keyResult, testResult);
            }

            return overallResult;
        }

        /// <summary>
        /// The flag stops a second STOP when one was already sent.
        /// </summary>
        public override void Dispose()
        {
            base.Dispose();

            if(activityStarted == true)
                StopActivity();
        }

        #endregion
    }
}
