using System;
using System.Globalization;
using static DriveProBody.DPBClass;

namespace DPSecureApp
{
    /// <summary>
    /// The PC's current UTC offset and its TIME_ZONE value for the camera clock (SyncTime, device
    /// settings).
    /// </summary>
    public static class TimeZoneHelper
    {
        /// <summary>
        /// The local UTC offset now, daylight saving included, e.g. 08:00:00 in Taipei.
        /// </summary>
        public static TimeSpan getCurrentTimeSpan()
        {
            return TimeZoneInfo.Local.GetUtcOffset(DateTime.Now);
        }

        /// <summary>
        /// Takes an offset as TimeSpan.ToString() writes it ("08:00:00", "-03:30:00", "05:45:00")
        /// and gives the TIME_ZONE whose name spells it (UTC_PLUS_08_00, UTC_MINUS_03_30,
        /// UTC_PLUS_05_45; zero is UTC_00_00). An offset the camera lacks gets the nearest one.
        /// </summary>
        public static TIME_ZONE ParseIntoTIME_ZONE(string timeSpan)
        {
            TimeSpan offset = TimeSpan.Parse(timeSpan, CultureInfo.InvariantCulture);
            TIME_ZONE nearest = TIME_ZONE.UTC_00_00;
            double nearestDiff = double.MaxValue;
            foreach (TIME_ZONE zone in Enum.GetValues(typeof(TIME_ZONE)))
            {
                double diff = Math.Abs((GetOffset(zone) - offset).TotalMinutes);
                if (diff < nearestDiff)
                {
                    nearest = zone;
                    nearestDiff = diff;
                }
            }
            return nearest;
        }

        // "UTC_MINUS_09_30" -> -09:30, "UTC_00_00" -> 00:00.
        private static TimeSpan GetOffset(TIME_ZONE zone)
        {
            string[] parts = zone.ToString().Split('_');
            int hours = int.Parse(parts[parts.Length - 2], CultureInfo.InvariantCulture);
            int minutes = int.Parse(parts[parts.Length - 1], CultureInfo.InvariantCulture);
            TimeSpan offset = new TimeSpan(hours, minutes, 0);
            return parts[1] == "MINUS" ? offset.Negate() : offset;
        }
    }
}
