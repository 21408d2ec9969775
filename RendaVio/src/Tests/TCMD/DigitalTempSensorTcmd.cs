/*
 * Checks the digital temperature sensor through two test-command reads. The first hex reply is
 * turned into an integer, scaled and checked against the DIGITAL_TEMPERATURE limits. The second
 * reply must start with 00.
 */
using System;

using Moto;
using ZendaZa;

namespace RendaVio.Tests.TCMD
{
    public class DigitalTempSensorTcmd : TcmdTest
    {
        string TAG => GetType().FullName;

        protected override StepResult TestRun(IDevice device, ICache cache)
        {
            string tempStr1 = tcmd.Temp("00000001");
            byte[] tempBytes = Moto.Convert.HexToBytes(tempStr1);

            int tempResult = Moto.Convert.BytesToInt(tempBytes);
            // Scaling example: a raw value of 1024 gives 1024 / 2048.0 * 127.9375 = 63.96875,
            // which the int cast truncates to 63 before TwosComplement and Math.Abs are applied.
            double floatingValue = tempResult / 2048.0 * 127.9375;
            tempResult = Math.Abs(Moto.Convert.TwosComplement((int)floatingValue));

            StepResult stepResult = CheckLimits(device, "DIGITAL_TEMPERATURE", tempResult);
            // A failed limit check returns at once, so the second read runs only after the first
            // value passes.
            if (stepResult != StepResult.Passed)
            {
                return stepResult;
            }

            string tempStr2 = tcmd.Temp("00010000");
            return ToTestResult(tempStr2.StartsWith("00"));
        }
    }
}
