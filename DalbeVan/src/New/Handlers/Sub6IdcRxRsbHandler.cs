/*
 * Handles Sub6 IDC Rx RSB tests, whose extended names look like Sub6_N77_1_IDC_RxRSB. Both
 * collection handlers forward to the shared _doBandConfig and _doRsbCalData routines inherited
 * from Base.Sub6IdcRsbHandler, passing "RX" to each.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace DalbeVan.New.Handlers {

	internal class Sub6IdcRxRsbHandler : Base.Sub6IdcRsbHandler, ITestHandler {
		/// <summary>
		/// Anchored pattern. The band after N and the number that follows it must both be digits,
		/// and nothing may follow RxRSB.
		/// </summary>
		private static Regex _pattern = new Regex( @"^Sub6_N\d+_\d+_IDC_RxRSB$" );

		public Sub6IdcRxRsbHandler( Test test ) : base( test ) {
		}

		public bool IsMatch( ) {
			return ( _pattern.IsMatch( _test.ExtendedName ) );
		}

		public void Run( out List<ResultItem> results ) {
			Dictionary<String, Base.TestHandler.DscHandler> dscHandlers = new Dictionary<String, Base.TestHandler.DscHandler>( ) {
				{ "IDC Band Config", new Base.TestHandler.DscHandler( _doIdcBandConfig ) },
				{ "Rx RSB Cal Data", new Base.TestHandler.DscHandler( _doRxRsbCalData ) },
			};
			
			ParseDscs( dscHandlers, out results );
		}

		#region Handlers 
		private List<ResultItem> _doIdcBandConfig( DataSetCollection dsc ) {
			return _doBandConfig( dsc, "RX" );
		}

		private List<ResultItem> _doRxRsbCalData( DataSetCollection dsc ) {
			return _doRsbCalData( dsc, "RX" );
		}
		#endregion Handlers    
	}
}
