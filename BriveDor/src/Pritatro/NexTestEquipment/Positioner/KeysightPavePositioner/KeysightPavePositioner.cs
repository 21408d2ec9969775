/*
 * Drives a Keysight PAVE positioner through a VISA session, sending SCPI text commands to a
 * desktop application that it launches first if that application is not already running.
 * PreActivationInit must run first: it stores the parameter dictionary and logger, opens the
 * session and pushes a configuration string. PostActivationInit then reads limits, makes a first
 * move, homes the positioner and rereads the limits. Each move is checked against the cached
 * limits in positionerState, written as commands, and then polled until the busy bit clears or the
 * timeout passes. Instrument errors are drained from the SYST:ERR? queue and raised as
 * PositionerException.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Threading;

namespace Pritatro.NexTestEquipment.Positioner.KeysightPavePositioner
{        
    /// <summary>
    /// Exposes positioner control mostly through explicit IPositioner members, so calls inside the
    /// class cast to IPositioner to reach them.
    /// </summary>
    public class KeysightPavePositioner : Positioner, IPositioner, IDisposable
    {            
        /// <summary>
        /// Caches the limits read by getMovementLimits and any tracked position;
        /// positionWithinLimits and the error messages read only this cache, never the instrument.
        /// </summary>
        private KeysightPavePositionerState positionerState;
        /// <summary>
        /// Stays null until PreActivationInit assigns it, so every overload that reads
        /// DefaultMovementTimeout needs that call first.
        /// </summary>
        private Dictionary<string, string> EquipmentParameters;

        public KeysightPavePositioner() : base() 
        {
            this.positionerState = new KeysightPavePositionerState();
        }

        /// <summary>
        /// Finalizer path: calls Dispose(false), the overload that runs when the object is not
        /// being disposed explicitly.
        /// </summary>
        ~KeysightPavePositioner()
        {
            this.Dispose(false);
        }


        /// <summary>
        /// Needs the keys ResourceName and PositionerComPort; a missing key throws
        /// KeyNotFoundException, which is logged and rethrown like any other failure.
        /// </summary>
        public void PreActivationInit(Dictionary<string, string> equipmentParameters, LoggingHandler logHandler)
        {            
            Exception caughtException = null;

            try 
            {                
                this.LogHandler = logHandler;
                this.EquipmentParameters = equipmentParameters;                             

                // check if Keysight GUI app is already running
                if (Process.GetProcessesByName("Keysight.Solution.AntennaGui").Length == 0)
                {
                    // start GUI in minimized mode since GUI does not support SCPI remote
                    Process.Start(BriveDor.ExecuteShell.ResolveProgram(@"C:\Program Files\Keysight\Keysight OTA Software\Keysight.Solution.AntennaGui.exe"), "-start-minimized");
                    // Waits a fixed 8 s after launching the application and before opening the
                    // session; when the process is already running, there is no wait.
                    Thread.Sleep(8000);
                }

                VisaCommInterface.VisaCommInterface.OpenSession(this.EquipmentParameters["ResourceName"]);
                
                this.Reset();                                                
                this.GetId();
                this.GetOptions();

                // *CLS runs after Reset, GetId and GetOptions, so the error check at the end only
                // sees errors raised by the configuration commands.
                this.Write("*CLS", (int)PositionerErrorCode.ClsScpiCommandFailed);
                string currConfiguration = this.Query("EQU:CONF?", (int)PositionerErrorCode.QueryFailed);
                Log("PAVE", string.Format("Current conf: {0}", currConfiguration), TraceEventType.Information);

                //ConfigurationString@CalibratedSystem@Calibration@POSSerialPort@Return
                string newConfiguration = string.Format(@"EQU:CONF '{0}~{1}~{2}~{3}~{4}'", "XyrPositioner", "True", "False", this.EquipmentParameters["PositionerComPort"], "" );
                Log("PAVE", string.Format("Updated conf: {0}", newConfiguration), TraceEventType.Information);
                this.Write(newConfiguration, (int)PositionerErrorCode.ConfigurePaveApplicationFailed);
                // EQU:UPD follows the configuration write, and only then is the error queue
                // checked, so a rejected configuration surfaces as ConfigurePaveApplicationFailed.
                this.Write(@"EQU:UPD", (int)PositionerErrorCode.ConfigurePaveApplicationFailed);
                this.checkSystemErrors(PositionerErrorCode.ConfigurePaveApplicationFailed);

                this.Log("", "Pre-activation passed", TraceEventType.Start);                
            }
            catch (Exception caught) 
            {
                this.Log("Exception error", caught.Message, TraceEventType.Error);
                caughtException = caught;
            }
            
            if (caughtException != null)
            {
                // Rethrows the same exception object outside the catch block, after its message
                // has already been logged.
                throw caughtException;
            }
        }


        public void PostActivationInit()
        {
            try
            {
                ((IPositioner)this).getMovementLimits();
                ((IPositioner)this).moveToX_Y_Roll(15.0, 15.0, 0.0); // move to initialization position that does not interfere with loading; AGS BORE INIT could not happen withuot this first movement
                ((IPositioner)this).moveToHomePosition();            // preform positioner bore sight
                ((IPositioner)this).getMovementLimits();             // have to get movement limits again after hardware home, limits are edited

                this.Log("", "Post-activation passed", TraceEventType.Start);
            }
            catch (Exception caught)
            {
                this.Log("Exception error", caught.Message, TraceEventType.Error);
                // Wraps any failure in a PositionerException that carries only the original
                // message.
                throw new PositionerException(caught.Message, TraceEventType.Error);
            }                       
        }


        /// <summary>
        /// DefaultMovementTimeout is parsed with the current culture, unlike instrument responses,
        /// which use the invariant culture.
        /// </summary>
        void IPositioner.moveToHomePosition()
        {
            ((IPositioner)this).moveToHomePosition(Convert.ToDouble(EquipmentParameters["DefaultMovementTimeout"]));
        }


        void IPositioner.moveToHomePosition(double timeoutSeconds)
        {

            // Trailing newline characters are trimmed so that a reply of "0\n" still matches "0"
            // and selects the boresight-init branch.
            if (this.Query("POS:ABS:STAT?", (int)PositionerErrorCode.QueryPositionerStatusFailed).TrimEnd(Environment.NewLine.ToCharArray()).Equals("0"))
            {
                // delta mode move to hardware home then new home
                this.Write("POS:BOR:INIT", (int)PositionerErrorCode.ResetPositionerFailed);
                this.waitForMovementToComplete(timeoutSeconds);

                // POS:ZERO:RES is sent only after the boresight movement has finished, and only
                // then are errors checked.
                this.Write("POS:ZERO:RES", (int)PositionerErrorCode.ResetPositionerFailed);
                this.checkSystemErrors(PositionerErrorCode.MoveToHomePositionFailed);
            }
            else
            {
                // preform AGS move to home
                this.Write("POS:ZERO:GOTO", (int)PositionerErrorCode.MoveToHomePositionFailed);
                this.waitForMovementToComplete(timeoutSeconds);
                this.checkSystemErrors(PositionerErrorCode.MoveToHomePositionFailed);
            }
        }


        public void moveToX_Y_Roll(double x, double y, double roll)
        {
            ((IPositioner)this).moveToX_Y_Roll(Convert.ToDouble(EquipmentParameters["DefaultMovementTimeout"]), x, y, roll);
        }


        /// <summary>
        /// Sends X and Y in one command and roll in a second, then POS:MOVE:INIT; nothing moves
        /// until that INIT, and the call blocks until the wait completes or throws.
        /// </summary>
        void IPositioner.moveToX_Y_Roll(double timeoutSeconds, double x, double y, double roll)
        {
            // move to X-Y-Roll if X-Y-Roll are within valid limits
            if ( this.positionWithinLimits(x, y, roll) )
            {
                // The invariant culture keeps the decimal point as "."; for example, 15.5 is
                // written as "15.5" whatever the machine locale.
                this.Write(string.Format(CultureInfo.InvariantCulture, "POS:MOVE:LOC:X {0};Y {1}", x, y), (int)PositionerErrorCode.PositionMoveCommandFailed);
                this.Write(string.Format(CultureInfo.InvariantCulture, "POS:MOVE:ROLL {0}", roll), (int)PositionerErrorCode.PositionMoveCommandFailed);
                this.Write("POS:MOVE:INIT", (int)PositionerErrorCode.MovementInitiateCommandFailed);
                
                this.waitForMovementToComplete(timeoutSeconds);
            }
            else 
            {
                // The message embeds the cached limits from the private getMovementLimits, which
                // resolves here instead of the explicit interface member.
                throw new PositionerException(PositionerErrorCode.MovementRequestedOutsideOfLimits, (string.Format("Movement request (x={0},y={1},z={2}) outside of movement limits ({3})", x, y, roll, this.getMovementLimits())), TraceEventType.Error);
            }
            
        }


        void IPositioner.getMovementLimits()
        {
            string[] queriedValues = null;

            // Each reply is parsed as "min,max"; a reply without a comma throws
            // IndexOutOfRangeException. The order of filling is roll, then X, then Y.
            queriedValues = this.Query("POS:LIM:ROLL?", (int)PositionerErrorCode.QueryPositionerLimitsFailed).Split(',');                                                 // ret deg  min,max
            this.positionerState.MinRoll = Convert.ToDouble(queriedValues[0], CultureInfo.InvariantCulture);
            this.positionerState.MaxRoll = Convert.ToDouble(queriedValues[1], CultureInfo.InvariantCulture);

            queriedValues = this.Query("POS:LIM:X?", (int)PositionerErrorCode.QueryPositionerLimitsFailed).Split(',');                                                    // ret mm   min,max
            this.positionerState.MinX = Convert.ToDouble(queriedValues[0], CultureInfo.InvariantCulture);
            this.positionerState.MaxX = Convert.ToDouble(queriedValues[1], CultureInfo.InvariantCulture);

            queriedValues = this.Query("POS:LIM:Y?", (int)PositionerErrorCode.QueryPositionerLimitsFailed).Split(',');                                                    // ret mm   min,max
            this.positionerState.MinY = Convert.ToDouble(queriedValues[0], CultureInfo.InvariantCulture);
            this.positionerState.MaxY = Convert.ToDouble(queriedValues[1], CultureInfo.InvariantCulture);
        }


        void IPositioner.setMaxRollSpeed(double degreesPerSecond)
        {
            // Formatted with the current culture, unlike the move commands, so the decimal
            // separator follows the machine locale.
            this.Write(string.Format(@"POS:SPE:ROT:MAX:ROLL {0}", degreesPerSecond), (int)PositionerErrorCode.SetMaxSpeedCommandFailure);
        }


        void IPositioner.setMaxXSpeed(double mmPerSecond)
        {
            this.Write(string.Format(@"POS:SPE:TRAV:MAX:X {0}", mmPerSecond), (int)PositionerErrorCode.SetMaxSpeedCommandFailure);
        }


        void IPositioner.setMaxYSpeed(double mmPerSecond)
        {
            this.Write(string.Format(@"POS:SPE:TRAV:MAX:Y {0}", mmPerSecond), (int)PositionerErrorCode.SetMaxSpeedCommandFailure);
        }


        /// <summary>
        /// Accepts the value and sends nothing, so calls through the interface have no effect.
        /// </summary>
        void IPositioner.setMaxZSpeed(double mmPerSecond)
        {
            // not needed
        }


        void IPositioner.getCurrentX_Y_Roll(bool useStateTrackingIfAvailable, out double x, out double y, out double roll)
        {
            // Cached values are used only when the caller allows it and all three are not NaN; if
            // any one is NaN, a fresh query is made.
            if (useStateTrackingIfAvailable && !double.IsNaN(this.positionerState.CurrX) &&
                                               !double.IsNaN(this.positionerState.CurrY) &&
                                               !double.IsNaN(this.positionerState.CurrRoll))
            {
                x    = this.positionerState.CurrX;
                y    = this.positionerState.CurrY;
                roll = this.positionerState.CurrRoll;
            }
            else
            {
                // Expects a reply of at least three comma-separated numbers in the order x, y,
                // roll.
                string[] queriedValues = this.Query("POS:CURR:MOT?", (int)PositionerErrorCode.QueryCurrentPositionFailed).Split(',');
                
                x    = Convert.ToDouble(queriedValues[0], CultureInfo.InvariantCulture);
                y    = Convert.ToDouble(queriedValues[1], CultureInfo.InvariantCulture);
                roll = Convert.ToDouble(queriedValues[2], CultureInfo.InvariantCulture);
            }
        }  


        string[] IPositioner.getSystemErrors()
        {            
            string[] errorResponse = null;
            List<string> errors = new List<string>();

            // max errors returned in one query is stored in circular buffer, 
            // so count=10: 10 errors stored in buffer and 10 queries to clear all errors
            int max = 10;
            // The post-decrement test lets the body run at most eleven times: once before the
            // first test of 10, and then after each true test from 10 down to 1.
            do
            {
                errorResponse = this.Query("SYST:ERR?", (int)PositionerErrorCode.QueryFailed).Split(',');                
                // no error
                if (errorResponse[0].Equals("0"))
                {                   
                    break; // no errors remaining
                }

                // Keeps only the text between the first and second comma, so a message that
                // contains commas is cut short.
                errors.Add(errorResponse[1]);
            } while (max-- > 0);
            
            return errors.ToArray();
        }


        /// <summary>
        /// Polls STAT:OPER:COND? and treats bit 0x04 as busy; a value of 5 (binary 101) is busy,
        /// while 1 is done. The timeout is tested after each poll, so at least one query always
        /// runs, even with a timeout of 0.
        /// </summary>
        private void waitForMovementToComplete(double timeoutSeconds)
        {
            Stopwatch sw = new Stopwatch();
            bool movementCompleted = false;
            sw.Start();
            do
            {
                string operationEventStat = this.Query(@"STAT:OPER:COND?", (int)PositionerErrorCode.StatusQueryFailed).TrimEnd(Environment.NewLine.ToCharArray());

                int intvalue;
                if (Int32.TryParse(operationEventStat, out intvalue))
                {
                    bool busy = ((intvalue & 0x04) == 0x04);
                    if (busy)
                    {
                        // check at 4 Hz
                        Thread.Sleep(250);
                    }
                    else
                    {
                        movementCompleted = true;
                    }
                }
                else 
                {
                    // A reply that cannot be parsed ends the wait at once, without waiting for the
                    // timeout.
                    throw new PositionerException(PositionerErrorCode.BadQueryResponseData, string.Format("Response to 'STAT:OPER:COND?' command ({0}) can not be parsed to an integer", operationEventStat), TraceEventType.Error);
                }

                
            } while ((movementCompleted == false) && ((sw.ElapsedMilliseconds / 1000.0) <= timeoutSeconds));
                
            if (movementCompleted == false)
            {
                throw new PositionerException(PositionerErrorCode.PositionerDidNotCompleteMovementBeforeTimeout, string.Format("Positioner movement was not completed before the timeout value of {0}S", timeoutSeconds), TraceEventType.Error);
            }
        }


        /// <summary>
        /// Used only to build error text; for example, it gives "x=[0,300], y=[0,300],
        /// roll=[-180,180])", including the trailing parenthesis.
        /// </summary>
        private string getMovementLimits()
        {
            return string.Format("x=[{0},{1}], y=[{2},{3}], roll=[{4},{5}])"
                                    , this.positionerState.MinX, this.positionerState.MaxX
                                    , this.positionerState.MinY, this.positionerState.MaxY
                                    , this.positionerState.MinRoll, this.positionerState.MaxRoll);
        }


        private bool positionWithinLimits(double x, double y, double roll)
        {
            // Both bounds are inclusive, and a NaN argument fails every comparison, so it is
            // reported as out of limits.
            if ((x >= this.positionerState.MinX) && (x <= this.positionerState.MaxX) &&
                (y >= this.positionerState.MinY) && (y <= this.positionerState.MaxY) &&
                (roll >= this.positionerState.MinRoll) && (roll <= this.positionerState.MaxRoll))
            {
                return true;
            }
            else
            {
                return false;
            }
        }


        /// <summary>
        /// Drains the error queue, logs each entry separately, then throws one exception that
        /// carries the caller's error code and all messages joined by newlines; an empty queue
        /// returns normally.
        /// </summary>
        private void checkSystemErrors(PositionerErrorCode errorCode)
        {
            string[] sysErrors = ((IPositioner)this).getSystemErrors();
            if (sysErrors.Length != 0)
            {
                string aggregateErrors = string.Join(Environment.NewLine, sysErrors);
                
                // log errors
                foreach (string sysError in sysErrors)
                {
                    this.Log("Positioner Error", sysError, TraceEventType.Error);
                }

                throw new PositionerException(errorCode, string.Format("SYST:ERR? query returned error{0}{1}", Environment.NewLine, aggregateErrors), TraceEventType.Error);
            }
        }


        private void selfTest()
        {
        }
    }
}
