/*
 * Holds per-instance timeout and retry fields plus three shared static mode numbers, 0 to 2.
 */
namespace ODataProvider {
  internal class PollSettings {
    public int ReadTimeoutSeconds = -1;
    public int WriteTimeoutSeconds = 60;
    public int RetryCount = -1;
    public static int ModeNone = 0;
    public static int ModeOne = 1;
    public static int ModeTwo = 2;
  }
}
