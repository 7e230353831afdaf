/*
 * Looks up column wrappers by a lower-cased key built from a node's GetAlias2 and GetName2.
 * ConditionVisitor fills the cache in Evaluate and queries it while attaching filters.
 */
#region Imports

using System;

#endregion

namespace ODataProvider
{
	internal class WrapperCache : KeyValueMap<string, ColumnWrapper>
	{
		#region getKey()

		static string GetKey(IRowNode prValueOwner)
		{
			// Alias "T1" and name "Id" give "t1->id"; a null alias gives "->id".
			return (prValueOwner.GetAlias2() + "->" + prValueOwner.GetName2()).ToLower();
		}

		#endregion

		#region public

		public ColumnWrapper Find(IRowNode prValueOwner)
		{
			if (prValueOwner == null)
			{
				return null;
			}

			string key = GetKey(prValueOwner);

			return base.N(key);
		}

		public void Add(ColumnWrapper preparedPr)
		{
			if (preparedPr == null)
			{
				return;
			}

			string key = GetKey(preparedPr);

			this.N(key, preparedPr);
		}

		#endregion
	}
}
