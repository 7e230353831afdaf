using EvdeFen.Sql;

namespace OAuthClient {
  // 087's TypePrecedence
  internal sealed class TypePrecedence {
    public static bool IsHigherPrecedence(int y, int Y) {
      int[] array;
      int num1 = (array = precedenceOrder).Length;
      for(int index = 0; index < num1; ++index) {
        int num2 = array[index];
        if(num2 == y) {
          return false;
        }
        if(num2 == Y) {
          return true;
        }
      }
      return false;
    }

    private static readonly int[] precedenceOrder = {
      5,
      17,
      8,
      15,
      7,
      21,
      12,
      11,
      10,
      2,
      3,
      16,
      6,
      1,
      1,
      1,
      1,
      9
    };
  }
}
