/*
 * Default formula base: each IFormula member returns null or false until a subclass overrides it.
 * It also lazily caches, per instance, whether the database allows a negative precision or scale.
 */
namespace EvdeFen.Sql
{
	public abstract class FormulaBase : IFormula
	{
		private bool? _supportsNegativePrecisionScale;

		protected FormulaBase()
		{
		}

		public virtual object Evaluate(FormulaEvaluationContext ctx, IResultSet rs)
		{
			return null;
		}

		public virtual ResultDataType GetResultDataType(FormulaEvaluationContext ctx)
		{
			return null;
		}

		public virtual IFunction GetFunction(FormulaEvaluationContext ctx)
		{
			return null;
		}

		public virtual bool ResultIsConstant()
		{
			return false;
		}

		/// <summary>
		/// Reads the option only on the first call. Later calls reuse the cached answer, even if a
		/// different connection is passed.
		/// </summary>
		protected bool IsSupportsNegativePrecisionScale(IDataConnection connection)
		{
			if (!_supportsNegativePrecisionScale.HasValue)
			{
				_supportsNegativePrecisionScale = GetDbOptionAsBoolean(connection, DbOptions.SupportsNegativePrecisionScale, nullValue: false);
			}
			return _supportsNegativePrecisionScale.Value;
		}

		/// <summary>
		/// Any option value that is not a bool, including null, yields nullValue.
		/// </summary>
		protected bool GetDbOptionAsBoolean(IDataConnection connection, DbOptions configName, bool nullValue)
		{
			object dbOption = connection.GetDbOption(configName);
			if (dbOption is bool)
			{
				return (bool)dbOption;
			}
			return nullValue;
		}
	}
}
