/*
 * Lists default IMEI, MEID and serial-number values and tests whether a serial starts with any
 * entry of a chosen list.
 */
namespace ZendaZa {
    /// <summary>
    /// Contains default MTP Serial numbers
    /// </summary>
    public struct SerialNumberData {

        #region Options

        #region Static Fields
        #region Default Imeis/Meids
        public static string[] defaultImeis = { "00000001123456", "00000000000000", "FFFFFFFFFFFFFF", "00499901064999", "00499901064000", "000000500000005", "000050000000005", "000000500000021" };

        public static string[] defaultMeids = { "00000000000000", "FFFFFFFFFFFFFF", "000000500000005", "000050000000005", "000000500000021" };
        #endregion Default Imeis/Meids

        #region Default Serial Numbers
        public static string[] defaultMsns = { "0000000000", "0" };
        #endregion Default Serial Numbers
        #endregion Static Fields
        #endregion Options

        #region CheckSerialNumberIsDefault

        /// <summary>
        /// Lowercases both sides and returns true on the first default that begins the serial. For
        /// example, 0123456789 checked against defaultMsns matches the "0" entry, as would any
        /// serial beginning with 0. An empty list returns false, and a null serial throws once a
        /// default is checked.
        /// </summary>
        public static bool IsDefaultSerialNumber(string serialNumber, string[] defaults) {
            foreach (string defaultSerialNumber in defaults) {
                if (serialNumber.ToLowerInvariant().StartsWith(defaultSerialNumber.ToLowerInvariant())) {
                    return true;
                }
            }
            return false;
        }
        #endregion CheckSerialNumberIsDefault
    }
}
