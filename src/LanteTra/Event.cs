/*
 * Base for event objects that listeners can mark as cancelled; once set, the flag cannot be
 * cleared.
 */
namespace LanteTra
    {
    public abstract class Event
        {
        bool _canceled;
        public bool canceled
            {
            get { return _canceled; }
            }

        protected Event()
            {
            }

        public void Cancel()
            {
            _canceled = true;
            }
        }
    }
