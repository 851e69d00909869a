/*
 * Defines a fixed catalog of room scene location ids, each with a name, a parsed guid, a player
 * capacity, a creatable flag, an owning scene and a level, and resolves guid strings back to a
 * name or a capacity. The static field initializers build every entry in declaration order, and
 * the static constructor then gathers them into one list that the lookups and AllRoomSceneIds
 * share. Each entry keeps only the ActivityScenes value of the ActivitySceneIds entry it is given,
 * not the entry itself. Lookups scan the list in its own order, which differs from declaration
 * order for Hangar and Legacy_LaserTag.
 */
using SolneZo.Attributes;

namespace SolneZo.Core;

using LID = RoomSceneLocationId;
using RID = RoomLocationId;

public static class ActivityLevelIds {
    /// <summary>
    /// Entries with a scene and a level use the full constructor. In this catalog the creatable
    /// flag is true only for Lounge, PerformanceHall and Park.
    /// </summary>
    public static readonly LID Invalid = new("Invalid", "00000000-0000-0000-0000-000000000000", 0, false, ActivitySceneIds.Invalid, ActivityLevels.INVALID);
    public static readonly LID DormRoom = new("Dorm Room", "76d98498-60a1-430c-ab76-b54a29b7a163", 1, false, ActivitySceneIds.DormRoom, ActivityLevels.DORM_ROOM);
    public static readonly LID RecCenter = new("Rec Center", "cbad71af-0831-44d8-b8ef-69edafa841f6", 6, false, ActivitySceneIds.RecCenter, ActivityLevels.REC_CENTER);
    public static readonly LID Charades = new("3D Charades", "4078dfed-24bb-4db7-863f-578ba48d726b", 8, false, ActivitySceneIds.Charades, ActivityLevels.CHARADES);
    /// <summary>
    /// Lake and Propulsion both pass the DiscGolf scene, so they report the same Scene value and
    /// differ only by name, guid and level.
    /// </summary>
    public static readonly LID Lake = new("Lake", "f6f7256c-e438-4299-b99e-d20bef8cf7e0", 4, false, ActivitySceneIds.DiscGolf, ActivityLevels.LAKE);
    public static readonly LID Propulsion = new("Propulsion", "d9378c9f-80bc-46fb-ad1e-1bed8a674f55", 4, false, ActivitySceneIds.DiscGolf, ActivityLevels.PROPULSION);
    public static readonly LID Dodgeball = new("Dodgeball", "3d474b26-26f7-45e9-9a36-9b02847d5e6f", 6, false, ActivitySceneIds.Dodgeball, ActivityLevels.DODGEBALL);
    public static readonly LID Lounge = new("Lounge", "a067557f-ca32-43e6-b6e5-daaec60b4f5a", 4, true, ActivitySceneIds.TheLounge, ActivityLevels.THE_LOUNGE);
    public static readonly LID Paddleball = new("Paddleball", "d89f74fa-d51e-477a-a425-025a891dd499", 2, false, ActivitySceneIds.Paddleball, ActivityLevels.PADDLEBALL);
    public static readonly LID River = new("River", "e122fe98-e7db-49e8-a1b1-105424b6e1f0", 8, false, ActivitySceneIds.Paintball, ActivityLevels.RIVER);
    public static readonly LID Homestead = new("Homestead", "a785267d-c579-42ea-be43-fec1992d1ca7", 8, false, ActivitySceneIds.Paintball, ActivityLevels.HOMESTEAD);
    public static readonly LID Quarry = new("Quarry", "ff4c6427-7079-4f59-b22a-69b089420827", 8, false, ActivitySceneIds.Paintball, ActivityLevels.QUARRY);
    public static readonly LID Clearcut = new("Clearcut", "380d18b5-de9c-49f3-80f7-f4a95c1de161", 8, false, ActivitySceneIds.Paintball, ActivityLevels.CLEAR_CUT);
    public static readonly LID Spillway = new("Spillway", "58763055-2dfb-4814-80b8-16fac5c85709", 8, false, ActivitySceneIds.Paintball, ActivityLevels.SPILLWAY);
    public static readonly LID GoldenTrophy = new("Golden Trophy", "91e16e35-f48f-4700-ab8a-a1b79e50e51b", 4, false, ActivitySceneIds.Quest, ActivityLevels.QUEST_FOR_THE_GOLDEN_TROPHY);
    public static readonly LID RiseOfJumbotron = new("Rise of Jumbotron", "acc06e66-c2d0-4361-b0cd-46246a4c455c", 4, false, ActivitySceneIds.Quest, ActivityLevels.THE_RISE_OF_JUMBOTRON);
    public static readonly LID CrimsonCauldron = new("Crimson Cauldron", "949fa41f-4347-45c0-b7ac-489129174045", 4, false, ActivitySceneIds.Quest, ActivityLevels.CURSE_OF_THE_CRIMSON_CAULDRON);
    public static readonly LID IsleOfLostSkulls = new("Isle of Lost Skulls", "7e01cfe0-820a-406f-b1b3-0a5bf575235c", 4, false, ActivitySceneIds.Quest, ActivityLevels.THE_ISLE_OF_LOST_SKULLS);
    public static readonly LID Soccer = new("Soccer", "6d5eea4b-f069-4ed0-9916-0e2f07df0d03", 6, false, ActivitySceneIds.Soccer, ActivityLevels.SOCCER);
    public static readonly LID ArtTesting = new("Art Testing", "42699ed2-0c1b-4f3d-93a2-ce01dfce7a79", 1, false, ActivitySceneIds.ArtTesting, ActivityLevels.ART_TESTING);
    public static readonly LID PerformanceHall = new("Performance Hall", "9932f88f-3929-43a0-a012-a40b5128e346", 6, true, ActivitySceneIds.PerformanceHall, ActivityLevels.PERFORMANCE_HALL);
    public static readonly LID Calibration = new("Room Calibration", "f5fbd9c9-e853-4036-9d48-5f68e861af04", 1, false, ActivitySceneIds.RoomCalibration, ActivityLevels.ROOM_CALIBRATION);
    public static readonly LID Park = new("Park", "0a864c86-5a71-4e18-8041-8124e4dc9d98", 6, true, ActivitySceneIds.Park, ActivityLevels.PARK);

    /// <summary>
    /// The short constructor leaves creatable false, the scene as ActivityScenes.INVALID and the
    /// level as ActivityLevels.INVALID. This entry's guid string is the same as Hangar's, so Equals
    /// treats the two as equal, and a guid lookup returns whichever comes first in the list.
    /// </summary>
    [Legacy]
    public static readonly LID Legacy_LaserTag = new("Laser Tag", "239e676c-f12f-489f-bf3a-d4c383d692c3", 6);
    
    public static readonly LID Hangar = new("Hangar", "239e676c-f12f-489f-bf3a-d4c383d692c3", 6, false, ActivitySceneIds.LaserTag, ActivityLevels.HANGAR);
    public static readonly LID CyberJunkCity = new("Cyber Junk City", "9d6456ce-6264-48b4-808d-2d96b3d91038", 6, false, ActivitySceneIds.LaserTag, ActivityLevels.CYBERJUNK_CITY);
    
    [Legacy]
    public static readonly LID Legacy_Registration = new("Registration", "00000000-0000-0000-0000-000000000000", 1);
    
    public static readonly LID MakerRoom = new("Maker Room", "a75f7547-79eb-47c6-8986-6767abcb4f92", 6, false, ActivitySceneIds.MakerRoom, ActivityLevels.MAKER_ROOM);
    public static readonly LID RecCenterTest = new("Rec Center Test", "ca132ed0-22fe-49c8-8b76-1589ea7fcee7", 6, false, ActivitySceneIds.RecCenterTest, ActivityLevels.NEW_REC_CENTER);
    public static readonly LID Solos = new("Solos", "253fa009-6e65-4c90-91a1-7137a56a267f", 12, false, ActivitySceneIds.RecRoyale, ActivityLevels.SOLOS);
    public static readonly LID Squads = new("Squads", "b010171f-4875-4e89-baba-61e878cd41e1", 12, false, ActivitySceneIds.RecRoyale, ActivityLevels.SQUADS);

    /// <summary>
    /// Returns the same list object the static constructor builds, typed as read-only, so callers
    /// see lookup order rather than declaration order.
    /// </summary>
    public static IReadOnlyList<LID> AllRoomSceneIds => _allRoomSceneIds;
    
    /// <summary>
    /// Static field initializers run before this body, so every entry is already set when the list
    /// is filled. Hangar is placed before Legacy_LaserTag, so for their shared guid string
    /// GetFriendlyName returns Hangar's name.
    /// </summary>
    static ActivityLevelIds() {
        _allRoomSceneIds = new List<LID> {
            Invalid,
            DormRoom,
            RecCenter,
            Charades,
            Lake,
            Propulsion,
            Dodgeball,
            Lounge,
            Paddleball,
            River,
            Homestead,
            Quarry,
            Clearcut,
            Spillway,
            GoldenTrophy,
            RiseOfJumbotron,
            CrimsonCauldron,
            IsleOfLostSkulls,
            Soccer,
            ArtTesting,
            PerformanceHall,
            Calibration,
            Park,
            Hangar,
            Legacy_LaserTag,
            CyberJunkCity,
            Legacy_Registration,
            MakerRoom,
            RecCenterTest,
            Solos,
            Squads
        };
    }

    /// <summary>
    /// Holds all 31 declared entries once each. Find scans it linearly, so a lookup costs up to 31
    /// string comparisons.
    /// </summary>
    private static List<RoomSceneLocationId> _allRoomSceneIds;

    /// <summary>
    /// Matches by ordinal string equality against Guid.ToString(), which is lowercase and
    /// hyphenated with no braces, so uppercase or braced input finds nothing. On a miss, Find
    /// returns a default struct whose name is null, so the method returns null rather than
    /// throwing.
    /// </summary>
    public static string GetFriendlyName(string roomSceneLocationId)
        => _allRoomSceneIds.Find(x => x.GuidString == roomSceneLocationId).FriendlyName;

    /// <summary>
    /// Uses the same matching as GetFriendlyName. An unknown guid string yields the default
    /// struct's capacity of 0, and the Solos guid string yields 12.
    /// </summary>
    public static int GetCapacity(string roomSceneLocationId)
        => _allRoomSceneIds.Find(x => x.GuidString == roomSceneLocationId).MaxCapacity;

    /// <summary>
    /// Hides the inherited static object.Equals(object, object) for this pair of types and compares
    /// guids only. Lake and Propulsion are unequal, while Hangar and Legacy_LaserTag are equal.
    /// </summary>
    public static new bool Equals(RoomSceneLocationId a, RoomSceneLocationId b) {
        return a.Equals(b);
    }
}
