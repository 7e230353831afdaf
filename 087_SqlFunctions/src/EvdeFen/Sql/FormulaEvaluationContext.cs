/*
 * Abstract services a formula needs during evaluation: subclasses supply the connection,
 * converters, comparer, column metadata and function lookup, while a lazily created per-row state
 * table is kept here.
 */
using SqlFunctions;

namespace EvdeFen.Sql {
		
	public abstract class FormulaEvaluationContext
	{
		#region Class Variables

		protected TypedHashtable<string, object> _rowStates = null;
		protected TypedHashtable<string, object> _preEvaluateValues = null;
		protected bool _acceptSourceDateTimeString = false;

		#endregion

		#region Protected Constructors

		protected FormulaEvaluationContext()
		{ }

		#endregion

		#region Public Methods

		public abstract IDataConnection GetConnection();
		
		
		public abstract IValueConverter GetConverter();
		
		public abstract IValueConverter GetClientConverter();				
		
		public abstract IValueComparer GetComparer();
		
		public abstract ColumnInfo GetMetadata(SqlColumn column);				
		
		public abstract IFunction GetFunction(SqlFormulaColumn formulaColumn);

		public abstract bool GetAcceptSourceDateTimeString();

		public virtual object GetRowState(string key)
		{
			// A null table means no state was ever set, so reads return null without allocating
			// the table.
			if (_rowStates == null)
				return null;
			return _rowStates.Get(key);
		}
		
		public virtual void SetRowState(string key, object state)
		{
			if (_rowStates == null)
				_rowStates = new TypedHashtable<string, object>();
			
			// Passing null for an existing key removes the entry instead of storing null; a null
			// for an absent key falls through to Put.
			if (state == null && _rowStates.ContainsKey((object)key))
			{
				_rowStates.Take(key);
				return;
			}
			
			_rowStates.Put(key, state);
		}
		
		public abstract TypedHashtable<string, object> GetPreEvaluateValues();

		public virtual void ClearRowState()
		{
			if (_rowStates != null)
				_rowStates.Clear();
		}
				
		#endregion
	}
}
