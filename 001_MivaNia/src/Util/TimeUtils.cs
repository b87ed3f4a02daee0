/*
 * Returns whole seconds since the Unix epoch in UTC, dropping any fractional part.
 */
using System;

namespace MivaNia.Util
{
    public static class TimeUtils
    {
        public static long CurrentSecondsSinceEpoch
        {
            get
            {
                return (long)(DateTime.UtcNow - (new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc))).TotalSeconds;
            }
        }
    }
}
