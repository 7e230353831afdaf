// The rest of src/ODataProvider/JsonFlattener.cs: its fields and constructor, which its file lacks, and the
// short names it calls on 089's ElementStack (RecordFlattener's are in RecordFlattener.Names.cs). They match its
// line-for-line readable twin, 090's JsonStreamFlatten (fields, constructor), and the built 089 types of the same role.
namespace ODataProvider
{
	internal partial class JsonFlattener
	{
		// 090's MaxDepth: index suffixes up to this count (0 none, negative no limit), read by HasLimit/IsWithinLimit.
		protected internal int arrayLimit;

		// 090's RecordTypes: whether the tracked paths' types ("object"/"array") are recorded in pathTypes; a bool of
		// the flattener under the name that JsonStream gives its wildcard path list.
		protected internal new bool WildcardPaths;

		// 090's PathTracker (an XPathBuilder over the stream's pool): the flat column path, here a PathBuilder.
		protected internal PathBuilder flatPath;

		// 090's FlattenObjects (true): objects are flattened into columns rather than kept as one JSON value.
		protected internal bool nestedObject = true;

		// 090's StructureTracker (NodeStack over NodeFrame): 089's ElementStack over ElementBuilder holds the same role.
		protected internal ElementStack arrayTracker = new ElementStack();

		// 090's TextBuffer: the text of the current value inside an open structure.
		protected internal SqlStringBuilder valueText = new SqlStringBuilder();

		// 090's TypeMap: the type of each tracked path.
		protected internal KeyValueMap<string, string> pathTypes = new KeyValueMap<string, string>();

		// 090's JsonStreamFlatten(context): the path over the stream's pool, and the value builder records header names
		// (GetFlattenedMap returns them).
		public JsonFlattener(IStreamContext context)
			: base(context)
		{
			this.flatPath = new PathBuilder(this.nestingCounter);
			this.elementStack.SetTrackHeaders(true);
		}
	}

	internal static class ElementStackNames
	{
		// JsonFlattener calls 090's NodeStack members under these names (IsRoot, Push, Depth, Pop, IsTopClosed, TopName,
		// TopText, AppendKeyToAll, SetValueAll, CloseAll, AscendAll, AddPairToAll); ElementStack holds each of them.
		public static bool i(this ElementStack stack) { return stack.IsEmpty(); }

		public static void A(this ElementStack stack, string name) { stack.PushElement(name); }

		public static int t(this ElementStack stack) { return stack.GetCount(); }

		public static void K(this ElementStack stack) { stack.PopElement(); }

		public static bool E(this ElementStack stack) { return stack.IsCurrentEmpty(); }

		public static string C(this ElementStack stack) { return stack.GetCurrentValue(); }

		public static string A(this ElementStack stack) { return stack.GetCurrentText(); }

		public static void v(this ElementStack stack, string key) { stack.BeginNamedAll(key); }

		public static void u(this ElementStack stack, string key) { stack.BeginObjectAll(key); }

		public static void X(this ElementStack stack) { stack.EndElementAll(); }

		public static void H(this ElementStack stack) { stack.EndObjectAll(); }

		public static void i(this ElementStack stack, string key, string value) { stack.AddLeafAll(key, value); }
	}
}
