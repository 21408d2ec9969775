/*
 * Samples the battery sense analog channel eight times over tcmd and checks the result against the
 * BATTERY_SENSE limits. Each hex reply is converted to an integer and read as two's complement,
 * and its absolute value is added to a sum. The sum and the sample count go to CheckLimits
 * together.
 */
namespace RendaVio.Tests.TCMD {

    using System;
    using System.Linq;

    ///-------------------------------------------------------------------------------------------------
    /// <summary>   A battery sense tcmd. </summary>
    /// <seealso cref="TcmdTest"/>
    ///-------------------------------------------------------------------------------------------------
    public class BatterySenseTcmd : TcmdTest {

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
                string response = tcmd.AdConv("000C");
                var bytes = Moto.Convert.HexToBytes(response);
                var bvalue = Moto.Convert.BytesToInt(bytes);

                // Math.Abs drops the sign, so a reading of -40 and one of 40 both add 40; eight
                // samples of 40 give value 320 with NumTests 8.
                value += Math.Abs(Moto.Convert.TwosComplement(bvalue));
            }

            return CheckLimits(device, "BATTERY_SENSE", value, NumTests);
        }

    }
}
