/*
 * Declares Clone, which returns its result typed as plain object.
 */
namespace EvdeFen.Sql
{
	public interface ISqlCloneable {
		object Clone();
   	}
}
