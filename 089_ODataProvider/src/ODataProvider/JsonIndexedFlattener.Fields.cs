// The rest of src/ODataProvider/JsonIndexedFlattener.cs: its fields and constructor, which its file lacks.
// Its readable twin is 090's XmlStreamIndexed (same members in the same places).
namespace ODataProvider
{
	internal partial class JsonIndexedFlattener
	{
		// 090's HasIndexedPaths, HasFirstIndex, HasTrailingIndex: what SetAttributeMap found in the mapped paths.
		protected internal bool hasIndexedPaths = false;

		protected internal bool hasInnerIndexes = false;

		protected internal bool hasTrailingIndex = false;

		// 090's PathTracker: the element path with the repeat indexes, over the stream's pool.
		protected internal PathBuilder indexedPath;

		// 090's IndexAliases: a path without its inner [0] to the mapped path.
		protected internal KeyValueMap<string, string> indexAliases = new KeyValueMap<string, string>();

		// 090's CurrentPath3: the parent's path before the start element is added.
		protected internal string previousPath = "";

		// 090's attributesReady: WriteAttributes writes once indexedPath holds the element.
		private bool attributesReady = false;

		// 090's XmlStreamIndexed(context).
		public JsonIndexedFlattener(IStreamContext context)
			: base(context)
		{
			this.indexedPath = new PathBuilder(this.PathFormat);
		}
	}
}
