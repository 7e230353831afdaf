/*
 * Sealed value list holding only a name and a parent, adding nothing to ValueList.
 */
namespace DataAccess {
	internal sealed class TableList : ValueList {
		public TableList(string name, BoundaryEvaluator parent)
			: base(name, parent) {
		}
	}
}
