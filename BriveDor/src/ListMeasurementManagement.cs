/*
 * Collects list-mode measurement steps and turns them into one analyzer command stack and one
 * generator command stack. Callers add steps one at a time through AddStep. AddStep fills missing
 * uplink and downlink settings from the previous step, may split a long step into pieces, and
 * hands each piece to CreateAndAddStep. CreateAndAddStep sets timing defaults, records bands,
 * groups steps into shared measurement parameter sets and marks the steps that need a retrigger.
 * BuildSetupCommands has to run after all steps are added, because it reads the steps, the
 * parameter sets and the trigger power range those calls collect. The integrity error fields are
 * filled outside this code and summarised by UpdateOverallIntegrityErrorExceptionMessage.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using Pritatro.NexTestEquipment.TestSet;
using ZendaZa;

namespace BriveDor
{

  /// <summary>
  /// MeasurementScheme and MeasurementCoordination are read while each step is added, for timing
  /// defaults and trigger rules, and again when commands are built. Set them before the first
  /// AddStep call, or earlier steps keep defaults chosen under the old values.
  /// </summary>
  internal class ListMeasurementManagement
  {
    public MeasurementSetupScheme MeasurementScheme;
    public MeasurementCoordinationType MeasurementCoordination;
    public List<ListMeasurementStep> Steps;
    /// <summary>
    /// Keyed by each set's Index, so BuildSetupCommands emits the sets in index order. Indices run
    /// 0, 1, 2 and so on, because a new set takes the current count as its index.
    /// </summary>
    public SortedDictionary<int, ListMeasurementParameterSet> MeasurementParameterSets;
    /// <summary>
    /// Holds the RF path of the first step seen on each uplink band that has a defined power. Later
    /// steps on the same band do not replace it, and DownlinkBands follows the same rule.
    /// </summary>
    public Dictionary<RfBand, RfLossPath> UplinkBands;
    public Dictionary<RfBand, RfLossPath> DownlinkBands;
    public Dictionary<int, TestSetException> IntegrityErrors;

    /// <summary>
    /// The parameter set of the most recently added step that started or switched a set; steps that
    /// need no new set are attached to it unchanged.
    /// </summary>
    private ListMeasurementParameterSet CurrentMeasurementParameterSet;
    public Stopwatch Timer;              // used to measure the amount of time used by list processes
    public Trigger TriggerSettings;

    /// <summary>
    /// The generator list starts off and is switched on by the first step given a downlink.
    /// RfSignalGeneratorMinimumPowerAllowed is static, so resetting it to NaN here affects every
    /// instance.
    /// </summary>
    public ListMeasurementManagement()
    {
      this.Steps = new List<ListMeasurementStep>();
      this.MeasurementScheme = MeasurementSetupScheme.AllInSync;
      this.MeasurementCoordination = MeasurementCoordinationType.Analyzer;
      this.IsListGeneratorOn = false;
      UplinkBands = new Dictionary<RfBand, RfLossPath>();
      DownlinkBands = new Dictionary<RfBand, RfLossPath>();
      ClearIntegrityErrors();
      MeasurementParameterSets = new SortedDictionary<int, ListMeasurementParameterSet>();
      this.Timer = new Stopwatch();
      RfSignalGeneratorMinimumPowerAllowed = double.NaN;
    }

    /// <summary>
    /// Resets to the state "no integrity error found": no per-step table, step index -1 and no
    /// overall exception.
    /// </summary>
    public void ClearIntegrityErrors()
    {
      IntegrityErrors = null;             // will be allocated if integrity errors are found
      IntegrityErrorStepIndex = -1;
      IntegrityErrorException = null;
    }

    /// <summary>
    /// Returns the last step's end time, or 0 for an empty list; CreateAndAddStep uses it to start
    /// each new step where the previous one ends.
    /// </summary>
    public int TotalDuration
    {
      get { 
        if (Steps != null && Steps.Count > 0)
        {
          return this.Steps[Steps.Count - 1].StepEndTime;
        }
        else
        {
          return 0;
        }
      }
    }

    public bool IsListGeneratorOn { get; set; }

    /// <summary>
    /// A null uplink reuses a clone of the previous step's uplink with all measurement states off,
    /// so the step keeps its frequency and power but measures nothing. The first step must supply
    /// an uplink, otherwise this throws. A NaN uplink frequency is copied from the previous step.
    /// </summary>
    public void AddStep(int stepLength, UplinkParameter uplinkParameter, DownlinkParameter downlinkParameter)
    {
      ListMeasurementStep previousStep = null;
      if (this.Steps.Count > 0)
      {
        previousStep = Steps[Steps.Count - 1];
      }

      // uplink default settings
      if (uplinkParameter == null)
      {
        if (previousStep!=null && previousStep.Uplink != null)
        {
          // use previous step's setting but turn states off
          uplinkParameter = (UplinkParameter)previousStep.Uplink.Clone();
          uplinkParameter.MeasurementStates.TurnAllOff();
        }
        else
        {
          throw new TestSetException(TestSetErrorCode.ListMeasurementInitiateFailure, "List measurement error:  First step does not have uplink parameters defined.  The first step must supply uplink parameters in order to start measurement on a Tx trigger condition.", TraceEventType.Critical);
        }
      }
      else
      {
        if (double.IsNaN((uplinkParameter.Frequency)) && previousStep!=null)
        {
          uplinkParameter.Frequency = previousStep.Uplink.Frequency;
        }
      }

      // ignore steps with the unknown or non-modulation signals -- convert them to NO SIGNAL
      if( (double.IsNaN(uplinkParameter.Power)) ||
        ((!uplinkParameter.ModulationOn) && this.MeasurementScheme == MeasurementSetupScheme.TransmitOnInitiateTransmit)
        )
      {
        // Cloning before turning the states off leaves the caller's object unchanged. A NaN power,
        // or an unmodulated uplink under TransmitOnInitiateTransmit, becomes a step that measures
        // nothing.
        uplinkParameter = (UplinkParameter)uplinkParameter.Clone();
        uplinkParameter.MeasurementStates.TurnAllOff();
      }

      // downlink default settings
      if (this.IsListGeneratorOn)
      {
        // Downlink values are only inherited once the generator list is on; before that a null
        // downlink stays null.
        if (downlinkParameter == null)
        {
          if (previousStep != null) // use previous step's setting
          {
            DownlinkParameter oldDownlinkParameter = previousStep.Downlink;
            if (oldDownlinkParameter != null)
            {
              // A fresh object is built, so later changes to this step's downlink do not reach the
              // previous step.
              downlinkParameter = new DownlinkParameter(oldDownlinkParameter.Signal, oldDownlinkParameter.Band, oldDownlinkParameter.Frequency,
                oldDownlinkParameter.Power, oldDownlinkParameter.Waveform);  // get a new copy - don't copy the reference
            }
          }
        }
        else
        {
          // Only the frequency is inherited here; a caller-supplied downlink keeps its own power
          // and waveform.
          if (double.IsNaN((downlinkParameter.Frequency)) && previousStep!=null)
          {
            downlinkParameter.Frequency = previousStep.Downlink.Frequency;
          }
        }
      }

      // Measurement length can be more than one step length.  In this case, we will split it up and add
      // separate steps.
      if ((uplinkParameter != null) &&
        (double.IsNaN(uplinkParameter.Power)) &&
        (previousStep != null) &&
        (stepLength > previousStep.StepLength) &&
        ((stepLength % previousStep.StepLength)==0)
        )
      {
        // Example: previous step length 1000, stepLength 3000 and NaN uplink power give 3 steps of
        // 1000 each. Every piece gets its own clones, because CalculateStepAndMeasurementTimings
        // writes delay and length back into the uplink object. A length that is shorter than the
        // previous one, or not an exact multiple of it, is added as a single step.
        int stepCount = stepLength/previousStep.StepLength;
        for (int i=0;i<stepCount;i++)
        {
          CreateAndAddStep(previousStep.StepLength, (UplinkParameter)uplinkParameter.Clone(),
            downlinkParameter == null ? null : (DownlinkParameter)downlinkParameter.Clone());
        }
      }
      else
      {
        CreateAndAddStep(stepLength, uplinkParameter, downlinkParameter);
      }
    }

    /// <summary>
    /// Builds one step and updates the shared state in order: timings first, then the band tables,
    /// then the parameter set grouping, then the trigger flags and the trigger power range. The
    /// step is appended last, so every comparison with the "previous step" still sees the old last
    /// entry.
    /// </summary>
    private void CreateAndAddStep(int stepLength, UplinkParameter uplinkParameter, DownlinkParameter downlinkParameter)
    {
      if (uplinkParameter != null)
      {
        // stepLength is passed by ref, so a negative (unset) length comes back with its default
        // and the step is built with that value.
        CalculateStepAndMeasurementTimings(uplinkParameter, ref stepLength);
      }
      // The step's index is its position in Steps, which BuildSetupCommands later compares with
      // the extended GSM offset.
      ListMeasurementStep step = new ListMeasurementStep(Steps.Count, stepLength, uplinkParameter, downlinkParameter);
      step.StepStartTime = TotalDuration;
      if (uplinkParameter != null &&
        !double.IsNaN(uplinkParameter.Power) &&
        (!UplinkBands.ContainsKey(uplinkParameter.Band)))
      {
        // Steps with NaN power measure nothing, so their band is not registered.
        UplinkBands.Add(uplinkParameter.Band, uplinkParameter.RfPath);
      }
      if (downlinkParameter != null &&
        !double.IsNaN(downlinkParameter.Power) &&
        (!DownlinkBands.ContainsKey(downlinkParameter.Band)))
      {
        DownlinkBands.Add(downlinkParameter.Band, downlinkParameter.RfPath);
      }
      if (downlinkParameter != null)
      {
        // Once any step has a downlink, every later AddStep call also inherits downlink settings.
        this.IsListGeneratorOn = true;
      }

      // put step into correct measurement parameter set
      if (this.Steps.Count == 0 ||
        ListMeasurementParameterSet.IsNewMeasurementParameterSetNeeded(this.Steps[Steps.Count - 1], step))
      {
        // A new set is needed for the first step, or when IsNewMeasurementParameterSetNeeded
        // reports that this step differs from the last one. The candidate gets index Count in case
        // no existing set matches.
        ListMeasurementParameterSet currentMeasurementParameterSet = new ListMeasurementParameterSet(
          MeasurementParameterSets.Count, step, uplinkParameter, this.MeasurementScheme);
        foreach (ListMeasurementParameterSet msPS in MeasurementParameterSets.Values)
        {
          // When an existing set has equal parameters, that set is reused, so a return to earlier
          // settings does not add a duplicate set.
          if (currentMeasurementParameterSet.EqualMeasurementParameters(msPS))
          {
            // same as existing one, we don't need to create a new one
            currentMeasurementParameterSet = msPS;
            break;
          }
        }
        // A reused set already has its key. A new set takes index Count, which is free because the
        // existing keys are 0 to Count-1.
        if (!MeasurementParameterSets.ContainsKey(currentMeasurementParameterSet.Index))
        {
          MeasurementParameterSets.Add(currentMeasurementParameterSet.Index, currentMeasurementParameterSet);
        }
        CurrentMeasurementParameterSet = currentMeasurementParameterSet;
        // Starting or switching a parameter set needs a retrigger. The first step always takes
        // this branch, so it is always a trigger step.
        step.IsTriggerNeeded = true;
      }

      // a frequency change needs a new trigger
      if (this.MeasurementScheme != MeasurementSetupScheme.TransmitMeasurementInitiateInstantaneousLoad &&
        this.MeasurementScheme != MeasurementSetupScheme.TransmitOnInitiateTransmit &&
        !double.IsNaN(step.Uplink.Power) &&
        this.Steps.Count > 0 &&
        step.Uplink.Frequency != this.Steps[Steps.Count - 1].Uplink.Frequency)
      {
        // Under the schemes other than the two excluded above, a step with defined power whose
        // uplink frequency differs from the last step's also needs a retrigger, even within the
        // same set.
        step.IsTriggerNeeded = true;
      }

      if (step.IsTriggerNeeded)
      {
        // Tracks the lowest and highest uplink power among trigger steps only; BuildSetupCommands
        // passes this range to the Trigger.
        if (step.Uplink.Power > this.MaxExpectedPowerForTriggerStep ||
          double.IsNaN(this.MaxExpectedPowerForTriggerStep))
        {
          this.MaxExpectedPowerForTriggerStep = step.Uplink.Power;
        }
        if (step.Uplink.Power < this.MinExpectedPowerForTriggerStep ||
          double.IsNaN(this.MinExpectedPowerForTriggerStep))
        {
          this.MinExpectedPowerForTriggerStep = step.Uplink.Power;
        }
      }

      step.MeasurementParameterSet = CurrentMeasurementParameterSet;
      this.Steps.Add(step);

      if (step.Uplink != null && !double.IsNaN(step.Uplink.Power))
      {
        this.lastUplinkExpectedPower = step.Uplink.Power;
      }
    }

    /// <summary>
    /// NaN means no trigger step has been seen yet. The explicit NaN checks seed the first value,
    /// because any comparison with NaN is false.
    /// </summary>
    private double MinExpectedPowerForTriggerStep = double.NaN;
    private double MaxExpectedPowerForTriggerStep = double.NaN;

    /// <summary>
    /// A negative delay, length or step length means "unset", and only unset values receive
    /// defaults, so values the caller supplies are kept. Defaults depend on the scheme and the
    /// signal. Every result is checked against the step length, and the delay and length are
    /// written back into the uplink object.
    /// </summary>
    private void CalculateStepAndMeasurementTimings(UplinkParameter uplinkParameter, ref int stepLength)
    {
      int measurementLength = uplinkParameter.MeasurementLength;
      int measurementDelay = uplinkParameter.MeasurementDelay;
      SignalType uplinkSignal = uplinkParameter.Signal;
      if (uplinkSignal == SignalType.RaceTrack || uplinkSignal == SignalType.RaceTrack)
      {
        // For this signal type, the signal type used below is derived from the band's name.
        uplinkSignal = TestSetCMW500.ConvertRfBandToSignalType(uplinkParameter.Band.ToString());
      }

      // In these schemes the step length and the delay both get defaults. A signal type with no
      // default branch throws, even if the caller set every value.
      if (this.MeasurementScheme == MeasurementSetupScheme.AllInSync ||
        this.MeasurementScheme == MeasurementSetupScheme.T2CScheme1 ||
        this.MeasurementScheme == MeasurementSetupScheme.AllInSyncLoadNextSet ||
        this.MeasurementScheme == MeasurementSetupScheme.NewSchemeMultiEvaluation ||
        this.MeasurementScheme == MeasurementSetupScheme.T2CScheme2 ||
        this.MeasurementScheme == MeasurementSetupScheme.AllInSyncInstantaneousLoad)
      {
        if (uplinkSignal == SignalType.WCDMA ||
          uplinkSignal == SignalType.WCDMA ||
          uplinkSignal == SignalType.WCDMA ||
          uplinkSignal == SignalType.WCDMA)
        {
          if (measurementDelay < 0)
          {
            measurementDelay = Pritatro.DraleBex.Conversions.Conversion.SignalTransitionPeriod(SignalType.WCDMA);
          }
          if (stepLength < 0)
          {
            if (uplinkParameter.MeasurementStates.IsModulationBeingMeasured)
            {
              // Step lengths are in microseconds, matching the usec units in the error messages
              // below.
              stepLength = 1334;
            }
            else
            {
              stepLength = 667;
            }
          }
        }
        else if (uplinkSignal == SignalType.CDMA ||
          uplinkSignal == SignalType.CDMA)
        {
          if (measurementDelay < 0)
          {
            measurementDelay = Pritatro.DraleBex.Conversions.Conversion.SignalTransitionPeriod(SignalType.CDMA);
          }
          if (stepLength < 0)
          {
            if (uplinkParameter.MeasurementStates.IsModulationBeingMeasured)
            {
              stepLength = 1250;
            }
            else
            {
              stepLength = 1250;
            }
          }
        }
        // TT 1360724 / added for LTE
        else if (uplinkSignal == SignalType.LTE_FDD)
        {
          if (measurementDelay < 0)
          {
            measurementDelay = Pritatro.DraleBex.Conversions.Conversion.SignalTransitionPeriod(SignalType.LTE_FDD);
          }
          if (stepLength < 0)
          {
            if (uplinkParameter.MeasurementStates.IsModulationBeingMeasured)
            {
              // For LTE_FDD the measurement states are assumed to be the LTE-specific type; a
              // shorter step is used when frequency error is the only modulation result measured.
              if (((LteMeasurementStateControl)uplinkParameter.MeasurementStates).IsOnlyFrequencyErrorBeingMeasuredForModulationMeasurements)
              {
                stepLength = 1000;
              }
              else
              {
                stepLength = 10000;
              }
            }
            else
            {
              stepLength = 1000;
            }
          }
        }
        else if (uplinkSignal == SignalType.LTE_TDD)
        {
          if (measurementDelay < 0)
          {
            // Example, with t the transition period: the delay is 2000 + t and the default length
            // is 1000 - 2t, so the window starts after 2000 us and is trimmed by t at each end.
            measurementDelay = 2000 + Pritatro.DraleBex.Conversions.Conversion.SignalTransitionPeriod(SignalType.LTE_TDD);
          }
          if (stepLength < 0)
          {
            stepLength = 10000;
          }
          if (measurementLength < 0)
          {
            measurementLength = 1000 -
              Pritatro.DraleBex.Conversions.Conversion.SignalTransitionPeriod(SignalType.LTE_TDD) * 2;
          }
        }
        else if (uplinkSignal == SignalType.GSM ||
          uplinkSignal == SignalType.EDGE)
        {
          if (measurementDelay < 0)
          {
            // Without analyzer coordination the delay is 0 and the step length 4615 instead of
            // 577.
            if (this.MeasurementCoordination == MeasurementCoordinationType.Analyzer)
            {
              measurementDelay = Pritatro.DraleBex.Conversions.Conversion.SignalTransitionPeriod(SignalType.GSM);
            }
            else
            {
              measurementDelay = 0; // as aggressive as possible for TXP, as software does not know where waveform really starts...
            }
          }
          if (stepLength < 0)
          {
            if (this.MeasurementCoordination == MeasurementCoordinationType.Analyzer)
            {
              stepLength = 577;
            }
            else
            {
              stepLength = 4615;
            }
          }
        }
        // 14-COT-2011 / TT2132665 / added tdscdma waveform 
        else if (uplinkSignal == SignalType.TD_SCDMA)
        {
          if (measurementDelay < 0)
          {
            // Example: first active timeslot 3 gives 950 + 675*2 + t = 2300 + t. Each later
            // timeslot moves the window by 675 us, and the default length is 675 - 2t.
            measurementDelay = 950 + 675*((int)uplinkParameter.TdscdmaFirstActiveUplinkTimeslot-1) +
              Pritatro.DraleBex.Conversions.Conversion.SignalTransitionPeriod(SignalType.TD_SCDMA);
          }
          if (stepLength < 0)
          {
            stepLength = 5000;
          }
          if (measurementLength < 0)
          {
            measurementLength = 675 - Pritatro.DraleBex.Conversions.Conversion.SignalTransitionPeriod(SignalType.TD_SCDMA) * 2;
          }
        }
        else if (uplinkSignal == SignalType.FmCwTone)
        {
          if (measurementDelay < 0)
          {
            measurementDelay = Pritatro.DraleBex.Conversions.Conversion.SignalTransitionPeriod(SignalType.FmCwTone);
          }
          if (stepLength < 0)
          {
            stepLength = 1000;
          }
        }
        else if (uplinkSignal == SignalType.FmSignalingTone8kHzDev)
        {
          if (measurementDelay < 0)
          {
            measurementDelay = Pritatro.DraleBex.Conversions.Conversion.SignalTransitionPeriod(SignalType.FmSignalingTone8kHzDev);
          }
          if (stepLength < 0)
          {
            stepLength = 1000;
          }
        }
        else if (uplinkSignal == SignalType.RaceTrack ||
          uplinkSignal == SignalType.RaceTrack)
        {
          if (measurementDelay < 0)
          {
            measurementDelay = 0;
          }
          if (stepLength < 0)
          {
            stepLength = 1000;
          }
        }
        // throw exception for extended_gsm_frame and unknown signal types
        else
        {
          // Reached by any signal type without a branch above, including a RaceTrack band whose
          // name converts to an unlisted type.
          throw new TestSetException(TestSetErrorCode.ListMeasurementInitiateFailure, string.Format(
            "List measurement initiate error:  Measurement delay was not set because no default measurement delay is available for signal type {0}.",
            uplinkSignal), TraceEventType.Critical);
        }
      }
      else if (measurementDelay < 0)
      {
        // non-continuous measurement cases
        if (this.MeasurementScheme == MeasurementSetupScheme.MixedSyncAsync ||
          this.MeasurementScheme == MeasurementSetupScheme.TransmitMeasurementInitiateLoadNextSet ||
          this.MeasurementScheme == MeasurementSetupScheme.TransmitMeasurementInitiateInstantaneousLoad)
        {
          // stepLength may still be negative here; in that case the 150 delay is chosen and the
          // step-length check then throws.
          // Steps up to 1400 us (twice 700) take 150 too: after a 700 delay the centred window of
          // such a step, e.g. WCDMA 1334 or CDMA 1250, would have no length.
          if (stepLength <= 1400)
          {
            // The stepLength test works on the raw value, because in these schemes the step length
            // gets no default.
            measurementDelay = 150;  // as agressive as possible, as modulation can be as early as 120us after trigger
          }
          else  // long measurements - since we do a 1-shot measurements using RFPower commands instead of "fetch", we can start early
          {
            measurementDelay = 700;  // keeping a 200us guard band for retune
          }
        }
        else
        {
          // other schemes aren't paying too much of attention on timing (plus they are single parameter set anyways)
          measurementDelay = (int)(stepLength * 0.15);
        }
      }

      // default measurement length
      if (measurementLength < 0)
      {
        // The default window is centred, with equal margins before and after. Examples: delay 150
        // with step 1000 gives length 700; delay 700 with step 5000 gives 3600; under the 0.15
        // rule a 2000 step gets delay 300 and length 1400.
        measurementLength = stepLength - measurementDelay * 2;
      }

      // error checkings
      if (stepLength < 0)
      {
        // The checks run in this order, so an unset step length is reported before any delay or
        // length problem. A zero-length window passes, but a negative default length also passes,
        // because only the upper bounds are checked.
        throw new TestSetException(TestSetErrorCode.ListMeasurementInitiateFailure, string.Format(
          "List measurement initiate error:  Step length has not been defined for step index {0}.", this.Steps.Count), TraceEventType.Critical);
      }
      if (measurementDelay < 0)
      {
        throw new TestSetException(TestSetErrorCode.ListMeasurementInitiateFailure, string.Format(
          "List measurement initiate error:  Measurement delay has not been defined for step index {0}.", this.Steps.Count), TraceEventType.Critical);
      }
      if (measurementLength > stepLength)
      {
        throw new TestSetException(TestSetErrorCode.ListMeasurementInitiateFailure, string.Format(
          "List measurement initiate error:  Measurement length cannot be greater than step length.  Measurement length is {0}usec and step length is {1}usec for step index {2}.", measurementLength,
          stepLength, this.Steps.Count), TraceEventType.Critical);
      }
      if (measurementDelay > stepLength)
      {
        throw new TestSetException(TestSetErrorCode.ListMeasurementInitiateFailure, string.Format(
          "List measurement initiate error:  Measurement delay cannot be greater than step length.  Measurement delay is {0}usec and step length is {1}usec for step index {2}.", measurementDelay,
          stepLength, this.Steps.Count), TraceEventType.Critical);
      }
      if ((measurementDelay + measurementLength) > stepLength)
      {
        throw new TestSetException(TestSetErrorCode.ListMeasurementInitiateFailure, string.Format(
          "List measurement initiate error:  Measurement length + measurement delay cannot be greater than step length.  Measurement length is {0}, measurement delay is {1}usec and step length is {2}usec for step index {3}.",
          measurementLength, measurementDelay, stepLength, this.Steps.Count), TraceEventType.Critical);
      }

      // update them back
      uplinkParameter.MeasurementLength = measurementLength;
      // Only the uplink object is updated here; the step length reaches the caller through the ref
      // parameter.
      uplinkParameter.MeasurementDelay = measurementDelay;
    }

    private double lastUplinkExpectedPower = double.NaN;

    /// <summary>
    /// Needs at least one step, because the trigger and the generator setup read Steps[0]. The
    /// analyzer stack gets the trigger, the list bounds, every parameter set and then one
    /// comma-joined value per uplink step for frequency, power, retrigger, repetition and set
    /// index. The generator stack gets the same kind of per-step lists for the downlink.
    /// ExpectedMeasurementTime is rebuilt as a side effect.
    /// </summary>
    public void BuildSetupCommands(out CommandStack analyzerCommandStack, out CommandStack generatorCommandStack)
    {
      CommandStack ulFrequencyStack = new CommandStack(",");
      CommandStack ulPowerStack = new CommandStack(",");
      CommandStack ulRetrigStack = new CommandStack(",");
      CommandStack ulParameterSetStack = new CommandStack(",");
      CommandStack ulMeasLengthStack = new CommandStack(",");
      CommandStack dlFrequencyStack = new CommandStack(",");
      CommandStack dlPowerStack = new CommandStack(",");
      CommandStack dlWaveformStack = new CommandStack(",");
      CommandStack dlDwellTimeStack = new CommandStack(",");

      double ulPower = double.NaN;
      int ExtendedGsmOffset = 0;
      this.ExpectedMeasurementTime = 0;

      // Extended GSM under this scheme skips the first 5 downlink steps; the generator STOP index
      // below is reduced to match. A first step with no downlink has no offset.
      if (this.MeasurementScheme == MeasurementSetupScheme.TransmitOnInitiateTransmit &&
        this.Steps[0].Downlink != null && this.Steps[0].Downlink.Signal == SignalType.GSM)
      {
        // Downlink steps with an index below 5 are left out of the generator lists, and the
        // generator STOP index is lowered by 5 to match.
        ExtendedGsmOffset = 5;
      }
      analyzerCommandStack = new CommandStack();
      generatorCommandStack = new CommandStack();

      // Placeholder values used when the first step has neither an uplink nor a downlink.
      SignalType signalType = (SignalType)0xFFFF;
      SignalBurstingStateType signalBurstingState = (SignalBurstingStateType)(-1);
      Modulation modulation = Modulation.ON_WITH_DEFAULT_MODULATION;
      if (Steps[0].Uplink != null)
      {
        signalType = Steps[0].Uplink.Signal;
        signalBurstingState = Steps[0].Uplink.SignalBurstingState;
        if (!Steps[0].Uplink.ModulationOn)
        {
          modulation = Modulation.CW;
        }
      }
      else
      {
        if (Steps[0].Downlink != null)
        {
          signalType = Steps[0].Downlink.Signal;
        }
      }
      // The trigger is configured from the first step only: its signal, bursting state, modulation
      // and length, plus the trigger power range gathered while steps were added.
      TriggerSettings = new Trigger(signalType, this.MeasurementScheme,
        MeasurePowerMode.NadicOneIntPowerMode1, this.MeasurementCoordination,
        modulation, signalBurstingState, Steps[0].StepLength,
        this.MinExpectedPowerForTriggerStep, this.MaxExpectedPowerForTriggerStep, this.UserMargin);
      TriggerSettings.Offset = 0;
      analyzerCommandStack.Add(TriggerSettings.ToCommandStack());

      analyzerCommandStack.Add(string.Format("CONF:GPRF:MEAS:RFS:UMAR {0}", this.UserMargin));
      analyzerCommandStack.Add("CONF:GPRF:MEAS:POW:LIST ON");
      analyzerCommandStack.Add("CONF:GPRF:MEAS:POW:SCO 1");
      analyzerCommandStack.Add("CONF:GPRF:MEAS:POW:LIST:STAR 0");
      // The analyzer list covers every step, so for 10 steps it spans indices 0 to 9.
      analyzerCommandStack.Add(string.Format("CONF:GPRF:MEAS:POW:LIST:STOP {0}", this.Steps.Count - 1));

      analyzerCommandStack.Add("CONF:GPRF:MEAS:POW:PSET LIST");

      foreach (ListMeasurementParameterSet measurementParameterSet in this.MeasurementParameterSets.Values)
      {
        analyzerCommandStack.Add(measurementParameterSet.ToCommandStack().ToString());
      }

      foreach (ListMeasurementStep step in this.Steps)
      {
        // add uplink settings to the command stacks
        if (step.Uplink != null)
        {
          // Frequency is sent with an e+006 exponent, so the stored value is treated as MHz.
          ulFrequencyStack.Add(string.Format("{0}e+006", step.Uplink.Frequency));
          if (double.IsNaN(step.Uplink.Power))
          {
            // Example: with UserMargin 0 this 100 is then clamped to 54.9 by the check below.
            ulPower = 100;  // QMSL will reject the uplink measurement so we can ignore the steps for the measurements
          }
          else
          {
            ulPower = step.Uplink.Power;
          }
          // The power is clamped to stay 0.1 inside plus or minus (55 - UserMargin). Example:
          // UserMargin 5 and power 52 exceed 50, so 49.9 is sent; a power of -58 falls below -60
          // only if UserMargin is above 3.
          if(ulPower>55.0-this.UserMargin)
          {
            ulPower = 54.9 - this.UserMargin;
          }
          else if (ulPower < -55.0 -this.UserMargin)
          {
            ulPower = -54.9 - this.UserMargin;
          }
          ulPowerStack.Add(string.Format("{0:0.00}",ulPower));
          // The entries stay aligned, because each list gets exactly one value per step with an
          // uplink.
          ulParameterSetStack.Add(step.MeasurementParameterSet.Index.ToString());
          if (step.IsTriggerNeeded)
          {
            ulRetrigStack.Add("ON");
          }
          else
          {
            ulRetrigStack.Add("OFF");
          }

          // Each step is measured once.
          ulMeasLengthStack.Add("1");
        }

        // downlink signal generator setup
        if(step.Downlink != null && step.Index >= ExtendedGsmOffset)
        {
          // Steps without a downlink add nothing here, so generator entries line up with steps
          // only while every step has a downlink.
          dlFrequencyStack.Add(string.Format("{0}e+006", step.Downlink.Frequency));
          if (double.IsNaN(step.Downlink.Power))
          {
            // A NaN downlink power is sent as the static minimum generator power.
            dlPowerStack.Add(string.Format("{0:0.00}", RfSignalGeneratorMinimumPowerAllowed));
          }
          else
          {
            dlPowerStack.Add(string.Format("{0:0.00}", step.Downlink.Power));
          }
          // An empty waveform name, a null one or "CW" turns modulation off for that step.
          if (string.IsNullOrEmpty(step.Downlink.Waveform) || step.Downlink.Waveform == "CW")
          {
            dlWaveformStack.Add("OFF");
          }
          else
          {
            dlWaveformStack.Add("ON");
          }
          // The dwell time equals the step length, in microseconds.
          dlDwellTimeStack.Add(string.Format("{0}.0us", step.StepLength));
        }

        ExpectedMeasurementTime = ExpectedMeasurementTime + step.StepLength;
      }

      // Integer division turns the microsecond total into whole milliseconds, truncated. Example:
      // 3 steps of 1334 give 4002, which becomes 4.
      ExpectedMeasurementTime = ExpectedMeasurementTime / 1000;

      // The analyzer list commands are only added when at least one step had an uplink.
      if (!ulFrequencyStack.IsEmpty())
      {
        analyzerCommandStack.Add("CONF:GPRF:MEAS:POW:LIST:FREQ:ALL " + ulFrequencyStack.ToString());
        analyzerCommandStack.Add("CONF:GPRF:MEAS:POW:LIST:ENP:ALL " + ulPowerStack.ToString());
        analyzerCommandStack.Add("CONF:GPRF:MEAS:POW:LIST:RETR:ALL " + ulRetrigStack.ToString());
        analyzerCommandStack.Add("CONF:GPRF:MEAS:POW:LIST:IREP:ALL " + ulMeasLengthStack.ToString());
        analyzerCommandStack.Add("CONF:GPRF:MEAS:POW:LIST:PSET:ALL " + ulParameterSetStack.ToString());
      }

      if (this.IsListGeneratorOn)
      {
        generatorCommandStack.Add("SOUR:GPRF:GEN:LIST:STAR 0");
        // Example: 12 steps with the extended GSM offset give a STOP of 6.
        generatorCommandStack.Add(string.Format("SOUR:GPRF:GEN:LIST:STOP {0}", this.Steps.Count - 1 - ExtendedGsmOffset));
        generatorCommandStack.Add("SOUR:GPRF:GEN:LIST:FREQ:ALL " + dlFrequencyStack.ToString());
        generatorCommandStack.Add("SOUR:GPRF:GEN:LIST:RFL:ALL " + dlPowerStack.ToString());
        generatorCommandStack.Add("SOUR:GPRF:GEN:LIST:MOD:ALL " + dlWaveformStack.ToString());
        generatorCommandStack.Add("SOUR:GPRF:GEN:LIST:DTIM:ALL " + dlDwellTimeStack.ToString());
        generatorCommandStack.Add("SOUR:GPRF:GEN:LIST:REP SING");
        // Under these schemes the generator list is stepped by the general power measurement. In
        // the other schemes the choice depends on the coordination setting and the first step's
        // uplink signal.
        if (this.MeasurementScheme == MeasurementSetupScheme.MixedSyncAsync ||
          this.MeasurementScheme == MeasurementSetupScheme.TransmitOnInitiateTransmit ||
          this.MeasurementScheme == MeasurementSetupScheme.TransmitMeasurementInitiateInstantaneousLoad ||
          this.MeasurementScheme == MeasurementSetupScheme.TransmitMeasurementInitiateLoadNextSet)
        {
          generatorCommandStack.Add("SOUR:GPRF:GEN:LIST:INCR " + "'GPRF Meas1: Power'");
        }
        else // NADIC 1 measurement schemes
        {
          if (this.MeasurementCoordination == MeasurementCoordinationType.Both ||
            this.MeasurementCoordination == MeasurementCoordinationType.Generator)
          {
            // The first step's uplink is read directly here, so this path expects Steps[0] to have
            // an uplink.
            if (Steps[0].Uplink.Signal == SignalType.WCDMA ||
              Steps[0].Uplink.Signal == SignalType.WCDMA ||
              Steps[0].Uplink.Signal == SignalType.WCDMA ||
              Steps[0].Uplink.Signal == SignalType.WCDMA)
            {
              generatorCommandStack.Add("SOUR:GPRF:GEN:LIST:INCR " + "'WCDMA Meas1: Multi Evaluation'");
            }
            else if (Steps[0].Uplink.Signal == SignalType.CDMA ||
              Steps[0].Uplink.Signal == SignalType.CDMA)
            {
              generatorCommandStack.Add("SOUR:GPRF:GEN:LIST:INCR " + "'CDMA2000 Meas1: Multi Evaluation'");
            }
            // TT 1360724 / LTE Support added in list mode for U2_COMF_3_2_x_x and greater.
            else if (Steps[0].Uplink.Signal == SignalType.LTE_FDD ||
                      Steps[0].Uplink.Signal == SignalType.LTE_TDD)
            {
              generatorCommandStack.Add("SOUR:GPRF:GEN:LIST:INCR " + "'LTE Meas1: Multi Evaluation'");
            }
            // add GSM specific generator command for list measurement coordination
            else if (Steps[0].Uplink.Signal == SignalType.GSM ||
              Steps[0].Uplink.Signal == SignalType.EDGE)
            {
              generatorCommandStack.Add("SOUR:GPRF:GEN:LIST:INCR " + "'GSM Meas1: Multi Evaluation'");
            }
            // 14-COT-2011 / TT2132665 / added tdscdma waveform 
            else if (Steps[0].Uplink.Signal == SignalType.TD_SCDMA)
            {
              generatorCommandStack.Add("SOUR:GPRF:GEN:LIST:INCR " + "'TDSCDMA Meas1: Multi Evaluation'");
            }
            else
            {
              generatorCommandStack.Add("SOUR:GPRF:GEN:LIST:INCR " + "'GPRF Meas1: Power'");
            }
          }
          else if (this.MeasurementCoordination == MeasurementCoordinationType.Analyzer)
          {
            generatorCommandStack.Add("SOUR:GPRF:GEN:LIST:INCR " + "'GPRF Meas1: Power'");
          }
        }
        // Turning the list on comes last, after every list value has been set.
        generatorCommandStack.Add("SOUR:GPRF:GEN:LIST ON");
      }
    }

    /// <summary>
    /// Rebuilds the overall exception so its message names every failing step; the error code and
    /// priority level are kept. Nothing changes when there is no overall exception or no per-step
    /// entries.
    /// </summary>
    public void UpdateOverallIntegrityErrorExceptionMessage()
    {
      if (IntegrityErrorException == null)
      {
        return;
      }
      string message = string.Format("List measurement failed with overall integrity error of {0}.  Steps with integrity errors: ",
        IntegrityErrorException.ErrorCode);
      if (IntegrityErrors != null && IntegrityErrors.Count > 0)
      {
        foreach (KeyValuePair<int, TestSetException> integrityError in IntegrityErrors)
        {
          // Example: entries for steps 3 and 7 append "Step#3-<code>; " and then "Step#7-<code>; "
          // in the table's enumeration order.
          message = string.Format("{0} Step#{1}-{2}; ", message, integrityError.Key, integrityError.Value.ErrorCode);
        }
        // The existing exception is cast to EquipmentException to copy its priority level.
        IntegrityErrorException = new TestSetException(IntegrityErrorException.ErrorCode, message,
          ((EquipmentException)IntegrityErrorException).ExceptionPriorityLevel);
      }
    }

    /// <summary>
    /// Set by BuildSetupCommands in whole milliseconds; stays 0 until that method runs.
    /// </summary>
    public int ExpectedMeasurementTime { get; private set; } // used by SW for dynamic timeout adjustment

    public int IntegrityErrorStepIndex { get; set; }
    public TestSetException IntegrityErrorException { get; set; }

    /// <summary>
    /// Used in three places: the trigger, the RFS:UMAR command and the uplink power clamp in
    /// BuildSetupCommands.
    /// </summary>
    public double UserMargin { get; set; }

    /// <summary>
    /// Static, so it is shared by every instance, and each constructor call resets it to NaN.
    /// </summary>
    public static double RfSignalGeneratorMinimumPowerAllowed { get; set; }

    /// <summary>
    /// True only for the four transmit-initiated or mixed schemes, and only when no step has turned
    /// the generator list on.
    /// </summary>
    public bool ShouldGeneratorBeTurnedOff
    {
      get
      {
        if ((this.MeasurementScheme == MeasurementSetupScheme.TransmitOnInitiateTransmit ||
          this.MeasurementScheme == MeasurementSetupScheme.TransmitMeasurementInitiateLoadNextSet ||
          this.MeasurementScheme == MeasurementSetupScheme.TransmitMeasurementInitiateInstantaneousLoad ||
          this.MeasurementScheme == MeasurementSetupScheme.MixedSyncAsync) &&
          (!this.IsListGeneratorOn))
        {
          return true;
        }
        return false;
      }
    }

    /// <summary>
    /// True for the same four schemes as ShouldGeneratorBeTurnedOff, whatever the generator state.
    /// </summary>
    public bool ShouldSetupBeChecked
    {
      get
      {
        if (this.MeasurementScheme == MeasurementSetupScheme.TransmitMeasurementInitiateLoadNextSet ||
          this.MeasurementScheme == MeasurementSetupScheme.TransmitOnInitiateTransmit ||
          this.MeasurementScheme == MeasurementSetupScheme.MixedSyncAsync ||
          this.MeasurementScheme == MeasurementSetupScheme.TransmitMeasurementInitiateInstantaneousLoad)
        {
          return true;
        }
        return false;
      }
    }

    /// <summary>
    /// False only for AllInSync, T2CScheme1 and T2CScheme2; every other scheme returns true.
    /// </summary>
    public bool ShouldRfCorrectionsBeLoaded
    {
      get
      {
        if (this.MeasurementScheme == MeasurementSetupScheme.AllInSync ||
          this.MeasurementScheme == MeasurementSetupScheme.T2CScheme1 ||
          this.MeasurementScheme == MeasurementSetupScheme.T2CScheme2)
        {
          return false;
        }
        return true;
      }
    }
  }

}
