/*
 * Clears the accelerometer's stored minimum and maximum readings, then asks the operator to rotate
 * the phone and set it still. A fresh GET_READING is then checked against the device's limits, and
 * that check is handed to citUser.WaitFail as its condition.
 */
using System;
using Moto;
using ZendaZa;

namespace RendaVio
{
    public class AccelerometerLimitsCqaApk : CqaTest
    {
        #region Properties
        private string TAG { get { return GetType().FullName; } }

        protected override string ActivityName
        {
            get { return "Sensor_Accelerometer"; }
        }
        #endregion

        #region Methods

        protected override StepResult TestRun(IDevice device, ICache cache)
        {
            // Clearing first means the min and max values checked later come only from motion made
            // after this prompt.
            Tell("CLEAR_MAX_MIN_READINGS");
            var prompt =  Locale.Xlate("Please rotate the phone in all possible directions, then place in a still position.");

            var result = citUser.WaitFail(prompt, PromptTitle, () =>
            {
                return CheckResult(device);
            });
            
            return ToTestResult(result);
        }

        private bool CheckResult(IDevice device)
        {
            var results = Tell("GET_READING");

            // These seven names, with the GET_READING results and the device, are passed to
            // CheckLimits.
            var checkValues = new String[] {
                                            "MIN_ACCELEROMETER_X", "MIN_ACCELEROMETER_Y", "MIN_ACCELEROMETER_Z",
                                            "MAX_ACCELEROMETER_X", "MAX_ACCELEROMETER_Y", "MAX_ACCELEROMETER_Z",
                                            "TOTAL_ACCELERATION" };

            // Only StepResult.Passed maps to true; every other result reads as false.
            return (CheckLimits(device, checkValues, results) == StepResult.Passed);
        }
        #endregion
    }
}
