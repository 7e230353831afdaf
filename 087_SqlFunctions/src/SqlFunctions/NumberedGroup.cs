/*
 * Statement group that also carries a group limit, given at construction and kept by Clone.
 */
using EvdeFen.Sql;

namespace SqlFunctions
{
	internal class NumberedGroup : StatementGroup
	{
		private int groupLimit;

		public NumberedGroup(int groupLimit)
		{
			this.groupLimit = groupLimit;
		}

		public override object Clone()
		{
			// Clone copies each child statement first, then Copy brings over the base statement
			// state.
			NumberedGroup group = new NumberedGroup(this.groupLimit);
			using (ItemEnumerator2<SqlQueryStatement> enumerator = this.GetStatements().GetItemEnumerator())
			{
				while (enumerator.MoveNext())
				{
					SqlQueryStatement current = enumerator.Current;
					group.AddStatement((SqlQueryStatement)current.Clone());
				}
			}
			group.Copy(this);
			return group;
		}

		public int GetGroupLimit()
		{
			return this.groupLimit;
		}
	}
}
