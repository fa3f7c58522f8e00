/*
 * Gives one process-wide clock that defaults to UTC and can be switched to local time.
 * GetCurrentTime forwards to whichever provider SetUtc or SetLocal installed last, so callers keep
 * one reference while the source changes.
 */
using System;

namespace ObtaLio
{
    public class TimeProviderSingleton : ITimeProvider
    {
        private static TimeProviderSingleton _instance;
        public static TimeProviderSingleton Instance
        {
            get
            {
                // Created lazily on first access to Instance.
                if (_instance == null)
                {
                    _instance = new TimeProviderSingleton();
                }
                return _instance;
            }
        }

        public ITimeProvider CurrentTimeProvider { get; private set; }

        private TimeProviderSingleton()
        {
            SetUtc();
        }

        public void SetUtc()
        {
            CurrentTimeProvider = new UtcTimeProvider();
        }

        public void SetLocal()
        {
            CurrentTimeProvider = new LocalTimeProvider();
        }

        public DateTime GetCurrentTime()
        {
            return CurrentTimeProvider.GetCurrentTime();
        }
    }
}
