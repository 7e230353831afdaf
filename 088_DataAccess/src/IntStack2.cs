/*
 * Growable stack of ints kept in an array, 64 slots by default, with Push doubling the capacity
 * when it is full. Pop expects a non-empty stack, and Clear only resets the count.
 */
namespace DataAccess
{
	internal class IntStack2
	{
		public IntStack2() : this(64)
		{
		}

		public IntStack2(int capacity)
		{
			this.items = new int[capacity];
			this.capacity = capacity;
			this.count = 0;
		}

		private void Grow()
		{
			int[] larger = new int[this.capacity * 2];
			Clock.Y(this.items, 0, larger, 0, this.count);
			this.items = larger;
			this.capacity *= 2;
		}

		public void Push(int value)
		{
			if (this.count == this.capacity)
			{
				this.Grow();
			}
			this.items[this.count] = value;
			this.count++;
		}

		public int Pop()
		{
			this.count--;
			return this.items[this.count];
		}

		public int GetCount()
		{
			return this.count;
		}

		public bool IsEmpty()
		{
			return this.count == 0;
		}

		public void Clear()
		{
			this.count = 0;
		}

		private int[] items;

		private int capacity;

		private int count;
	}
}
