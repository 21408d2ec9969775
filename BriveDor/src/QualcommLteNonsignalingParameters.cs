/*
 * Extends the LTE nonsignaling parameters with calibration limits and a read-only Rx chain
 * selection for Qualcomm commands. The chain is derived on each read from the inherited
 * ReceiverPath rather than stored.
 */
namespace BriveDor
{
   using System;
   using System.Runtime.Serialization;

   // QualcommLteNonsignalingParameters adds parameters that are only used by the Qualcomm interface.
   [Serializable]
   public class QualcommLteNonsignalingParameters : LteNonsignalingParameters // lgtm [cs/missing-equals] lgtm [cs/missing-hashcode]
   {
      public QualcommLteNonsignalingParameters()
      {
      }

      /// <summary>
      /// Tolerance and targets the stored cal factors are checked against after a band's calibration.
      /// </summary>
      public CalLimits CalLimitsAndTarget { get; } = new CalLimits();

      /// <summary>
      /// Groups the calibration check values; the power levels for SCPI are kept as strings, while
      /// tolerance and desired Rx power are numeric.
      /// </summary>
      [Serializable]
      public class CalLimits
      {
         public double CalibrationTolerance { get; set; }
         public string DownlinkPowerForScpi { get; set; }
         public double DesiredRxPower { get; set; }
         public string UplinkPowerForScpi { get; set; }
      }

      /// <summary>
      /// Deserialization constructor; it reads nothing of its own and hands the data to the base
      /// constructor.
      /// </summary>
      public QualcommLteNonsignalingParameters(
         SerializationInfo info, StreamingContext context) : base(info, context)
      {
      }

      public QualcommCommands.SetRxChain.ChainType RxChain
      {
         get
         {
            // Starts at the enum default, which is returned for any ReceiverPath value not matched
            // below.
            QualcommCommands.SetRxChain.ChainType chainType
               = default(QualcommCommands.SetRxChain.ChainType);

            if (this.ReceiverPath == ReceiverPath.MainWithNoDiversity)
            {
               chainType = QualcommCommands.SetRxChain.ChainType.Primary;
            }
            else if (this.ReceiverPath == ReceiverPath.Diversity)
            {
               chainType = QualcommCommands.SetRxChain.ChainType.Diversity;
            }
            else if (this.ReceiverPath == ReceiverPath.Both ||
               this.ReceiverPath == ReceiverPath.SimultaneousVoice ||
               this.ReceiverPath == ReceiverPath.Both)
            {
               // SimultaneousVoice needs both receivers, so it maps to the same chain as Both.
               chainType = QualcommCommands.SetRxChain.ChainType.Both;
            }
            return chainType;
         }
      }
   }
}
