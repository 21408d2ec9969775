/*
 * Declares the generator half of a test set. Setters fix signal type, band, calibration factor,
 * waveform, RF path and port, channel, frequency and amplitude, and switch RF and AWGN output.
 * Further calls set CDMA and WCDMA code-channel levels, power-control bits, algorithm and step
 * size, CDMA radio configuration and ESN. Getters return the RF path and port, an LTE C-RNTI, a
 * Bluetooth MAC address string, and a long-code bypass flag.
 */
namespace ZendaZa
{
    public interface IRfSignalGenerator
    {
        void IRfSignalGeneratorSetSignalType(string strSignalType);
        /// <summary>
        /// These getters read back the primary RF path and port that the matching setters below
        /// assign.
        /// </summary>
        string IRfSignalGeneratorGetPrimaryRfPath();
        RxRfPort IRfSignalGeneratorGetPrimaryRfPort();
        void IRfSignalGeneratorSetBand(string rfBand, string SFR, string SGA);
        /// <summary>
        /// Takes the band with a numeric frequency and factor, whereas SetBand takes string SFR and
        /// SGA values.
        /// </summary>
        void IRfSignalGeneratorSetBandDbl(string band, double freq, double factor);
        void IRfSignalGeneratorSetBandAndCalFactor(string band, string channel, RfDirection rfDirection, double factor);
        /// <summary>
        /// Unlike the overload above, this one takes a technology string ahead of band, channel,
        /// direction and factor.
        /// </summary>
        void IRfSignalGeneratorSetBandAndCalFactor(string technology, string band, string channel, RfDirection rfDirection, double factor);
        void IRfSignalGeneratorSetWaveform(string strModulation, string arbWaveformFile);
        /// <summary>
        /// This overload takes a single waveform string, with no separate modulation or arb
        /// waveform file.
        /// </summary>
        void IRfSignalGeneratorSetWaveform(string waveform);
        void IRfSignalGeneratorSetPrimaryRfPath(string rfPath);
        void IRfSignalGeneratorSetPrimaryRfPort(RxRfPort rfPort);
        void IRfSignalGeneratorSetChannel(int channel);
        void IRfSignalGeneratorSetFrequency(double frequency);
        void IRfSignalGeneratorSetAmplitudeOutputPower(double amplitude);
        void IRfSignalGeneratorSetRFOutputOn();
        void IRfSignalGeneratorSetRfOutputOff();
        int IRfSignalGeneratorGetLteCrnti();
        /// <summary>
        /// Takes pilot, sync, paging and traffic levels as doubles, with the traffic Walsh code and
        /// the OCNS channel as integers.
        /// </summary>
        void IRfSignalGeneratorSetCdmaCodeChannelLevels(double pilotChannelLevel,
                                                                        double syncChannelLevel,
                                                                        double pagingChannelLevel,
                                                                        double trafficChannelLevel,
                                                                        int trafficChannelWalshCode,
                                                                        int ocnsChannel);
        void IRfSignalGeneratorSetWcdmaCodeChannelLevels(double cpichLevel, double schLevel);
        /// <summary>
        /// This overload extends the two-level form above with DPCH, PICH, PCCPCH and SCCPCH levels
        /// and a DPCH channel code.
        /// </summary>
        void IRfSignalGeneratorSetWcdmaCodeChannelLevels(double cpichLevel,
                                                                        double schLevel,
                                                                        double dpchLevel,
                                                                        double pichLevel,
                                                                        double pccpchLevel,
                                                                        double sccpchLevel,
                                                                        int dpchChannelCode);
        void IRfSignalGeneratorSetAwgnOutputOff();
        void IRfSignalGeneratorSetAwgnOutputPower(double awgnLevel);
        void IRfSignalGeneratorSetPowerControlBits(string pattern);
        void IRfSignalGeneratorSetPowerControlAlgorithm(string alg);
        /// <summary>
        /// Unlike the overload above, this one also passes the step size, which can also be set on
        /// its own below.
        /// </summary>
        void IRfSignalGeneratorSetPowerControlAlgorithm(string alg, string strPowerControlStepSize);
        void IRfSignalGeneratorSetPowerControlStepSize(string strPowerControlStepSize);
        void IRfSignalGeneratorSetCdmaRadioConfiguration(string radioConfiguration);
        void IRfSignalGeneratorSetCdmaEsn(string esn);
        bool IRfSignalGeneratorBypassCdmaLongCode();
        string IRfSignalGeneratorGetBluetoothMacAddress();
    }
}
