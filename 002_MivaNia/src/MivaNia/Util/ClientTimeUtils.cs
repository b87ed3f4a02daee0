/*
 * Estimates the server clock: it stores the difference between local UTC epoch seconds and a
 * server timestamp, then subtracts that difference from the local clock.
 */
using System;

namespace MivaNia.Util
{
    public class ClientTimeUtils
    {
        private static Int64 serverTimeDifference = 0;

        public static Int64 UpdateServerTimeDifference(Int64 secondsFromEpoch)
        {
            // Example: local 1000 and server 990 store 10, so CurrentSecondsSinceEpoch later
            // returns local time minus 10.
            serverTimeDifference = SecondsFromEpoch() - secondsFromEpoch;
            return serverTimeDifference;
        }

        public static Int64 CurrentSecondsSinceEpoch
        {
            get
            {
                return SecondsFromEpoch() - serverTimeDifference;
            }
        }

        private static Int64 SecondsFromEpoch()
        {
            return (Int64)(DateTime.UtcNow - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalSeconds;
        }
    }
}
