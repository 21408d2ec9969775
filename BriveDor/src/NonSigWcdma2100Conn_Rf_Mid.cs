/*
 * Sets up a WCDMA non-signaling run that only brings up a connection on one channel pair and
 * leaves it open, with every measurement flag off. TestRun first calls the virtual
 * WCDMA_Delta_Parameters_Setting, which builds a fresh parameters object holding the band, one
 * downlink channel, one uplink channel and one -65.0 measurement level. TestRun then fills in the
 * shared connection settings and hands the object to a new non-signaling executor. Each subclass
 * overrides only that virtual method to choose another band and channel pair.
 */
using System;
using System.Windows.Forms;
using System.Windows.Forms.DataVisualization.Charting;
using Moto;
using Pritatro.NexTestEquipment.TestSet;
using System.Xml.Serialization;
using System.Xml.Schema;
using Calc;
using System.Management;
using ZendaZa;

using BriveDor;


namespace BriveDor
{
		public class NonSigWcdma2100ConnectRf_Mid : RfTest
		{
			/// <summary>
			/// Replaced with a new object by WCDMA_Delta_Parameters_Setting on each TestRun, so
			/// nothing set in one run carries into the next; it is null until that method has run.
			/// </summary>
			protected QualcommWcdmaNonsignalingParameters parameters;

			/// <summary>
			/// Built from the runtime type, so a subclass such as NonSigWcdma1900ConnectRf_Mid gets
			/// its own name rather than the base class name.
			/// </summary>
			private string TAG
			{
				get
				{
					return this.GetType().FullName;
				}
			}

      /// <summary>
      /// Returns Passed whenever Execute completes without throwing; any exception ends the step,
      /// so there is no Failed return path in this method.
      /// </summary>
      protected override StepResult TestRun(IDevice device, ICache cache)  {
        // Must come first: the override replaces parameters with a new object, so any field
        // assigned before this call would be discarded.
        WCDMA_Delta_Parameters_Setting(device);

        // All Measure flags below are No, EstablishConnection is Yes and TerminateConnection is
        // No, so the call is set up and left in place when Execute returns.
        parameters.BetaC = 8;
				parameters.BetaD = 15;
				parameters.DpchChannelCode = 9;
        parameters.ExpectedUplinkPower = 24.0;
        parameters.UplinkPowerControlState = OnOffState.On;
				// Same -65.0 value that the band override stores as the only entry of
				// DownlinkPowersForMeasurements.
				parameters.DownlinkPowerForConnection = -65.0;
				parameters.DpchLevel = -10.3;
				parameters.CpichLevel = -3.3;
				parameters.SccpchLevel = -5.3;
				parameters.PowerControlAlgorithm = WcdmaPowerControlAlgorithm.Closed;
				parameters.PowerControlStepSize = WcdmaPowerControlStepSize.OneDecibel;
				parameters.DpchType = WcdmaDpchType.P1A16Ksps;
				parameters.UplinkPowerControl = PowerControlBitsPattern.Normal;
				parameters.EnableVfs = YesNoParameter.No;
				parameters.EstablishConnection = YesNoParameter.Yes;
				parameters.MeasureAclr = YesNoParameter.No;
				parameters.MeasureBer = YesNoParameter.No;
				parameters.MeasureEvm = YesNoParameter.No;
				parameters.MeasureFreqError = YesNoParameter.No;
				parameters.MeasureInnerLoopPower = YesNoParameter.No;
				parameters.MeasureIqImbalance = YesNoParameter.No;
				parameters.MeasureIqOriginOffset = YesNoParameter.No;
				parameters.MeasurePhaseError = YesNoParameter.No;
				parameters.MeasureRssi = YesNoParameter.No;
				parameters.MeasureTxPower = YesNoParameter.No;
				parameters.PccpchLevel = -8.3;
				parameters.PichLevel = -8.3;
				parameters.ReceiverPath = ReceiverPath.Main;
				parameters.SchLevel = -8.3;
				parameters.TerminateConnection = YesNoParameter.No;

				try
				{
					// The executor gets the parameters and then the cal table, test set, model,
					// log, device and this test through setters; all of them are supplied before
					// Execute.
					QualcommWcdmaNonsignaling wcdmaNonsignaling = new QualcommWcdmaNonsignaling(parameters);
					wcdmaNonsignaling.SetCalTable(rfCalTable);
					wcdmaNonsignaling.SetTestSet(testSet);
					wcdmaNonsignaling.SetModel(device.Model);
					wcdmaNonsignaling.SetLog(Moto.Log);
          wcdmaNonsignaling.SetDevice(device);
          wcdmaNonsignaling.SetRfTest(this);


          wcdmaNonsignaling.Execute();
				}
				catch (Exception ex)
				{
					// Rethrows as a plain Exception carrying only the message text, so the caller
					// sees the message but not the original exception type or inner exception.
					throw new Exception(ex.Message);
				}

        return StepResult.Passed;
			}

			/// <summary>
			/// Each array holds exactly one entry, so Execute works on a single channel pair at a
			/// single measurement level.
			/// </summary>
			protected virtual void WCDMA_Delta_Parameters_Setting(IDevice device) {
				parameters = new QualcommWcdmaNonsignalingParameters();

				//Band Setting
				parameters.Band = RfBand.WCDMA_BC1;

				//define W chanmel for call connection
				parameters.DownlinkChannels = new ushort[1];
				// Downlink 10700 is uplink 9750 plus 950; the overrides below keep a fixed gap
				// too, 400 for BC2 and 225 for BC4, BC8 and BC5.
				parameters.DownlinkChannels[0] = Convert.ToUInt16(10700);
				parameters.UplinkChannels = new ushort[1];
				parameters.UplinkChannels[0] = Convert.ToUInt16(9750);
				double[] downlinkPowersForMeasurements = new double[1] { -65.0 };
				parameters.DownlinkPowersForMeasurements = downlinkPowersForMeasurements;
			}

		}

		/// <summary>
		/// Differs from the base only in band BC2 and the pair 9800/9400; every other setting comes
		/// from the inherited TestRun.
		/// </summary>
		public class NonSigWcdma1900ConnectRf_Mid : NonSigWcdma2100ConnectRf_Mid {
			protected override void WCDMA_Delta_Parameters_Setting(IDevice device) {
				parameters = new QualcommWcdmaNonsignalingParameters();

				//Band Setting
				parameters.Band = RfBand.WCDMA_BC2;

				//define W chanmel for call connection
				parameters.DownlinkChannels = new ushort[1];
				parameters.DownlinkChannels[0] = Convert.ToUInt16(9800);
				parameters.UplinkChannels = new ushort[1];
				parameters.UplinkChannels[0] = Convert.ToUInt16(9400);
				double[] downlinkPowersForMeasurements = new double[1] { -65.0};
				parameters.DownlinkPowersForMeasurements = downlinkPowersForMeasurements;
			}
		}

		/// <summary>
		/// Band BC4 with the pair 1638/1413; the rest is inherited.
		/// </summary>
		public class NonSigWcdma1700ConnectRf_Mid : NonSigWcdma2100ConnectRf_Mid {
			protected override void WCDMA_Delta_Parameters_Setting(IDevice device) {
				parameters = new QualcommWcdmaNonsignalingParameters();

				//Band Setting
				parameters.Band = RfBand.WCDMA_BC4;

				//define W chanmel for call connection
				parameters.DownlinkChannels = new ushort[1];
				parameters.DownlinkChannels[0] = Convert.ToUInt16(1638);
				parameters.UplinkChannels = new ushort[1];
				parameters.UplinkChannels[0] = Convert.ToUInt16(1413);
				double[] downlinkPowersForMeasurements = new double[1] {-65.0 };
				parameters.DownlinkPowersForMeasurements = downlinkPowersForMeasurements;
			}
		}

		/// <summary>
		/// Band BC8 with the pair 3012/2787; the rest is inherited.
		/// </summary>
		public class NonSigWcdma900ConnectRf_Mid : NonSigWcdma2100ConnectRf_Mid {
			protected override void WCDMA_Delta_Parameters_Setting(IDevice device) {
				parameters = new QualcommWcdmaNonsignalingParameters();

				//Band Setting
				parameters.Band = RfBand.WCDMA_BC8;

				//define W chanmel for call connection
				parameters.DownlinkChannels = new ushort[1];
				parameters.DownlinkChannels[0] = Convert.ToUInt16(3012);
				parameters.UplinkChannels = new ushort[1];
				parameters.UplinkChannels[0] = Convert.ToUInt16(2787);
				double[] downlinkPowersForMeasurements = new double[1] { -65.0 };
				parameters.DownlinkPowersForMeasurements = downlinkPowersForMeasurements;
			}
		}

		/// <summary>
		/// Band BC5 with the pair 4408/4183; the rest is inherited.
		/// </summary>
		public class NonSigWcdma850ConnectRf_Mid : NonSigWcdma2100ConnectRf_Mid {
			protected override void WCDMA_Delta_Parameters_Setting(IDevice device) {
				parameters = new QualcommWcdmaNonsignalingParameters();

				//Band Setting
				parameters.Band = RfBand.WCDMA_BC5;

				//define W chanmel for call connection
				parameters.DownlinkChannels = new ushort[1];
				parameters.DownlinkChannels[0] = Convert.ToUInt16(4408);
				parameters.UplinkChannels = new ushort[1];
				parameters.UplinkChannels[0] = Convert.ToUInt16(4183);
				double[] downlinkPowersForMeasurements = new double[1] { -65.0 };
				parameters.DownlinkPowersForMeasurements = downlinkPowersForMeasurements;
			}
		}

	}
