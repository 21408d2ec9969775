/*
 * Holds the name of one RF loss path with its receive and transmit path and port names, all given
 * to the constructor and kept in public fields.
 */
namespace BriveDor
{
	public class RfLossPath
	{
		public string RfPathName;
		public string RxRfPath;
		public string RxRfPort;
		public string TxRfPath;
		public string TxRfPort;
		public RfLossPath(string pathName, string rxPath, string rxPort, string txPath, string txPort)
		{
			RfPathName = pathName;
			RxRfPath = rxPath;
			RxRfPort = rxPort;
			TxRfPath = txPath;
			TxRfPort = txPort;
		}
		public override string ToString()
		{
			// The text lists transmit before receive, the reverse of the constructor's argument
			// order.
			return string.Format("RfPathName = {0}  |  TxRfPath = {1}  |  TxRfPort = {2}  |  RxRfPath = {3}  |  RxRfPort = {4} ", RfPathName, TxRfPath, TxRfPort, RxRfPath, RxRfPort);
		}
	}
}
