/*
 * Turns the "Tx Measurements" collection of the LTE all-path verification test into result items.
 * IsMatch selects the test by its exact extended name, and Run passes the one-entry handler table
 * to ParseDscs. _doTxMeas then names two results per DataSet, a Tx error and an average Tx power,
 * from a template of band, channel, modulation, RB range and path ID.
 */
using System;
using System.Collections.Generic;

namespace DalbeVan.New.Handlers {

	internal class LTE_AllPathVerification : Base.TestHandler, ITestHandler {
		/// <summary>
		/// Built once in the constructor, so every Run call reuses the same
		/// collection-name-to-handler table.
		/// </summary>
		private Dictionary<String, Base.TestHandler.DscHandler> _dscHandlers;

		public LTE_AllPathVerification( Test test ) : base (test) {
			_dscHandlers = new Dictionary<String, Base.TestHandler.DscHandler>() {
				{ "Tx Measurements", new Base.TestHandler.DscHandler(_doTxMeas) },
			};
		}

		public bool IsMatch( ) {
			return ( _test.ExtendedName == "LTE_AllPath_Verification" );
		}

		public void Run( out List<ResultItem> results ) {
			ParseDscs( _dscHandlers, out results );
		}

		private List<ResultItem> _doTxMeas( DataSetCollection dsc ) {
			List<ResultItem> o = new List<ResultItem>();

			//****************************************************************************

			// example test name: LTE_RFVFS_B23_CH18300_QPSK_RB0_1_PATHID_20
			NameTemplate resultNameTemplate = new NameTemplate( _test, dsc, "LTE_RFVFS_B[[Band]]_CH[[Channel]]_[[UL_Mod]]_RB[[UL_Start_RB]]_[[UL_Num_RB]]_PATHID_[[PathID]]" );

			foreach ( DataSet ds in dsc.DataSet ) {
				o.Add( resultNameTemplate.GetResultItem( ds, "_TX_ERROR[[TxError]]", null, null, null ) );
				o.Add( resultNameTemplate.GetResultItem( ds, "_AVG_TXPWR[[AvgTxPwr]]", null, null, null ) );
			}
			
			return o;
		}
	}
}
