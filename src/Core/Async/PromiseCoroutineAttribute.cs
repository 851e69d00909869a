/*
 * Marker attribute with no members and no AttributeUsage, so it may be applied to any target.
 */
namespace SolneZo.Core.Async {
    public class PromiseCoroutineAttribute : Attribute { }
}
