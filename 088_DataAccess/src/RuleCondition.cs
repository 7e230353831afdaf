/*
 * Public fields of one match rule, read by SegmentUsage.MatchesCondition; matchMode 0 means a name
 * match.
 */
namespace DataAccess
{



	internal sealed class RuleCondition : BaseCommand
	{
		public RuleCondition()
		{
		}

		public int elementPosition;
		public int occurrence;
		public int subPosition;
		public int matchMode;
		public string matchName = "";
		public string matchValue = "";
	}
}
