/*
 * Plain composite term built from only a name and a parent.
 */
namespace ODataProvider {
	internal sealed class SimpleTerm : CompositeTerm{
		public SimpleTerm(string c,IRowNode o) :base(c,o) {}
	}
}
