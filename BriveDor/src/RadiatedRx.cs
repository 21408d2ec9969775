/*
 * Runs a radiated receive measurement as a fixed sequence of virtual steps, then checks the result
 * against limits. The constructor first checks that band, signal, and either channel or frequency
 * were moved off their not-set values. Execute or ExecuteNoInitDevice drives the steps in order:
 * start the RF generator, enable the module or set up the receiver, set the downlink level and
 * measure. A finally block then optionally disables the module and disables the generator. The
 * reading is kept in SignalLevelReading, which EvaluateAndLogResults compares with
 * bh.MeasuredSignalLevel, so Execute must run first. Every hardware step here throws until a
 * subclass overrides it.
 */
using System;
using System.Diagnostics;
using testapplication;
using Pritatro.NexTestEquipment.TestSet;
using ZendaZa;


namespace BriveDor 
{ 
    public class RadiatedRx:Radiated
    {
        /// <summary>
        /// Parameters given to the constructor; Execute reads DisableModule from it, and
        /// EvaluateAndLogResults reads TestName and MeasuredSignalLevel.
        /// </summary>
        protected RadiatedRxParameters bh;

        /// <summary>
        /// The RF signal generator that runs this device.
        /// </summary>
        protected IRfSignalGenerator RfSignalGenerator;

        /// <summary>
        /// In general, these are readings that are being measured.
        /// Can come in whatever groups necessary for the test.
        /// </summary>
        public double SignalLevelReading;
        /// <summary>
        /// sets the Signal Generator to be used in this class
        /// </summary>
        public void SetSignalGenerator(IRfSignalGenerator newSG)
        {
            RfSignalGenerator = newSG;
        }

        ///<summary>
        ///Default RadiatedRx constructor
        ///</summary>
        public RadiatedRx(RadiatedRxParameters inputParameters)
        {
            // Read Parameters
            bh = inputParameters;

            // Execute and InitDevice pass logEquipName to every log call, so it is set here from
            // the application constant.
            logEquipName = Testapplication.EQUIP_NAME_FOR_LOGGING;

            // Make sure the band and signal are set since this base class does not know how
            // Check band and signal values to ensure set by base class
            if (bh.Band == (RfBand)ushort.MaxValue)
            {
                // A value equal to ushort.MaxValue cast to the enum counts as not set, and
                // construction fails at once rather than later when the test runs.
                throw new TestApplicationException(TestAppErrorCode.InvalidParameterValue,
                        "Band variable must be set by base class.  Calibration error will follow when running",
                        TraceEventType.Critical);
            }
            if (bh.Signal == (SignalType)ushort.MaxValue)
            {
                throw new TestApplicationException(TestAppErrorCode.InvalidParameterValue,
                        "Signal variable must be set by base class.  Calibration error will follow when running",
                        TraceEventType.Critical);
            }
            // Only one of Channel and Frequency needs to be set. The check fails only when Channel
            // is still int.MinValue and Frequency is NaN; for example, Channel int.MinValue with
            // Frequency 1900.0 passes.
            if (bh.Channel == int.MinValue && double.IsNaN(bh.Frequency))
            {
                throw new TestApplicationException(TestAppErrorCode.InvalidParameterValue,
                        "Channel OR frequency variable must be set by base class.  Calibration error will follow when running",
                        TraceEventType.Critical);
            }
        }//End RadiatedRx function

        /// <summary>
        /// Full run in which enabling the module is part of the sequence.
        /// </summary>
        public virtual void Execute()
        {
            Execute(true);
        }//End Execute function

        public virtual void InitDevice()
        {
            Testapplication.Logger.LogMessage(logEquipName, "RX Radiated Execute",
                                   "Enabling module", TraceEventType.Information);

            EnableModule();
        }//End InitDevice function

        /// <summary>
        /// For runs where the module is already enabled, for example by InitDevice or by an earlier
        /// test with DisableModule set to No. It calls SetupDeviceReceiver in place of
        /// EnableModule.
        /// </summary>
        public virtual void ExecuteNoInitDevice()
        {
            Execute(false);
        }//End ExecuteNoInitDevice function

        private void Execute(bool executeEnableModule)
        {
            // Stays true when the measurement steps complete. The catch below sets it to false,
            // and the finally block rethrows a cleanup exception only while it is true.
            bool wereErrorsThrown = true;

            try
            {
                Testapplication.Logger.LogMessage(logEquipName, "RX Radiated Execute",
                           "Initializing RF generator", TraceEventType.Information);

                this.InitRfGenerator();

                if (executeEnableModule)
                {
                    Testapplication.Logger.LogMessage(logEquipName, "RX Radiated Execute",
                                        "Enabling module", TraceEventType.Information);

                    this.EnableModule();
                }
                else
                {
                    Testapplication.Logger.LogMessage(logEquipName, "RX Radiated Execute",
                                        "Setting up device receiver", TraceEventType.Information);

                    this.SetupDeviceReceiver();
                }

                // Runs after the module or receiver step and before MeasureSignal, so the
                // measurement is taken with the level already applied.
                this.SetDownlinkLevel();
                Testapplication.Logger.LogMessage(logEquipName, "RX Radiated Execute",
                                   "Measuring signal level", TraceEventType.Information);

                // Stored in the field so EvaluateAndLogResults can use it later; if MeasureSignal
                // throws, the previous value is kept.
                SignalLevelReading = this.MeasureSignal();
                Testapplication.Logger.LogMessage(logEquipName, "RX Radiated Execute",
                                   "Signal level = " + SignalLevelReading, TraceEventType.Information);
            }
            catch (Exception e)
            {
                // Marks the measurement as failed, so the finally block suppresses any cleanup
                // exception and this exception is the one that leaves the method.
                wereErrorsThrown = false; // make sure to run below, the following catch will throw if necessary
                Testapplication.Logger.LogMessage(logEquipName, "RX Radiated Execute Exception", e.Message + System.Environment.NewLine + e.StackTrace, TraceEventType.Information);
                // throw out original exception
                throw e;
            }
            finally
            {
                try
                {
                    // Disabling is skipped when the parameter is No, so the next test can reuse
                    // the enabled module. If DisableModule throws, DisableRfGenerator below is
                    // skipped because both share one try.
                    if (bh.DisableModule == YesNoParameter.Yes)
                    {
                        Testapplication.Logger.LogMessage(logEquipName, "RX Radiated Execute",
                                           "Disabling module", TraceEventType.Information);

                        this.DisableModule();
                    }

                    Testapplication.Logger.LogMessage(logEquipName, "RX Radiated Execute",
                                       "Disabling RF Generator", TraceEventType.Information);

                    this.DisableRfGenerator();
                }
                catch (Exception e)
                {
                    // Example: MeasureSignal throws and DisableRfGenerator also throws. The flag
                    // is false, so the second exception is dropped and the MeasureSignal exception
                    // propagates. After a clean measurement, a cleanup exception is rethrown.
                    if (wereErrorsThrown)
                    {
                        throw e;
                    }
                }
            }
        }//End Execute function

        public virtual void EvaluateAndLogResults()
        {
            int evalResult = 0;
            int finalResult = 0;
            String measurementDisplayUnits = string.Empty;

            // Call the Function in RadiatedTest
            Radiated.EvalAndLogResults(bh.TestName,
                                                 bh.MeasuredSignalLevel,
                                                 this.SignalLevelReading,
                                                 out evalResult);

            // Zero is treated as a pass; any other value is a failure code.
            if (evalResult != 0)
                finalResult = evalResult;

            // Subclass-specific evaluations
            evalResult = this.EvalAndLogTestSpecificResults();

            // A nonzero code from the shared check is kept unless the subclass check also returns
            // nonzero, in which case the subclass code wins. Shared 3 with subclass 5 throws with
            // 5; shared 3 with subclass 0 throws with 3.
            if (evalResult != 0)
                finalResult = evalResult;

            // Both checks run before this throw, so a failing shared check does not stop the
            // subclass check from running.
            if (finalResult != 0)
            {
                throw new TestApplicationException(finalResult, "FAILED_LIMITS_CHECK", TraceEventType.Error);
            }
        }//End EvaluateAndLogResults function

        protected void Log(string group, string message, TraceEventType logLevel)
        {
            // Unlike the logging in Execute, this uses the application constant directly rather
            // than logEquipName, with a group chosen by the caller.
            Testapplication.Logger.LogMessage(Testapplication.EQUIP_NAME_FOR_LOGGING, group, message, logLevel);
        }//End Log function
        /// <summary>
        /// Initializes the rf generator to be used with this test
        /// </summary>
        public virtual void InitRfGenerator()
        {
            // Each hardware step from here down throws UnSupportedFeatureOrFunction until
            // overridden, so a subclass that misses one fails at that step of Execute.
            throw new TestApplicationException(TestAppErrorCode.UnSupportedFeatureOrFunction,
                                                "InitRfGenerator in RadiatedRx.cs is not defined - class using this must define it at this time",
                                                TraceEventType.Critical);
        }

        public virtual void DisableRfGenerator()
        {
            throw new TestApplicationException(TestAppErrorCode.UnSupportedFeatureOrFunction,
                                                "DisableRfGenerator in RadiatedRx.cs is not defined - class using this must define it at this time",
                                                TraceEventType.Critical);
        }

        public virtual void SetDownlinkLevel()
        {
            throw new TestApplicationException(TestAppErrorCode.UnSupportedFeatureOrFunction,
                                                "SetRfLevel in RadiatedRx.cs is not defined - class using this must define it at this time",
                                                TraceEventType.Critical);
        }

        public virtual void EnableModule()
        {
            throw new TestApplicationException(TestAppErrorCode.UnSupportedFeatureOrFunction,
                                                "EnableModule in RadiatedRx.cs is not defined - class using this must define it at this time",
                                                TraceEventType.Critical);
        }

        public virtual void DisableModule()
        {
            throw new TestApplicationException(TestAppErrorCode.UnSupportedFeatureOrFunction,
                                                "DisableModule in RadiatedRx.cs is not defined - class using this must define it at this time",
                                                TraceEventType.Critical);
        }

        public virtual void SetupDeviceReceiver()
        {
            throw new TestApplicationException(TestAppErrorCode.UnSupportedFeatureOrFunction,
                                               "SetupDeviceReceiver in RadiatedRx.cs is not defined - class using this must define it at this time",
                                               TraceEventType.Critical);
        }

        public virtual double MeasureSignal()
        {
            throw new TestApplicationException(TestAppErrorCode.UnSupportedFeatureOrFunction,
                                               "MeasureSignal in RadiatedRx.cs is not defined - class using this must define it at this time",
                                               TraceEventType.Critical);
        }

        public virtual int EvalAndLogTestSpecificResults()
        {
            // The default of zero adds no failure in EvaluateAndLogResults; a subclass returns a
            // nonzero code to fail the limits check.
            return 0;
        }

        public virtual string RxPathUutString()
        {
            throw new TestApplicationException(TestAppErrorCode.UnSupportedFeatureOrFunction, "'RxPathUutString' not defined in derived class", TraceEventType.Critical);
        }
    }//end class
}//end namespace
