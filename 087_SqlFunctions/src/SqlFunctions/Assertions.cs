using System;
using EvdeFen.Sql;
using EvdeFen.Sql.Common;

namespace SqlFunctions
{
    /// <summary>
    /// Provides a convenient way to make assumptions without throwing "if" statement every time
    /// </summary>
    internal class Assertions
    {
        internal static char[] Delimiters;

        public static void Assert(bool condition) { Check(condition, "Assertion"); }

        public static void Check(bool condition, String message) { }
    }
}
