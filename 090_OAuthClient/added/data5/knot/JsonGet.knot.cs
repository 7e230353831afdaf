namespace OAuthClient
{
	/// <summary>
	/// JsonGetOperation2's names of what its readers hold: ColumnNamer.P(path, depth) the ancestor of a path whose local
	/// name widens a clashing column name by one more parent step (its caller's comments: a name that already carries
	/// depth delimiters takes the step depth + 1 levels above the path's last one, so "id" at /json/a/b/id becomes "b.id",
	/// then "a.b.id"); NodeStack.D whether no structure is open (IsRoot: DocumentFlattener's SetStringValue buffers the
	/// text under !D() where its base JsonStreamFlatten's buffers it under !IsRoot()).
	/// </summary>
	internal static partial class ColumnNamerSteps
	{
		public static bool D(this NodeStack stack) { return stack.IsRoot(); }
	}

	internal static partial class ColumnNamer
	{
		public static string P(string path, int depth)
		{
			string ancestor = path ?? "";
			for (int step = 0; step <= depth; step++)
			{
				int position = ancestor.LastIndexOf('/');
				if (position < 0)
				{
					break;
				}
				ancestor = ancestor.Substring(0, position);
			}
			return ancestor;
		}
	}
}
