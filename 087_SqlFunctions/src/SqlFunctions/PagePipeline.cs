/*
 * Passes pages of rows from a producer to a reader through a fixed ring of PageSlots, keeping them
 * in page order. Page n goes to slot n % slotCount in round n / slotCount. A pushing thread waits
 * until that slot is empty and expects that round. The reader takes only the page its readCounter
 * points at and returns null at once if that page is not there yet. Each slot's monitor guards it,
 * and a read pulses waiters so the next round can be written.
 */
using System.Threading;
namespace SqlFunctions {
	internal class PagePipeline : IFlushable, IItemCollector {
		private int mode;
		private AtomicCounter readCounter;
		private AtomicCounter writeCounter;
		private int slotCount;
		private PageSlot[] slots;
		private ProviderConnection2 connection;
		public PagePipeline(int slotCount, int mode, ProviderConnection2 connection) {
			this.mode = mode;
			this.slotCount = slotCount;
			this.connection = connection;
			this.readCounter = new AtomicCounter(0);
			this.writeCounter = new AtomicCounter(0);
			this.slots = new PageSlot[this.slotCount];
			for (var i = 0; i < this.slotCount; i++) {
				this.slots[i] = new PageSlot(0);
			}
		}
		public void AddItems(int pageIndex, ItemList<DataRow2> rows) {
			// Mode 2 ignores the caller's index and numbers pages 0, 1, 2… in arrival order.
			if (this.mode == 2) {
				pageIndex = this.writeCounter.GetAndIncrement();
			}
			this.PushPage(pageIndex, rows);
		}
		public ItemList<DataRow2> TakePage(long startTime) {
			return this.ReadPage(startTime);
		}
		public void Flush() {
			this.slots = null;
		}
		public int GetNextPageIndex() {
			return this.readCounter.Get();
		}
		private ItemList<DataRow2> ReadPage(long startTime) {
			ItemList<DataRow2> rows = null;
			var pageIndex = this.readCounter.Get();
			var slotIndex = pageIndex % this.slotCount;
			var round = pageIndex / this.slotCount;
			var slot = this.slots[slotIndex];
			lock (slot) {
				// Does not block: returns null when the slot is empty or holds a page from another
				// round. The counter stays put, so the same page is asked for again next time.
				if ((slot.state.Get() != 1) || (slot.expectedPage != round)) {
					return null;
				}
				rows = slot.page;
				// Advancing the slot's round releases the producer of page pageIndex + slotCount.
				slot.expectedPage = round + 1;
				this.readCounter.GetAndIncrement();
				slot.state.Set(0);
				this.NotifyAll(slot);
			}
			if (rows != null) {
				var message = new TextBuilder();
				message.oS("[Read] ").oS("page [").oS(pageIndex).oS(" ")
					.oS(slotIndex)
					.oS("/")
					.oS(round)
					.oS("], rows[")
					.oS(slot.page.CM())
					.oS("], time [")
					.oS(SystemHelpers.NowUnixMillis() - startTime)
					.oS("].");
				if (this.connection != null) {
					this.connection.LogMessage(message.ToString(), 2, "EXEC", "Page  ");
				}
			}
			return rows;
		}
		private void PushPage(int pageIndex, ItemList<DataRow2> rows) {
			var slotIndex = pageIndex % this.slotCount;
			var round = pageIndex / this.slotCount;
			var message = new TextBuilder();
			message.oS("[Download ] prepare push page [").oS(pageIndex).oS(", ").oS(slotIndex)
				.oS("/")
				.oS(round)
				.oS("], rows [")
				.oS(rows.CM())
				.oS("].");
			if (this.connection != null) {
				this.connection.LogMessage(message.ToString(), 2, "EXEC", "Page  ");
			}
			var slot = this.slots[slotIndex];
			var start = SystemHelpers.NowUnixMillis();
			lock (slot) {
				// With slotCount 4, page 9 uses slot 1 in round 2 and waits until pages 1 and 5
				// have been read from that slot. The 20 ms timeout makes the thread recheck the
				// condition even without a pulse.
				while ((round != slot.expectedPage) || (slot.state.Get() != 0)) {
					this.WaitOn(slot, 20);
				}
				slot.page = rows;
				slot.state.Set(1);
			}
			var end = SystemHelpers.NowUnixMillis();
			message = new TextBuilder();
			message.oS("[Download ] push page [").oS(pageIndex).oS(", ").oS(slotIndex)
				.oS("/")
				.oS(round)
				.oS("] rows [")
				.oS(rows.CM())
				.oS("] time [")
				.oS(end - start)
				.oS("].");
			if (this.connection != null) {
				this.connection.LogMessage(message.ToString(), 2, "EXEC", "Page  ");
			}
		}
		/// <summary>
		/// Must be called while holding the monitor of target; an interrupt is swallowed and the
		/// caller's loop simply checks again.
		/// </summary>
		private void WaitOn(object target, int timeout) {
			try {
				Monitor.Wait(target, timeout);
			} catch (ThreadInterruptedException) {
			}
		}
		private void NotifyAll(object target) {
			Monitor.PulseAll(target);
		}
	}
}
