/*
 * Data programming actions, with implicit values 0 to 3 in declared order.
 */
namespace BriveDor
{
    public enum DataProgramActionType
    {
        WriteData,
        ReadData,
        ReadDataWithVerification,
        WriteDataAndReadDataWithVerification
    }
}
