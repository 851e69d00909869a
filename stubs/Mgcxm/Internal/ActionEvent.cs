// Stand-in for the Openlabs.Mgcxm library's events: a list of handlers of limited capacity.
namespace Openlabs.Mgcxm.Internal {
    public sealed class ActionEvent<T> {
        private readonly List<Action<T>> _handlers;
        private readonly int             _capacity;

        public ActionEvent(int capacity) {
            _capacity = capacity;
            _handlers = new List<Action<T>>(capacity);
        }

        /// <summary>
        /// Adds the handler; past the capacity it is dropped with an error.
        /// </summary>
        public static ActionEvent<T> operator +(ActionEvent<T> actionEvent, Action<T> handler) {
            lock (actionEvent._handlers) {
                if (actionEvent._handlers.Count < actionEvent._capacity)
                    actionEvent._handlers.Add(handler);
                else
                    Logger.Error($"ActionEvent is full ({actionEvent._capacity} handlers), the handler is dropped.");
            }
            return actionEvent;
        }

        /// <summary>
        /// Calls every handler. When safe, a throwing handler is logged and the others still run.
        /// </summary>
        public void Invoke(T value, bool safe) {
            Action<T>[] handlers;
            lock (_handlers) handlers = _handlers.ToArray();

            foreach (var handler in handlers) {
                if (!safe) {
                    handler(value);
                    continue;
                }

                try { handler(value); }
                catch (Exception ex) { Logger.Exception("ActionEvent handler failed", ex); }
            }
        }
    }

    public sealed class ActionEvent {
        private readonly ActionEvent<object> _event;

        public ActionEvent(int capacity) {
            _event = new ActionEvent<object>(capacity);
        }

        public static ActionEvent operator +(ActionEvent actionEvent, Action handler) {
            _ = actionEvent._event + (_ => handler());
            return actionEvent;
        }

        public void Invoke(bool safe) => _event.Invoke(null, safe);
    }
} // namespace Openlabs.Mgcxm.Internal
