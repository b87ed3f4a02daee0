/*
 * Formats a duration as its two largest units, truncating the rest. For example, 90061 s gives "1d
 * 1h", 3700 s gives "1h 1m", 65 s gives "1m 5s" and 42 s gives "42s".
 */
using System;

namespace MivaNia.Util {
    public class TimeFormat {
        public static string FormatDuration(TimeSpan timeSpan) {
            if (timeSpan.Days > 0) {
                return string.Format("{0}d {1}h", timeSpan.Days, timeSpan.Hours);
            }
            if (timeSpan.Hours > 0) {
                return string.Format("{0}h {1}m", timeSpan.Hours, timeSpan.Minutes);
            }
            if (timeSpan.Minutes > 0) {
                return string.Format("{0}m {1}s", timeSpan.Minutes, timeSpan.Seconds);
            }
            return string.Format("{0}s", timeSpan.Seconds);
        }

        /// <summary>
        /// Zero or negative counts return "0s" directly, without building a TimeSpan.
        /// </summary>
        public static string FormatDuration(long seconds) {
            if (seconds <= 0) {
                return "0s";
            }
            return FormatDuration(TimeSpan.FromSeconds(seconds));
        }
    }
}
