/*
 * Gives positioner failures negative codes that fall by one per member, from QueryFailed at
 * -789999 to ClsScpiCommandFailed at -789979, so all 21 members have distinct values.
 */
namespace Pritatro.NexTestEquipment.Positioner
{
    /// <summary>
    /// Every value is explicit, so reordering members changes no number, and a logged code such as
    /// -789993 always maps back to PositionerDidNotCompleteMovementBeforeTimeout.
    /// </summary>
    public enum PositionerErrorCode
    {
        QueryFailed = -789999,
        ResetPositionerFailed = -789998,
        GetIdQueryFailed = -789997,
        MoveToHomePositionFailed = -789996,
        StatusQueryFailed = -789995,
        BadQueryResponseData = -789994,
        PositionerDidNotCompleteMovementBeforeTimeout = -789993,
        PositionMoveCommandFailed = -789992,
        MovementInitiateCommandFailed = -789991,
        EquipmentIdIsInvaild = -789990,
        EquipmentFirmwareIsInvalidForOperation = -789989,
        PreactivationInitFailed = -789988,
        PostactivationInitFailed = -789987,
        PositionerEquipmentParameterIsInvalidOrMissing = -789986,
        QueryPositionerLimitsFailed = -789985,
        MovementRequestedOutsideOfLimits = -789984,
        SetMaxSpeedCommandFailure = -789983,
        QueryCurrentPositionFailed = -789982,
        QueryPositionerStatusFailed = -789981,
        ConfigurePaveApplicationFailed = -789980,
        ClsScpiCommandFailed = -789979
    }
}
