namespace SolneZo.Attributes;

/// <summary>
/// Marks an entry kept only for older data.
/// </summary>
[AttributeUsage(AttributeTargets.Field)]
public sealed class LegacyAttribute : Attribute { }
