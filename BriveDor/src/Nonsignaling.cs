using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Windows.Forms;
using System.Threading;
using testapplication;
using Pritatro.NexTestEquipment;
using Pritatro.NexTestEquipment.TestSet;
using ZendaZa;
using PnPDeviceManagement;

namespace BriveDor
{
    /// <summary>
    /// Base for nonsignaling runners. Execute drives connection, measurement, evaluation and
    /// cleanup through virtual hooks that derived classes fill in.
    /// </summary>
    public class Nonsignaling
    {
        #region Static fields
        /// <summary>
        /// Static, so every instance and QualcommTest see the last value written by SetDevice.
        /// </summary>
        public static int devicePortNumber = 1;
        public static InterfaceDescriptorTypeHelper.INTERFACE_DESCRIPTOR_TYPE deviceInterfaceType = InterfaceDescriptorTypeHelper.INTERFACE_DESCRIPTOR_TYPE.USONMUSB;
        #endregion

        #region Constants
        public enum ConnectionState { Unknown = 0, NotConnected = 1, ConnectedWithCorrectTechnology = 2, ConnectedWithWrongTechnology = 3 };
        #endregion

        #region Variables
        protected NonsignalingParameters bn;

        //Downlink
        protected BackgroundWorker DownlinkRxQualityThread;
        protected Exception DownlinkRxQualityMeasurementFailure;
        protected AutoResetEvent DownlinkRxQualityMeasurementComplete;
        protected bool DownlinkRxQualityMeasurementAbort;
        protected AutoResetEvent UplinkPowerIsValidEvent = new AutoResetEvent( false );

        protected string strModel = "";
        protected string strESN = "";
        protected bool CriticalResultFailure;
        #endregion

        #region Properties and fields
        protected ZendaZa.ITestSet testSet { get; set; }
        protected RFCalTable rfCalTable { get; set; }
        protected ZendaZa.ILog Log { get; set; }
        protected ZendaZa.IDevice device { get; set; }
        protected RfTest rfTest { get; set; }
        protected string logEquipName;
        protected Thread DownlinkRxQualityMeasurementThread;

        public bool IsGlobalDutReportLoggingEnabled;
        #endregion

        #region Accessors
        public static SignalType ConnectedSignalType { get; protected set; }
        #endregion

        #region Handoff objects
        //Signal Generator
        protected ITestSet RfSignalGenerator { get; private set; }
        protected ITestSet RfSignalAnalyzer { get; private set; }

        #endregion

        #region Configure objects
        /// <summary>
        /// testSet is still null here, so the signal generator and analyzer stay null until
        /// SetTestSet is called.
        /// </summary>
        public Nonsignaling( NonsignalingParameters inputParameters )
        {
            bn = inputParameters;
            logEquipName = GetType().FullName;
            RfSignalGenerator = testSet;
            RfSignalAnalyzer = testSet;

            //Downlink
            DownlinkRxQualityThread = new BackgroundWorker();
            DownlinkRxQualityThread.WorkerReportsProgress = true;
            DownlinkRxQualityThread.DoWork += new DoWorkEventHandler( DownlinkRxQualityBackgroundWorker_DoWork );
            DownlinkRxQualityThread.RunWorkerCompleted += new RunWorkerCompletedEventHandler( DownlinkRxQualityBackgroundWorker_RunWorkerCompleted );
            DownlinkRxQualityThread.ProgressChanged += new ProgressChangedEventHandler( DownlinkRxQualityBackgroundWorker_ProgressChanged );
            DownlinkRxQualityMeasurementFailure = null;
            DownlinkRxQualityMeasurementComplete = new AutoResetEvent( false );

            //Update UI
            Application.DoEvents();

            CriticalResultFailure = false;
        }
        #endregion

        #region SetTestSet
        public void SetTestSet( ITestSet newTestSet )
        {
            testSet = newTestSet;
            
            // Generator and analyzer are both the one test set, so they must be kept in step with
            // testSet.
            RfSignalAnalyzer = newTestSet;
            RfSignalGenerator = newTestSet;
        }
        #endregion

        #region SetCalTable
        public void SetCalTable( RFCalTable newRfCalTable )
        {
            rfCalTable = newRfCalTable;
        }
        #endregion

        #region SetModel
        public void SetModel( string newStrModel )
        {
            strModel = newStrModel;
        }
        #endregion

        #region SetESN
        public void SetESN( string newstrESN )
        {
            strESN = newstrESN;
        }
        #endregion

        #region SetLog
        public void SetLog( ILog newLog )
        {
            Log = newLog;
        }
        #endregion

        #region SetDevice

        /// <summary>
        /// Sets the device to be tested.
        /// </summary>
        /// <param name="newDevice">The device instance used in test.</param>
        public void SetDevice( IDevice newDevice )
        {
            device = newDevice;
            devicePortNumber = device.PortNumber;
            // Only device manager names containing "Networking" set the interface type. Other
            // names keep whatever static value is already there.
            if ( device.DeviceManagerName.Contains( "Networking" ) )
            {
                deviceInterfaceType = InterfaceDescriptorTypeHelper.INTERFACE_DESCRIPTOR_TYPE.USONMUSB;
            }
            // Copies the values into QualcommTest statics, so later Qualcomm calls address the
            // same port.
            QualcommTest.deviceInterfaceType = deviceInterfaceType;
            QualcommTest.devicePortNumber = devicePortNumber;
        }
        /// <summary>
        /// Sets the RF test that runs this connection.
        /// </summary>
        /// <param name="newrfTest">The RF test instance.</param>
        public void SetRfTest( RfTest newrfTest )
        {
            rfTest = newrfTest;
        }
        #endregion

        #region EstablishConnection (virtual)
        /// <summary>
        /// Static and shared across runners. Null means no connection is active.
        /// </summary>
        public static Nonsignaling ActiveConnection = null;
        public virtual void EstablishConnection() { }
        #endregion

        #region DoHardHandoff (virtual)
        /// <summary>
        /// Performs a hard handoff to retune test set for new downlink channel or power level without un-registering from system.
        /// </summary>
        public virtual void DoHardHandoff() { }
        #endregion

        #region TerminateConnection (virtual)
        /// <summary>
        /// Terminates the active nonsignaling link.
        /// </summary>
        public virtual void TerminateConnection() { }
        #endregion

        #region ConfigureUplink (virtual)
        /// <summary>
        /// Configure the DUT to transmit on the uplink.
        /// </summary>
        public virtual void ConfigureUplink() { }
        #endregion

        #region SetupTestSetForConnection (virtual)
        /// <summary>
        /// Configures the Test Set for connection.
        /// </summary>
        public virtual void SetupTestSetForConnection() { }
        #endregion

        #region SetupTestSetForMeasurement (virtual)
        /// <summary>
        /// Configures the Test Set for measurement.
        /// </summary>
        public virtual void SetupTestSetForMeasurement() { }
        #endregion

        #region CleanUpAfterPass (virtual)
        /// <summary>
        /// Performs cleanup when a test completes successfully.
        /// </summary>
        public virtual void CleanUpAfterPass() { }
        #endregion

        #region CleanUpAfterFail (virtual)
        /// <summary>
        /// Performs cleanup when a test fails.
        /// </summary>
        public virtual void CleanUpAfterFail() { }
        #endregion

        #region EvaluateAndLogResults (virtual)
        /// <summary>
        /// Evaluates and logs the measurement results.
        /// </summary>
        public virtual void EvaluateAndLogResults() { }
        #endregion

        #region MeasureUplinkQuality (virtual)
        /// <summary>
        /// Performs measure of quality for the active uplink metrics.
        /// </summary>
        public virtual void MeasureUplinkQuality() { }
        #endregion

        #region IsFailureExceptionOnlyLimitFailure
        /// <summary>
        /// Determine if exception is because data failed against limits rather than because measurement broke
        /// </summary>
        /// <param name="failureException">Exception to test.</param>
        /// <returns>True if exception is because data failed against limits rather than because measurement broke.</returns>
        public bool IsFailureExceptionOnlyLimitFailure( Exception failureException )
        {
            // Anything that is not a TestApplicationException counts as a broken measurement.
            TestApplicationException failureException2 = failureException as TestApplicationException;

            if ( failureException2 == null )
            {
                return false;
            }
            if ( !String.IsNullOrEmpty( failureException2.Message ) )
            {
                // Exact match, including the CRLF layout. These two messages count as limit
                // failures whatever the error code and status are.
                if ( failureException2.Message.Equals( "Error code: 1\r\n\r\nDetails:\r\n" ) || failureException2.Message.Equals( "Error code: -1\r\n\r\nDetails:\r\n" ) )
                {
                    return true;
                }
            }
            // Otherwise it is a limit failure only when there is no error code and the status is
            // Fail.
            if ( failureException2.ErrorCode != TestAppErrorCode.NoError )
            {
                return false;
            }
            if ( failureException2.Status != TestStatusType.Failed )
            {
                return false;
            }
            return true;
        }
        #endregion

        #region MeasureDownlinkRxQuality (virtual)
        /// <summary>
        /// Measures the Rx quality.
        /// </summary>
        public virtual void MeasureDownlinkRxQuality() { DownlinkRxQualityMeasurementFailure = new NotSupportedException( "MeasureRxDownlinkQuality must be overridden by derived class." ); }
        #endregion

        #region MeasureRssi (virtual)
        /// <summary>
        /// Measures the RSSI.
        /// </summary>
        public virtual Exception MeasureRssi() { return new NotSupportedException( "MeasureRssi must be overridden by derived class." ); }
        #endregion

        #region MeasureRxErrorRate
        /// <summary>
        /// Measures the Rx error rate.
        /// </summary>
        /// <param name="rxSensitivitySearchMode">The unit of measure for the Rx saturation/sensitivity threshold (BER, FER, or packet error).</param>
        /// <returns>The Rx error rate.</returns>
        protected virtual double MeasureRxErrorRate( RxSensitivitySearchModeType rxSensitivitySearchMode )
        {
            throw new NotSupportedException( "MeasureRxErrorRate must be overridden by derived class." );
        }
        #endregion

        #region ReadDutReportLogs (virtual)
        /// <summary>
        /// Reads the DUT report logs.
        /// </summary>
        public virtual void ReadDutReportLogs() { }
        #endregion

        #region IsEstablishingConnectionRequired (virtual)
        /// <summary>
        /// Indicate whether connection needs to be established based on current active connection.
        /// </summary>
        public virtual YesNoParameter IsEstablishingConnectionRequired()
        {
            // The base ConnectedState always returns Unknown, so without an override a connection
            // is always requested.
            if ( ( ConnectedState != ConnectionState.ConnectedWithCorrectTechnology ) && ( bn != null ) )
            {
                testapplication.Testapplication.Logger.LogMessage( logEquipName, "Connect", string.Format( "Need to establish connection since current connected state is '{0}'.  Active connection type is '{1}'.", ConnectedState, ActiveConnectionType ), TraceEventType.Information );
                bn.EstablishConnection = YesNoParameter.Yes;
            }
            else
            {
                bn.EstablishConnection = YesNoParameter.No;
            }
            return bn.EstablishConnection;
        }
        #endregion

        #region DownlinkRxQualityBackgroundWorker_DoWork
        /// <summary>
        /// Measures the downlink Rx quality.
        /// </summary>
        private void DownlinkRxQualityBackgroundWorker_DoWork( object sender, DoWorkEventArgs e )
        {
            MeasureDownlinkRxQuality();
        }
        #endregion

        #region DownlinkRxQualityBackgroundWorker_RunWorkerCompleted
        private void DownlinkRxQualityBackgroundWorker_RunWorkerCompleted( object sender, RunWorkerCompletedEventArgs e )
        {
            DownlinkRxQualityMeasurementComplete.Set();
        }
        #endregion

        #region DownlinkRxQualityBackgroundWorker_ProgressChanged
        private void DownlinkRxQualityBackgroundWorker_ProgressChanged( object sender, ProgressChangedEventArgs e )
        {
        }
        #endregion

        #region Execute (virtual)
        /// <summary>
        /// Runs the selected test in series or parallel.
        /// </summary>
        public virtual void Execute()
        {
            // Cleared at the start of every run so a previous run's result does not carry over.
            CriticalResultFailure = false;

            // First assume no VFS
            bn.EnableVfs = YesNoParameter.No;

            if ( bn.EnableVfs == YesNoParameter.Yes )
            {
                try
                {
                    // VFS test
                    ExecuteVfs();
                }
                catch(Exception ex)
                {
                    CleanUpAfterFail();
                    throw ex;
                }
            }
            else
            {
                // Serial test
                try
                {
                    ExecuteSerial();
                }
                catch( Exception ex )
                {
                    CleanUpAfterFail();
                    // The stack trace is logged here before the rethrow.
                    testapplication.Testapplication.Logger.LogMessage( logEquipName, "ExecuteSerial", ex.Message+Environment.NewLine+ex.StackTrace, TraceEventType.Error );
                    throw ex;
                }
            }
        }

        /// <summary>
        /// Runs the selected test in series.
        /// </summary>
        public virtual void ExecuteSerial()
        {
            // Two nested retry loops. The outer one repeats the whole channel sweep through
            // RetryPerformance. The inner one repeats a single power step through
            // RetryMeasurement. The counters pass the attempt number, starting at 1.
            Int32 performanceExecutionNumber = 0;
            Int32 measurementExecutionNumber = 0;
            Boolean isRetryForPerformance = false;
            Boolean isRetryForMeasurement = false;
            do
            {
                try
                {
                    isRetryForPerformance = false;
                    performanceExecutionNumber++;
                    // ChannelIndex and the power indexes live on bn so the overridden hooks can
                    // read which step is running.
                    for( bn.ChannelIndex = 0; bn.ChannelIndex < bn.TotalChannels; bn.ChannelIndex++ )
                    {
                        bn.DownlinkPowerIndex = 0;
                        bn.UplinkPowerIndex = 0;

                        //Establish connection if needed
                        if( ( bn.TerminateConnection == YesNoParameter.Yes ) || ( bn.IsDownlinkBeingMeasured ) || ( bn.IsUplinkBeingMeasured ) || ( bn.IsBandChangeInConnection ) )
                        {
                            SetupTestSetForConnection();
                        }
                        // A connection is established only on the first channel. Later channels
                        // retune with a hard handoff instead.
                        if( ( bn.EstablishConnection == YesNoParameter.Yes ) && ( bn.ChannelIndex == 0 ) )
                        {
                            EstablishConnection();
                        }
                        else if( ( bn.IsDownlinkBeingMeasured ) || ( bn.IsUplinkBeingMeasured ) || ( bn.IsBandChangeInConnection ) )
                        {
                            DoHardHandoff();
                        }

                        for( bn.DownlinkPowerIndex = 0; bn.DownlinkPowerIndex < bn.DownlinkPowersForMeasurements.Length; bn.DownlinkPowerIndex++ )
                        {
                            // The retry count restarts for each downlink power.
                            measurementExecutionNumber = 0;
                            do
                            {
                                try
                                {
                                    DownlinkRxQualityMeasurementFailure = null;
                                    isRetryForMeasurement = false;
                                    measurementExecutionNumber++;
                                    // Uplink and downlink steps move together. Example: downlink
                                    // index 1 measures the uplink entry at index 1.
                                    bn.UplinkPowerIndex = bn.DownlinkPowerIndex;
                                    // Reset each attempt so anything waiting for valid uplink
                                    // power blocks until this attempt signals it.
                                    UplinkPowerIsValidEvent.Reset();

                                    //Send User message and wait to set up rf signal generator
                                    if( ( bn.DownlinkPowerIndex > 0 ) || ( measurementExecutionNumber > 1 ) )
                                    {
                                        DoHardHandoff();
                                    }
                                    if( ( bn.IsDownlinkBeingMeasured ) || ( bn.IsUplinkBeingMeasured ) )
                                    {
                                        SetupTestSetForMeasurement();
                                    }

                                    if( ( bn.IsDownlinkBeingMeasured ) || ( bn.IsUplinkBeingMeasured ) ||
                                        ( bn.EstablishConnection == YesNoParameter.Yes ) )
                                    {
                                        ConfigureUplink();
                                    }

                                    if( ( bn.IsUplinkBeingMeasured ) || ( bn.IsDownlinkBeingMeasured ) )
                                    {
                                        // Turn ON/OFF DUT Report. We need to turn off the DUT Report logging for Lite Mode HV tests.
                                        if( bn.DutReportLogging == OnOffState.On )
                                            ReadDutReportLogs();
                                    }

                                    // Download Rx Quality in thread since this is only execution which blocks UI
                                    if( bn.IsDownlinkBeingMeasured )
                                    {
                                        // The downlink measurement runs on its own thread
                                        // alongside the uplink measurement. It reports failure
                                        // through DownlinkRxQualityMeasurementFailure, not by
                                        // throwing.
                                        DownlinkRxQualityMeasurementThread = new Thread( MeasureDownlinkRxQuality );
                                        DownlinkRxQualityMeasurementThread.Name = bn.TestName;
                                        DownlinkRxQualityMeasurementThread.Priority = ThreadPriority.Normal;
                                        DownlinkRxQualityMeasurementThread.Start();
                                    }

                                    // Upload Tx Quality
                                    if( bn.IsUplinkBeingMeasured )
                                    {
                                        MeasureUplinkQuality();
                                    }

                                    // Wait for measurements to complete
                                    WaitForMeasurementThreadsToComplete( true );

                                    // Throw error if any measurement threa reported one
                                    if( DownlinkRxQualityMeasurementFailure != null )
                                    {
                                        throw DownlinkRxQualityMeasurementFailure;
                                    }

                                    // Analyze measurement results
                                    if( bn.EvaluateAndLogResults == YesNoParameter.Yes )
                                    {
                                        EvaluateAndLogResults();
                                    }

                                }
                                catch( Exception ex )
                                {
                                    testapplication.Testapplication.Logger.LogMessage( logEquipName, "ExecuteSerial", "Exception captured for ChannelIndex " + bn.ChannelIndex + ", DownlinkPowerIndex " + bn.DownlinkPowerIndex + Environment.NewLine + ex.Message + Environment.NewLine + ex.StackTrace, TraceEventType.Information );

                                    // Unblock other thread in case it is waiting for uplink power to be valid
                                    UplinkPowerIsValidEvent.Set();
                                    WaitForMeasurementThreadsToComplete( false );
                                    isRetryForMeasurement = RetryMeasurement( ex, measurementExecutionNumber );
                                    if( !isRetryForMeasurement )
                                    {
                                        throw ex;
                                    }

                                }
                            } while( isRetryForMeasurement );

                        }
                    }
                    if( bn.TerminateConnection == YesNoParameter.Yes )
                    {
                        TerminateConnection();
                    }
                    CleanUpAfterPass();
                }
                catch( Exception ex )
                {
                    // The thread is finished before cleanup so it cannot touch the test set during
                    // cleanup or a retry.
                    WaitForMeasurementThreadsToComplete( false );
                    CleanUpAfterFail();
                    isRetryForPerformance = RetryPerformance( ex, performanceExecutionNumber );
                    if( !isRetryForPerformance )
                    {
                        throw ex;
                    }
                }

            } while( isRetryForPerformance );
        }

        /// <summary>
        /// With the flag true, the loop runs once and waits up to
        /// DownlinkRxQualityMeasurementTimeout. With false, it repeats until the thread ends. After
        /// a timeout sets the abort flag, later passes use an untimed Join. Returns the timeout
        /// exception, or null.
        /// </summary>
        private Exception WaitForMeasurementThreadsToComplete( Boolean enableWaitingForThreadToFinishTimeout )
        {
            Exception ex = null;

            Boolean isThreadAlive = true;
            if( bn.IsDownlinkBeingMeasured )
            {
                isThreadAlive = ( ( DownlinkRxQualityMeasurementThread != null ) && DownlinkRxQualityMeasurementThread.IsAlive );
                while( isThreadAlive == true )
                {
                    testapplication.Testapplication.Logger.LogMessage( logEquipName, "RxQuality", "Waiting for downlink Rx quality measurement thread to finish...", TraceEventType.Information );
                    if( DownlinkRxQualityMeasurementAbort == false )
                    {
                        DownlinkRxQualityMeasurementThread.Join( bn.DownlinkRxQualityMeasurementTimeout );
                    }
                    else
                    {
                        DownlinkRxQualityMeasurementThread.Join();
                    }
                    if( DownlinkRxQualityMeasurementThread.IsAlive == false )
                    {
                        testapplication.Testapplication.Logger.LogMessage( logEquipName, "RxQuality", "Downlink Rx quality measurement thread has completed.", TraceEventType.Information );
                    }
                    if( DownlinkRxQualityMeasurementThread.IsAlive == true )
                    {
                        testapplication.Testapplication.Logger.LogMessage( logEquipName, "RxQuality", "Timed out waiting for downlink Rx quality measurement thread to finish.", TraceEventType.Error );
                        ex = new TestApplicationException( TestAppErrorCode.TimedOutWaitingForDownlinkRxQualityThreadToFinish, "", TraceEventType.Critical );

                        testapplication.Testapplication.Logger.LogMessage( logEquipName, "RxQuality", "Sending abort message to downlink Rx quality measurement thread.", TraceEventType.Warning );
                        DownlinkRxQualityMeasurementAbort = true;
                    }
                    isThreadAlive = DownlinkRxQualityMeasurementThread.IsAlive;
                    if( enableWaitingForThreadToFinishTimeout == true )
                    {
                        isThreadAlive = false;
                    }
                }
                // A failure the thread already reported wins over the timeout.
                if( ( ex != null ) && ( DownlinkRxQualityMeasurementFailure == null ) )
                {
                    DownlinkRxQualityMeasurementFailure = ex;
                }
            }
            return ex;
        }

        /// <summary>
        /// Determine whether DUT should attempt a retry of the entire AirlinkPerformance.
        /// </summary>
        /// <param name="failureException">The exception monitored in the DUT execution loop.</param>
        /// <param name="executionNumber">The DUT execution iteration number indicating which iteration has failed.</param>
        /// <returns>True if retry should be attempted.</returns>
        protected virtual Boolean RetryPerformance( Exception failureException, Int32 executionNumber )
        {
            // The base never retries, so the first failure of the sweep is final.
            return false;
        }

        /// <summary>
        /// Determine whether DUT should attempt a retry of the selected measurement, either Tx power or downlink quality measurement.
        /// </summary>
        /// <param name="failureException">The exception monitored in the DUT execution loop.</param>
        /// <param name="executionNumber">The DUT execution iteration number indicating which iteration has failed.</param>
        /// <returns>True if retry should be attempted.</returns>
        protected virtual Boolean RetryMeasurement( Exception failureException, Int32 executionNumber )
        {
            // The base never retries a single measurement either.
            return false;
        }



        /// <summary>
        /// Runs the selected test in parallel.
        /// </summary>
        public virtual void ExecuteVfs()
        {
        }

        public virtual bool PollPower( double targetPower, double tolerance, int timeoutMsec )
        {
            Stopwatch secondsTimer = new Stopwatch();
            return false;
        }

        public virtual void CleanUpAfterFail( Exception failureException ) { }
        #endregion

        /// <summary>
        /// Indicates whether the calibrated device is connected to a system with an active connection.
        /// </summary>
        /// <value>Indicates whether device is connected to a system with an active connection or not.</value>
        private static bool IsConnectionActive
        {
            get
            {
                if( ActiveConnection == null )
                    return false;
                else
                    return true;
            }
        }

        /// <summary>
        /// Indicates whether the calibrated device is connected to a system.
        /// </summary>
        /// <value>Indicates whether device is connected to a system or not.</value>
        public bool IsConnected
        {
            get { return IsConnectionActive; }
        }

        /// <summary>
        /// Indicates the relationship between the nonsignaling file and the connected network (i.e. the connected state).
        /// </summary>
        /// <value>Indicates the relationship between the nonsignaling file and the connected network (i.e. the connected state).</value>
        public virtual ConnectionState ConnectedState
        {
            get
            {
                return ConnectionState.Unknown;
            }
        }

        /// <summary>
        /// Returns the signal type of the active connection.
        /// </summary>
        /// <value>The signal type of the active connection.  If there is no active connection, a value of SignalType.DO_NOT_CARE is returned.</value>
        public SignalType ActiveConnectionType
        {
            get
            {
                // Invalid is returned when there is no active connection.
                SignalType signalType = SignalType.DO_NOT_CARE;

                if( ActiveConnection == null )
                {
                    signalType = SignalType.DO_NOT_CARE;
                }
                else if( ActiveConnection is LteNonsignaling )
                {
                    // LTE reads the type from its parameters because one LTE class covers more
                    // than one signal type.
                    signalType = ( (LteNonsignalingParameters)ActiveConnection.bn ).SignalType;
                }
                else if( ActiveConnection is CdmaNonsignaling )
                {
                    signalType = SignalType.CDMA;
                }
                else if( ActiveConnection is WcdmaNonsignaling )
                {
                    signalType = SignalType.WCDMA;
                }
                else if( ActiveConnection is TdscdmaNonsignaling )
                {
                    signalType = SignalType.TD_SCDMA;
                }
                else
                {
                    // An unrecognised runner type throws rather than reporting a guessed type.
                    throw new Exception( "ActiveConnection " + ActiveConnection.GetType().Name + " is invalid." );
                }

                return signalType;
            }
        }

        /// <summary>
        /// Terminates the active nonsignaling connection.
        /// </summary>
        /// <returns>True if there was an active connection to terminate.  False if there was no active connection to terminate.  Exceptions may be thrown.</returns>
        public static bool TerminateActiveConnection()
        {
            bool connectionWasTerminated = false;

            // TerminateConnection may throw, in which case nothing is returned.
            if( IsConnectionActive )
            {
                connectionWasTerminated = true;
                ActiveConnection.TerminateConnection(); //Terminate active connection - Throws exceptions
            }

            return connectionWasTerminated;
        }
    }
}
