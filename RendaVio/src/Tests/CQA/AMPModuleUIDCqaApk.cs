/*
 * Records which accessory module is attached and its unique ID so that later steps can branch on
 * them. It asks the device app for the connected modules. When the reported count is empty or
 * zero, it falls back to the operator: after the operator confirms a game pad is under test, it
 * takes a scanned or typed ID and writes it, with a fixed product string, into the same module 0
 * keys the device would fill. The product string and ID then go to the shared cache, the step's
 * data list and the device record.
 */
using System.Collections.Generic;

using Moto;
using ZendaZa;

namespace RendaVio.Tests.CQA
{
    public class AMPModuleUIDCqaApk : CqaTest
    {
        string TAG => GetType().FullName;
        protected override string ActivityName => "MotoMods";
        protected override StepResult TestRun(IDevice device, ICache cache)
        {
            // The mod has UID always implemented
            // Therefore use mod UID as mod verification agent
            StepResult result = StepResult.Passed;
            SortedList<string, string> resp = Tell("GET_CONNECTED_MODS");
            // When the count key is absent, the manual fallback is skipped and the result rests on
            // whether the module 0 keys came back.
            if (resp.TryGetValue("NUMBER_OF_MODS", out string modCount))
            {
                if (modCount == string.Empty || modCount == "0")
                {
                    string promptMsg = "Are you testing a GamePad?";
                    if (citUser.YesNo(promptMsg, PromptTitle) != DialogResult.Yes)
                    {
                        return StepResult.Failed;
                    }

                    Log.Info(TAG, "Mod to be tested is manual");
                    string useIputStr = Locale.Xlate("Please scan or type the unique mod ID");
                    string unqMod = User.Input(useIputStr, "Enter Unique Mod ID"); ;
                    string productStr = "GamePad";

                    // Fill the modular data manually
                    resp["PRODUCT_STRING_MOD_0"] = productStr;
                    // The SortedList indexer adds or replaces, so these writes work whether or not
                    // the device sent the keys.
                    resp["UNIQUE_ID_MOD_0"] = unqMod;
                }
            }

            if (resp.TryGetValue("PRODUCT_STRING_MOD_0", out string connectedMod))
            {
                // ModGamePadManual reads the AmpModType key back from the cache to decide whether
                // to run.
                cache.Store("AmpModType", connectedMod);
                data.Add(new KeyValuePair<string, string>("AmpModType", connectedMod));
                device.AddData(DeviceDataType.ModType, connectedMod);
            }
            else
            {
                // Failing here does not return early, so a UID that is present is still recorded
                // below.
                result = StepResult.Failed;
            }

            if (resp.TryGetValue("UNIQUE_ID_MOD_0", out string connModUid))
            {
                cache.Store("AmpModUid", connModUid);
                data.Add(new KeyValuePair<string, string>("AmpModUid", connModUid));
                device.AddData(DeviceDataType.ModUid, connModUid);
            }
            else
            {
                result = StepResult.Failed;
            }

            return result;
        }
    }
}
