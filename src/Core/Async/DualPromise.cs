/*
 * Counts how many of the given promises have succeeded. The constructor attaches a then callback
 * to each promise, and every success increments _completedPromises.
 */
using System.IO.Pipes;
using Openlabs.Mgcxm.Internal;
using SolneZo.Core.Utilities;
using Thread = System.Threading.Thread;

namespace SolneZo.Core.Async {
    internal sealed class DualPromise : IDualPromise {
        private IPromise[] _promises;
        private int        _completedPromises;

        public DualPromise(params IPromise[] promises) {
            foreach (IPromise promise in promises) {
                promise.Then(new ThenAction(PromiseThen));
            }
        }

        private void PromiseThen() {
            _completedPromises++;
        }
    }
}
