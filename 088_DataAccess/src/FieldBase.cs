/*
 * Base for fields; MatchesNode is false unless a subclass overrides it.
 */
namespace DataAccess
{
	internal class FieldBase : BaseCommand
	{
		public virtual bool MatchesNode(string d)
		{
			return false;
		}
	}
}
