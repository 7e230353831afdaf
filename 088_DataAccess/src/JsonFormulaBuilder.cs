/*
 * Builds the formulas that ResultSetBuilder evaluates after the query. Constant columns get no
 * formula. A function named in JsonFunctionNames has its parameters built recursively.
 * JSON_EXTRACT, JSON_COUNT, JSON_SUM, JSON_MIN and JSON_MAX become JsonFormula, and the other
 * listed names become FormulaBase2 under the list's spelling. Any other function gets
 * DummyFormula, whose function is a ServerFunction named Dummy.
 */
using System;

using EvdeFen.Sql;
using EvdeFen.Sql.Exceptions;

namespace DataAccess {
	internal sealed class JsonFormulaBuilder : FilterSpec {
		protected internal override EvdeFen.Sql.IFormula CreateFormula(EvdeFen.Sql.SqlConstantColumn sqlConstantColumn) {
			return null;
		}

		protected internal override EvdeFen.Sql.IFormula CreateFormula(EvdeFen.Sql.SqlFormulaColumn sqlFormulaColumn) {
			String columnName = sqlFormulaColumn.GetColumnName();
			EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlExpression> parameters = sqlFormulaColumn.GetParameters();
			for (int i = 0; i < CacheQueryStatement.JsonFunctionNames.Length; i++) {
				if (StringUtil.Iq(CacheQueryStatement.JsonFunctionNames[i], columnName)) {
					ItemList2<EvdeFen.Sql.IFormula> formulas = new ItemList2<EvdeFen.Sql.IFormula>(parameters.Size());
					for (int i2 = 0; i2 < parameters.Size(); i2++) {
						formulas.Add(Build(parameters.Get(i2)));
					}
					if (StringUtil.Iq("JSON_EXTRACT", columnName) || StringUtil.Iq("JSON_COUNT", columnName) || StringUtil.Iq("JSON_SUM", columnName) || StringUtil.Iq("JSON_MIN", columnName) || StringUtil.Iq("JSON_MAX", columnName)) {
						return new JsonFormula(sqlFormulaColumn, columnName, formulas);
					}
					return new FormulaBase2(sqlFormulaColumn, CacheQueryStatement.JsonFunctionNames[i], formulas);
				}
			}
			return new JsonFormulaBuilder.DummyFormula();
		}

		internal sealed class DummyFormula : FormulaBase2 {
			public DummyFormula()
				: base(null, null, null) {
			}

			public override EvdeFen.Sql.IFunction GetFunction(EvdeFen.Sql.FormulaEvaluationContext formulaEvaluationContext) {
				return new ServerFunction("Dummy", 0, 0, 0);
			}
		}
	}
}
