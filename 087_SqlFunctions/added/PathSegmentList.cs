namespace SqlFunctions
{
	/// <summary>
	/// A growing list of items (the segments of a path that JsonPathCursor splits; MimeParser's parts and TlsHandshake's
	/// versions, groups and key shares also hold one): Add, s the item at an index, Y the count.
	/// </summary>
	internal sealed partial class PathSegmentList
	{
		private readonly System.Collections.Generic.List<object> items = new System.Collections.Generic.List<object>();

		public void Add(object item)
		{
			items.Add(item);
		}

		public object s(int index)
		{
			return items[index];
		}

		public int Y()
		{
			return items.Count;
		}
	}
}
