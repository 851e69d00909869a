/*
 * Promises whose action, run by the base constructor on a thread-pool task, rejects them with a
 * Cancelled error.
 */
namespace SolneZo.Core.Async {
    public sealed class CancelledPromise : Promise {
        public CancelledPromise() : base(x => { x.Reject(Error.Create(ErrorType.Cancelled, "Cancelled promise.", "")); }) { }
    }

    public sealed class CancelledPromise<T> : Promise<T> {
        public CancelledPromise() : base(x => { x.Reject(Error.Create(ErrorType.Cancelled, "Cancelled promise.", "")); }) { }
    }
}
