// UnionResultReader's cursor binding (the recursive CTE's queue bound to the union): the join session that takes a cursor,
// IBindableJoinSession (DataAccess.StructsAndInterfaces.cs), the one interface that declares BindCursor(IResultCursor).
global using ICursorBinder = DataAccess.IBindableJoinSession;

namespace DataAccess
{
	internal abstract partial class QueryOptionsBase
	{
		// UnionResultReader's deferred bottom leg: 087's UnionSelectReader asks IsLazyExecution there, 089's twin IsLazy: the lazy flag.
		public bool IsPending() => IsLazy();
	}
}
