/*
 * Rewrites column definitions so that only the first key column in a statement stays a key: with
 * keys A and B, B loses its key flag.
 */
using EvdeFen.Sql;

namespace SqlFunctions
{

	internal sealed class SingleKeyModifier : CatalogSchemaModifier
	{

		private bool keyFound;

		public SingleKeyModifier(RealDbDataAccessBase dataAccess, bool useCatalog, bool useSchema) : base(dataAccess, useCatalog, useSchema)
		{
		}

		protected override bool Modify(SqlStatement statement)
		{
			// Reset for each statement so that a key seen in an earlier statement does not carry
			// over.
			this.keyFound = false;
			return base.Modify(statement);
		}

		protected override SqlColumnDefinition Visit(SqlColumnDefinition definition)
		{
			if (definition.IsKey)
			{
				if (this.keyFound)
				{
					definition.IsKey = false;
				}
				else
				{
					this.keyFound = true;
				}
			}
			return base.Visit(definition);
		}
	}
}
