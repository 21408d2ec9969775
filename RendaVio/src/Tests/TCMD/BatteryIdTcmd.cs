/*
 * Takes one analog reading for the battery identifier over tcmd and checks it against the
 * BATTERY_ID limits for the device. The hex reply is turned into bytes, then an integer, then read
 * as two's complement. Its magnitude is added to a running sum, which is handed to CheckLimits
 * together with the sample count.
 */
namespace RendaVio.Tests.TCMD {

    using System;
    using System.Linq;

    ///-------------------------------------------------------------------------------------------------
    /// <summary>   A battery identifier tcmd. </summary>
    /// <seealso cref="TcmdTest"/>
    ///-------------------------------------------------------------------------------------------------
    public class BatteryIdTcmd : TcmdTest {

        ///-------------------------------------------------------------------------------------------------
        /// <summary>   The tag. </summary>
        ///-------------------------------------------------------------------------------------------------
        private string TAG => GetType().FullName;

        ///-------------------------------------------------------------------------------------------------
        /// <summary>   The test run. </summary>
        /// <param name="device">   The device. </param>
        /// <param name="cache">    The cache. </param>
        /// <returns>   An ZendaZa.StepResult. </returns>
        ///-------------------------------------------------------------------------------------------------
        protected override ZendaZa.StepResult TestRun(ZendaZa.IDevice device, ZendaZa.ICache cache) {

            // With NumTests at 1 the loop runs once, so the value passed on equals that single
            // reading; raising it makes value a total over that many samples, not a mean.
            int NumTests = 1;
            int value = 0;
            foreach (var _ in Enumerable.Range(1, NumTests)) {
                string response = tcmd.AdConv("0054");
                var bytes = Moto.Convert.HexToBytes(response);
                var bvalue = Moto.Convert.BytesToInt(bytes);
                value += Math.Abs(Moto.Convert.TwosComplement(bvalue));
            }

            return CheckLimits(device, "BATTERY_ID", value, NumTests);
        }

    }
}
