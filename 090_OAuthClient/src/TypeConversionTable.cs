namespace OAuthClient {
  // 087's TypeConversionTable
  internal sealed class TypeConversionTable {
    public static int GetResultType(int OperandCategory1, int OperandCategory2) {
      return resultTypes[GetTypeIndex(OperandCategory1)][GetTypeIndex(OperandCategory2)];
    }

    private static int GetTypeIndex(int OperandCategory1) {
      switch(OperandCategory1) {
        case 16:
        return 0;
        case 2:
        return 1;
        case 10:
        return 2;
        case 11:
        return 3;
        case 12:
        return 4;
        case 21:
        return 5;
        case 7:
        return 6;
        case 15:
        return 7;
        case 8:
        return 8;
      }
      return 9;
    }

    private static readonly int[][] resultTypes = new int[][] {
      new int[] {
        16,
        2,
        10,
        11,
        12,
        21,
        7,
        15,
        8,
        8
      }, new int[] {
        2,
        2,
        10,
        11,
        12,
        21,
        7,
        15,
        8,
        8
      }, new int[] {
        10,
        10,
        10,
        11,
        12,
        21,
        7,
        15,
        8,
        8
      }, new int[] {
        11,
        11,
        11,
        11,
        12,
        21,
        7,
        15,
        8,
        8
      }, new int[] {
        12,
        12,
        12,
        12,
        12,
        21,
        7,
        15,
        8,
        8
      }, new int[] {
        21,
        21,
        21,
        21,
        21,
        21,
        7,
        15,
        8,
        8
      }, new int[] {
        7,
        7,
        7,
        7,
        7,
        7,
        7,
        15,
        8,
        8
      }, new int[] {
        15,
        15,
        15,
        15,
        15,
        15,
        15,
        15,
        8,
        8
      }, new int[] {
        8,
        8,
        8,
        8,
        8,
        8,
        8,
        8,
        8,
        8
      }, new int[] {
        8,
        8,
        8,
        8,
        8,
        8,
        8,
        8,
        8,
        8
      }
    };
  }
}
