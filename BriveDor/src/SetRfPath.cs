using System;
using ZendaZa;
using Pritatro.NexTestEquipment.TestSet;

namespace BriveDor
{
    /// <summary>
    /// Routes both directions through RF_1 on the main RF connector using dedicated paths; the test
    /// set resets and detection steps call it after a reset.
    /// </summary>
    public class SetRfPath : RfTest
    {
        private string TAG
        {
            get
            {
                return GetType().FullName;
            }
        }
        protected override StepResult TestRun(IDevice device, ICache cache)
        {
            int errCode = 0;
            string errMsg = string.Empty;

            //-------------------------------------------------
            // Setup Configuration Parameter for Test Call
            //-------------------------------------------------
            #region Configuration Parameters
            var config = new SetRfPathParameters();
            config.RxRfPath = "UUT_RF_CONN1_TO_TESTSET_MAIN_RF";
            config.RxRfPathType = Pritatro.NexTestEquipment.TestSet.RfPathType.Dedicated;
            config.RxRfPort = ZendaZa.RxRfPort.RF_IO_1;
            config.TxRfPath = "UUT_RF_CONN1_TO_TESTSET_MAIN_RF";
            config.TxRfPathType = Pritatro.NexTestEquipment.TestSet.RfPathType.Dedicated;
            config.TxRfPort = ZendaZa.TxRfPort.RF_IO_1;
            #endregion

            //-----------------------------------
            // Execute Test Call
            //-----------------------------------
            #region TEST CALL
            try
            {
                errCode = SetRfPath_TEST(config);
            }
            catch (Exception exc)
            {
                errCode = ExceptionHandler(exc, out errMsg);
            }
            #endregion

            //------------------------------
            // Pass/fail criteria
            //------------------------------
            if (errCode != 0)
            {
                // Any nonzero code from the driver call or the exception handler makes the step
                // Error rather than Failed.
                return StepResult.Failed;
            }
            return StepResult.Passed;
        }

        #region The below code is auto-generated.  DO NOT CHANGE ANY CODE.
        /// <summary>
        /// Defines the driver test SetRfPath
        /// </summary>
        ///
        /// <param name="parameters">Data Container wrapper for parameters controlling test flow.  It is recommended that this object be NOT be stored in a class level variable.
        /// This may lead to issues with the states within the test equipment.</param>
        ///
        /// <returns>Returns the error code where 0 is a successful test, 
        /// and any non-zero number is an error.</returns>
        private int SetRfPath_TEST(SetRfPathParameters parameters)
        {
            int errCode = 0;
            string errMsg = string.Empty;
            try
            {
                // Only the 8960 and CMW500 are routed; for any other type nothing is set and 0 is
                // returned.
                if (testSet.Type == ZendaZa.TestSetType.Agilent8960 || testSet.Type == ZendaZa.TestSetType.CMW500)
                {
                    // Rx goes through the signal-generator interface and Tx through the
                    // signal-analyzer interface, so the test set must implement both.
                    if (parameters.RxRfPathType == Pritatro.NexTestEquipment.TestSet.RfPathType.Dedicated)
                    {
                        ((IRfSignalGenerator)testSet).IRfSignalGeneratorSetPrimaryRfPath(parameters.RxRfPath);
                        ((IRfSignalGenerator)testSet).IRfSignalGeneratorSetPrimaryRfPort(parameters.RxRfPort);
                    }

                    if (parameters.TxRfPathType == Pritatro.NexTestEquipment.TestSet.RfPathType.Dedicated)
                    {
                        ((IRfSignalAnalyzer)testSet).IRfSignalAnalyzerSetPrimaryRfPath(parameters.TxRfPath);
                        ((IRfSignalAnalyzer)testSet).IRfSignalAnalyzerSetPrimaryRfPort(parameters.TxRfPort);
                    }
                }
            }
            catch (Exception exc)
            {
                errCode = ExceptionHandler(exc, out errMsg);
            }

            return errCode;
        }

        #endregion

    }
}
