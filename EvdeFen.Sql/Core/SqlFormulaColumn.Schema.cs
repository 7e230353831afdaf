namespace EvdeFen.Sql
{
	public partial class SqlFormulaColumn
	{
		/// <summary>The schema written before the function's name (schema.name), else null
		/// (088's ColumnOrderingModifier reads it).</summary>
		public string GetSchema()
		{
			int dot = GetName() == null ? -1 : GetName().LastIndexOf('.');
			return dot > 0 ? GetName().Substring(0, dot) : null;
		}
	}
}
