using System;

/*
 * Provides local time on demand, not cached in any way
*/
public class LocalTimeProvider : ITimeProvider
{
    #region ITimeprovider Members

    public DateTime GetCurrentTime()
    {
        // Kind is Local, so values shift with the machine's time zone and daylight saving.
        return DateTime.Now;
    }

    #endregion
}
