/*
 * Holds a scene's name and UUID as two public mutable fields.
 */
namespace SolneZo.Core;

public class ActivityScene
{
    public string name;
    public UUID uuid;
}
