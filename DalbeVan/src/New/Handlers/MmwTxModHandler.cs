/*
 * Produces millimetre-wave Tx modulation EVM results for the NR5G_TxMod test at nodes whose name
 * contains InnerFull or OuterFull. _doUnnamedDsc keeps band, RB allocation mode and Tx beam ID
 * from the first DataSet of the unnamed collection in _inputData. _doPuschEvm adds these to its
 * name template, so each PUSCH EVM DataSet gives one EVM result. The unnamed collection must be
 * handled first so that _inputData is set.
 */
using System;
using System.Collections.Generic;

namespace DalbeVan.New.Handlers {
	internal class MmwTxModHandler : Base.TestHandler, ITestHandler {
		private DsItemList _inputData;

		public MmwTxModHandler(Test test) : base( test ) {
		}

		public bool IsMatch( ) {
			return (    _test.ExtendedName == "NR5G_TxMod" 
				&&    ( _test.NodeName != null && (_test.NodeName.Contains("InnerFull") || _test.NodeName.Contains("OuterFull") ) ) );
		}

		public void Run( out List<ResultItem> results ) {
			//****************************************************************************
			// There are renegade tests like MFG_PVT_NR5G_Sub6_MaxPower_QPSK that do not have a NodeName     
			if ( String.IsNullOrEmpty( _test.NodeName ) ) {
				results = new List<ResultItem> ();
				return;	// standalone test - bypass
			}

			Dictionary<String, Base.TestHandler.DscHandler> dscHandlers = new Dictionary<String, Base.TestHandler.DscHandler>( ) {
				{ "Unnamed DataSetCollection",  new Base.TestHandler.DscHandler( _doUnnamedDsc ) },
					{ "PUSCH EVM",                  new Base.TestHandler.DscHandler( _doPuschEvm ) },
			};

			ParseDscs( dscHandlers, out results );
		}
		
		// This DataSetCollection typically has no Name, so it is  
		//   the only way to locate it is by its DataSetCollectionType.  
		private List<ResultItem> _doUnnamedDsc( DataSetCollection dsc ) {
			List<ResultItem> o = new List<ResultItem>();

			if ( dsc.DataSet.Length > 0 ) {
				DataSet firstDataSet = dsc.DataSet[0];

				// An empty unnamed collection is treated as an error rather than as an empty
				// result.
				_inputData = DsItem.CreateInputs(_test, firstDataSet, "Band", "UL RB Allocation Mode", "Tx Beam ID" );
			} else {
				throw new ParseErrorException( _test, "DataSet length must be greater than zero" );
			}

			return o;
		}
		
		//****************************************************************************
		private List<ResultItem> _doPuschEvm( DataSetCollection dsc ) {
			List<ResultItem> o = new List<ResultItem>();

			//****************************************************************************
			NameTemplate measurementName = new NameTemplate(_test,dsc,
				"5GMMW_TXMOD_[[Band]]_[[UL Desc]]_AllocMode_[[UL RB Allocation Mode]]_BEAM_[[Tx Beam ID]]" );
			measurementName.AddOtherDataSetItems( _inputData );
			
			foreach ( DataSet ds in dsc.DataSet ) {
				o.Add( measurementName.GetResultItem( ds, "_TXDATA_EVM[[Tx Data EVM]]", null, null, null ) );
			}

			return o;
		}

	}
}
