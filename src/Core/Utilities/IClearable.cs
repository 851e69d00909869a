/*
 * A one-method contract, and each implementer decides what Clear resets.
 */
namespace SolneZo.Core.Utilities
{
    public interface IClearable
    {
        void Clear();
    }
}
