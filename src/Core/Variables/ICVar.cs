/*
 * Describes a CVar by name, description and default. The untyped form adds a CVarType tag, while
 * the generic form types its default and does not extend ICVar.
 */
namespace SolneZo.Core.Variables
{
    public enum CVarType
    {
        Invalid,
        Float,
        Double,
        Ushort,
        Short,
        Uint,
        Int,
        Ulong,
        Long,
        Byte,
        String,
        Bool,
        Object
    }

    public interface ICVar
    {
        string Name { get; }
        string Description { get; }
        object DefaultValue { get; }
        CVarType Type { get; }
    }

    public interface ICVar<TValue>
    {
        string Name { get; }
        string Description { get; }
        TValue DefaultValue { get; }
    }
}
