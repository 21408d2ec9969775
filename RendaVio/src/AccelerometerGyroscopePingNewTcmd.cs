using System;
using ZendaZa;

namespace RendaVio
{
    /// <summary>
    /// Reads the configuration while the threshold is temporarily raised, then restores the
    /// default.
    /// </summary>
    public class AccelerometerGyroscopePingNewTcmd : TcmdTest
    {
        string TAG { get { return GetType().FullName; } }

        protected override StepResult TestRun(IDevice device, ICache cache)
        {
            //  set threshold to 6 g by 32 mg per LSB.
            tcmd.Send("0063", "0203004300030404000001");

            //  read configuration
            string readResult = tcmd.Send("0063", "0203004300030400060002");

            // Response bytes are hex pairs. Characters 4-5 hold the status and 6-7 the value.
            if (readResult.Substring(4, 2) != "00")
            {
                return StepResult.Failed;
            }
            // The value is taken before the threshold is restored, because it must reflect the 6 g
            // setting.
            string configSettingString = readResult.Substring(6, 2);

            //  set threshold back to its default value, 1.5g
            tcmd.Send("0063", "0203004300030404010001");

            // check value with 0xD1
            return ToTestResult(configSettingString.ToLowerInvariant() == ("D1").ToLowerInvariant());
        }
    }
}
