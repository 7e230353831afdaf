namespace OAuthClient
{
	/// <summary>
	/// XmlStreamIndexed's short names of the stack of open elements (XmlPathBase.PathStack), whose readable names
	/// XmlStreamAggregate calls: W the occurrence count among its siblings of the element at a depth (CountAt), H the
	/// depth (Size), r the count of the innermost open element, -1 with none open (TopCount).
	/// </summary>
	internal static class PathStackNames
	{
		public static int W(this XmlPathBase.PathStack stack, int index) { return stack.CountAt(index); }

		public static int H(this XmlPathBase.PathStack stack) { return stack.Size(); }

		public static int r(this XmlPathBase.PathStack stack) { return stack.TopCount(); }
	}
}
