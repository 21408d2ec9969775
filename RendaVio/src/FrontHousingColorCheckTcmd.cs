/*
 * Reads the housing color tag from the device and fails at once if the stored text is neither
 * black nor white. Otherwise it asks the user a yes/no question about a randomly chosen one of the
 * two colors. The step passes when the answer agrees with the stored color: Yes when the asked
 * color matches, No when it differs. Because the asked color is random, always answering Yes
 * passes only when the choice happens to match.
 */
using System;
using System.Drawing;
using System.Xml.Serialization;
using ZendaZa;

namespace RendaVio
{
    public class FrontHousingColorCheckTcmd : TcmdTest
    {
        string TAG { get { return GetType().FullName; } }
        private Random rand = new Random();

        protected override StepResult TestRun(IDevice device, ICache cache)
        {
            string colorMessage = tcmd.Utag("000011");

            string colorTag = "0005";
            Moto.Log.Assert(TAG, colorMessage.StartsWith(colorTag), "Response should start with " + colorTag + ": " + colorMessage);

            // The response is the tag 0005 followed by the color text as hex. Removing the tag
            // leaves only the hex, which is compared with the hex encodings of "black" and
            // "white".
            string currentColorHex = colorMessage.Substring(colorTag.Length);

            string hexblack = Moto.Convert.BytesToHex(Moto.Convert.AsciiToBytes("black"));
            string hexwhite = Moto.Convert.BytesToHex(Moto.Convert.AsciiToBytes("white"));

            if ((currentColorHex != hexblack) && (currentColorHex != hexwhite))
            {
                // The color isn't black or white, possibly a custom color
                byte[] byteColorMessage = Moto.Convert.HexToBytes(currentColorHex);
                string colorMessageAscii = Moto.Convert.BytesToAscii(byteColorMessage);
                Moto.Log.Warning(TAG, "Unrecognized color type text: " + colorMessageAscii);

                return StepResult.Failed;
            }

            string message;
            string askColor = string.Empty;
            // Roughly an even choice between asking about white and asking about black.
            if (rand.NextDouble() > 0.5)
            {
                askColor = hexwhite;
            }
            else
            {
                askColor = hexblack;
            }

            if (askColor == hexblack)
            {
                message = Moto.Locale.Xlate("Is the device front housing black?");
                Moto.Log.Debug(TAG, "Asking for black");
            }
            else if (askColor == hexwhite)
            {
                message = Moto.Locale.Xlate("Is the device front housing white?");
                Moto.Log.Debug(TAG, "Asking for white");
            }
            else
            {
                throw new NotSupportedException("Color type not supported: " + askColor);
            }

            // Prompt user to verify color
            DialogResult result = citUser.YesNo(message, PromptTitle);
            StepResult finalResult = ToTestResult(result);

            // Example: the stored color is black, the asked color is white and the user says No.
            // ToTestResult gives Failed and the colors differ, so capColor is true and the step
            // passes. Any result other than Passed or Failed makes capColor false.
            bool capColor = ((finalResult == StepResult.Passed) && (currentColorHex == askColor)) ||
                ((finalResult == StepResult.Failed) && (currentColorHex != askColor));
            return ToTestResult(capColor);
        }

    }
}
