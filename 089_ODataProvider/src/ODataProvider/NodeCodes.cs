/*
 * Shared integer codes: node kinds 100 to 102 with 103 as the exclusive limit, and value kinds 0
 * to 6, so the two ranges never overlap.
 */
using System.Transactions;

namespace ODataProvider
{
    internal class NodeCodes {
    public NodeCodes() {}
    public static int CodeEmpty = 100;
    public static int CodeObject = 101;
    public static int CodeArray = 102;
    public static int CodeLimit = 103;
    public static int CodeDefault = 0;
    public static int CodeString = 1;
    public static int CodeNumber = 2;
    public static int CodeLower = 3;
    public static int CodeNull = 4;
    public static int CodeRaw = 5;
    public static int CodeBool = 6;
    }
}
