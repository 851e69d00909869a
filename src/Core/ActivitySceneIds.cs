/*
 * Defines the fixed catalog of activity scenes, each with a name, a guid, an ActivityScenes value
 * and the ActivityLevelIds entries it owns, and maps scene guid strings to a name or a scene
 * value. The static constructor collects the entries into one private list in declaration order,
 * and both lookups scan it linearly. A scene may own several levels: Paintball owns River,
 * Homestead, Quarry, Clearcut and Spillway, and RoomLocationId.GetLocation picks one of them by
 * level or guid.
 */
namespace SolneZo.Core;

using RID = RoomLocationId;
using LID = RoomSceneLocationId;

public static class ActivitySceneIds {
    public static readonly RID Invalid = new("Invalid", "00000000-0000-0000-0000-000000000000", ActivityScenes.INVALID, ActivityLevelIds.Invalid);
    public static readonly RID DormRoom = new("Dorm Room", "d7b00250-51df-44be-8e32-91966a166b87", ActivityScenes.DORM_ROOM, ActivityLevelIds.DormRoom);
    public static readonly RID RecCenter = new("Rec Center", "e27aa75e-a14f-4aa1-81ac-0c0cd80ca693", ActivityScenes.REC_CENTER, ActivityLevelIds.RecCenter);
    public static readonly RID Charades = new("Charades", "a220b84e-5498-468d-b67a-9c34e73165b6", ActivityScenes.CHARADES, ActivityLevelIds.Charades);
    public static readonly RID DiscGolf = new("Disc Golf", "c6272e24-8d04-4cfc-b192-9b85a2f0332a", ActivityScenes.DISC_GOLF, ActivityLevelIds.Lake, ActivityLevelIds.Propulsion);
    public static readonly RID Dodgeball = new("Dodgeball", "1835fdd1-be72-4588-a145-07825d8760fe", ActivityScenes.DODGEBALL, ActivityLevelIds.Dodgeball);
    public static readonly RID TheLounge = new("The Lounge", "697d9029-df7d-4368-a614-480fa605bc4c", ActivityScenes.THE_LOUNGE, ActivityLevelIds.Lounge);
    public static readonly RID Paddleball = new("Paddleball", "93fd67d3-ea00-4c3b-bc02-7ac8f2eb0499", ActivityScenes.PADDLEBALL, ActivityLevelIds.Paddleball);
    public static readonly RID Paintball = new("Paintball", "7566dc30-88bd-456c-b0bf-840c9689b12f", ActivityScenes.PAINTBALL, ActivityLevelIds.River, ActivityLevelIds.Homestead, ActivityLevelIds.Quarry, ActivityLevelIds.Clearcut, ActivityLevelIds.Spillway);
    public static readonly RID Quest = new("Quest", "6208a618-a496-42b6-b799-6bf3cc395b35", ActivityScenes.QUEST, ActivityLevelIds.GoldenTrophy, ActivityLevelIds.RiseOfJumbotron, ActivityLevelIds.CrimsonCauldron, ActivityLevelIds.IsleOfLostSkulls);
    public static readonly RID Soccer = new("Soccer", "5f797339-414a-44f2-be29-4364367945b3", ActivityScenes.SOCCER, ActivityLevelIds.Soccer);
    public static readonly RID ArtTesting = new("Art Testing", "c7357e72-c602-44dd-b877-3c54562ce0a2", ActivityScenes.ART_TESTING, ActivityLevelIds.ArtTesting);
    public static readonly RID PerformanceHall = new("Performance Hall", "168bcdd4-9fbe-4a7d-a9d6-03280487f663", ActivityScenes.PERFORMANCE_HALL, ActivityLevelIds.PerformanceHall);
    public static readonly RID RoomCalibration = new("Room Calibration", "76317391-b7a1-4f38-8a9a-e172d9141b82", ActivityScenes.ROOM_CALIBRATION, ActivityLevelIds.Calibration);
    public static readonly RID Park = new("Park", "91f8bcfa-265e-4846-93d1-90ab782d8b0e", ActivityScenes.PARK, ActivityLevelIds.Park);
    public static readonly RID LaserTag = new("Laser Tag", "56112118-b41e-4a84-8357-b290a2468dc7", ActivityScenes.LASER_TAG, ActivityLevelIds.Hangar, ActivityLevelIds.CyberJunkCity);
    public static readonly RID MakerRoom = new("Maker Room", "f6f01023-67fa-4fa8-bdb8-e082f2389e75", ActivityScenes.MAKER_ROOM, ActivityLevelIds.MakerRoom);
    public static readonly RID RecCenterTest = new("Rec Center Test", "bbe06fe1-c895-4add-abba-2098aa843e5c", ActivityScenes.REC_CENTER_TEST, ActivityLevelIds.RecCenterTest);
    public static readonly RID RecRoyale = new("Rec Royale", "bc2aa560-2d1c-4e68-935b-ae0b1779efe4", ActivityScenes.REC_ROYALE, ActivityLevelIds.Solos, ActivityLevelIds.Squads);

    /// <summary>
    /// Runs after the field initializers, so the list receives the already-built entries, all 19 of
    /// them.
    /// </summary>
    static ActivitySceneIds() {
        _allRoomIds = new List<RID> {
            Invalid,
            DormRoom,
            RecCenter,
            Charades,
            DiscGolf,
            Dodgeball,
            TheLounge,
            Paddleball,
            Paintball,
            Quest,
            Soccer,
            ArtTesting,
            PerformanceHall,
            RoomCalibration,
            Park,
            LaserTag,
            MakerRoom,
            RecCenterTest,
            RecRoyale
        };
    }
    
    private static List<RoomLocationId> _allRoomIds;

    /// <summary>
    /// Compares the argument only against the scene guid strings in this list, so a level guid from
    /// ActivityLevelIds, such as Dorm Room's, finds nothing. A miss yields the default struct, so
    /// the result is null.
    /// </summary>
    public static string GetFriendlyName(string roomSceneLocationId)
        => _allRoomIds.Find(x => x.GuidString == roomSceneLocationId).FriendlyName;
    
    /// <summary>
    /// Uses the same lookup as GetFriendlyName. A miss returns the ActivityScenes member whose
    /// underlying value is 0, while the Paintball guid string returns ActivityScenes.PAINTBALL.
    /// </summary>
    public static ActivityScenes GetSceneEnum(string roomSceneLocationId)
        => _allRoomIds.Find(x => x.GuidString == roomSceneLocationId).Scene;
}
