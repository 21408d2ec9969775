/*
 * Produces Sub6 RF-verification ACLR results for the test named NR5G_TxACLR inside an RFVFS test
 * collection. The handler table is built once in the constructor. _doWorstAclr names one
 * worst-margin result per DataSet from a band, channel, bandwidth, SCS, modulation, RB and
 * signal-path template. _doAclr names one ACLR result per DataSet from the uplink description and
 * offset.
 */
using System;
using System.Collections.Generic;

namespace DalbeVan.New.Handlers {

	internal class Sub6RfvfsAclrHandler : Base.TestHandler, ITestHandler {
		private Dictionary<String, Base.TestHandler.DscHandler> _dscHandlers;

		public Sub6RfvfsAclrHandler( Test test ) : base (test) {
			// The first key is the same string that IsMatch requires of the test Name.
			_dscHandlers = new Dictionary<String, Base.TestHandler.DscHandler>() {
				{ "NR5G_TxACLR", new Base.TestHandler.DscHandler(_doWorstAclr) },
				{ "Tx ACLR", new Base.TestHandler.DscHandler(_doAclr) },
			};
		}

		public bool IsMatch( ) {
			// Matches on Name rather than ExtendedName, and also requires the owning test
			// collection to be flagged RFVFS.
			return ( _test.MyTestCollection.IsRFVFS && ( _test.Name == "NR5G_TxACLR" ) );
		}

		public void Run( out List<ResultItem> results ) {
			ParseDscs( _dscHandlers, out results );
		}
		
		private List<ResultItem> _doWorstAclr( DataSetCollection dsc ) {
			List<ResultItem> o = new List<ResultItem>();

			//****************************************************************************

			NameTemplate resultNameTemplate = new NameTemplate(_test,dsc,
				"NR5GSUB6_RFVFS_[[Band]]_CH[[UL Center Channel ARFCN]]_[[UplinkBandwidthList]]MHz_[[SCS]]KHz_[[UL_ModulationType]]_RB[[UL StartRB]]_[[UL NumRB]]_WORSTOFFSET_[[Worst ACLR Offset]]_SIGPATH_Tx_[[SigPath Tx]]" );

			foreach ( DataSet ds in dsc.DataSet ) {
				o.Add( resultNameTemplate.GetResultItem( ds, "_WORST_ACLR[[Worst ACLR Margin]]", null, 40, null ) );
			}

			return o;
		}

		private List<ResultItem> _doAclr( DataSetCollection dsc ) {
			List<ResultItem> o = new List<ResultItem>();

			//****************************************************************************

			// _ACLR_100_P_GSM_30_97_MHz50.000
			NameTemplate resultNameTemplate = new NameTemplate(_test, dsc, "NR5GSUB6_RFVFS_[[UL Desc]]_OFFSET[[Offset]]" );

			foreach ( DataSet ds in dsc.DataSet ) {
				o.Add( resultNameTemplate.GetResultItem( ds, "_TX_ACLR[[Tx ACLR]]", null, 100, null ) );
			}

			return o;
		}
	}
}
