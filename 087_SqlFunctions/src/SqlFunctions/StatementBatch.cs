/*
 * Statement group with no extra state; Clone copies each child statement and then the base
 * statement state.
 */
using EvdeFen.Sql;

namespace SqlFunctions
{
	internal class StatementBatch : StatementGroup
	{
		public StatementBatch()
		{
		}

		public override object Clone()
		{
			StatementBatch batch = new StatementBatch();
			using (ItemEnumerator2<SqlQueryStatement> enumerator = this.GetStatements().GetItemEnumerator())
			{
				while (enumerator.MoveNext())
				{
					SqlQueryStatement current = enumerator.Current;
					batch.AddStatement((SqlQueryStatement)current.Clone());
				}
			}
			batch.Copy(this);
			return batch;
		}
	}
}
