/*
 * Converts between Unix-epoch second counts and DateTime values, both measured from midnight UTC
 * on 1 January 1970.
 */
using System;

public static class TimeUtils {
  public static DateTime FromTimeStamp (long timeStamp) {
    var d = new DateTime (1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
    d = d.AddSeconds (timeStamp);
    return d;
  }

  public static long ToTimeStamp (DateTime date) {
    var d = new DateTime (1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
    var t = (date.ToUniversalTime () - d).TotalSeconds;
    // Fractional seconds round to the nearest whole second.
    return Convert.ToInt64 (t);
  }
}
