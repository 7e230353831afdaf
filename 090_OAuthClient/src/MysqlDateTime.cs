/*
 * Immutable date and time parts as BinlogReader decodes them from date and date-time columns, with
 * no range check, so zero dates fit. ToString writes Year:Month:Day Hour:Minute:Second.Microsecond
 * unpadded, such as 2024:3:15 10:30:45.0. Zero is a shared all-zero instance.
 */
using MelmeTro;

#pragma warning disable 1591

namespace OAuthClient {
  internal sealed class MysqlDateTime {

    public readonly int Year;
    public readonly int Month;
    public readonly int Day;
    public readonly int Hour;
    public readonly int Minute;
    public readonly int Second;
    public readonly int Microsecond;

    public MysqlDateTime(int year, int month, int day, int hour, int minute, int second, int microsecond) {
      this.Year = year;
      this.Month = month;
      this.Day = day;
      this.Hour = hour;
      this.Minute = minute;
      this.Second = second;
      this.Microsecond = microsecond;
    }

    public override string ToString() {
      return this.Year + ":" + this.Month + ":" + this.Day + " " + this.Hour + ":" + this.Minute + ":" + this.Second + "." + this.Microsecond;
    }
    public static MysqlDateTime Zero = new MysqlDateTime(0, 0, 0, 0, 0, 0, 0);
  }
}
