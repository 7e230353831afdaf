/*
 * Holds one interval field as its field type plus an array of value parameters. Clone copies the
 * array and clones every element, so the copy shares no values.
 */
namespace EvdeFen.Sql {
	public sealed class SqlIntervalField : ISqlCloneable {
		private SqlIntervalFieldTypes _fieldType;

		private SqlValue[] _paras;

		public SqlIntervalField(SqlIntervalFieldTypes fieldType, SqlValue[] paras) {
			this._fieldType = fieldType;
			this._paras = paras;
		}

		public SqlIntervalFieldTypes GetFieldType() {
			return this._fieldType;
		}

		public SqlValue[] GetParas() {
			return this._paras;
		}

		public object Clone() {
			SqlValue[] array = new SqlValue[this._paras.Length];
			for (int i = 0; i < array.Length; i++) {
				array[i] = (SqlValue)this._paras[i].Clone();
			}
			return new SqlIntervalField(this._fieldType, array);
		}
	}
}
