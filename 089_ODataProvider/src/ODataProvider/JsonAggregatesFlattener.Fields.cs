// The rest of src/ODataProvider/JsonAggregatesFlattener.cs: its fields and constructor, which its file
// lacks, and the short names it calls on ElementStack2. Its readable twin is 090's XmlStreamAggregate (the
// same members in the same places; 090's NodeBuffer/GroupTracker are 089's ElementStack2/ElementFrame).
namespace ODataProvider
{
	internal partial class JsonAggregatesFlattener
	{
		// 090's aggregate (SetAggregate), hasAggregateFilters, aggregateFilters (SetAggregateMap).
		private bool aggregate;

		private bool hasAggregates;

		private ArgumentList aggregateMap;

		// 090's HasIndexedPaths2, HasZeroIndex, HasTrailingIndex2: what SetAggregateMap found in the mapped paths.
		protected internal bool hasIndexedAggregates;

		protected internal bool hasInnerAggregateIndexes;

		protected internal bool aggregateTrailingIndex;

		// 090's wrapperElement and useFilterNames (read in FlushAggregates; set by no caller).
		private string wrapperElement;

		private bool preferAggregateMap;

		// 090's pendingPredicates and trackPredicates: the mapped paths not yet seen.
		private ArgumentList pendingKeys;

		private bool hasPendingKeys;

		// 090's currentGroup (GroupTracker) and useRepeatGroups (true), passed to each new frame.
		private ElementFrame currentFrame;

		private bool frameOptions = true;

		// 090's nodes (NodeBuffer): ElementStack2, the stack of XML fragments of 089.
		private ElementStack2 aggregateBuilder = new ElementStack2();

		// 090's groups, groupParents, attributeNames, attributeValues.
		private KeyValueMap<string, ItemList<string>> aggregateValues = new KeyValueMap<string, ItemList<string>>();

		private KeyValueMap<string, string> aggregateRoots = new KeyValueMap<string, string>();

		private ItemList<string> savedAttributeNames = new ItemList<string>();

		private ItemList<string> savedAttributeValues = new ItemList<string>();

		// 090's XmlStreamAggregate(context).
		public JsonAggregatesFlattener(IStreamContext context)
			: base(context)
		{
		}
	}

	internal static class ElementStack2Names
	{
		// JsonAggregatesFlattener calls 090's NodeBuffer members under these names; ElementStack2 holds each of them.
		// NodeBuffer.l(): IsEmpty.
		public static bool i(this ElementStack2 stack) { return stack.IsEmpty(); }

		// r(path): Contains.
		public static bool S(this ElementStack2 stack, string name) { return stack.Contains(name); }

		// M(path): Push.
		public static void R(this ElementStack2 stack, string name) { stack.Push(name); }

		// E(name, level): AddElementAt.
		public static void R(this ElementStack2 stack, string name, int level) { stack.AddElementAt(name, level); }

		// S(name): AddElementAll.
		public static void m(this ElementStack2 stack, string name) { stack.AddElementAll(name); }

		// j(name, value): AddAttributeAll.
		public static void S(this ElementStack2 stack, string name, string value) { stack.AddAttributeAll(name, value); }

		// x(name, value, level): AddAttributeAt.
		public static void W(this ElementStack2 stack, string name, string value, int level) { stack.AddAttributeAt(name, value, level); }

		// a(text): SetTextAll.
		public static void g(this ElementStack2 stack, string text) { stack.SetTextAll(text); }

		// c(): AscendAll.
		public static void X(this ElementStack2 stack) { stack.AscendAll(); }

		// r(): whether the top fragment is closed (IsCurrentEmpty).
		public static bool E(this ElementStack2 stack) { return stack.IsCurrentEmpty(); }

		// V(): the top fragment's name (GetCurrentName); N(): its text (GetCurrentValue).
		public static string C(this ElementStack2 stack) { return stack.GetCurrentName(); }

		public static string A(this ElementStack2 stack) { return stack.GetCurrentValue(); }

		// H(): Pop.
		public static void K(this ElementStack2 stack) { stack.Pop(); }

		// M(): GetDepth.
		public static int t(this ElementStack2 stack) { return stack.GetDepth(); }
	}
}
