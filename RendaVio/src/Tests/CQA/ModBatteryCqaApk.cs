/*
 * Detects a battery module by its product name and then queries the module's battery info. Unlike
 * the substring checks in other module tests, the lowercased product string must equal one list
 * entry exactly.
 */
using System;
using System.Collections.Generic;

using Moto;
using ZendaZa;

namespace RendaVio.Tests.CQA
{
    public class ModBatteryCqaApk : CqaTest
    {
        string TAG => GetType().FullName;
        protected override string ActivityName => "MotoMods";
        private string[] products = { "espresso", "incipio power pack", "moto power pack", "moto turbopower pack" };
        protected override StepResult TestRun(IDevice device, ICache cache)
        {
            SortedList<string, string> resp = Tell("GET_CONNECTED_MODS");
            List<string> battProducts = new List<string>(products);
            if (!resp.ContainsKey("PRODUCT_STRING_MOD_0") ||
                !battProducts.Contains(resp["PRODUCT_STRING_MOD_0"].ToLowerInvariant()))
            {
                Log.Debug(TAG, "Not battery mod found");
                return StepResult.Skipped;
            }

            // The test passes whenever this query returns; its response values do not affect the
            // result.
            resp = Tell("GET_MOD_BATTERY_INFO");

            return StepResult.Passed;
        }
    }
}
