// The rest of src/ODataProvider/XmlStreamFlattener.cs: its fields and constructor, which its file lacks,
// and PathTree's public constructor. Its readable twin is 090's XmlStreamFlatten (the same members in the
// same places, over 090's XmlElementNode as PathTree).
namespace ODataProvider
{
	internal partial class XmlStreamFlattener
	{
		// 090's maxIndexDepth: index suffixes only at nesting depth 0.
		private int maxDepth = 1;

		// 090's ExpandChildren, MaxItems (0 none, negative every repeat), RecordPaths, FlushedCount, FlushThreshold.
		protected internal bool expandNested = true;

		protected internal int arrayLimit = 0;

		protected internal bool trackNamePaths = false;

		protected internal int emittedCount = 0;

		protected internal int flushThreshold = 100;

		// 090's CurrentNode (new XmlElementNode(true)).
		protected internal PathTree pathTree = new PathTree(true);

		// 090's joinLines: repeated values joined one per line.
		private bool separateLines = true;

		// 090's flatList (GetFlatList) and flatIndex (GetFlatIndex): GetFlatMap and GetFlatItems here.
		private KeyValueMap<string, string> flatMap = new KeyValueMap<string, string>();

		private KeyValueMap<string, string> namePaths = new KeyValueMap<string, string>();

		// 090's XmlStreamFlatten(context): the value builder records header names (GetFlatPairs returns them).
		public XmlStreamFlattener(IStreamContext context)
			: base(context)
		{
			this.Store.SetTrackHeaders(true);
		}
	}

	internal partial class PathTree
	{
		// 090's XmlElementNode(escapeText) : this(escapeText, null): a top tree with its own occurrence map.
		public PathTree(bool addEmptyElements)
			: this(addEmptyElements, null)
		{
		}
	}
}
