namespace SqlFunctions
{
	/// <summary>
	/// JsonStreamIndexed's fields and constructor, which its file lacks, like the in-build twin 090's JsonStreamFlatten2 (a
	/// JsonStreamIndexed there; the same handlers and calls at the same places): C is the node stack (nodeStack, 087's
	/// ElementStack), U the last value (lastValue), b tracks the value names still unseen (trackKeys) and W holds them
	/// (pendingKeys), n marks a first-value node (pageMarkerPending), M keeps collecting outside a row (hasPendingKey), K keeps
	/// the unseen names (retainValues), Q marks a value taken into a node (PendingElement; it hides the base's Q).
	/// </summary>
	internal partial class JsonStreamIndexed
	{
		// 090's JsonStreamFlatten2.nodeStack
		protected internal ElementStack C;

		// 090's JsonStreamFlatten2.lastValue
		private string U;

		// 090's JsonStreamFlatten2.trackKeys
		private bool b;

		// 090's JsonStreamFlatten2.pendingKeys
		private SynchronizedHashtable W;

		// 090's JsonStreamFlatten2.pageMarkerPending
		private bool n;

		// 090's JsonStreamFlatten2.hasPendingKey
		private bool M;

		// 090's JsonStreamFlatten2.retainValues
		private bool K;

		// 090's JsonStreamFlatten2.PendingElement
		internal new bool Q;

		// 090's JsonStreamFlatten2(context)
		public JsonStreamIndexed(ConnectionProperties context) : base(context)
		{
			C = new ElementStack();
		}
	}
}
