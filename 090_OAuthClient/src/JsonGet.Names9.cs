namespace OAuthClient
{
	/// <summary>
	/// JsonGetOperation2's names of what its readers hold: ColumnNamer.P(path, depth) the ancestor of a path whose local
	/// name widens a clashing column name by one more parent step (its caller's comments: a name that already carries
	/// depth delimiters holds the path's last depth steps, so the path cut by depth steps names the next parent: "b:"
	/// of /json/a/b becomes "a:b:", then "x:a:b:"); NodeStack.D whether no structure is open (IsRoot: DocumentFlattener's SetStringValue buffers the
	/// text under !D() where its base JsonStreamFlatten's buffers it under !IsRoot()).
	/// </summary>
	internal static partial class ColumnNamerSteps
	{
		public static bool D(this NodeStack stack) { return stack.IsRoot(); }

		/// <summary>
		/// DocumentFlattener's i: a row starting at a path while a structure is open drops that structure (Pop), its caller
		/// removing in the same step the type record (TypeMap) kept under the row's path when the structure was pushed.
		/// </summary>
		public static void i(this NodeStack stack) { stack.Pop(); }
	}

	/// <summary>
	/// KeyedTableParser's P: with no repeat element (wrapped JSON), at the start of the first row and before the values read
	/// ahead of it are added again, the builder is reset (Reset), so that those top-level values reach every row once: of
	/// OutputFlattener's three calls without arguments, ExitPath gives a row of its own to the values and none to the rows,
	/// nothing at all joins the rows into one, and only Reset gives what the caller's comment says (tried on
	/// {"total":"2","rows":[{"a":"1"},{"a":"2"}]}: rows a=1,total=2 and a=2,total=2).
	/// </summary>
	internal static class OutputFlattenerNames
	{
		public static void P(this OutputFlattener builder) { builder.Reset(); }
	}

	internal static partial class ColumnNamer
	{
		public static string P(string path, int depth)
		{
			string ancestor = path ?? "";
			for (int step = 0; step < depth; step++)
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
