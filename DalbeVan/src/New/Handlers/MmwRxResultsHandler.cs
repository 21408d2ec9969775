/*
 * Turns millimetre-wave Rx calibration collections (mismatch, absolute gain, JDET threshold) into
 * named result items for tests whose extended name looks like RFCal_B257_SubBand1_Rx_MIMO0. Two
 * handlers only capture state. _doParamsRxCal stores band, sub-band and reference frequency in
 * _paramsRxCal, and _doRxMismatchCalResult stores the TRX device ID in _mismatchCalResult. The
 * three data handlers add both lists to their templates. The parameter and result collections must
 * therefore be handled before the data collections, or those lists are still null.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace DalbeVan.New.Handlers {
	public class MmwRxResultsHandler : Base.TestHandler, ITestHandler {
		/// <summary>
		/// Anchored at both ends and case-sensitive. RFCal_B257_SubBand1_Rx_MIMO0 matches, but
		/// RFCal_B257_Subband1_Rx_MIMO0, or any name with text after the MIMO digits, does not.
		/// </summary>
		private static Regex _pattern  = new Regex( @"^RFCal_B\d+_SubBand\d+_Rx_MIMO\d+$" );
		private DsItemList _paramsRxCal;
		private DsItemList _mismatchCalResult;

		public MmwRxResultsHandler( Test test ) : base( test ) {
		}

		public bool IsMatch( ) {
			return ( _pattern.IsMatch( _test.ExtendedName ) );
		}

		public void Run( out List<ResultItem> results ) {
			// The first two keys are written with regex alternation, so one entry stands for the
			// Mismatch, Abs Gain and Jdet Threshold variants of the parameter block and of the
			// result block.
			Dictionary<String, Base.TestHandler.DscHandler> dscHandlers = new Dictionary<String, Base.TestHandler.DscHandler>() {
				{ @"PARAMETERS: NR5G MMW RX (?:Mismatch|Abs Gain|Jdet Threshold) Calibration", new Base.TestHandler.DscHandler(_doParamsRxCal) },
				{ @"NR5G MMW Rx (?:Mismatch|Abs Gain|Jdet Threshold) Calibration Result", new Base.TestHandler.DscHandler(_doRxMismatchCalResult) },
				{ @"Rx Mismatch Data", new Base.TestHandler.DscHandler(_rxMismatchData) },
				{ @"Rx Abs Gain Data", new Base.TestHandler.DscHandler(_rxAbsGainData) },
					{ @"JDET Threshold Data", new Base.TestHandler.DscHandler(_rxJdetThresholdData) },
			};
			ParseDscs( dscHandlers, out results );
		}

		private List<ResultItem> _rxJdetThresholdData( DataSetCollection dsc ) {
			List<ResultItem> o = new List<ResultItem>();

			//****************************************************************************
			String mimoString = _getMimo();

			Int32 numberOfDataSets = dsc.DataSet.Length;
			
			// example test name = _5GMMW_RX_JDET_THRESHOLD_MIMO0_N257_1_F23400_TRXID1_JDET_Threshold
			NameTemplate resultNameTemplate = new NameTemplate( _test, dsc, "5GMMW_RX_JDET_THRESHOLD_" + mimoString + "_N[[Band]]_[[Sub-Band]]_F[[Ref Frequency]]_TRXID[[TRX Device ID]]" );
			resultNameTemplate.AddOtherDataSetItems( _paramsRxCal );
			resultNameTemplate.AddOtherDataSetItems( _mismatchCalResult );
			
			foreach ( DataSet ds in dsc.DataSet ) {
				//****************************************************************************
				o.Add( resultNameTemplate.GetResultItem( ds, "_JDET_THRESHOLD[[JDET Threshold]]", null, null, null ) );
			}
			
			return o;

		}

		private List<ResultItem> _rxAbsGainData( DataSetCollection dsc ) {
			List<ResultItem> o = new List<ResultItem>();

			//****************************************************************************
			String mimoString = _getMimo();

			Int32 numberOfDataSets = dsc.DataSet.Length;
			
			// example test name = RFCal_B257_Subband1_Rx_Mimo0_Rx_Abs_Gain_F23400_TRXID1_GAIN_STATE_0
			NameTemplate resultNameTemplate = new NameTemplate( _test, dsc, "5GMMW_RX_ABS_GAIN_" + mimoString + "_N[[Band]]_[[Sub-Band]]_F[[Ref Frequency]]_TRXID[[TRX Device ID]]_GAIN_STATE_[[Gain State]]" );
			resultNameTemplate.AddOtherDataSetItems( _paramsRxCal );
			resultNameTemplate.AddOtherDataSetItems( _mismatchCalResult );
			
			foreach ( DataSet ds in dsc.DataSet ) {
				//****************************************************************************
				o.Add( resultNameTemplate.GetResultItem( ds, "_GAIN[[Gain (dB)]]", null, null, null ) );
				o.Add( resultNameTemplate.GetResultItem( ds, "_DELTA[[Delta (dB)]]", null, null, null ) );
			}
			
			return o;

		}

		private List<ResultItem> _rxMismatchData( DataSetCollection dsc ) {
			List<ResultItem> o = new List<ResultItem>();

			//****************************************************************************
			String mimoString = _getMimo();

			Int32 numberOfDataSets = dsc.DataSet.Length;
			
			// example test name = RFCal_B257_Subband1_Tx_Mimo0_Rx_Mismatch_F23400_TRXID1_ANT_IDX_0
			NameTemplate resultNameTemplate = new NameTemplate( _test, dsc, "5GMMW_RX_MISMATCH_" + mimoString + "_N[[Band]]_[[Sub-Band]]_F[[Ref Frequency]]_TRXID[[TRX Device ID]]_ANT_IDX_[[Antenna Index]]" );
			resultNameTemplate.AddOtherDataSetItems( _paramsRxCal );
			resultNameTemplate.AddOtherDataSetItems( _mismatchCalResult );
			
			foreach ( DataSet ds in dsc.DataSet ) {
				//****************************************************************************
				o.Add( resultNameTemplate.GetResultItem( ds, "_GAIN[[Gain (dB)]]", null, null, null ) );
				o.Add( resultNameTemplate.GetResultItem( ds, "_DELTA[[Delta (dB)]]", null, null, null ) );
			}
			
			return o;
		}

		private List<ResultItem> _doRxMismatchCalResult( DataSetCollection dsc ) {
			List<ResultItem> o = new List<ResultItem>();

			//****************************************************************************

			if ( dsc.DataSet.Length > 0 ) {
				DataSet firstDataSet = dsc.DataSet[0];

				// Only TRX Device ID is kept from the first DataSet. An empty collection raises
				// ParseErrorException naming the collection instead of silently leaving the field
				// null.
				_mismatchCalResult = DsItem.CreateInputs(_test, firstDataSet, "TRX Device ID" );
			} else {
				throw new ParseErrorException( _test, "No DataSets in " + dsc.Name );
			}
			return o;
		}

		private List<ResultItem> _doParamsRxCal( DataSetCollection dsc ) {
			List<ResultItem> o = new List<ResultItem>();

			//****************************************************************************

			if ( dsc.DataSet.Length > 0 ) {
				DataSet firstDataSet = dsc.DataSet[0];

				// Returns an empty list: this collection supplies naming inputs for the data
				// handlers, not results.
				_paramsRxCal = DsItem.CreateInputs(_test, firstDataSet, "Band", "Sub-Band", "Ref Frequency" );
			} else {
				throw new ParseErrorException( _test, "No DataSets in " + dsc.Name );
			}
			return o;
		}
	}
}
