namespace DataAccess
{
	internal abstract partial class FunctionBase
	{
		// The flag that IsNullFunction (WhereClauseFilter.cs) overrides with true, false for every other function; no caller reads it
		public virtual bool Qu() { return false; }
	}
}
