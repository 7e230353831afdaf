namespace EvdeFen.Sql
{
	public partial class SqlFormulaColumn
	{
		/// <summary>The schema written before the function's name (schema.name), else null (moved from connect/SqlFormulaColumn.connect7.knot.cs:
		/// 088's ColumnOrderingModifier reads it in the build).</summary>
		public string GetSchema()
		{
			int dot = GetName() == null ? -1 : GetName().LastIndexOf('.');
			return dot > 0 ? GetName().Substring(0, dot) : null;
		}
	}
}
