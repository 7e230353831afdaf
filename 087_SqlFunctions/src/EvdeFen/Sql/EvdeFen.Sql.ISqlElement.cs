/*
 * Entry point of the visitor pattern: an element accepts an ISqlQueryVisitor.
 */
namespace EvdeFen.Sql
{
	public interface ISqlElement {
		void Accept(ISqlQueryVisitor visitor);
	}
}
