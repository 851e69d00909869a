namespace SolneZo.Core.Async {
    /// <summary>
    /// Invalid until the promise starts, RUNNING while its action runs, STOPPED once it settled.
    /// </summary>
    public enum PromiseState {
        Invalid,
        RUNNING,
        STOPPED
    }

    /// <summary>
    /// The kind of callback that threw while a promise settled.
    /// </summary>
    public enum PromiseActionErrorType {
        None,
        THEN,
        CATCH,
        FINALLY
    }

    public delegate void PromiseAction(IResolvableRejectablePromise promise);
    public delegate void PromiseAction<T>(IResolvableRejectablePromise<T> promise);
    public delegate void ThenAction();
    public delegate void ThenAction<T>(T item);
    public delegate void CatchAction(Error error);
    public delegate void FinallyAction();

    public interface IPromise {
        IPromise Then(ThenAction action);
        IPromise Catch(CatchAction action);
        IPromise Finally(FinallyAction action);
    }

    public interface IPromise<T> {
        IPromise<T> Then(ThenAction<T> action);
        IPromise<T> Catch(CatchAction action);
        IPromise<T> Finally(FinallyAction action);
    }

    public interface IResolveablePromise {
        void Resolve();
    }

    public interface IResolveablePromise<T> {
        void Resolve(T item);
    }

    public interface IRejectablePromise {
        void Reject(Error error);
    }

    public interface IResolvableRejectablePromise : IResolveablePromise, IRejectablePromise { }

    public interface IResolvableRejectablePromise<T> : IResolveablePromise<T>, IRejectablePromise { }

    /// <summary>
    /// A promise that follows others.
    /// </summary>
    public interface IDualPromise { }
} // namespace SolneZo.Core.Async
