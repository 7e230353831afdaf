/*
 * Immutable time parts decoded by BinlogReader, with a day count and a sign. ToString prints only
 * hours, minutes, seconds and microseconds, so Days and IsNegative do not appear in it. Empty is
 * the shared value for a zero-length encoding.
 */
using MelmeTro;

#pragma warning disable 1591

namespace OAuthClient {
  internal sealed class MysqlTimeValue {

    public readonly int Days;
    public readonly bool IsNegative;
    public readonly int Hours;
    public readonly int Minutes;
    public readonly int Seconds;
    public readonly int Microseconds;

    public MysqlTimeValue(int days, bool isNegative, int hours, int minutes, int seconds, int microseconds) {
      this.Days = days;
      this.IsNegative = isNegative;
      this.Hours = hours;
      this.Minutes = minutes;
      this.Seconds = seconds;
      this.Microseconds = microseconds;
    }

    public override string ToString() {
      return this.Hours + ":" + this.Minutes + ":" + this.Seconds + "." + this.Microseconds;
    }
    public static MysqlTimeValue Empty = new MysqlTimeValue(0, true, 0, 0, 0, 0);
  }
}
