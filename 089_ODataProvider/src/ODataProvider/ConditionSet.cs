/*
 * A hash set of row nodes, passed to CriteriaNode as resolvedNodes.
 */
#region Imports

using System.Collections.Generic;

#endregion

namespace ODataProvider
{
	internal class ConditionSet : HashSet<IRowNode>
	{
		public ConditionSet()
		{
		}
	}
}
