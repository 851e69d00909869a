namespace SolneZo.Core;

/// <summary>
/// The levels of the activities; INVALID is the zero value that unknown ids fall back to.
/// </summary>
public enum ActivityLevels
{
    INVALID,
    DORM_ROOM,
    REC_CENTER,
    CHARADES,
    LAKE,
    PROPULSION,
    DODGEBALL,
    THE_LOUNGE,
    PADDLEBALL,
    RIVER,
    HOMESTEAD,
    QUARRY,
    CLEAR_CUT,
    SPILLWAY,
    QUEST_FOR_THE_GOLDEN_TROPHY,
    THE_RISE_OF_JUMBOTRON,
    CURSE_OF_THE_CRIMSON_CAULDRON,
    THE_ISLE_OF_LOST_SKULLS,
    SOCCER,
    ART_TESTING,
    PERFORMANCE_HALL,
    ROOM_CALIBRATION,
    PARK,
    HANGAR,
    CYBERJUNK_CITY,
    MAKER_ROOM,
    NEW_REC_CENTER,
    SOLOS,
    SQUADS
}
