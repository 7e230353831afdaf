global using ICursorBinder = DataAccess.IBindableJoinSession;

namespace DataAccess
{
	// ICursorBinder is IBindableJoinSession (a global using alias): the join session that a cursor is bound to (BindCursor),
	// which UnionResultReader is (it lists IJoinSession and IStreamSource beside it, as IBindableJoinSession inherits them).

	internal abstract partial class QueryOptionsBase
	{
		// UnionResultReader's deferred bottom leg: 087's IsLazyExecution at UnionSelectReader's place (087's knot names 088's
		// IsPending as that getter), 089's IsLazy; here the lazy flag.
		public bool IsPending() { return IsLazy(); }
	}
}
