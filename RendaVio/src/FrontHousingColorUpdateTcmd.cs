/*
 * Reads the housing color tag and, after a yes/no check with the user, writes a corrected color
 * back when needed. A stored black or white is asked about directly; any other value is logged and
 * replaced by a random choice of black or white for the question. A No answer flips the asked
 * color to the other one. That color is written when the user said No or the stored value was not
 * recognized. The step passes in every case that does not throw.
 */
using System;
using System.Drawing;
using System.Xml.Serialization;
using ZendaZa;

namespace RendaVio
{
    public class FrontHousingColorUpdateTcmd : TcmdTest
    {
        string TAG { get { return GetType().FullName; } }
        private Random rand = new Random();

        protected override StepResult TestRun(IDevice device, ICache cache)
        {
            string colorMessage = tcmd.Utag("000011");

            string colorTag = "0005";
            Moto.Log.Assert(TAG, colorMessage.StartsWith(colorTag), "Response should start with " + colorTag + ": " + colorMessage);

            string currentColorHex = colorMessage.Substring(colorTag.Length);

            string hexblack = Moto.Convert.BytesToHex(Moto.Convert.AsciiToBytes("black"));
            string hexwhite = Moto.Convert.BytesToHex(Moto.Convert.AsciiToBytes("white"));

            if ((currentColorHex != hexblack) && (currentColorHex != hexwhite))
            {
                // The color isn't black or white, write default
                byte[] byteColorMessage = Moto.Convert.HexToBytes(currentColorHex);
                string colorMessageAscii = Moto.Convert.BytesToAscii(byteColorMessage);
                Moto.Log.Warning(TAG, "Unrecognized color type text: " + colorMessageAscii);
            }

            string messageAsk;
            // Starts from the stored color, so a recognized value is confirmed as it is; only
            // unrecognized text gets a random choice.
            string askColor = currentColorHex;
            if ((askColor != hexblack) && (askColor != hexwhite))
            {
                askColor = hexblack;
                if (rand.NextDouble() > 0.5)
                {
                    askColor = hexwhite;
                }
            }

            if (askColor == hexblack)
            {
                messageAsk = Moto.Locale.Xlate("Is the device front housing black?");
            }
            else if (askColor == hexwhite)
            {
                messageAsk = Moto.Locale.Xlate("Is the device front housing white?");
            }
            else
            {
                throw new NotSupportedException("Color type not supported: " + askColor);
            }

            // Prompt user to verify color
            DialogResult result = citUser.YesNo(messageAsk, PromptTitle);
            StepResult finalResult = ToTestResult(result);
            // Any result other than Passed counts as a rejection, so the color to write becomes
            // the opposite of the one asked about.
            if (finalResult != StepResult.Passed)
            {
                if (askColor == hexblack)
                {
                    askColor = hexwhite;
                }
                else if (askColor == hexwhite)
                {
                    askColor = hexblack;
                }
            }

            // Finally, back to the original intention of just writing the color, and not verify it.
            if ((finalResult != StepResult.Passed) || ((currentColorHex != hexblack) && (currentColorHex != hexwhite)))
            {
                Moto.Log.Debug(TAG, "Color is incorrect, re-writing color");
                // The payload is built from the prefix 010011, the same 0005 tag seen in the read
                // response, and the hex of the chosen color.
                tcmd.Utag("010011" + colorTag + askColor);  // Write back the new color.
            }
            return StepResult.Passed;
        }
    }
}
