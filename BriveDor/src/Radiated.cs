using System;

using Pritatro.NexTestEquipment.TestSet;
using Pritatro.DraleBex.Conversions;

namespace BriveDor
{
    /// <summary>
    /// An Rf meter module that supports Rf signal analyzer.
    /// </summary>
    public class Radiated
    {
        #region Members Variables
        /// <summary>
        /// Set by SetPortNumber; every device command in derived tests is sent to this port.
        /// </summary>
        protected int devicePortNumber { get; set; }

        /// <summary>
        /// Set by SetInterfaceType; it is used together with the port number on every device
        /// command.
        /// </summary>
        protected PnPDeviceManagement.InterfaceDescriptorTypeHelper.INTERFACE_DESCRIPTOR_TYPE deviceInterfaceType { get; set; }

        /// <summary>
        /// Must be set through SetCalTable before any cal factor is loaded, otherwise the lookup
        /// has no table to use.
        /// </summary>
        protected RFCalTable rfCalTable { get; set; }

        /// <summary>
        /// Model key for the cal factor lookup; set it with SetModel before the analyzer is
        /// initialized.
        /// </summary>
        protected string strModel { get; set; }

        #endregion

        #region Initialization

        /// <summary>
        /// Set the port number to use for executing test command against device.
        /// Updating table object should be invoked in every individual test case
        /// whenever a fresh copy of table object per test case is made.
        /// </summary>
        /// <param name="currentPortNumber">Port number</param>
        public void SetPortNumber(int currentPortNumber)
        {
            // The port must be stored before SetInterfaceType, because that method builds its
            // command object from the stored port.
            devicePortNumber = currentPortNumber;
            QualcommTest qualcommTest = new QualcommTest(devicePortNumber, PnPDeviceManagement.InterfaceDescriptorTypeHelper.INTERFACE_DESCRIPTOR_TYPE.QCOM);
        }

        /// <summary>
        /// Set the device interface type of which to communicate against it.
        /// Updating settings of the associated test classes should be invoked
        /// in individual tco column test where fresh copy test class'es are made. 
        /// Updating test class'es is to ensure that the settings are visible in
        /// object inspector.
        /// </summary>
        /// <param name="type">Device interface, i.g. Diag, USB, etc.</param>
        public void SetInterfaceType(PnPDeviceManagement.InterfaceDescriptorTypeHelper.INTERFACE_DESCRIPTOR_TYPE type)
        {
            // When this runs before SetPortNumber, the command object is built with the port's
            // default value of 0.
            deviceInterfaceType = type;
            QualcommTest qualcommTest = new QualcommTest(devicePortNumber, deviceInterfaceType);
        }

        /// <summary>
        /// Set the table object
        /// </summary>
        /// <param name="newRfCalTable">The table object</param>
        public void SetCalTable(RFCalTable newRfCalTable)
        {
            rfCalTable = newRfCalTable;
        }

        /// <summary>
        /// Set the model name for the device against which cal factor will be loaded.
        /// </summary>
        /// <param name="newModel">Model name of the selected device</param>
        public void SetModel(string newModel)
        {
            strModel = newModel;
        }

        #endregion

        #region Measurement Assessment and Process Methods

        /// <summary>
        /// Evaluates the test results against the test spec and determines if the test has passed.
        /// This function replaces a result of positive or negative infinity or NaN with a marker value in order to avoid errors.
        /// </summary>
        /// <param name="testName">The name of the test being run.</param>
        /// <param name="spec">The test spec that contains LO/High limits, the measurement name in which to log the results, and the measurement unit.</param>
        /// <param name="result">The actual value the test produced to be compared against the spec limits.</param>
        /// <param name="status">Returns the status of the evaluation: 0 if the result is within the spec limits, 1 otherwise.</param>
        /// <param name="szTestTime">The measure time that the measurement being logged took.</param>
        /// <param name="message1">Additional information about the test result.</param>
        /// <param name="message2">Additional information about the test result.</param>
        /// <returns>0 if the test is executed without error.</returns>
        public static int EvalAndLogResults(string testName, TestSpec spec, double result, out int status, string szTestTime = null, string message1 = null, string message2 = null)
        {
            // Stays 0 on every path, so the return value never signals a failure; the pass/fail
            // result comes back through status.
            int err = 0;

            // Can't currently log infinity or NAN in the results file so log something different
            if (Double.IsPositiveInfinity(result) || Double.IsNegativeInfinity(result))
            {
                // The marker replaces an infinite result. Status holds the marker only briefly,
                // because the evaluation below overwrites it.
                result = -9039598.0;  //  So as not to be confused with another value
                status = -9039598;
                if (string.IsNullOrEmpty(message1))
                {
                    message1 = "Attempting to log an infinite (invalid) result.";
                }
            }

            // Can't currently log infinity or NAN in the results file so log something different
            if (Double.IsNaN(result))
            {
                // NaN is checked separately because it never compares equal to anything, so it
                // cannot share the infinity test.
                result = -9039485.0;  //  So as not to be confused with another value
                status = -9039485;
                if (string.IsNullOrEmpty(message1))
                {
                    message1 = "Result is not a number (NaN).";
                }
            }

            // The marker values are far below any real limit, so a replaced result fails unless a
            // spec's low limit is set below them.
            if (EvaluateResults(spec, result))
            {
                status = 0;
            }
            else
            {
                status = 1;
            }

            return err;
        }


        /// <summary>
        /// Evaluates the test results against the test spec and determines if the test has passed.
        /// </summary>
        /// <param name="spec">The test spec that contains LO/High limits, the measurement name in which to log the results, and the measurement unit.</param>
        /// <param name="result">The actual value the test produced to be compared against the spec limits.</param>
        /// <returns>Returns true if the test passed (result within the spec limits); false if the test failed.</returns>
        public static bool EvaluateResults(TestSpec spec, double result)
        {
            // Infinite and NaN results always fail before the limits are looked at, whatever the
            // limits are.
            if (Double.IsPositiveInfinity(result) || Double.IsNegativeInfinity(result))
            {
                return false;
            }
            else if (Double.IsNaN(result))
            {
                return false;
            }
            // Both limits are inclusive: with limits 10 and 20, a result of exactly 20.0 passes
            // and 20.05 fails.
            if (result >= spec.LowLimit && result <= spec.HighLimit)
            {
                return true;
            }
            else
            {
                return false;
            }
        }   
     
        #endregion

        protected string logEquipName = "Nextest2010";
    
    }
}
