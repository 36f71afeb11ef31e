/*
 * Event passed to transition listeners, which may redirect it. ReplaceTagretEnvironment and
 * InsertEnvironment both cancel the event and record another environment, differing only in
 * removeTarget. Only the first redirect takes effect, because both do nothing once the event is
 * cancelled.
 */
using LanteTra.Develop;

namespace LanteTra
    {
    public class Environment_Transition : Event
        {
        public readonly Environment from;                       // from
        public readonly Environment to;                         // to

        Environment _replaced;                                  // replace environment
        public Environment replaced
            {
            get { return _replaced; }
            }

        bool _removeTarget;                                     // remove old environment?
        public bool removeTarget
            {
            get { return _removeTarget; }
            }
        public Environment_Transition(Environment from, Environment to)
            {
            this.from = from;
            this.to = to;
            }

        /// <summary>
        /// Unlike InsertEnvironment, this accepts a null replacement.
        /// </summary>
        public void ReplaceTagretEnvironment(Environment replace)
            {
            if (canceled)
                return;
            Cancel();
            _replaced = replace;
            _removeTarget = true;
            }

        /// <summary>
        /// A null environment is reported and leaves the event untouched, so another listener can
        /// still redirect it.
        /// </summary>
        public void InsertEnvironment(Environment inserted)
            {
            if (canceled)
                return;
            if (inserted == null)
                {
                DevTools.Report("Try insert empty environment", string.Empty, ReportLevel.error);
                return;
                }
            Cancel();
            _replaced = inserted;
            _removeTarget = false;
            }
        }
    }
