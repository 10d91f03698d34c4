/*
 * Ordered waiting-room stages, from not started to leaving the intervention room.
 */
namespace DralaNor.Models
{
    public enum WaitingRoomTimelineStep
    {
        NOT_STARTED,
        ENTER_INTERVENTION_ROOM,
        START_INTERVENTION,
        END_INTERVENTION,
        LEAVE_INTERVENTION_ROOM
    }
}
