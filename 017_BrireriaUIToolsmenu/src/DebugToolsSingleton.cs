/*
 * Hands out one shared DebugTools page. It builds a new one when none exists, or when the
 * dispatcher that owns the current page has begun or finished shutting down. The test runs once
 * without the lock and again inside it, so two threads that both find a dead page create only one
 * replacement.
 */
using Brireria.UI.Toolsmenu.View;

namespace Brireria.UI.Toolsmenu
{
    public class DebugToolsSingleton
    {
        private DebugToolsSingleton()
        {
        }

        private static DebugTools _instance;
        private static readonly object _lock = new object();

        public static DebugTools Instance
        {
            get
            {
                if (_instance == null || _instance.Dispatcher.HasShutdownStarted ||
                    _instance.Dispatcher.HasShutdownFinished)
                {
                    lock (_lock)
                    {
                        if (_instance == null || _instance.Dispatcher.HasShutdownStarted ||
                            _instance.Dispatcher.HasShutdownFinished)
                        {
                            _instance = new DebugTools();
                        }
                    }
                }

                return _instance;
            }
        }
        
    }
}
