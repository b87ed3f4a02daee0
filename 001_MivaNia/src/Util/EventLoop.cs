using System.Collections.Generic;

namespace MivaNia.Util {

    /// <summary>
    /// <para>Iterator-based event generator that uses a single state machine in order to communicate with its parent.</para>
    /// </summary>
    public abstract class EventLoop<TEvent> where TEvent : class {
        private IEnumerator<TEvent> iterator;
        private bool completed;
        private readonly List<TEvent> queuedEvents = new List<TEvent>();

        // iterating through this enumerator will poll them
        protected abstract IEnumerator<TEvent> Loop();

        public bool HasCompleted {
            // Stays false while queued events remain, even after Loop has finished.
            get { return this.completed && this.queuedEvents.Count == 0; }
        }

        public void StartEventLoop() {
            this.iterator = this.Loop();
        }

        protected void QueueEvent(TEvent ev) {
            this.queuedEvents.Add(ev);
        }

        public TEvent PollEvent() { // null means the loop is over
            // Queued events come out first, in the order they were queued, before Loop is
            // advanced.
            if (this.queuedEvents.Count > 0) {
                TEvent first = this.queuedEvents[0];
                this.queuedEvents.RemoveAt(0);
                return first;
            }

            // Before StartEventLoop is called, this returns null but leaves completed false.
            if (this.iterator == null) {
                return null;
            }

            bool notDone = this.iterator.MoveNext();
            if (notDone) {
                return this.iterator.Current;
            } else {
                this.completed = true;
                return null;
            }
        }
    }
}
