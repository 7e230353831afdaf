namespace DataAccess
{
	/// <summary>
	/// The listener of a page iterator's state (MirorelIterator.SetListener, set by IteratorPageResult and SqlPageResult when
	/// the result applier is one): its one implementer, ThreadedPageProvider's Worker, takes the state as OnStage (3 the
	/// page finished); the iterator tells it by its short name XNI, mapped here.
	/// </summary>
	internal interface IPageQueueSink
	{
		void OnStage(int state);

		void XNI(int state) => OnStage(state);
	}
}
