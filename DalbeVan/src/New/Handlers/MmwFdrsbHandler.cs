/*
 * Extracts FDRSB calibration metrics for tests whose extended name starts with "FDRSB_Cal_" and
 * ends with "_FreqBin". Run registers two handlers. _doRunInfo captures bandwidth, frequency-bin
 * index and Tx/Rx limits from the first "Run Info" DataSet into _runInfoData.
 * _doFdrsbResultMetrics adds those captured items to its name template, so each metrics DataSet
 * yields three results. The metrics handler therefore relies on "Run Info" being handled first;
 * until then _runInfoData is still null.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace DalbeVan.New.Handlers {

	internal class MmwFdrsbHandler : Base.TestHandler, ITestHandler {
		private DsItemList _runInfoData;

		public MmwFdrsbHandler( Test test ) : base( test ) {
		}

		public bool IsMatch( ) {
			// The null check runs first because Regex.IsMatch throws ArgumentNullException on a
			// null input.
			return ( _test.ExtendedName != null && Regex.IsMatch( _test.ExtendedName, "^FDRSB_Cal_.+_FreqBin$" ) );
		}

		public void Run( out List<ResultItem> results ) {
			Dictionary<String, Base.TestHandler.DscHandler> dscHandlers = new Dictionary<String, Base.TestHandler.DscHandler>() {
				{ "Run Info", new Base.TestHandler.DscHandler(_doRunInfo) },
					{ "FDRSB Result Metrics", new Base.TestHandler.DscHandler(_doFdrsbResultMetrics) },
			};
			ParseDscs( dscHandlers, out results );
		}

		private List<ResultItem> _doFdrsbResultMetrics( DataSetCollection dsc ) {
			List<ResultItem> o = new List<ResultItem>();

			//****************************************************************************

			Int32 numberOfDataSets = dsc.DataSet.Length;
			
			//  [ 5GMMW_Fdrsb_BW200_FREQBIN0_Txlim_29_LIM_44_PRTCFG_1_BWCNST_Tx_5_TXDSR_0_RXDSR_0_TX_MaxPre ]
			NameTemplate resultNameTemplate = new NameTemplate( _test, dsc, "5GMMW_FDRSB_BW[[Bandwidth]]_FREQBIN[[FreqBinIndex]]_TXLIM[[TxLimit]]_RXLIM[[RxLimit]]_PRTCFG_[[port_cfg]]_BWCNST_[[NV_bwConst]]_TXDSR_[[tx_dsr_port]]_RXDSR_[[rx_dsr_port]]" );
			
			// [[Bandwidth]], [[FreqBinIndex]], [[TxLimit]] and [[RxLimit]] in the template are
			// exactly the names of the items _doRunInfo captured, which are added here as extra
			// items.
			resultNameTemplate.AddOtherDataSetItems( _runInfoData );
			
			foreach ( DataSet ds in dsc.DataSet ) {
				//****************************************************************************
				o.Add( resultNameTemplate.GetResultItem( ds, "_TX_MAXPRE[[tx_fdrsb_max_pre]]", null, null, null ) );
				o.Add( resultNameTemplate.GetResultItem( ds, "_RX_MAXPRE[[rx_fdrsb_max_pre]]", null, null, null ) );
				o.Add( resultNameTemplate.GetResultItem( ds, "_RX_MAXPOST[[rx_fdrsb_max_post]]", null, null, null ) );
			}
			
			return o;
		}

		private List<ResultItem> _doRunInfo( DataSetCollection dsc ) {
			List<ResultItem> o = new List<ResultItem>();

			//****************************************************************************

			if ( dsc.DataSet.Length > 0 ) {
				DataSet firstDataSet = dsc.DataSet[0];

				// Only the first DataSet is read and any others are ignored. This handler returns
				// no results of its own; an empty collection raises ParseErrorException naming it.
				_runInfoData = DsItem.CreateInputs(_test, firstDataSet, "Bandwidth", "FreqBinIndex", "TxLimit", "RxLimit" );
			} else {
				throw new ParseErrorException( _test, "No DataSets in " + dsc.Name );
			}
			return o;
		}
	}
}
