namespace SolneZo.Core;

/// <summary>
/// The activities; INVALID is the zero value that unknown ids fall back to.
/// </summary>
public enum ActivityScenes
{
    INVALID,
    DORM_ROOM,
    REC_CENTER,
    CHARADES,
    DISC_GOLF,
    DODGEBALL,
    THE_LOUNGE,
    PADDLEBALL,
    PAINTBALL,
    QUEST,
    SOCCER,
    ART_TESTING,
    PERFORMANCE_HALL,
    ROOM_CALIBRATION,
    PARK,
    LASER_TAG,
    MAKER_ROOM,
    REC_CENTER_TEST,
    REC_ROYALE
}
