/*
 * Abstract source of the connection, comparer and both value converters used by function
 * evaluation; subclasses supply each one.
 */
namespace EvdeFen.Sql {
		
	public abstract partial class FunctionEvaluationContext
	{
		protected FunctionEvaluationContext()
		{ }

		public abstract IDataConnection GetConnection();
		
		public abstract IValueComparer GetComparer();
		
		public abstract IValueConverter GetConverter();				
		
		public abstract IValueConverter GetClientConverter();														
	}
}
