using EvdeFen.Sql;
using MelmeTro;

namespace OAuthClient
{
	/// <summary>
	/// Dialect that builds the primary key table constraint.
	/// </summary>
	internal sealed class RebuildDialect : Dialect
	{
		private RebuildOptions rebuildOptions;
		private SqlTable table;
		
		/// <summary>
		/// Initializes a new instance of the Dialect class.
		/// </summary>
		public RebuildDialect(RebuildOptions ro)
		{
			if (ro == null)
			{
				rebuildOptions = RebuildOptions.SQLite.Clone();
				return;
			}
			
			rebuildOptions = ro.Clone();
		}
		
		/// <summary>
		/// Sets the table whose name is used for the constraint.
		/// </summary>
		public void SetTable(EvdeFen.Sql.SqlTable t)
		{
			table = t;
		}
		
		/// <inheritdoc/>
		public override string BuildTableConstraint(SqlCollection<SqlColumnDefinition> cs)
		{
			TextBuilder2 keys = new TextBuilder2();
			foreach (SqlColumnDefinition cdm in cs)
			{
				if (cdm.IsKey)
				{
					if (keys.t() > 0)
					{
						keys.nwd(", ");
					}
					keys.nwd(rebuildOptions.QuoteIdentifier(cdm.ColumnName));
				}
			}
			
			if (keys.t() > 0)
			{
				TextBuilder2 sb = new TextBuilder2();
				sb.nwd("CONSTRAINT pk_");
				
				string tns = (table != null ? table.GetFullName() : "") + "_" + keys.ToString();
                sb.nwd(StringUtil2.cm(tns).Substring(0, 8));

                sb.nwd("_")
				.nwd(StringUtil2.q().Substring(0, 8))
				.nwd(" PRIMARY KEY(")
				.nwd(keys.ToString())
				.nwd(")");
				return sb.ToString();
			}
			
			return null;
		}
	}
}
