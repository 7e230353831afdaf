namespace SqlFunctions
{
	/// <summary>
	/// JsonStreamFlatten's fields and constructor, which its file lacks, like the in-build twin 090's JsonStreamFlatten
	/// (same handlers, same calls at the same places): cxy is the path tracker (PathTracker), W records each tracked
	/// path's kind (RecordTypes), C the array index limit (MaxDepth: 0 none, negative no limit), O flattens objects
	/// (FlattenObjects), and Context, DefaultStartState and Options are the flattener's own structure stack
	/// (StructureTracker), text buffer (TextBuffer) and kind map (TypeMap); they hide the base's fields of the same names.
	/// </summary>
	internal partial class JsonStreamFlatten
	{
		// 090's JsonStreamFlatten.MaxDepth
		protected internal int C;

		// 090's JsonStreamFlatten.RecordTypes
		protected internal bool W;

		// 090's JsonStreamFlatten.PathTracker
		protected internal XPathBuilder cxy;

		// 090's JsonStreamFlatten.FlattenObjects
		protected internal bool O = true;

		// 090's JsonStreamFlatten.StructureTracker (a NodeStack: 087's ElementStack)
		protected internal new ElementStack Context = new ElementStack();

		// 090's JsonStreamFlatten.TextBuffer
		protected internal new TextBuilder DefaultStartState = new TextBuilder();

		// 090's JsonStreamFlatten.TypeMap
		protected internal new TypedHashtable<string, string> Options = new TypedHashtable<string, string>();

		// 090's JsonStreamFlatten(context): its own path tracker over the base's string pool, column names recorded
		public JsonStreamFlatten(ConnectionProperties context) : base(context)
		{
			cxy = new XPathBuilder(base.Options);
			ElementPath.SetTrackOriginalNames(true);
		}
	}

	internal partial class OutputNodeBuilder
	{
		// 090's OutputFlattener.SetRecordHeaders: keep each column's path (GetOriginalNames)
		public void SetTrackOriginalNames(bool value)
		{
			this.trackOriginalNames = value;
		}
	}

	/// <summary>JsonStreamFlatten's names of the value builder (090's OutputFlattener at the same places).</summary>
	internal static class OutputNodeBuilderFlattenNames
	{
		// 090's ValueBuilder.CurrentPath
		public static string P(this OutputNodeBuilder builder) { return builder.CurrentName(); }

		// 090's ValueBuilder.HasParent
		public static bool T(this OutputNodeBuilder builder) { return builder.HasParentPath(); }

		// 090's ValueBuilder.AddValue
		public static void MJ(this OutputNodeBuilder builder, string path, string value) { builder.AddValue(path, value); }

		// 090's ValueBuilder.GetHeaderNames
		public static TypedHashtable<string, string> f(this OutputNodeBuilder builder) { return builder.GetOriginalNames(); }
	}

	/// <summary>
	/// JsonStreamFlatten's names of its structure stack: 087's ElementStack is 090's NodeStack (the same members in the same
	/// order, StructuredValue its NodeFrame).
	/// </summary>
	internal static class ElementStackFlattenNames
	{
		// 090's NodeStack.IsRoot
		public static bool e(this ElementStack stack) { return stack.IsEmpty(); }

		// 090's NodeStack.Depth
		public static int j(this ElementStack stack) { return stack.Count(); }

		// 090's NodeStack.Push
		public static void j(this ElementStack stack, string name) { stack.Push(name); }

		// 090's NodeStack.Pop
		public static void k(this ElementStack stack) { stack.Pop(); }

		// 090's NodeStack.IsTopClosed
		public static bool L(this ElementStack stack) { return stack.IsTopClosed(); }

		// 090's NodeStack.TopName
		public static string w(this ElementStack stack) { return stack.TopValue(); }

		// 090's NodeStack.TopText
		public static string m(this ElementStack stack) { return stack.RenderTop(); }

		// 090's NodeStack.AppendKeyToAll
		public static void n(this ElementStack stack, string name) { stack.AppendTextToAll(name); }

		// 090's NodeStack.CloseAll
		public static void v(this ElementStack stack) { stack.FinishAll(); }

		// 090's NodeStack.SetValueAll
		public static void T(this ElementStack stack, string name) { stack.OpenAll(name); }

		// 090's NodeStack.AscendAll
		public static void f(this ElementStack stack) { stack.CloseAll(); }

		// 090's NodeStack.AddPairToAll
		public static void n(this ElementStack stack, string name, string value) { stack.AddAttributeToAll(name, value); }
	}

	internal static class TypeMapFlattenNames
	{
		// 090's TypeMap.S: a tracked path's kind
		public static void i(this TypedHashtable<string, string> map, string path, string kind) { map.Put(path, kind); }
	}
}
