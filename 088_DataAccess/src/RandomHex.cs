/*
 * Supplies random integers from one shared System.Random and turns bytes into uppercase hex text.
 */
namespace DataAccess {
  internal sealed class RandomHex {
    private static char[] hexChars = new char[] {'0', '1', '2', '3', '4', '5', '6', '7', '8', '9', 'A', 'B', 'C', 'D', 'E', 'F'};
    /// <summary>
    /// Returns a value from 0 through max - 1.
    /// </summary>
    public static int NextRandom(int max) {
      return random.Next(0, max);
    }

    /// <summary>
    /// Writes two characters per byte, high nibble first: 171 gives "AB" because 171 &gt;&gt; 4 is
    /// 10 and 171 &amp; 15 is 11.
    /// </summary>
    public static string ToHex(byte[] data) {
      System.Text.StringBuilder builder = new System.Text.StringBuilder();

      for (int i = 0; i < data.Length; i++) {
        builder.Append(hexChars[(data[i] & 255) >> 4]);

        builder.Append(hexChars[(data[i] & 15)]);
      }
      return builder.ToString();
    }
    static private System.Random random = new System.Random();
  }
}
