using DataAccess;

namespace EvdeFen.Sql {
	/// <summary>
	/// Abstract class that specifies the contract for user's formula evaluation context. The context is used by formula evaluator for
	/// keeping track of the state and binding with outside environment. 
	/// </summary>
	public abstract class FormulaEvaluationContext {

		protected bool _acceptSourceDateTimeString;

		/// <summary>
		/// Null until the first SetRowState call; the readers here treat null as an empty state.
		/// </summary>
		protected KeyValueMap<string, object> _rowStates;

		protected KeyValueMap<string, object> _preEvaluateValues;

		internal static int[] TypeCodes;


		/// <summary>
		/// Returns a connection with the underlying data store.
		/// </summary>
		/// <returns>The connection with the underlying data store.</returns>
		public abstract IDataConnection GetConnection();

		/// <summary>
		/// Returns a value converter that converts string to SqlDataType based on the data storage's default timezone and localization setting. 
		/// </summary>
		/// <returns>The converter.</returns>
		public abstract IValueConverter GetConverter();

		/// <summary>
		/// Returns a value converter that converts string to SqlDataType based on the client's native timezone and localization setting.
		/// </summary>
		/// <returns>The converter.</returns>
		public abstract IValueConverter GetClientConverter();

		/// <summary>
		/// Returns a value comparer implementation that is consistent with the data storage's current local setting.
		/// </summary>
		/// <returns></returns>
		public abstract IValueComparer GetComparer();

		/// <summary>
		/// Returns the metadata of the given SqlColumn, if the SqlColumn represents a source table column.
		/// </summary>
		/// <param name="column">The sql column.</param>
		/// <returns>The metadata of the sql column.</returns>
		public abstract ColumnInfo GetMetadata(SqlColumn column);

		/// <summary>
		/// Returns instance of the function evaluator.
		/// </summary>
		/// <param name="formulaColumn">The formula column.</param>
		/// <returns>Instance of the function evaluator.</returns>
		public abstract IFunction GetFunction(SqlFormulaColumn formulaColumn);

		/// <summary>
		/// Indicates wether the TextValue in the DoubleValue Field should be accepted
		/// </summary>
		/// <returns></returns>
		public abstract bool GetAcceptSourceDateTimeString();


		/// <summary>
		/// Returns the values that have been pre-evaluated. These values are loaded to speed up the evaluation. Once two Column contains the same evaluation expression
		/// the evaluator will try to load the pre-evaluate column values instead of evaluate the expression each time.
		/// </summary>
		/// <returns>The set of pre-evaluated values.</returns>
		public abstract KeyValueMap<string, object> GetPreEvaluateValues();

		/// <summary>
		/// Retrieves the current state of the running query.
		/// </summary>
		/// <param name="key">State key.</param>
		/// <returns>Current state of the running Query.</returns>
		public virtual object GetRowState(string key) {
			// No state has been stored yet, so every key reads as null without creating the map.
			if (_rowStates == null) {
				return null;
			}
			return _rowStates.Get(key);
		}

		/// <summary>
		/// Sets the state value of the running query.
		/// </summary>
		/// <param name="key">State key.</param>
		/// <param name="state">Current state of the running Query.</param>
		public virtual void SetRowState(string key, object state) {
			// The map is created on the first write, so a context that never stores state never
			// allocates it.
			if (_rowStates == null) {
				_rowStates = new KeyValueMap<string, object>();
			}
			// A null state for a key already present removes that entry instead of storing null. A
			// null for a key not present falls through to Put.
			if (state == null && _rowStates.ContainsKey(key)) {
				_rowStates.Extract(key);
			} else { 
				_rowStates.Put(key, state);
			}
		}

		/// <summary>
		/// Clear the state cache of the running query.
		/// </summary>
		public virtual void ClearRowState() {
			// Clear keeps the map instance for the next rows. If it was never created, there is
			// nothing to clear.
			if (_rowStates != null) {
				_rowStates.Clear();
			}
		}
	}
}
