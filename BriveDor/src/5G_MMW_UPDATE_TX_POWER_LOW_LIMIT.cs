/*
 * Sets the "Tx Power Min Limit" parameter of the "TxPower_OuterFull_QPSK" test, typed as a double,
 * to the device setting "mmWave_TxPower_LowLimit_For_RadCal", or to "0.0" when that setting is not
 * configured. The value is passed as a string and handed with a status spec to
 * Testapplication_NSFT.QualcommUpdateXttParameter_TEST, and only a return of 0 yields Passed.
 * Subclasses _2 through _8 are empty, so the same update can appear as separate steps told apart
 * only by type name.
 */
using System;
using ZendaZa;
using testapplication;

namespace BriveDor
{
    public class _5G_MMW_UPDATE_TX_POWER_LOW_LIMIT_TxPower_OuterFull_QPSK_1 : RfTest
    {
        protected string TAG
        {
            get
            {
                // Uses GetType().Name rather than the base name, so logs and the test name follow
                // whichever numbered subclass is running.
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
                    QcParameterName = "Tx Power Min Limit",
                    QcParameterType = Pritatro.NexTestEquipment.QualcommQIA.QualcommQiaInterface.XttParameterTypes.Double,
                    QcParameterValue = GetDefaultString(device, "mmWave_TxPower_LowLimit_For_RadCal", "0.0"),
                    QcTestName = "TxPower_OuterFull_QPSK",
                };

                TestSpec ts = new TestSpec();
                // Lower and upper status limits are both 0.0, matching the 0 this method treats as
                // a pass.
                ts.AddLimits(0.0, 0.0);
                updateXttParameterParameters.StatusSpec = ts;
                updateXttParameterParameters.TestName = TAG;

                result = Testapplication_NSFT.QualcommUpdateXttParameter_TEST(updateXttParameterParameters);
            }
            catch (Exception e)
            {
                Torlalio.Log.Debug(TAG, " Exception found " + e.Message + Environment.NewLine + e.StackTrace);
                // Any failure inside the try, including one raised while reading the setting, is
                // logged with its stack trace and turned into -1, which yields Failed.
                result = -1;
            }
            if (result != 0)
            {
                return StepResult.Failed;
            }

            return StepResult.Passed;
        }
    }

    public class _5G_MMW_UPDATE_TX_POWER_LOW_LIMIT_TxPower_OuterFull_QPSK_2 : _5G_MMW_UPDATE_TX_POWER_LOW_LIMIT_TxPower_OuterFull_QPSK_1
    {
    }

    public class _5G_MMW_UPDATE_TX_POWER_LOW_LIMIT_TxPower_OuterFull_QPSK_3 : _5G_MMW_UPDATE_TX_POWER_LOW_LIMIT_TxPower_OuterFull_QPSK_1
    {
    }

    public class _5G_MMW_UPDATE_TX_POWER_LOW_LIMIT_TxPower_OuterFull_QPSK_4 : _5G_MMW_UPDATE_TX_POWER_LOW_LIMIT_TxPower_OuterFull_QPSK_1
    {
    }

    public class _5G_MMW_UPDATE_TX_POWER_LOW_LIMIT_TxPower_OuterFull_QPSK_5 : _5G_MMW_UPDATE_TX_POWER_LOW_LIMIT_TxPower_OuterFull_QPSK_1
    {
    }

    public class _5G_MMW_UPDATE_TX_POWER_LOW_LIMIT_TxPower_OuterFull_QPSK_6 : _5G_MMW_UPDATE_TX_POWER_LOW_LIMIT_TxPower_OuterFull_QPSK_1
    {
    }

    public class _5G_MMW_UPDATE_TX_POWER_LOW_LIMIT_TxPower_OuterFull_QPSK_7 : _5G_MMW_UPDATE_TX_POWER_LOW_LIMIT_TxPower_OuterFull_QPSK_1
    {
    }

    public class _5G_MMW_UPDATE_TX_POWER_LOW_LIMIT_TxPower_OuterFull_QPSK_8 : _5G_MMW_UPDATE_TX_POWER_LOW_LIMIT_TxPower_OuterFull_QPSK_1
    {
    }
}
