/*
 * Expression node for an SQL interval: a sign flag, the interval value expression, a start field
 * and an optional end field. It is never evaluated locally, so Evaluate yields the SQL null value.
 * Callers read the parts through the getters instead.
 */
namespace EvdeFen.Sql {
	public sealed class SqlIntervalExpression : SqlExpression {
		private readonly bool _sign;

		private readonly SqlIntervalField _startField;

		private readonly SqlIntervalField _endField;

		private readonly SqlExpression _iv_str;

		public SqlIntervalExpression(bool sign, SqlExpression iv_value, SqlIntervalField start, SqlIntervalField end) {
			this._sign = sign;
			this._iv_str = iv_value;
			this._startField = start;
			this._endField = end;
		}

		public override bool IsEvaluatable() {
			return false;
		}

		public override SqlValue Evaluate() {
			return SqlValue.GetNullValueInstance();
		}

		public override object Clone() {
			// Deep-copies the value and the start field. The end field may be null, and then it
			// stays null in the copy.
			return new SqlIntervalExpression(this._sign, (SqlExpression)this._iv_str.Clone(), (SqlIntervalField)this._startField.Clone(), (this._endField == null) ? null : ((SqlIntervalField)this._endField.Clone()));
		}

		protected override void Copy(SqlExpression obj) {
		}

		public bool GetSign() {
			return this._sign;
		}

		public SqlIntervalField GetEndField() {
			return this._endField;
		}

		public SqlIntervalField GetStartField() {
			return this._startField;
		}

		public SqlExpression GetIvValue() {
			return this._iv_str;
		}
	}
}
