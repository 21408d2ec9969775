/*
 * Writes a device-configured maximum transmit power into the "Tx Power Max Limit" parameter of the
 * "TxPower_OuterFull_QPSK" test, typed as a double, through
 * Testapplication_NSFT.QualcommUpdateXttParameter_TEST. The value falls back to "30.0" when the
 * "mmWave_TxPower_HighLimit_For_RadCal" setting is absent. The helper's integer return decides the
 * step: 0 passes, and any other value or any exception fails. The numbered subclasses add nothing,
 * so each runs the same update and differs only in the name TAG reports.
 */
using System;
using ZendaZa;
using testapplication;

namespace BriveDor
{
    public class _5G_MMW_UPDATE_TX_POWER_HIGH_LIMIT_TxPower_OuterFull_QPSK_1 : RfTest
    {
        /// <summary>
        /// Built from the runtime type, so an instance of the _3 subclass logs and names its test
        /// "_5G_MMW_UPDATE_TX_POWER_HIGH_LIMIT_TxPower_OuterFull_QPSK_3".
        /// </summary>
        protected string TAG
        {
            get
            {
                return GetType().Name;
            }
        }
        protected override StepResult TestRun(IDevice device, ICache cache)
        {
            int result = 0;

            try
            {
                QualcommUpdateXttParameterParameters updateXttParameterParameters = new QualcommUpdateXttParameterParameters()
                {
                    QcParameterContainsLimits = false,
                    QcParameterName = "Tx Power Max Limit",
                    QcParameterType = Pritatro.NexTestEquipment.QualcommQIA.QualcommQiaInterface.XttParameterTypes.Double,
                    QcParameterValue = GetDefaultString(device, "mmWave_TxPower_HighLimit_For_RadCal", "30.0"),
                    QcTestName = "TxPower_OuterFull_QPSK",
                };

                TestSpec ts = new TestSpec();
                // Both status limits are 0.0, the same value the check below counts as success.
                ts.AddLimits(0.0, 0.0);
                updateXttParameterParameters.StatusSpec = ts;
                updateXttParameterParameters.TestName = TAG;

                result = Testapplication_NSFT.QualcommUpdateXttParameter_TEST(updateXttParameterParameters);
            }
            catch (Exception e)
            {
                Torlalio.Log.Debug(TAG, " Exception found " + e.Message + Environment.NewLine + e.StackTrace);
                // An exception becomes -1, so the step reports Failed instead of throwing to its
                // caller.
                result = -1;
            }
            if (result != 0)
            {
                return StepResult.Failed;
            }

            return StepResult.Passed;
        }
    }

    public class _5G_MMW_UPDATE_TX_POWER_HIGH_LIMIT_TxPower_OuterFull_QPSK_2 : _5G_MMW_UPDATE_TX_POWER_HIGH_LIMIT_TxPower_OuterFull_QPSK_1
    {
    }

    public class _5G_MMW_UPDATE_TX_POWER_HIGH_LIMIT_TxPower_OuterFull_QPSK_3 : _5G_MMW_UPDATE_TX_POWER_HIGH_LIMIT_TxPower_OuterFull_QPSK_1
    {
    }

    public class _5G_MMW_UPDATE_TX_POWER_HIGH_LIMIT_TxPower_OuterFull_QPSK_4 : _5G_MMW_UPDATE_TX_POWER_HIGH_LIMIT_TxPower_OuterFull_QPSK_1
    {
    }

    public class _5G_MMW_UPDATE_TX_POWER_HIGH_LIMIT_TxPower_OuterFull_QPSK_5 : _5G_MMW_UPDATE_TX_POWER_HIGH_LIMIT_TxPower_OuterFull_QPSK_1
    {
    }
}
