using System;

/*
 * Provides UTC time on demand, not cached in any way
*/
public class UtcTimeProvider : ITimeProvider
{
    #region ITimeprovider Members

    public DateTime GetCurrentTime()
    {
        // Kind is Utc, unaffected by the machine's time zone or daylight saving changes.
        return DateTime.UtcNow;
    }

    #endregion
}
