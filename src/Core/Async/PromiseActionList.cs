/*
 * Stores the then, catch and finally callbacks of one untyped promise and runs them when it
 * settles. CallAllActions runs then callbacks when the error is empty, catch callbacks when it is
 * not, and finally callbacks in both cases, each list in the order added. An exception from one
 * callback does not stop the others in its list. The last exception caught is rethrown, at the
 * latest after the finally callbacks, and only a run with no exception clears the lists.
 */
using System.Collections.Generic;
using SolneZo.Core.Utilities;

namespace SolneZo.Core.Async {

    /// <summary>
    /// All fields are references to lists made in the constructor, so every copy shares them;
    /// default(PromiseActionList) has null lists.
    /// </summary>
    internal readonly struct PromiseActionList : IClearable {
        private readonly UUID _id;

        private readonly List<ThenAction>    _thenActions;
        private readonly List<CatchAction>   _catchActions;
        private readonly List<FinallyAction> _finallyActions;


        private PromiseActionList(UUID uuid) {
            _id = uuid;

            _thenActions    = new List<ThenAction>();
            _catchActions   = new List<CatchAction>();
            _finallyActions = new List<FinallyAction>();
        }


        public static PromiseActionList CreateDefault(UUID uuid) => new PromiseActionList(uuid);


        public void AddThen(ThenAction action) => _thenActions.Add(action);
        public void AddCatch(CatchAction action) => _catchActions.Add(action);
        public void AddFinally(FinallyAction action) => _finallyActions.Add(action);

        public IReadOnlyList<ThenAction> GetThenActions() => _thenActions;
        public IReadOnlyList<CatchAction> GetCatchActions() => _catchActions;
        public IReadOnlyList<FinallyAction> GetFinallyActions() => _finallyActions;


        /// <summary>
        /// For example, take an empty error, two then callbacks where the first throws, and one
        /// finally callback. Both then callbacks run, then the finally callback runs. The first
        /// callback's exception is then rethrown, and the lists keep their callbacks.
        /// </summary>
        public void CallAllActions(Error error) {
            PromiseActionErrorType actionErrorType = PromiseActionErrorType.None;
            Exception              exception       = null;

            if (error.empty && _thenActions.Count > 0) {
                CallThenAction(ref actionErrorType, ref exception);

                // Throwing skips Clear, so the stored callbacks stay in the lists. With finally
                // callbacks, the exception is rethrown after they ran.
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


        private void CallThenAction(ref PromiseActionErrorType actionErrorType, ref Exception exception) {
            // Each callback has its own try, so one failure does not stop the rest, and a later
            // failure overwrites an earlier exception.
            foreach (ThenAction thenAction in _thenActions) {
                try { thenAction(); }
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
        /// Empties the shared lists, so they are emptied for every copy of the struct as well.
        /// </summary>
        public void Clear() {
            _thenActions.Clear();
            _catchActions.Clear();
            _finallyActions.Clear();
        }
    }
}
