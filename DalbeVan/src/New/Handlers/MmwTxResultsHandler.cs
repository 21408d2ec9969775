/*
 * Turns millimetre-wave Tx calibration collections (mismatch, APT linearizer, RF droop) into named
 * result items for tests named like RFCal_B257_SubBand1_Tx_MIMO0. Five handlers only capture
 * naming inputs from the first DataSet of their collection. Parameters go into _paramsTxCal, and
 * each calibration-result collection goes into its own field. The data handlers combine
 * _paramsTxCal with the matching result field, so parameter and result collections must be handled
 * before the data they describe. Empty capture collections raise ParseErrorException.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace DalbeVan.New.Handlers {
	
	internal class MmwTxResultsHandler : Base.TestHandler, ITestHandler {
		private static Regex _pattern  = new Regex( @"^RFCal_B\d+_SubBand\d+_Tx_MIMO\d+$" );
		/// <summary>
		/// Written by both _doParamsTxCal and _doParamsTxLinCal, so whichever runs last decides
		/// whether Ref Frequency is among the items.
		/// </summary>
		private DsItemList _paramsTxCal;
		private DsItemList _mismatchCalResult;
		private DsItemList _txLinCalResult;
		private DsItemList _txRfDroopResult;

		public MmwTxResultsHandler( Test test ) : base( test ) {
		}

		public bool IsMatch( ) {
			return ( _pattern.IsMatch( _test.ExtendedName ) );
		}

		public void Run( out List<ResultItem> results ) {
			// The trailing comments name the parameter blocks each key covers. The first key uses
			// alternation to cover both the Mismatch and the RF Droop variants.
			Dictionary<String, Base.TestHandler.DscHandler> dscHandlers = new Dictionary<String, Base.TestHandler.DscHandler>() {
				{ @"PARAMETERS: NR5G MMW TX (?:Mismatch|RF Droop) Calibration", new Base.TestHandler.DscHandler(_doParamsTxCal) },	// P_NR5G_Mismatch_Cal_v2, P_NR5G_RF_Droop_Cal
					{ @"PARAMETERS: NR5G MMW TX Linearizer Calibration", new Base.TestHandler.DscHandler(_doParamsTxLinCal) },	// P_NR5G_Apt_Lin_Cal_v2
					{ @"NR5G MMW TX Mismatch Calibration Result", new Base.TestHandler.DscHandler(_doTxMismatchCalResult) },
					{ @"NR5G MMW TX Linearizer Calibration Result", new Base.TestHandler.DscHandler(_doTxLinCalResult) },
					{ @"NR5G MMW Tx RF Droop Result", new Base.TestHandler.DscHandler(_doRfDroopResult) },
					{ @"Tx Mismatch Data", new Base.TestHandler.DscHandler(_txMismatchData) },
					{ @"Tx Apt Linearizer Data", new Base.TestHandler.DscHandler(_doTxAptLinData) },
					{ @"Unnamed DataSetCollection", new Base.TestHandler.DscHandler(_doUnamedTxMinMax) },
					{ @"Tx RF Droop Data", new Base.TestHandler.DscHandler(_doTxRfDroopData) },					
			};
			ParseDscs( dscHandlers, out results );
		}

		private List<ResultItem> _doTxRfDroopData( DataSetCollection dsc ) {
			List<ResultItem> o = new List<ResultItem>();

			//****************************************************************************
			String mimoString = _getMimo();

			Int32 numberOfDataSets = dsc.DataSet.Length;

			// example test name = RFCal_B257_Subband1_Tx_Mimo0_Tx_Rf_Droop_TRXID2_F24775000_F_OFFSET_500
			NameTemplate resultNameTemplate = new NameTemplate( _test, dsc, "5GMMW_TX_RF_DROOP_" + mimoString + "_N[[Band]]_[[Sub-Band]]_TRXID[[RF TRx Device ID]]_F[[Frequency]]_F_OFFSET_[[Droop Frequency Offset]]" );
			resultNameTemplate.AddOtherDataSetItems( _paramsTxCal );
			resultNameTemplate.AddOtherDataSetItems( _txRfDroopResult );
			
			foreach ( DataSet ds in dsc.DataSet ) {
				//****************************************************************************
				o.Add( resultNameTemplate.GetResultItem( ds, "_PWR[[Tx Power (dBm)]]", null, null, null ) );
				o.Add( resultNameTemplate.GetResultItem( ds, "_NORM[[Norm (dBm)]]", null, null, null ) );
			}
			
			return o;
		}

		private List<ResultItem> _doUnamedTxMinMax( DataSetCollection dsc ) {
			List<ResultItem> o = new List<ResultItem>();

			//****************************************************************************
			String mimoString = _getMimo();
			
			Int32 numberOfDataSets = dsc.DataSet.Length;
			
			// There can be only ONE dataset in this unamed collection in Apt cal.
			if (numberOfDataSets != 1) {
				throw new ParseErrorException( _test, "Unexpected number of DataSets (" + numberOfDataSets + ") in unnamed DataSetCollection" );
			}
			
			// example test name = RFCal_B257_Subband1_Tx_Mimo0_Tx_Lin_Cal_TRXID1_DFT_OFDM_RB0_F24775000_1_PWR_MIN
			NameTemplate resultNameTemplate = new NameTemplate( _test, dsc, "5GMMW_TX_APT_LIN_" + mimoString + "_N[[Band]]_[[Sub-Band]]_TRXID[[TRX Device ID]]_MOD[[Mod Type]]" );
			resultNameTemplate.AddOtherDataSetItems( _paramsTxCal );
			resultNameTemplate.AddOtherDataSetItems( _txLinCalResult );
			
			foreach ( DataSet ds in dsc.DataSet ) {
				//****************************************************************************
				try {
					//_MIN_PWR__TxLinSwpMinPower27.2364056551919
					o.Add( resultNameTemplate.GetResultItem( ds, "_MIN_PWR[[TxLinSwpMinPower]]", null, null, null ) );
					// Returns on the first success, so at most one of the minimum and maximum is
					// reported even if both are present.
					return o;
				} catch ( ParseErrorException pe ) when (pe.ParseError.Message.Contains("TxLinSwpMinPower")) {
				}

				try {
					//_MAX_PWR__TxLinSwpMaxPower30.45847320556639
					o.Add( resultNameTemplate.GetResultItem( ds, "_MAX_PWR[[TxLinSwpMaxPower]]", null, null, null ) );
					return o;
				} catch ( ParseErrorException pe ) when (pe.ParseError.Message.Contains("TxLinSwpMaxPower")) {
				}
			}
			
			// Reached only when both lookups failed with their own missing-item errors.
			throw new ParseErrorException( _test, "Unable for find either TxLinSwpMinPower or TxLinSwpMaxPower in " + dsc.Name + " DataSetCollection" );
		}

		private List<ResultItem> _doTxAptLinData( DataSetCollection dsc ) {
			List<ResultItem> o = new List<ResultItem>();

			//****************************************************************************

			String mimoString = _getMimo();
			
			Int32 numberOfDataSets = dsc.DataSet.Length;
			
			// example test name = RFCal_B257_Subband1_Tx_Mimo0_Tx_Lin_Cal_TRXID1_DFT_OFDM_RB0_F24775000_1_PWR_29.157897_TXAGC_1925_BIAS_166
			NameTemplate resultNameTemplate = new NameTemplate( _test, dsc, "5GMMW_TX_APT_LIN_" + mimoString + "_N[[Band]]_[[Sub-Band]]_TRXID[[TRX Device ID]]_MOD[[Mod Type]]_TXAGC[[TxAGC]]_BIAS[[Bias]]_SWP_PWR[[TxLinSwpPower]]" );
			resultNameTemplate.AddOtherDataSetItems( _paramsTxCal );
			resultNameTemplate.AddOtherDataSetItems( _txLinCalResult );
			
			foreach ( DataSet ds in dsc.DataSet ) {
				//****************************************************************************
				o.Add( resultNameTemplate.GetResultItem( ds, "_DELTA_PWR[[DeltaPower]]", null, null, null ) );
			}
			
			return o;
		}
		
		private List<ResultItem> _txMismatchData( DataSetCollection dsc ) {
			List<ResultItem> o = new List<ResultItem>();

			//****************************************************************************
			String mimoString = _getMimo();

			Int32 numberOfDataSets = dsc.DataSet.Length;
			
			// example test name = RFCal_B257_Subband1_Tx_Mimo0_Tx_Mismatch_F24775_TRXID2_ANT_IDX_1
			NameTemplate resultNameTemplate = new NameTemplate( _test, dsc, "5GMMW_TX_MISMATCH_" + mimoString + "_N[[Band]]_[[Sub-Band]]_TRXID[[TRX Device ID]]_ANT_IDX[[Antenna Index]]" );
			resultNameTemplate.AddOtherDataSetItems( _paramsTxCal );
			resultNameTemplate.AddOtherDataSetItems( _mismatchCalResult );
			
			foreach ( DataSet ds in dsc.DataSet ) {
				//****************************************************************************
				o.Add( resultNameTemplate.GetResultItem( ds, "_PWR[[Power (dBm)]]", null, null, null ) );
				o.Add( resultNameTemplate.GetResultItem( ds, "_DELTA[[Delta (dB)]]", null, null, null ) );
			}
			
			return o;
		}

		private List<ResultItem> _doRfDroopResult( DataSetCollection dsc ) {
			List<ResultItem> o = new List<ResultItem>();

			//****************************************************************************

			if ( dsc.DataSet.Length > 0 ) {
				DataSet firstDataSet = dsc.DataSet[0];

				// Keeps RF TRx Device ID and Frequency for the names built in _doTxRfDroopData.
				_txRfDroopResult = DsItem.CreateInputs(_test, firstDataSet, "RF TRx Device ID", "Frequency" );
			} else {
				throw new ParseErrorException( _test, "No DataSets in " + dsc.Name );
			}
			return o;
		}

		private List<ResultItem> _doTxLinCalResult( DataSetCollection dsc ) {
			List<ResultItem> o = new List<ResultItem>();

			//****************************************************************************
			if ( dsc.DataSet.Length > 0 ) {
				DataSet firstDataSet = dsc.DataSet[0];

				// Keeps TRX Device ID and Mod Type, used by both linearizer handlers,
				// _doUnamedTxMinMax and _doTxAptLinData.
				_txLinCalResult = DsItem.CreateInputs(_test, firstDataSet, "TRX Device ID", "Mod Type" );
			} else {
				throw new ParseErrorException( _test, "No DataSets in " + dsc.Name );
			}
			return o;
		}

		private List<ResultItem> _doTxMismatchCalResult( DataSetCollection dsc ) {
			List<ResultItem> o = new List<ResultItem>();

			//****************************************************************************
			if ( dsc.DataSet.Length > 0 ) {
				DataSet firstDataSet = dsc.DataSet[0];

				// Keeps only TRX Device ID, which _txMismatchData uses.
				_mismatchCalResult = DsItem.CreateInputs(_test, firstDataSet, "TRX Device ID" );
			} else {
				throw new ParseErrorException( _test, "No DataSets in " + dsc.Name );
			}
			return o;
		}

		private List<ResultItem> _doParamsTxLinCal( DataSetCollection dsc ) {
			List<ResultItem> o = new List<ResultItem>();

			//****************************************************************************

			if ( dsc.DataSet.Length > 0 ) {
				DataSet firstDataSet = dsc.DataSet[0];

				// Also captures Ref Frequency, which _doParamsTxCal does not.
				_paramsTxCal = DsItem.CreateInputs(_test, firstDataSet, "Band", "Sub-Band", "Ref Frequency" );
			} else {
				throw new ParseErrorException( _test, "No DataSets in " + dsc.Name );
			}
			return o;
		}

		private List<ResultItem> _doParamsTxCal( DataSetCollection dsc ) {
			List<ResultItem> o = new List<ResultItem>();

			//****************************************************************************

			if ( dsc.DataSet.Length > 0 ) {
				DataSet firstDataSet = dsc.DataSet[0];
				
				// Captures only Band and Sub-Band, and overwrites any list already stored by
				// _doParamsTxLinCal.
				_paramsTxCal = DsItem.CreateInputs(_test, firstDataSet, "Band", "Sub-Band" );
			} else {
				throw new ParseErrorException( _test, "No DataSets in " + dsc.Name );
			}
			return o;
		}

	}
}
