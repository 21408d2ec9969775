/*
 * Builds millimetre-wave Tx max-power results for the NR5G_MaxPower test at node
 * TxPower_OuterFull_QPSK. _doUnnamedDsc captures band and uplink centre channel into _inputData.
 * _doTxMaxPower first names results only to read back the beam ID. It then maps that beam through
 * a test parameter to a module and antenna group, and builds the final names with those values.
 * The unnamed collection must be handled before "Tx Power Beam ID" so that _inputData is set.
 */
using System;
using System.Collections.Generic;

namespace DalbeVan.New.Handlers {
	internal class MmwTxMaxPowerHandler : Base.TestHandler, ITestHandler {
		private DsItemList _inputData;

		public MmwTxMaxPowerHandler(Test test) : base( test ) {
		}

		public bool IsMatch( ) {
			return ( _test.ExtendedName == "NR5G_MaxPower" &&
				_test.NodeName           == "TxPower_OuterFull_QPSK" );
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
					{ "Tx Power Beam ID",           new Base.TestHandler.DscHandler( _doTxMaxPower ) },
			};

			ParseDscs( dscHandlers, out results );
		}
		
		// This DataSetCollection typically has no Name, so it is  
		//   the only way to locate it is by its DataSetCollectionType.  
		private List<ResultItem> _doUnnamedDsc( DataSetCollection dsc ) {
			List<ResultItem> o = new List<ResultItem>();

			if ( dsc.DataSet.Length > 0 ) {
				DataSet firstDataSet = dsc.DataSet[0];

				_inputData = DsItem.CreateInputs(_test, firstDataSet, "Band", "UL Center Channel ARFCN" );
			} else {
				throw new ParseErrorException( _test, "DataSet length must be greater than zero" );
			}

			return o;
		}
		
		//****************************************************************************
		private List<ResultItem> _doTxMaxPower( DataSetCollection dsc ) {
			List<ResultItem> o = new List<ResultItem>();

			//****************************************************************************
			// determine active module and AG from the current test name
			String param_Module       = _test.GetParameter( "Module" );
			// The initial module and AG come from test parameters. They only shape the first-pass
			// name and are replaced below when the beam ID resolves to a parameter.
			String param_AG           = _test.GetParameter( "AG" );
			String BeamID             = String.Empty;
			int startIndex            = Int32.MinValue;
			int endIndex              = Int32.MinValue;
			String txPowerResultParam = String.Empty;

			NameTemplate measurementName = new NameTemplate(_test, dsc, 
				"5GMMW_TXPWR_[[Band]]_MODULE" + param_Module + "_AG" + param_AG + "_BEAM_[[Tx Beam ID]]_CH_[[UL Center Channel ARFCN]]" );
			measurementName.AddOtherDataSetItems( _inputData );
			
			foreach ( DataSet ds in dsc.DataSet ) {
				// Each pass overwrites the string, so only the last DataSet's name is used to find
				// the beam ID.
				txPowerResultParam = measurementName.GetResultItem( ds, "_TX_POWER_MP1[[TxPwr_MP1]]", null, null, null ).ParameterName;
			}
			
			// Worked example with "..._AG0_BEAM_0_CH_636668_TX_POWER_29.93": IndexOf finds
			// "BEAM_", and adding its length 5 points at the beam digit. Remove(0, startIndex)
			// leaves "0_CH_636668_TX_POWER_29.93", the next "_" is at index 1, and Remove(1) keeps
			// "0".
			startIndex    = txPowerResultParam.IndexOf("BEAM_") + "BEAM_".Length;
			
			// [5GMMW_TXPWR__Band257_MODULE1_AG0_BEAM_0_CH_636668_TX_POWER_29.93]
			txPowerResultParam = txPowerResultParam.Remove(0,startIndex);
			
			endIndex      = txPowerResultParam.IndexOf("_");
			// [0]
			BeamID        = txPowerResultParam.Remove(endIndex);
			
			// The beam ID itself is used as a parameter name. "<unknown>" means there is no such
			// parameter, and then the module and AG from the test parameters stay in place.
			String BeamIDString = _test.GetParameter(BeamID);
			if (BeamIDString != "<unknown>" ) {
				param_Module = BeamIDString;
				
				// [below 128 for AG0, 128 and above for AG1]
				if( Convert.ToInt32(BeamID) < 128 ) {
				param_AG = "0";
				} else {
				param_AG = "1";
				}
			}

			//****************************************************************************
			// [5GMMW_TXPWR_C1_MODULE1_AG0_BEAM_0_CH_636668_TX_POWER_28.25]
			NameTemplate measurementName2 = new NameTemplate(_test, dsc, 
				"5GMMW_TXPWR_[[Band]]_MODULE" + param_Module + "_AG" + param_AG + "_BEAM_[[Tx Beam ID]]_CH_[[UL Center Channel ARFCN]]" );
			// The second template differs from the first only in the possibly remapped module and
			// AG. Each DataSet yields three results: MP1, MP2 and total power.
			measurementName2.AddOtherDataSetItems( _inputData );
			
			foreach ( DataSet ds in dsc.DataSet ) {
				o.Add( measurementName2.GetResultItem( ds, "_TX_POWER_MP1[[TxPwr_MP1]]", null, null, null ) );
				o.Add( measurementName2.GetResultItem( ds, "_TX_POWER_MP2[[TxPwr_MP2]]", null, null, null ) );
				o.Add( measurementName2.GetResultItem( ds, "_TX_POWER_TOTAL[[TxPwr_Total]]", null, null, null ) );	
			}

			return o;
		}

	}
}
