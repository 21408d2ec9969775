/*
 * Fetches replacement serial numbers from the network for the cached serial number and, when one
 * is cached, for the dual serial number. It stores both in the cache and the step data for later
 * steps. A fetch that fails with a not-found message falls back to the original number, and any
 * other failure leaves the value empty. The step passes only when the main number was obtained
 * and, if a dual number exists, that one was obtained too.
 */
using System;
using System.Collections.Generic;
using ZendaZa;

namespace RendaVio
{
    public class SerialNumberFetchManual : ManualTest
    {
        string TAG { get { return GetType().FullName; } }

        protected override StepResult TestRun(IDevice device, ICache cache)
        {
            string sn = cache.Read("serialNumber", device.SerialNumber);
            string dualSn = cache.Read("dualSerialNumber", string.Empty);
            string fetchedSerialNumber = string.Empty;
            string fetchedDualSerialNumber = string.Empty;

            try
            {
                fetchedSerialNumber = Moto.Web.PcbaSerialFetch(sn);
                Moto.Log.Debug(TAG, "Got fetched serial number from network " + fetchedSerialNumber);
            }
            catch (Exception e)
            {
                // Only this message text is treated as having no new number. Other exceptions are
                // swallowed and leave the value empty, which fails the step below.
                if (e.Message.Contains("Old SerialNO Not Found"))
                {
                    fetchedSerialNumber = sn;
                    Moto.Log.Debug(TAG, "No fetched serial number found. Using device SN, " + sn);
                }
            }

            if (dualSn != string.Empty)
            {
                try
                {
                    fetchedDualSerialNumber = Moto.Web.PcbaSerialFetch(dualSn);
                    Moto.Log.Debug(TAG, "Got fetched dual serial number from network " + fetchedDualSerialNumber);
                }
                catch (Exception e)
                {
                    if (e.Message.Contains("Old Dual SerialNO Not Found"))
                    {
                        fetchedDualSerialNumber = dualSn;
                        Moto.Log.Debug(TAG, "No fetched dual serial number found. Using UPD SN, " + dualSn);
                    }
                }
            }

            // Example: the main number was fetched but the dual lookup threw an unrelated error,
            // so fetchedDualSerialNumber stays empty while dualSn is not, and the step fails. With
            // no dual number, an empty fetched dual value is stored and the step can pass.
            if (fetchedSerialNumber != string.Empty)
            {
                if ((dualSn == string.Empty) || (fetchedDualSerialNumber != string.Empty))
                {
                    cache.Store("fetchedSerialNumber", fetchedSerialNumber);
                    cache.Store("fetchedDualSerialNumber", fetchedDualSerialNumber);
                    data.Add(new KeyValuePair<string, string>("FetchedSerialNumber", fetchedSerialNumber));
                    data.Add(new KeyValuePair<string, string>("FetchedDualSerialNumber", fetchedDualSerialNumber));
                    return StepResult.Passed;
                }
            }

            Moto.Log.Error(TAG, "Failed to get fetched serial number for " + sn);
            return StepResult.Failed;
        }

    }
}
