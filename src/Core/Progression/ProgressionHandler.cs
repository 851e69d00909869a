/*
 * Pairs an enum objective with a display name and an XP amount; the handler base is empty.
 */
namespace SolneZo.Core.Progression
{
    public class ProgressionObjectiveEntry<TEnumType>
    {
        public string friendlyName;
        public TEnumType objectiveType;
        public int xp;
    }
    
    public abstract class ProgressionHandler<TEnumType>
    {
        protected ProgressionHandler() {}
    }
}
