/*
 * Two value types identify a scene and a level within it. Each stores a parsed guid, compares
 * equal by guid alone and converts implicitly to its guid string. A RoomLocationId keeps the array
 * of levels it owns and resolves one by level enum or guid string, falling back to
 * ActivityLevelIds.Invalid. A RoomSceneLocationId keeps its capacity, its creatable flag and only
 * the ActivityScenes value of its owning scene.
 */
using System.Numerics;

namespace SolneZo.Core;


public struct RoomLocationId : IEquatable<RoomLocationId> {
    private string _friendlyName;
    private Guid _guid;
    private ActivityScenes _scene;
    private RoomSceneLocationId[] _roomSceneLocations;
        
    public RoomLocationId(string name, string uuid, ActivityScenes scene, params RoomSceneLocationId[] roomSceneLocations) {
        _friendlyName = name;
        // Guid.Parse throws on malformed input, so a single bad literal makes the static
        // initialization of the catalog class that declares it fail.
        _guid = Guid.Parse(uuid);
        _scene = scene;
        _roomSceneLocations = roomSceneLocations;
    }

    /// <summary>
    /// Name, scene and levels are ignored, so any two entries that share a guid compare equal.
    /// </summary>
    public bool Equals(RoomLocationId other) => _guid == other._guid;
    public static implicit operator string(RoomLocationId locationId) => locationId._guid.ToString();
    public override string ToString() => $"{_friendlyName}: {_guid.ToString()} ({_roomSceneLocations.Count()} scenes)";
    /// <summary>
    /// Both overloads return the first owned level that matches, or ActivityLevelIds.Invalid when
    /// none does; the string overload compares against lowercase hyphenated guid text.
    /// </summary>
    public RoomSceneLocationId GetLocation(ActivityLevels level) => _roomSceneLocations.FirstOrDefault(r => r.Level == level, ActivityLevelIds.Invalid);
    public RoomSceneLocationId GetLocation(string levelGuid) => _roomSceneLocations.FirstOrDefault(r => r.GuidString == levelGuid, ActivityLevelIds.Invalid);
    public string FriendlyName => _friendlyName;
    public Guid Guid => _guid;
    public string GuidString => _guid.ToString();
    public ActivityScenes Scene => _scene;
    public RoomSceneLocationId[] RoomSceneLocations => _roomSceneLocations;
}

public struct RoomSceneLocationId : IEquatable<RoomSceneLocationId> {
    private ActivityScenes _scene;
    private ActivityLevels _level;
    private string _friendlyName;
    private Guid _roomGuid;
    private int _maxCapacity;
    private bool _isCreatable;

    public RoomSceneLocationId(string name, string uuid, int maxCapacity, bool creatable = false, RoomLocationId? scene = null, ActivityLevels level = ActivityLevels.INVALID) {
        // Keeps only the scene's enum value. A null scene gives ActivityScenes.INVALID.
        _scene = scene != null ? scene.Value.Scene : ActivityScenes.INVALID;
        _level = level;
        _friendlyName = name;
        _roomGuid = Guid.Parse(uuid);
        _maxCapacity = maxCapacity;
        _isCreatable = creatable;
    }
    public bool Equals(RoomSceneLocationId other) => _roomGuid == other._roomGuid;
    public static implicit operator string(RoomSceneLocationId locationId) => locationId._roomGuid.ToString();
    public override string ToString() => $"{_friendlyName}: {_roomGuid.ToString()} (owner: {_scene.ToString()})";
    public ActivityScenes Scene => _scene;
    public ActivityLevels Level => _level;
    public string FriendlyName => _friendlyName;
    public Guid Guid => _roomGuid;
    public string GuidString => _roomGuid.ToString();
    public int MaxCapacity => _maxCapacity;
    public bool IsCreatable => _isCreatable;
}
