/*
 * Kinds of token handled by the updater; Unknown and Undefined share value 2.
 */
namespace Seltalin.FieldApps.TokenUpdateHandler
{
    public enum TokenType
    {
        Handsets_PKI_Station = 0,
        CHSBroadbandDevices_PKI_Station = 1,
        Undefined = 2,
        Unknown = Undefined,
        CuctomE2_2048 = 3,
        Giemp = 4,
    }
}
