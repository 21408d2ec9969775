/*
 * Holds an ITempTest entry point that logs a start message, casts its argument to IDevice, builds
 * a hex payload string, runs a key-value walk over a fixed LED calibration string, and returns
 * null.
 */
using ZendaZa;
using System;

namespace RendaVio
{
    public class TempTest : ITempTest
    {
        string TAG => GetType().FullName;
        private void RandomTest()
        {
            string testString = "get-ledcal-pds=calvalid 1,sn 50923,led1 750,led2 750,rg_ratio 0.590823,bg_ratio 0.436100,led1 1000,led2 0,rg_ratio 0.484770,bg_ratio 0.616698,led1 0,led2 1000,rg_ratio 0.794253,bg_ratio 0.287950";
            string[] splittedData = testString.Split(',');

            // lCount marks the LED block that the ratio pairs after it belong to: 0 after "led1
            // 1000", 1 after "led1 0", and 2 for any other led1 value such as 750. It stays -1
            // until the first led1 entry is seen.
            int lCount = -1;

            foreach (string data in splittedData)
            {
                // The "led1 1000" test comes before "led1 0", so each led1 entry is matched
                // against the more specific text first.
                if (data.Contains("led1"))
                {
                    if (data.Contains("led1 1000"))
                    {
                        lCount = 0;
                    }
                    else if (data.Contains("led1 0"))
                    {
                        lCount = 1;
                    }
                    else
                    {
                        lCount = 2;
                    }
                }

                // Entries such as "rg_ratio 0.590823" split into a key and a value. The first
                // entry gives the key "get-ledcal-pds=calvalid".
                string[] keyValuePairs = data.Split(' ');
                if (keyValuePairs.Length >= 2)
                {
                    string key = keyValuePairs[0], value = keyValuePairs[1];
                    if (key.Trim().ToLowerInvariant() == "rg_ratio".ToLowerInvariant() && lCount >= 1)
                    {
                    }
                    if (key.Trim().ToLowerInvariant() == "bg_ratio".ToLowerInvariant() && lCount >= 1)
                    {
                    }
                }
            }
        }
        public object Testing(object args)
        {
            Moto.Log.Info(TAG, "Starting temp test");
            // A non-IDevice argument makes this cast throw InvalidCastException; null passes the
            // cast.
            IDevice device = (IDevice)args;
            string payload = "27C501";

            // The loop adds 126 "00" pairs, so the payload ends up 258 characters long.
            for (int i = 2; i < 128; i++)
            {
                payload = payload + "00";
            }
            RandomTest();

            return null;
        }

        public int TwosComplement(int data)
        {
            // Values above 32768 are shifted down by 65536, so 40000 becomes -25536 and 65535
            // becomes -1. The value 32768 itself and anything lower are returned unchanged.
            if (data > 32768)
            {
                data = data - 65536;
            }
            return data;
        }
    }
}
