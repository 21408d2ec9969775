/*
 * Reads the battery thermistor channel eight times over tcmd, pausing between reads, and checks
 * the summed readings against the BATTERY_THERMISTOR limits along with the sample count. Unlike
 * the other battery channels, the sign of each reading is kept.
 */
namespace RendaVio.Tests.TCMD {

    using System;
    using System.Linq;

    ///-------------------------------------------------------------------------------------------------
    /// <summary>   A battery thermistor tcmd. </summary>
    /// <seealso cref="TcmdTest"/>
    ///-------------------------------------------------------------------------------------------------
    public class BatteryThermistorTcmd : TcmdTest {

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

            int NumTests = 8;
            int value = 0;
            foreach (var _ in Enumerable.Range(1, NumTests)) {
                string response = tcmd.AdConv("0012");
                var bytes = Moto.Convert.HexToBytes(response);
                var bvalue = Moto.Convert.BytesToInt(bytes);

                // Each reading is scaled down by ten and truncated toward zero before summing,
                // e.g. 257 adds 25 and -257 adds -25, so fractions are lost per sample rather than
                // on the total.
                value += (int)(Moto.Convert.TwosComplement(bvalue) / 10.0);

                // The 0.7 s pause also follows the last read, so the loop takes at least 5.6 s.
                Moto.Thread.Wait(TimeSpan.FromSeconds(0.7));
            }

            return CheckLimits(device, "BATTERY_THERMISTOR", value, NumTests);
        }

    }
}
