/*
 * Numeric codes shared by JSON nodes. Node kinds are 100 to 102, with NodeLimit 103 as the
 * exclusive bound; value kinds are 0 to 4, with 5 reserved and ValueMax 6.
 */
namespace SqlFunctions {
	partial class NodeKind {
		public NodeKind()
		{
		}

		public static int NodeValue = 100;
		public static int NodeObject = 101;
		public static int NodeArray = 102;
		public static int NodeLimit = 103;
		public static int ValueRaw = 0;
		public static int ValueString = 1;
		public static int ValueNumber = 2;
		public static int ValueBoolean = 3;
		public static int ValueNull = 4;
		public static int ValueReserved = 5;
		public static int ValueMax = 6;
	}
}
