using System;
using System.Windows.Forms;
using ZendaZa;
using Pritatro.NexTestEquipment;
using Pritatro.NexTestEquipment.TestSet;
using MeasureProcessing;

namespace BriveDor
{
	/// <summary>
	/// Band 38 TDD variant. Only the band-specific fields are changed; the rest comes from the Band
	/// 4 parent.
	/// </summary>
	public class NonSigLteBc38_TxQuality_Test_ChByCh : NonSigLteBc04_TxQuality_Test_ChByCh
	{
		/// <summary>
		/// Test-Variant-specific changes to the QualcommLteNonsignalingParameters object of the parent class.
		/// </summary>
		protected override void Lte_Set_Unique_Parameters(IDevice device, bool isRunningCalibration)
		{
			//Band/"Bandwidth" must be set before GetDefaultTxRxTestChannel
			parameters.Band = RfBand.LTE_BC38;
			// Band 38 is TDD, so the TDD waveform file below must match this signal type.
			parameters.SignalType = SignalType.LTE_TDD;
			parameters.UplinkExpectedPowers[0] = Convert.ToDouble(23.0); // dBm;
			parameters.DownlinkPowersForMeasurements[0] = -70.0;
			// The TDD ARB file replaces the parent's FDD waveform.
			parameters.DownlinkARBFile = "LTETDD_downlink_BW10MHz_50RB_ALLUP_QC";

			// Search for, and if missing set, defaults in the spec2 
			GetDefaultTxRxTestChannel(device, parameters.Band, out txTestChannels, out rxTestChannels);
		}

	}
	public class NonSigLteBc38_RxSensitivity_Test_ChByCh : NonSigLteBc04_RxSensitivity_Test_ChByCh
	{
		/// <summary>
		/// Test-Variant-specific changes to the QualcommLteNonsignalingParameters object of the parent class.
		/// </summary>
		protected override void Lte_Set_Unique_Parameters(IDevice device, bool v)
		{
			//Band/"Bandwidth" must be set before GetDefaultTxRxTestChannel
			parameters.Band = RfBand.LTE_BC38;
			parameters.SignalType = SignalType.LTE_TDD;

			parameters.UplinkExpectedPowers[0] = Convert.ToDouble(23.0); // dBm;
			// The sensitivity level comes from a per-band config key, so the key text depends on
			// the RfBand name. The default is -94 dBm.
			parameters.DownlinkPowersForMeasurements[0] = Convert.ToDouble(GetDefault(device, "LTE_" + parameters.Band.ToString() + "_DownlinkPowerForBerMeasurements", "-94.0"));

			parameters.DownlinkARBFile = "LTETDD_downlink_BW10MHz_50RB_ALLUP_QC";

			// Search for, and if missing set, defaults in the spec2 
			GetDefaultTxRxTestChannel(device, parameters.Band, out txTestChannels, out rxTestChannels);
		}

	}
	public class NonSigLteBc38_OpenLoop_Test_ChByCh : NonSigLteBc04_OpenLoop_Test_ChByCh
	{
		/// <summary>
		/// Test-Variant-specific changes to the QualcommLteNonsignalingParameters object of the parent class.
		/// </summary>
		protected override void Lte_Set_Unique_Parameters(IDevice device, bool v)
		{
			//Band/"Bandwidth" must be set before GetDefaultTxRxTestChannel
			parameters.Band = RfBand.LTE_BC38;
			parameters.SignalType = SignalType.LTE_TDD;

			parameters.DownlinkARBFile = "LTETDD_downlink_BW10MHz_50RB_ALLUP_QC";
			// Search for, and if missing set, defaults in the spec2 
			GetDefaultTxRxTestChannel(device, parameters.Band, out txTestChannels, out rxTestChannels);
		}

	}

    //*********************************************************************************

	public class NonSigLteBc39_TxQuality_Test_ChByCh : NonSigLteBc04_TxQuality_Test_ChByCh
    {
        /// <summary>
        /// Test-Variant-specific changes to the QualcommLteNonsignalingParameters object of the parent class.
        /// </summary>
        protected override void Lte_Set_Unique_Parameters(IDevice device, bool isRunningCalibration)
        {
            //Band/"Bandwidth" must be set before GetDefaultTxRxTestChannel
            parameters.Band = RfBand.LTE_BC39;
            // Band 39 is TDD and uses the TDD waveform file.
            parameters.SignalType = SignalType.LTE_TDD;
            parameters.UplinkExpectedPowers[0] = Convert.ToDouble(23.0); // dBm;
            parameters.DownlinkPowersForMeasurements[0] = -70.0;
            parameters.DownlinkARBFile = "LTETDD_downlink_BW10MHz_50RB_ALLUP_QC";

            // Search for, and if missing set, defaults in the spec2 
            GetDefaultTxRxTestChannel(device, parameters.Band, out txTestChannels, out rxTestChannels);
        }

    }

	public class NonSigLteBc39_RxSensitivity_Test_ChByCh : NonSigLteBc04_RxSensitivity_Test_ChByCh
    {
        /// <summary>
        /// Test-Variant-specific changes to the QualcommLteNonsignalingParameters object of the parent class.
        /// </summary>
        protected override void Lte_Set_Unique_Parameters(IDevice device, bool v)
        {
            //Band/"Bandwidth" must be set before GetDefaultTxRxTestChannel
            parameters.Band = RfBand.LTE_BC39;
            parameters.SignalType = SignalType.LTE_TDD;

            parameters.UplinkExpectedPowers[0] = Convert.ToDouble(23.0); // dBm;
            // The key includes the band name, so Band 39 reads its own setting. The default is -94
            // dBm.
            parameters.DownlinkPowersForMeasurements[0] = Convert.ToDouble(GetDefault(device, "LTE_" + parameters.Band.ToString() + "_DownlinkPowerForBerMeasurements", "-94.0"));
            
            parameters.DownlinkARBFile = "LTETDD_downlink_BW10MHz_50RB_ALLUP_QC";

            // Search for, and if missing set, defaults in the spec2 
            GetDefaultTxRxTestChannel(device, parameters.Band, out txTestChannels, out rxTestChannels);
        }

    }
	public class NonSigLteBc39_OpenLoop_Test_ChByCh : NonSigLteBc04_OpenLoop_Test_ChByCh
    {
        /// <summary>
        /// Test-Variant-specific changes to the QualcommLteNonsignalingParameters object of the parent class.
        /// </summary>
        protected override void Lte_Set_Unique_Parameters(IDevice device, bool v)
        {
            //Band/"Bandwidth" must be set before GetDefaultTxRxTestChannel
            parameters.Band = RfBand.LTE_BC39;
            parameters.SignalType = SignalType.LTE_TDD;

            parameters.DownlinkARBFile = "LTETDD_downlink_BW10MHz_50RB_ALLUP_QC";
            // Search for, and if missing set, defaults in the spec2 
            GetDefaultTxRxTestChannel(device, parameters.Band, out txTestChannels, out rxTestChannels);
        }

    }
	//*******************************************************************************************

	public class NonSigLteBc26_RxSensitivity_Test_ChByCh : NonSigLteBc04_RxSensitivity_Test_ChByCh
    {
        /// <summary>
        /// Test-Variant-specific changes to the QualcommLteNonsignalingParameters object of the parent class.
        /// </summary>
        protected override void Lte_Set_Unique_Parameters(IDevice device, bool v)
        {
            //Band/"Bandwidth" must be set before GetDefaultTxRxTestChannel
            parameters.Band = RfBand.LTE_BC26;
            // Band 26 is FDD, so it keeps the FDD waveform file.
            parameters.SignalType = SignalType.LTE_FDD;

            parameters.UplinkExpectedPowers[0] = Convert.ToDouble(23.0); // dBm;
            // The key includes the band name. The default is -94 dBm.
            parameters.DownlinkPowersForMeasurements[0] = Convert.ToDouble(GetDefault(device, "LTE_" + parameters.Band.ToString() + "_DownlinkPowerForBerMeasurements", "-94.0"));
            parameters.DownlinkARBFile = "LTE_downlink_QC_BLER_BW10MHz_50RB_ALLUP";

            // Search for, and if missing set, defaults in the spec2 
            GetDefaultTxRxTestChannel(device, parameters.Band, out txTestChannels, out rxTestChannels);
        }

    }
	public class NonSigLteBc26_OpenLoop_Test_ChByCh : NonSigLteBc04_OpenLoop_Test_ChByCh
    {
        /// <summary>
        /// Test-Variant-specific changes to the QualcommLteNonsignalingParameters object of the parent class.
        /// </summary>
        protected override void Lte_Set_Unique_Parameters(IDevice device, bool v)
        {
            //Band/"Bandwidth" must be set before GetDefaultTxRxTestChannel
            parameters.Band = RfBand.LTE_BC26;
            // FDD, as for Band 4. The band must still be set before the channel lookup below.
            parameters.SignalType = SignalType.LTE_FDD;

            parameters.DownlinkARBFile = "LTE_downlink_QC_BLER_BW10MHz_50RB_ALLUP";
            // Search for, and if missing set, defaults in the spec2 
            GetDefaultTxRxTestChannel(device, parameters.Band, out txTestChannels, out rxTestChannels);
        }

    }

}
