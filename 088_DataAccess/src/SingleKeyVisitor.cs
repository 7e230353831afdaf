/*
 * Normalizes statements like its base but keeps at most one key column per statement: Modify
 * clears the flag before delegating, and Visit keeps the first key column it sees and sets IsKey
 * to false on every later one before passing it on.
 */
using EvdeFen.Sql;

#pragma warning disable 0168

namespace DataAccess
{
	internal sealed class SingleKeyVisitor : NameAndTypeNormalizer
	{
		private bool keyFound = false;

		public SingleKeyVisitor(RealDbDataAccess paramDataAccess, bool paramBoolean1, bool paramBoolean2) : base(paramDataAccess, paramBoolean1, paramBoolean2) {}

		protected override bool Modify(SqlStatement paramSqlStatement)
		{
			this.keyFound = false;
			return base.Modify(paramSqlStatement);
		}

		protected override SqlColumnDefinition Visit(SqlColumnDefinition paramSqlColumnDefinition)
		{
			if (paramSqlColumnDefinition.IsKey)
			{
				if (this.keyFound)
				{
					paramSqlColumnDefinition.IsKey = false;
				}
				else
				{
					this.keyFound = true;
				}
			}
			return base.Visit(paramSqlColumnDefinition);
		}
	}
}
