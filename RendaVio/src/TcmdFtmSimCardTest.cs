/*
 * Checks that a SIM is inserted and then removed, prompting the operator for each action. Each
 * prompt polls CheckInserted or CheckRemoved until the state is met or the operator presses Fail.
 * Both checks rely on CheckSimCard. It sends two buffered FTM requests through BufferedRead: the
 * first yields a client ID, the second a list of applications. Each application carries a slot ID,
 * which is mapped to a status string.
 */
using Moto;
using System;
using System.IO;
using System.Linq;
using System.Collections.Generic;
using ZendaZa;
using Convert = Moto.Convert;

namespace RendaVio
{
    public abstract class TcmdFtmSimCardTest : TcmdTest
    {
        private string TAG { get { return GetType().FullName; } }

        protected abstract string InsertPrompt { get; }

        protected abstract string RemovePrompt { get; }

        /// <summary>
        /// Prefix that CheckInserted and CheckRemoved join to "inserted" when matching a
        /// single-slot status, such as sim1inserted.
        /// </summary>
        protected virtual string SimId { get { return "sim1"; } }

        protected override StepResult TestRun(IDevice device, ICache cache)
        {
            Log.Debug(TAG, "SIM ID: " + SimId);
            string prompt = InsertPrompt;
            prompt += "\n" + Locale.Xlate("Click FAIL if test does not continue");
            DialogResult result = citUser.WaitFail(prompt, PromptTitle, () => CheckInserted(device));
            // The removal step runs only after insertion was confirmed.
            if (result != DialogResult.Pass)
                return ToTestResult(result);
            prompt = RemovePrompt;
            prompt += "\n" + Locale.Xlate("Click FAIL if test does not continue");
            ShowTestInstructionImage(2);
            result = citUser.WaitFail(prompt, PromptTitle, () => CheckRemoved(device));
            return ToTestResult(result);
        }

        protected virtual bool CheckInserted(IDevice device)
        {
            try
            {
                string status = CheckSimCard();
                // A two-slot "inserted" status passes for either SimId. A single-slot status
                // passes only when it matches SimId.
                return (status == "inserted" || status == SimId + "inserted");
            }
            catch (Exception ex)
            {
                Log.Debug(TAG, "Error running insertion check: " + ex.Message);
                Log.Verbose(TAG, ex.ToString());
                return false;
            }
        }

        protected virtual bool CheckRemoved(IDevice device)
        {
            try
            {
                string status = CheckSimCard();
                // Any status other than unknown, inserted or this SIM's own inserted status counts
                // as removed. With SimId sim1, both removed and sim2inserted pass.
                return (status != "unknown" && status != "inserted" && status != SimId + "inserted");
            }
            catch (Exception ex)
            {
                Log.Debug(TAG, "Error running insertion check: " + ex.Message);
                Log.Verbose(TAG, ex.ToString());
                return false;
            }
        }

        /// <summary>
        /// Returns removed, inserted, sim1inserted, sim2inserted or unknown. Exceptions propagate
        /// to the caller, which treats them as a failed check, and the finally block still logs the
        /// status.
        /// </summary>
        protected virtual string CheckSimCard()
        {
            string status = "unknown";
            const int CLIENT_ID_FIELD_SIZE = 4;
            const int CLIENT_ID_OFFSET = 16;
            const int NUM_APPS_SIZE = 4;
            const string SUCCESS_RESPONSE_FIELD = "00000000";
            const string SIM1_ID = "01000000";
            const string SIM2_ID = "02000000";
            string responseHex, index, response;
            int clientId, numIdField, numApps;
            byte[] responseBytes, responseBytesSwapped;

            try
            {
                responseHex = BufferedRead("802100FA00000000");

                // Get the Client ID field
                clientId = CLIENT_ID_OFFSET;
                // CLIENT_ID_OFFSET is in bytes, so it is doubled for hex characters: the client ID
                // is the 8 characters starting at index 32.
                index = responseHex.Substring(clientId * 2, CLIENT_ID_FIELD_SIZE * 2);
                Log.Debug(TAG, "Client ID: " + index);

                // Get the response field
                responseHex = BufferedRead("802148FA00000000" + index);
                response = responseHex.Substring(12 * 2, SUCCESS_RESPONSE_FIELD.Length);
                Log.Debug(TAG, "Should be blank: " + response);

                // Get the "NumApps" field
                numIdField = clientId;
                // NumApps is read from the second response at the same byte offset (16), then
                // byte-swapped before conversion to an int.
                String numAppsHex = responseHex.Substring(numIdField * 2, NUM_APPS_SIZE * 2);

                responseBytes = Convert.HexToBytes(numAppsHex);
                responseBytesSwapped = Convert.ByteSwap(responseBytes);

                numApps = Convert.BytesToInt(responseBytesSwapped);
                Log.Debug(TAG, "NumApps: " + numApps);

                if (numApps == 0)
                {
                    status = "removed";
                }
                else
                {
                    // Values above 100 throw, which the checks treat as false.
                    if (numApps > 100)
                        throw new System.NotSupportedException("NumApps is too large: " + numApps);

                    // Application data starts at hex index 40 (16×2+4×2). Each application takes
                    // 200 bytes, or 400 hex characters, so 3 applications need 1200 characters. A
                    // shorter response is truncated to what is available.
                    int startPos = numIdField * 2 + NUM_APPS_SIZE * 2;
                    int dataLength = numApps * 200 * 2;

                    if (startPos + dataLength > responseHex.Length)
                    {
                        Log.Debug(TAG, "Response length is incorrect: " + responseHex.Length);
                        dataLength = responseHex.Length - startPos;
                    }
                    string responseHexTruncated = responseHex.Substring(startPos, dataLength);

                    bool firstFoundSim1 = false;
                    bool firstFoundSim2 = false;
                    IEnumerable<Int32> range = Enumerable.Range(0, numApps);
                    foreach (int appNum in range)
                    {
                        int bytesPerApp = 200 * 2;
                        int startPosApp = appNum * bytesPerApp;

                        int loc_size = 4;
                        int loc_offset = 4;

                        // The slot ID is the 8 hex characters at offset 8 within each
                        // application's block. For application 2 that starts at index 808.
                        int loc = startPosApp + loc_offset * 2;
                        if (loc > responseHexTruncated.Length - 1)
                        {
                            Log.Debug(TAG, "Read position past end of string");
                            break;
                        }

                        String slotId = responseHexTruncated.Substring(loc, loc_size * 2);

                        if (slotId == SIM1_ID)
                        {
                            if (!firstFoundSim1)
                            {
                                Log.Debug(TAG, "SIM 1 Found: " + slotId);
                                firstFoundSim1 = true;
                            }
                        }
                        else if (slotId == SIM2_ID)
                        {
                            if (!firstFoundSim2)
                            {
                                Log.Debug(TAG, "SIM 2 Found: " + slotId);
                                firstFoundSim2 = true;
                            }
                        }
                        else
                        {
                            Log.Warning(TAG, "Could not recognize SIM FTM ID: " + slotId);
                        }
                    }

                    // Duplicate slot IDs count once. If no application carries a known slot ID,
                    // status stays unknown, which CheckRemoved rejects.
                    if (firstFoundSim1 && firstFoundSim2)
                    {
                        status = "inserted";
                    }
                    else if (firstFoundSim1)
                    {
                        status = "sim1inserted";
                    }
                    else if (firstFoundSim2)
                    {
                        status = "sim2inserted";
                    }

                    if (status == "unknown" || status == "removed")
                        Log.Warning(TAG, "Should not have SIM ID data if cards are removed");
                }

                return status;
            }
            finally
            {
                Log.Debug(TAG, "SIM Card Status: " + status);
            }
        }

        /// <summary>
        /// Resends the request until at least two responses arrive or 30 seconds pass. Each round
        /// waits up to 5 seconds for a first response, then up to 10 seconds for a second. Fewer
        /// than two responses throw EndOfStreamException; otherwise the last response is returned.
        /// </summary>
        private string BufferedRead(string data)
        {
            DateTime start = DateTime.Now;
            TimeSpan timeout = TimeSpan.FromSeconds(30);
            List<string> responses = new List<string>();

            while ((responses.Count < 2) && (DateTime.Now.Subtract(start).TotalMilliseconds < timeout.TotalMilliseconds))
            {
                // Each round replaces the list, so responses from earlier rounds are not kept.
                responses = tcmd.SendRawFtmBuffered(data);

                // If no response at all, break this loop and send the request again
                if (Thread.Wait(TimeSpan.FromSeconds(5), () => (responses.Count > 0)))
                    Thread.Wait(TimeSpan.FromSeconds(10), () => (responses.Count > 1));
            }

            if (responses.Count < 1)
            {
                throw new EndOfStreamException("No response from buffered FTM command");
            }
            else if (responses.Count < 2)
            {
                throw new EndOfStreamException("Not enough responses from buffered FTM command: " + responses[0]);
            }

            string output = responses.Last();
            Log.Debug(TAG, "FTM buffered response: " + output);
            return output;
        }
    }
}
