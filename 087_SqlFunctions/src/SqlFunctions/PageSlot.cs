/*
 * One ring position of PagePipeline: the round it accepts next, its state (0 empty, 1 full, as
 * PagePipeline uses it) and the page it holds.
 */
namespace SqlFunctions {
	internal sealed class PageSlot {
		public int expectedPage;
		public AtomicCounter state;
		public ItemList<DataRow2> page;
		public PageSlot(int initialState) {
			this.expectedPage = 0;
			this.state = new AtomicCounter(initialState);
		}
	}
}
