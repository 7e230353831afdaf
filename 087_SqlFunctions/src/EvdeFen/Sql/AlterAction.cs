/*
 * Abstract root for alter actions; it holds no state and defines no behavior.
 */
using EvdeFen.Sql;

namespace EvdeFen.Sql
{
	public abstract class AlterAction
	{
		protected AlterAction()
		{
		}
	}
}
