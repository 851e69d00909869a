/*
 * Typed counterpart of the untyped action list with the same flow, except that then callbacks take
 * the resolved value, which CallAllActions passes on to each of them. Then callbacks run only for
 * an empty error, catch callbacks only for a non-empty one, and finally callbacks in both cases.
 * The lists are cleared only when every callback returned normally.
 */
using SolneZo.Core.Utilities;
using System.Collections.Generic;

namespace SolneZo.Core.Async {
    /// <summary>
    /// Its fields are references to lists created in the private constructor, so copies of the
    /// struct share them; a default instance holds null lists.
    /// </summary>
    internal readonly struct PromiseActionList<T> : IClearable {
        private readonly UUID _id;

        private readonly List<ThenAction<T>> _thenActions;
        private readonly List<CatchAction>   _catchActions;
        private readonly List<FinallyAction> _finallyActions;


        private PromiseActionList(UUID uuid) {
            _id = uuid;

            _thenActions    = new List<ThenAction<T>>();
            _catchActions   = new List<CatchAction>();
            _finallyActions = new List<FinallyAction>();
        }


        public static PromiseActionList<T> CreateDefault(UUID uuid) => new PromiseActionList<T>(uuid);


        public void AddThen(ThenAction<T> action) => _thenActions.Add(action);
        public void AddCatch(CatchAction action) => _catchActions.Add(action);
        public void AddFinally(FinallyAction action) => _finallyActions.Add(action);

        public IReadOnlyList<ThenAction<T>> GetThenActions() => _thenActions;
        public IReadOnlyList<CatchAction> GetCatchActions() => _catchActions;
        public IReadOnlyList<FinallyAction> GetFinallyActions() => _finallyActions;


        /// <summary>
        /// For example, item 5 with an empty error and then callbacks A and B, where B throws with
        /// no finally callbacks: A and B both receive 5, B's exception is thrown, and nothing is
        /// cleared. With a non-empty error, only catch and finally callbacks run and item is
        /// ignored.
        /// </summary>
        public void CallAllActions(T item, Error error) {
            PromiseActionErrorType actionErrorType = PromiseActionErrorType.None;
            Exception              exception       = null;

            if (error.empty && _thenActions.Count > 0) {
                CallThenAction(ref actionErrorType, ref exception, item);

                // Throwing skips Clear, so the callbacks stay stored. With finally callbacks, the
                // exception is rethrown after they ran.
                if (exception != null && _finallyActions.Count == 0)
                    throw exception;
            }
            
            if (_catchActions.Count > 0 && !error.empty) {
                CallCatchAction(ref actionErrorType, ref exception, error);
                
                if (exception != null && _finallyActions.Count == 0)
                    throw exception;
            }

            if (_finallyActions.Count > 0) {
                CallFinallyAction(ref actionErrorType, ref exception);
                
                if (exception != null)
                    throw exception;
            }

            Clear();
        }


        private void CallThenAction(ref PromiseActionErrorType actionErrorType, ref Exception exception, T item) {
            // Wraps every call in its own try, so the loop always reaches the end of the list, and
            // only the last exception thrown is kept.
            foreach (ThenAction<T> thenAction in _thenActions) {
                try { thenAction(item); }
                catch (Exception ex) {
                    exception       = ex;
                    actionErrorType = PromiseActionErrorType.THEN;
                }
            }
        }

        private void CallCatchAction(ref PromiseActionErrorType actionErrorType, ref Exception exception, Error error) {
            foreach (CatchAction catchAction in _catchActions) {
                try { catchAction(error); }
                catch (Exception ex) {
                    exception       = ex;
                    actionErrorType = PromiseActionErrorType.CATCH;
                }
            }
        }

        private void CallFinallyAction(ref PromiseActionErrorType actionErrorType, ref Exception exception) {
            foreach (FinallyAction finallyAction in _finallyActions) {
                try { finallyAction(); }
                catch (Exception ex) {
                    exception       = ex;
                    actionErrorType = PromiseActionErrorType.FINALLY;
                }
            }
        }


        /// <summary>
        /// Clears the lists that every copy of this struct shares.
        /// </summary>
        public void Clear() {
            _thenActions.Clear();
            _catchActions.Clear();
            _finallyActions.Clear();
        }
    }
}
