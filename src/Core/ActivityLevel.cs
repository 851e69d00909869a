/*
 * Holds a level's name and UUID as two public mutable fields.
 */
namespace SolneZo.Core;

public class ActivityLevel
{
    public string name;
    public UUID uuid;
}
