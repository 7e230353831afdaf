/*
 * Ranks type codes by their position in Precedence: IsWiderType returns true when type2 appears
 * earlier than type1. For example, (11, 8) is true because 8 is third in the list. Equal codes
 * give false, and an unlisted type2 never wins.
 */
namespace DataAccess {
    /// <summary>
    /// Figures out how to cast 2 datatypes together.
    /// </summary>
    internal sealed class TypePrecedence {
        private static readonly int[] Precedence = new int[] {
            5, 17, 8, 15, 7, 21, 12, 11, 10, 2, 3, 16, 6, 1, 1, 1, 1, 9
        };
        
        public static bool IsWiderType(int type1, int type2) {
            for (int i = 0; i < Precedence.Length; i++) {
                int dt = Precedence[i];
                if (dt == type1) {
                    return false;
                }
                if (dt == type2) {
                    return true;
                }
            }
            return false;
        }
    }
}
