/*
 * Runs one radiated transmit measurement as a fixed sequence of virtual steps, then checks the
 * stored results against limits held in the parameters object. A caller builds the object with
 * filled-in parameters and hands in a power meter through SetPowerMeter. It then calls Execute or
 * ExecuteNoInitDevice, which runs meter setup, module enable, TX on, power measurement and TX off,
 * leaving the rounded power in powerReading. EvaluateAndLogResults then compares powerReading and
 * the four stored current readings against the limits in bg, throwing one exception if any check
 * failed.
 */
using System;
using System.Diagnostics;
using ZendaZa;

namespace BriveDor
{
    /// <summary>
    /// Base sequence for radiated TX tests. The measurement steps throw until a subclass overrides
    /// them; EnableModule and DisableModule do nothing by default.
    /// </summary>
    public class RadiatedTx : Radiated
    {
        /// <summary>
        /// The constructor's parameters object. Execute reads its DisableModule flag, and
        /// EvaluateAndLogResults reads its test name, measurement flags and limits from it.
        /// </summary>
        protected RadiatedTxParameters bg;
        /// <summary>
        /// Uses the runtime type, so log lines written from here carry the subclass's full name
        /// rather than this class's.
        /// </summary>
        protected string TAG { get { return this.GetType().FullName; } }
        /// <summary>
        /// These four currents feed EvaluateAndLogResults, which subtracts them to get drain and
        /// delta values; for example, a module-on current of 120 and a first TX-off current of 20
        /// give a module drain of 100.
        /// </summary>
        protected double AbsoluteTxOffCurrentBeforeEnablingTx;
        protected double AbsoluteModuleOnCurrent;
        protected double AbsoluteTxOnCurrent;
        protected double AbsoluteTxOffCurrentAfterDisablingTx;
        /// <summary>
        /// Public so the test can read it after Execute returns; Execute stores the measured value
        /// rounded to two decimals, so 14.876 is kept as 14.88.
        /// </summary>
        public double powerReading;
        public double FrequencyErrorReading;

        /// <summary>
        /// Subclass steps call this meter during InitRfAnalyzer and MeasurePower, so SetPowerMeter
        /// must be called before Execute; with no meter set, the first call on it throws
        /// NullReferenceException.
        /// </summary>
        protected IPowerMeter PowerMeter { get; set; }

        /// <summary>
        /// Only SetSignalAnalyzer assigns this, since the setter is private to this class.
        /// </summary>
        protected IRfSignalAnalyzer RfSignalAnalyzer { get; private set; }

        public void SetPowerMeter(IPowerMeter newPowerMeter)
        {
            Moto.Log.Info(TAG, "SetPowerMeter.");
            this.PowerMeter = newPowerMeter;
        }

        public void SetSignalAnalyzer(IRfSignalAnalyzer sa)
        {
            Moto.Log.Info(TAG, "Set Signal Analyzer for radiated tx modulation test...");
            this.RfSignalAnalyzer = sa;
        }

        /// <summary>
        /// Base constructors run before a subclass constructor body, so these checks happen before
        /// a subclass stores its own reference to the same parameters. A null parameters object
        /// throws NullReferenceException at the Band check.
        /// </summary>
        public RadiatedTx(RadiatedTxParameters inputParameters)
        {
            this.bg = inputParameters;

            // ushort.MaxValue and Int32.MinValue mark Band, Signal and Channel as not set. The
            // constructor throws for any of them, so these fields must be filled in before
            // construction.
            if (this.bg.Band == (Pritatro.NexTestEquipment.TestSet.RfBand)ushort.MaxValue)
            {
                throw new TestApplicationException(TestAppErrorCode.InvalidParameterValue,
                    "Band variable must be set by base class.  Calibration error will follow when running",
                    TraceEventType.Critical);
            }
            if (this.bg.Signal == (ZendaZa.SignalType)ushort.MaxValue)
            {
                throw new TestApplicationException(TestAppErrorCode.InvalidParameterValue,
                    "Signal variable must be set by base class.  Calibration error will follow when running",
                    TraceEventType.Critical);
            }
            if (this.bg.Channel == (Int32.MinValue))
            {
                throw new TestApplicationException(TestAppErrorCode.InvalidParameterValue,
                    "Channel variable must be set by base class.  Calibration error will follow when running",
                    TraceEventType.Critical);
            }
        }


        /// <summary>
        /// Full sequence including EnableModule.
        /// </summary>
        public virtual void Execute()
        {
            this.Execute(true);
        }

        /// <summary>
        /// Same sequence but skips EnableModule; DisableModule is still decided by the parameters
        /// flag.
        /// </summary>
        public virtual void ExecuteNoInitDevice()
        {
            this.Execute(false);
        }

        /// <summary>
        /// Order matters: the meter is set up first, the module is enabled, TX runs, and power is
        /// measured while transmitting. If any step throws, TxOff is skipped, so the handset may
        /// keep transmitting.
        /// </summary>
        private void Execute(bool executeEnableModule)
        {
            
            try
            {
                this.InitRfAnalyzer();

                // The flag only gates EnableModule; every later step runs either way.
                if (executeEnableModule)
                {
                    this.EnableModule();
                }

                this.TxOn();

                // Rounded to two decimals before it is stored, so the limit check sees the rounded
                // value.
                this.powerReading = Math.Round(this.MeasurePower(),2);
                // TX is turned off only after MeasurePower has returned a reading, so power is
                // always taken while the handset is transmitting.
                this.TxOff();
                // DisableModule does nothing in this class, so a Yes here has an effect only if a
                // subclass overrides it.
                if (this.bg.DisableModule == YesNoParameter.Yes)
                {
                    this.DisableModule();
                }
                
            }
            catch (Exception ex)
            {
                // The stack trace is written here together with the message, before the rethrow.
                Moto.Log.Error(TAG, ex.Message + Environment.NewLine + ex.StackTrace);
                // "throw ex" resets the stack trace. The log line above is the only record of
                // where the exception came from.
                throw ex;
            }
        }

        /// <summary>
        /// Runs every enabled check, even after an earlier one fails. The last nonzero error code
        /// wins and is thrown once at the end.
        /// </summary>
        public virtual void EvaluateAndLogResults()
        {
            // findError is reused by each check below; overallError stays 0 while every check
            // passes.
            int findError, overallError;
            findError = overallError = 0;
            string TestDescriptor = string.Empty;

            // Each current check runs only when its own Yes/No flag is set, so with all flags at
            // No only the power limit is evaluated.
            if (this.bg.MeasFirstOffCurrent == YesNoParameter.Yes)
            {
                BriveDor.Radiated.EvalAndLogResults(this.bg.TestName, this.bg.ModuleOffCurrent, this.AbsoluteTxOffCurrentBeforeEnablingTx, out findError, null, TestDescriptor, null);
                if (findError != 0)
                {
                    overallError = findError;
                }
            }

            if (this.bg.MeasModuleDrain == YesNoParameter.Yes)
            {
                // Module drain is the module-on current minus the first TX-off current, for
                // example 120 minus 20 giving 100.
                double moduleDrainCurrent = this.AbsoluteModuleOnCurrent - this.AbsoluteTxOffCurrentBeforeEnablingTx;
                BriveDor.Radiated.EvalAndLogResults(this.bg.TestName, this.bg.ModuleDrainCurrent, moduleDrainCurrent, out findError, null, TestDescriptor, null);
                if (findError != 0)
                {
                    overallError = findError;
                }
            }
            if (this.bg.MeasAbsoluteTxOnCurrent == YesNoParameter.Yes)
            {
                BriveDor.Radiated.EvalAndLogResults(this.bg.TestName, this.bg.TxOnCurrent, this.AbsoluteTxOnCurrent, out findError, null, TestDescriptor, null);
                if (findError != 0)
                {
                    overallError = findError;
                }
            }
            if (this.bg.MeasTxOffCurrent == YesNoParameter.Yes)
            {
                BriveDor.Radiated.EvalAndLogResults(this.bg.TestName, this.bg.TxOffCurrent, this.AbsoluteTxOffCurrentAfterDisablingTx, out findError, null, TestDescriptor, null);
                if (findError != 0)
                {
                    overallError = findError;
                }   
            }
            if (this.bg.MeasTxOnDeltaCurrent == YesNoParameter.Yes)
            {
                double moduleDrainCurrent = double.NaN;
                // The TX-on delta is measured from the module-on current when module drain is
                // measured, and from the first TX-off current otherwise.
                if (this.bg.MeasModuleDrain == YesNoParameter.Yes)
                {
                    moduleDrainCurrent = this.AbsoluteTxOnCurrent - this.AbsoluteModuleOnCurrent;
                }
                else
                {
                    moduleDrainCurrent = this.AbsoluteTxOnCurrent - this.AbsoluteTxOffCurrentBeforeEnablingTx;
                }
                BriveDor.Radiated.EvalAndLogResults(this.bg.TestName, this.bg.TxOnDeltaCurrent, moduleDrainCurrent, out findError, null, TestDescriptor, null);
                if (findError != 0)
                {
                    overallError = findError;
                }
            }
            // The power limit is always checked, whatever the current-measurement flags are set
            // to.
            BriveDor.Radiated.EvalAndLogResults(this.bg.TestName, this.bg.MeasuredPower, this.powerReading, out findError, null, TestDescriptor, null);
            if (findError != 0)
            {
                overallError = findError;
            }

            if (overallError != 0)
            {
                // The code of the last failing check becomes the exception's error code; the
                // message is the same for every failure.
                throw new TestApplicationException(overallError, "FAILED_LIMITS_CHECK", TraceEventType.Error);
            }
        }


        /// <summary>
        /// Execute calls this first, so a subclass that does not override it fails before any
        /// command reaches the handset.
        /// </summary>
        public virtual void InitRfAnalyzer()
        {
            throw new TestApplicationException(TestAppErrorCode.UnSupportedFeatureOrFunction,
                    "InitRfAnalyzer in RadiatedTx.cs is not defined - class using this must define it at this time",
                    TraceEventType.Critical);
        }

        public virtual double MeasurePower()
        {
            throw new TestApplicationException(TestAppErrorCode.UnSupportedFeatureOrFunction,
                    "MeasurePower in RadiatedTx.cs is not defined - class using this must define it at this time",
                    TraceEventType.Critical);
        }

        /// <summary>
        /// Execute never calls this or MeasureTxSignalQuality, so they run only when a caller
        /// invokes them directly.
        /// </summary>
        public virtual double MeasureFrequencyError()
        {
            throw new TestApplicationException(TestAppErrorCode.UnSupportedFeatureOrFunction,
                    "MeasureFrequencyError in RadiatedTx.cs is not defined - class using this must define it at this time",
                    TraceEventType.Critical);
        }

        public virtual double MeasureTxSignalQuality()
        {
            throw new TestApplicationException(TestAppErrorCode.UnSupportedFeatureOrFunction,
                    "MeasureTxSignalQuality in RadiatedTx.cs is not defined - class using this must define it at this time",
                    TraceEventType.Critical);
        }

        /// <summary>
        /// EnableModule and DisableModule default to doing nothing, so a subclass without module
        /// control can still run Execute.
        /// </summary>
        public virtual void EnableModule()
        {

        }//end of EnableModule

        public virtual void DisableModule()
        {

        }//end of DisableModule


        /// <summary>
        /// TxOn and TxOff must both be overridden; Execute calls them around MeasurePower.
        /// </summary>
        public virtual void TxOn()
        {
            throw new TestApplicationException(TestAppErrorCode.UnSupportedFeatureOrFunction,
                    "TxOn in RadiatedTx.cs is not defined - class using this must define it at this time",
                    TraceEventType.Critical);
        }

        public virtual void TxOff()
        {
            throw new TestApplicationException(TestAppErrorCode.UnSupportedFeatureOrFunction,
                    "TxOff in RadiatedTx.cs is not defined - class using this must define it at this time",
                    TraceEventType.Critical);
        }

        /// <summary>
        /// Neither this nor SetDutTxPowerLevel is called by Execute or EvaluateAndLogResults; each
        /// throws until a subclass provides it.
        /// </summary>
        public virtual string TxPathUutString()
        {
            throw new TestApplicationException(TestAppErrorCode.UnSupportedFeatureOrFunction,
                "'TxPathUutString' not defined in derived class",
                TraceEventType.Critical);
        }

        public virtual void SetDutTxPowerLevel(double txPowerLevel)
        {
            throw new TestApplicationException(TestAppErrorCode.UnSupportedFeatureOrFunction,
                "SetDutTxPowerLevel in RadiatedTx.cs is not defined - dervied class must provide implementation for this function.",
                TraceEventType.Critical);
        }
    }
}
