/*
 * Base for the normalizers. Each stores its option and metadata, decides in CanApply whether a
 * statement qualifies, and rewrites it in Apply. Run calls Apply only after CanApply returns true,
 * and the static checks supply the common qualification tests.
 */
using EvdeFen.Sql;

namespace SqlFunctions
{
	internal abstract class NormalizerBase
	{
		protected internal readonly NormalizationOptions options;

		protected internal readonly IDataMetadata metadata;

		protected internal abstract void Apply(SqlStatement statement);

		protected internal abstract bool CanApply(SqlStatement statement);

		protected internal NormalizerBase(NormalizationOptions normalizationOptions, IDataMetadata dataMetadata)
		{
			options = normalizationOptions;
			metadata = dataMetadata;
		}

		public void Run(SqlStatement statement)
		{
			if (CanApply(statement))
			{
				Apply(statement);
			}
		}

		/// <summary>
		/// A query qualifies only if it has at least one column and a FROM table, so a zero-column
		/// SELECT fails.
		/// </summary>
		protected internal static bool IsValidQuery(SqlStatement statement)
		{
			if (!(statement is SqlQueryStatement))
			{
				return false;
			}
			bool result = true;
			if (statement.GetColumns().Size() == 0)
			{
				result = false;
			}
			if (statement.GetTable() == null)
			{
				result = false;
			}
			return result;
		}

		/// <summary>
		/// Accepts insert, update or delete statements that have a table. A delete needs no
		/// columns, while the others need at least one.
		/// </summary>
		protected internal static bool IsValidModification(SqlStatement statement)
		{
			if ((statement is SqlXsertStatement || statement is SqlUpdateStatement || statement is SqlDeleteStatement) && (statement.GetColumns().Size() != 0 || statement is SqlDeleteStatement))
			{
				return statement.GetTable() != null;
			}
			return false;
		}

		public NormalizationOptions GetOptions()
		{
			return options;
		}
	}
}
