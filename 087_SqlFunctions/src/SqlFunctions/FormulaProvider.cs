/*
 * Maps formula column names to formula objects. The column name is tested against ten fixed names
 * in order, and the first one that StringUtil2.ch accepts decides which formula is built.
 */
namespace SqlFunctions
{
	internal sealed class FormulaProvider : FormulaBuilder2
	{
		protected internal override EvdeFen.Sql.IFormula BuildFormulaColumn(EvdeFen.Sql.SqlFormulaColumn column)
		{
			string columnName = column.GetColumnName();
			if (StringUtil2.ch(columnName, "MODEFORMULA"))
			{
				return new ModeFormula();
			}
			if (StringUtil2.ch(columnName, "TABLETYPEFORMULA"))
			{
				return new TableTypeFormula();
			}
			if (StringUtil2.ch(columnName, "METADATACOLUMNNUMERICPRECISION"))
			{
				return new ColumnNumericPrecisionFormula();
			}
			if (StringUtil2.ch(columnName, "METADATACOLUMNNUMERICSCALE"))
			{
				return new ColumnNumericScaleFormula();
			}
			if (StringUtil2.ch(columnName, "METADATACOLUMNDATETIMEPRECISION"))
			{
				return new ColumnDateTimePrecisionFormula();
			}
			if (StringUtil2.ch(columnName, "METADATAPROCEDUREPARAMETERNUMERICPRECISION"))
			{
				return new ProcedureParameterNumericPrecisionFormula();
			}
			if (StringUtil2.ch(columnName, "METADATAPROCEDUREPARAMETERNUMERICSCALE"))
			{
				return new ProcedureParameterNumericScaleFormula();
			}
			if (StringUtil2.ch(columnName, "METADATAPROCEDUREPARAMETERDATETIMEPRECISION"))
			{
				return new ProcedureParameterDateTimePrecisionFormula();
			}
			if (StringUtil2.ch(columnName, "METADATACHARACTERMAXIMUMLENGTH"))
			{
				return new CharacterMaximumLengthFormula();
			}
			if (StringUtil2.ch(columnName, "METADATACHARACTERSETNAME"))
			{
				return new CharacterSetNameFormula();
			}
			// A name that matches none of the ten is handed to FormulaBuilder2's own handling.
			return base.BuildFormulaColumn(column);
		}
	}
}
