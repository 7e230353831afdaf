using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace SqlFunctions
{
	/// <summary>
	/// Formula column
	/// </summary>
	internal sealed class FormulaColumn : SqlFunctions.FormulaColumnBase
	{
		/// <summary>
		/// Formula executor
		/// </summary>
		private EvdeFen.Sql.IFormula _formula;

		/// <summary>
		/// Column name from formula column
		/// </summary>
		private string _columnName;

		/// <summary>
		/// Evaluation context
		/// </summary>
		private EvdeFen.Sql.FormulaEvaluationContext _context;

		/// <summary>
		/// Function evaluation context
		/// </summary>
		private EvdeFen.Sql.FunctionEvaluationContext _functionContext;

		/// <summary>
		/// Maximum length
		/// </summary>
		private int _length = Int32.MaxValue;

		/// <summary>
		/// Data type of values
		/// </summary>
		private int _type = -99;

		/// <summary>
		/// Value function evaluation context
		/// </summary>
		internal sealed class DelegatingFunctionContext : EvdeFen.Sql.FunctionEvaluationContext
		{
			/// <summary>
			/// Every override forwards to this context, so functions evaluated per row see the same
			/// connection, comparer and converters as the formula.
			/// </summary>
			EvdeFen.Sql.FormulaEvaluationContext _context;
			public DelegatingFunctionContext(EvdeFen.Sql.FormulaEvaluationContext context)
			{
				_context = context;
			}
			public override EvdeFen.Sql.IDataConnection GetConnection()
			{
				return _context.GetConnection();
			}
			public override EvdeFen.Sql.IValueComparer GetComparer()
			{
				return _context.GetComparer();
			}
			public override EvdeFen.Sql.IValueConverter GetConverter()
			{
				return _context.GetConverter();
			}
			public override EvdeFen.Sql.IValueConverter GetClientConverter()
			{
				return _context.GetClientConverter();
			}
		}

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="column">Column</param>
		/// <param name="formula">Formula</param>
		/// <param name="cn">Column name</param>
		/// <param name="ci">Node</param>
		/// <param name="context">Context</param>
		public FormulaColumn(EvdeFen.Sql.SqlFormulaColumn column, EvdeFen.Sql.IFormula formula, string cn, SqlFunctions.ICondition ci, EvdeFen.Sql.FormulaEvaluationContext context)
		: base(column, cn, ci)
		{
			// The alias wins as the result column name; the passed name is used only when the
			// alias is blank.
			_columnName = column.GetAlias();
			if(SqlFunctions.StringUtil.IsBlank(_columnName))
			{
				_columnName = cn;
			}
			_context = context;
			_functionContext = new DelegatingFunctionContext(context);
			_formula = formula;
		}

		/// <summary>
		/// Terms are visited first so their own metadata is resolved before the formula asks for
		/// its result type.
		/// </summary>
		protected override EvdeFen.Sql.ColumnInfo ResolveColumnInfo(SqlFunctions.IQueryContext e)
		{
			foreach (SqlFunctions.ChildNode term in this.GetTerms())
			{
				term.Visit(e);
			}
			// The wrapper lets the formula look up the metadata of its argument columns among
			// these terms before asking the outer context.
			MetadataEvaluationContext context = new MetadataEvaluationContext(_context, this.GetTerms());
			EvdeFen.Sql.ResultDataType resultType = _formula.GetResultDataType(context);
			EvdeFen.Sql.ColumnInfo info = new EvdeFen.Sql.MetaInfo(-1, "", "", "", "", GetSourceName(), _columnName, resultType.DataType, 0, resultType.ColumnSize, resultType.Precision, resultType.Scale, false, false, false, true, true, false, false, null, null, null);
			// The type is cached here and tagged onto every row value, so this must run before
			// rows are read; until then it holds -99.
			_type = info.GetDataType();
			return info;
		}
		
		
		/// <summary>
		/// Set maximum length
		/// </summary>
		/// <param name="protectedProps">Maximum length</param>
		public override void SetLength(int protectedProps)
		{
			// Only a top-level formula column takes the length; a nested one keeps Int32.MaxValue.
			if (this.GetParent() == null)
			{
				_length = protectedProps;
			}
		}
		
		
		/// <summary>
		/// Get maximum length
		/// </summary>
		/// <returns>Maximum length</returns>
		public override int GetDepth()
		{
			return _length;
		}

		/// <summary>
		/// Evaluate the formula from the result types of the terms
		/// </summary>
		/// <param name="row">Row</param>
		/// <returns>Value</returns>
		protected override SqlFunctions.IComparableValue ReadRowValue(SqlFunctions.IRow row)
		{
			SqlFunctions.ItemList<object> values = new SqlFunctions.ItemList<object>();
			foreach (SqlFunctions.ChildNode term in this.GetTerms())
			{
				// Unlike EvaluateRow, a null value from a term is not guarded here and would throw
				// on GetValue.
				SqlFunctions.IComparableValue value = ((SqlFunctions.ICondition)term).ResolveResultType(row);
				object raw = value.GetValue();
				// DateTime values are wrapped so the literal kind from the term's format travels
				// with the date into the function.
				if (raw != null && raw is System.DateTime)
				{
					raw = new SqlFunctions.DateValue((System.DateTime)raw);
					SqlFunctions.DataValue.ApplyLiteralKind((SqlFunctions.DateValue)raw, value.GetFormat());
				}
				values.Add(raw);
			}
			return new SqlFunctions.DataValue2(_formula.GetFunction(_context).Evaluate(_functionContext, values.f(typeof(object))), _type, GetContext().IsMirorelTimeEnabled());
		}

		/// <summary>
		/// Evaluate the formula for a row
		/// </summary>
		/// <param name="row">Row</param>
		/// <returns>Value</returns>
		protected override SqlFunctions.IComparableValue EvaluateRow(SqlFunctions.IRow row)
		{
			SqlFunctions.ItemList<object> values = new SqlFunctions.ItemList<object>();
			foreach (SqlFunctions.ChildNode term in this.GetTerms())
			{
				// A null value from a term still adds a null argument, so argument positions
				// always line up with the terms.
				SqlFunctions.IComparableValue value = term.ResolveTypeWith(row);
				if (value != null)
				{
					object raw = value.GetValue();
					if (raw != null && raw is System.DateTime)
					{
						raw = new SqlFunctions.DateValue((System.DateTime)raw);
						SqlFunctions.DataValue.ApplyLiteralKind((SqlFunctions.DateValue)raw, value.GetFormat());
					}
					values.Add(raw);
				}
				else
				{
					values.Add(null);
				}
			}
			return new SqlFunctions.DataValue2(_formula.GetFunction(_context).Evaluate(_functionContext, values.f(typeof(object))), _type, GetContext().IsMirorelTimeEnabled());
		}
		
		/// <summary>
		/// Resolves column metadata for type inference, searching the formula's own terms before
		/// falling back to the inner context.
		/// </summary>
		private sealed class MetadataEvaluationContext : 
			EvdeFen.Sql.FormulaEvaluationContext
		{
			/// <summary>
			/// Inner
			/// </summary>
			private EvdeFen.Sql.FormulaEvaluationContext inner;
			
			/// <summary>
			/// Deferreds
			/// </summary>
			private ItemList<ChildNode> deferred;
			
			/// <summary>
			/// Constructor
			/// </summary>
			/// <param name="context">Inner</param>
			/// <param name="terms">Deferreds</param>
			public MetadataEvaluationContext(EvdeFen.Sql.FormulaEvaluationContext context, ItemList<ChildNode> terms)
			{
				this.inner = context;
				this.deferred = terms;
			}
			
			/// <summary>
			/// Get connection
			/// </summary>
			/// <returns>Connection</returns>
			public override EvdeFen.Sql.IDataConnection GetConnection()
			{
				return this.inner.GetConnection();
			}
			
			/// <summary>
			/// Get converter
			/// </summary>
			/// <returns>Converter</returns>
			public override EvdeFen.Sql.IValueConverter GetConverter()
			{
				return this.inner.GetConverter();
			}
			
			/// <summary>
			/// Get converter
			/// </summary>
			/// <returns>Converter</returns>
			public override EvdeFen.Sql.IValueConverter GetClientConverter()
			{
				return this.inner.GetClientConverter();
			}
			
			/// <summary>
			/// Get comparer
			/// </summary>
			/// <returns>Comparer</returns>
			public override EvdeFen.Sql.IValueComparer GetComparer()
			{
				return this.inner.GetComparer();
			}
			
			/// <summary>
			/// Get column information
			/// </summary>
			/// <param name="column">Column</param>
			/// <returns>Information</returns>
			public override EvdeFen.Sql.ColumnInfo GetMetadata(EvdeFen.Sql.SqlColumn column)
			{
				EvdeFen.Sql.ColumnInfo found = this.FindColumn(this.deferred, column.GetAlias(), ((column.GetTable() == null) ? null : column.GetTable().GetAlias()));
				if (found != null)
				{
					return found;
				}
				return this.inner.GetMetadata(column);
			}
			
			/// <summary>
			/// Get function information
			/// </summary>
			/// <param name="column">Column</param>
			/// <returns>Information</returns>
			public override EvdeFen.Sql.IFunction GetFunction(EvdeFen.Sql.SqlFormulaColumn column)
			{
				return this.inner.GetFunction(column);
			}
			
			/// <summary>
			/// Gets whether DATETIME literals can be ISO-8601-like strings
			/// </summary>
			public override bool GetAcceptSourceDateTimeString()
			{
				// This reads the setting of the inner context.
				return this.inner.GetAcceptSourceDateTimeString();
			}
			
			/// <summary>
			/// Get pre-evaluated values
			/// </summary>
			/// <returns>Values</returns>
			public override SqlFunctions.TypedHashtable<string, object> GetPreEvaluateValues()
			{
				return this.inner.GetPreEvaluateValues();
			}
			
			/// <summary>
			/// Find column from list of columns
			/// </summary>
			/// <param name="terms">List of columns</param>
			/// <param name="cn">Column name</param>
			/// <param name="tn">Table name</param>
			/// <returns>Information</returns>
			private EvdeFen.Sql.ColumnInfo FindColumn(SqlFunctions.ItemList<SqlFunctions.ChildNode> terms, string cn, string tn)
			{
				// Depth-first search: a child that has terms is searched recursively, and only
				// when that finds nothing does the loop move on to the next child.
				foreach (SqlFunctions.ChildNode term in terms)
				{
					foreach (SqlFunctions.ICondition child in ((SqlFunctions.ICondition)(term)).GetChildren())
					{
						SqlFunctions.ItemList<SqlFunctions.ChildNode> list = child.GetTerms();
						if (list != null)
						{
							EvdeFen.Sql.ColumnInfo info = this.FindColumn(list, cn, tn);
							if (info == null)
							{
								continue;
							}
							return info;
						}
						// A match needs a non-constant column node with the same display name; the
						// table alias is compared only when one is given.
						if (child is SqlFunctions.ColumnNode && !child.IsConstant() && SqlFunctions.StringUtil.NamesEqual(child.GetDisplayName(), cn) && (SqlFunctions.StringUtil.IsBlank(tn) || SqlFunctions.StringUtil.NamesEqual(child.GetColumnAlias(), tn)))
						{
							return child.GetColumnInfo(-1, 0);
						}
					}
				}
				return null;
			}
		}
	}
}
