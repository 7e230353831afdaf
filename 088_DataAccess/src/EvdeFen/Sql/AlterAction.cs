/*
 * Abstract root for alter actions; it holds no state of its own.
 */
namespace EvdeFen.Sql
{
	public abstract class AlterAction
	{
		protected AlterAction()
		{
		}
	}
}
