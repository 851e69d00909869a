/*
 * Provides two promise classes, untyped and typed, built the same way. The constructor gives each
 * promise a unique id and a fresh callback list, marks it RUNNING and starts the action on a
 * thread-pool task. Resolve or Reject then runs the stored callbacks through the action list and
 * sets State to STOPPED. Then, Catch and Finally either store a callback, or invoke it at once if
 * the promise has already settled the matching way. The typed promise also keeps the resolved
 * value and hands it to then callbacks.
 */
using System;
using System.Collections;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using SolneZo.Core.Utilities;
using Openlabs.Mgcxm.Internal;

namespace SolneZo.Core.Async {
    /// <summary>
    /// Callback-based task. The action runs on a thread-pool task and settles the promise through
    /// Resolve or Reject. MoveNext lets enumerator-driven loops poll until it settles.
    /// Settling and adding callbacks lock the promise, so a callback added meanwhile is stored
    /// before the stored callbacks run, or runs at once after.
    /// </summary>
    public class Promise : IPromise, IEnumerator, IResolvableRejectablePromise, IResolveablePromise, IRejectablePromise {
        public UUID   PromiseId { get; }
        /// <summary>
        /// Means settled either way; HasSucceeded and HasError tell the outcome apart.
        /// </summary>
        public bool IsCompleted    => State == PromiseState.STOPPED;
        public bool HasSucceeded { get; private set; }
        /// <summary>
        /// Becomes true once Reject has stored an error that differs from Error.Empty.
        /// </summary>
        public bool HasError => _error != Error.Empty;
        /// <summary>
        /// Stays Invalid only until the constructor sets RUNNING, and becomes STOPPED when Resolve
        /// or Reject finishes.
        /// </summary>
        public PromiseState State { get; private set; } = PromiseState.Invalid;

        private readonly PromiseActionList _actionList;   
        private          Error             _error = Error.Empty;


        public Promise(PromiseAction action) {
            PromiseId = UUID.CreateUnique();

            // The list is a struct holding list references, so every copy of it shares the same
            // callbacks.
            _actionList = PromiseActionList.CreateDefault(PromiseId);
            // Set before the task starts, so the action never sees the Invalid state.
            State = PromiseState.RUNNING;

            // An exception from the action is logged, and rejects the promise unless the action
            // already settled it.
            Task.Run(() => {
                try { action(this); }
                catch (Exception ex) {
                    Logger.Exception("Failed to run Promise task", ex);
                    if (!IsCompleted) Reject(Error.Create(ErrorType.PromiseActionFailed, "Failed to run Promise task", ex.Message));
                }
            });
        }

        
        /// <summary>
        /// Locks this instance, the same lock used by Reject, Then, Catch and Finally, so settling
        /// and registering never interleave. The two checks call Error.CreateThrow when the promise
        /// has already settled.
        /// </summary>
        [MethodImpl(MethodImplOptions.Synchronized)]
        public void Resolve() {
            if (IsCompleted && HasError) Error.CreateThrow(ErrorType.PromiseAlreadyCompleted, "Cannot resolve an already rejected Promise!");
            if (IsCompleted && HasSucceeded) Error.CreateThrow(ErrorType.PromiseAlreadyCompleted, "Cannot resolve an already resolved Promise!");

            // Callbacks run before HasSucceeded and State are set, so IsCompleted is still false
            // inside them. If a callback throws, the promise is settled all the same.
            try { _actionList.CallAllActions(Error.Empty); }
            finally {
                HasSucceeded = true;
                State        = PromiseState.STOPPED;
            }
        }

        /// <summary>
        /// Stores the error before running callbacks, so HasError is already true inside them while
        /// IsCompleted is still false. HasSucceeded stays false on this path.
        /// </summary>
        [MethodImpl(MethodImplOptions.Synchronized)]
        public void Reject(Error error) {
            if (IsCompleted && HasSucceeded) Error.CreateThrow(ErrorType.PromiseAlreadyCompleted, "Cannot reject an already resolved Promise!");
            if (IsCompleted && HasError) Error.CreateThrow(ErrorType.PromiseAlreadyCompleted, "Cannot reject an already rejected Promise!");
            
            _error = error;
            try { _actionList.CallAllActions(error); }
            finally { State = PromiseState.STOPPED; }
        }


        /// <summary>
        /// Runs the callback now through SafelyInvoke once resolved. Otherwise it is stored,
        /// including after a rejection, and it returns this for chaining.
        /// </summary>
        [MethodImpl(MethodImplOptions.Synchronized)]
        IPromise IPromise.Then(ThenAction action) {
            if (IsCompleted && HasSucceeded)
                ActionUtils.SafelyInvoke(action);
            else
                _actionList.AddThen(action);

            return this;
        }

        [MethodImpl(MethodImplOptions.Synchronized)]
        IPromise IPromise.Catch(CatchAction action) {
            // Runs a catch callback at once only after a rejection; after a resolve it is stored
            // like a pending one.
            if (IsCompleted && HasError)
                ActionUtils.SafelyInvoke(action, _error);
            else
                _actionList.AddCatch(action);

            return this;
        }

        [MethodImpl(MethodImplOptions.Synchronized)]
        IPromise IPromise.Finally(FinallyAction action) {
            // Runs a finally callback at once once the promise has settled, whichever way it
            // settled.
            if (IsCompleted)
                ActionUtils.SafelyInvoke(action);
            else
                _actionList.AddFinally(action);

            return this;
        }


        /// <summary>
        /// Returns true while unsettled, so a loop calling MoveNext polls until the promise
        /// settles. Current is always null and Reset does nothing.
        /// </summary>
        public bool MoveNext() => !IsCompleted;
        public void Reset() { }
        public object Current => null;
    }

    public class Promise<T> : IPromise<T>, IPromise, IEnumerator, IResolvableRejectablePromise<T>, IResolveablePromise<T>, IRejectablePromise {
        public UUID   PromiseId { get; }
        public bool IsCompleted    => State == PromiseState.STOPPED;
        public bool HasSucceeded { get; private set; }
        public bool HasError => _error != Error.Empty;
        public PromiseState State { get; private set; } = PromiseState.Invalid;

        /// <summary>
        /// Set by Resolve before the callbacks run, and given to then callbacks added after
        /// resolving; it stays default after a rejection.
        /// </summary>
        private T _result;

        private readonly PromiseActionList<T> _actionList;
        private          Error                _error = Error.Empty;


        public Promise(PromiseAction<T> action) {
            PromiseId = UUID.CreateUnique();

            _actionList = PromiseActionList<T>.CreateDefault(PromiseId);
            State = PromiseState.RUNNING;

            // As in the untyped promise, an exception from the action is logged and rejects the
            // promise unless the action has already settled it.
            Task.Run(() => {
                try { action(this); }
                catch (Exception ex) {
                    Logger.Exception("Failed to run Promise task", ex);
                    if (!IsCompleted) Reject(Error.Create(ErrorType.PromiseActionFailed, "Failed to run Promise task", ex.Message));
                }
            });
        }


        [MethodImpl(MethodImplOptions.Synchronized)]
        public void Resolve(T item) {
            if (IsCompleted && HasError) Error.CreateThrow(ErrorType.PromiseAlreadyCompleted, "Cannot resolve an already rejected Promise!");
            if (IsCompleted && HasSucceeded) Error.CreateThrow(ErrorType.PromiseAlreadyCompleted, "Cannot resolve an already resolved Promise!");

            _result = item;
            try { _actionList.CallAllActions(item, Error.Empty); }
            finally {
                HasSucceeded = true;
                State        = PromiseState.STOPPED;
            }
        }

        [MethodImpl(MethodImplOptions.Synchronized)]
        public void Reject(Error error) {
            if (IsCompleted && HasSucceeded) Error.CreateThrow(ErrorType.PromiseAlreadyCompleted, "Cannot reject an already resolved Promise!");
            if (IsCompleted && HasError) Error.CreateThrow(ErrorType.PromiseAlreadyCompleted, "Cannot reject an already rejected Promise!");

            _error = error;
            // Passes default(T) for the value, but CallAllActions runs then callbacks only when
            // the error is empty, so the value does not reach them for a real error.
            try { _actionList.CallAllActions(default, error); }
            finally { State = PromiseState.STOPPED; }
        }


        [MethodImpl(MethodImplOptions.Synchronized)]
        IPromise<T> IPromise<T>.Then(ThenAction<T> action) {
            if (IsCompleted && HasSucceeded)
                ActionUtils.SafelyInvoke(action, _result);
            else
                _actionList.AddThen(action);

            return this;
        }

        [MethodImpl(MethodImplOptions.Synchronized)]
        IPromise<T> IPromise<T>.Catch(CatchAction action) {
            if (IsCompleted && HasError)
                ActionUtils.SafelyInvoke(action, _error);
            else
                _actionList.AddCatch(action);

            return this;
        }

        [MethodImpl(MethodImplOptions.Synchronized)]
        IPromise<T> IPromise<T>.Finally(FinallyAction action) {
            if (IsCompleted)
                ActionUtils.SafelyInvoke(action);
            else
                _actionList.AddFinally(action);

            return this;
        }


        /// <summary>
        /// Wraps the untyped callback to drop the value, so it shares the typed list and runs in
        /// order with the typed then callbacks.
        /// </summary>
        [MethodImpl(MethodImplOptions.Synchronized)]
        IPromise IPromise.Then(ThenAction action) {
            if (IsCompleted && HasSucceeded)
                ActionUtils.SafelyInvoke(action);
            else
                _actionList.AddThen(_ => action());

            return this;
        }

        [MethodImpl(MethodImplOptions.Synchronized)]
        IPromise IPromise.Catch(CatchAction action) {
            if (IsCompleted && HasError)
                ActionUtils.SafelyInvoke(action, _error);
            else
                _actionList.AddCatch(action);

            return this;
        }

        [MethodImpl(MethodImplOptions.Synchronized)]
        IPromise IPromise.Finally(FinallyAction action) {
            if (IsCompleted)
                ActionUtils.SafelyInvoke(action);
            else
                _actionList.AddFinally(action);

            return this;
        }


        public bool MoveNext() => !IsCompleted;
        public void Reset() { }
        public object Current => null;
    }
} // namespace SolneZo.Core.Async
