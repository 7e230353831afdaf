/*
 * Growable stack of ints that starts with 16 slots; Pop and Peek expect a non-empty stack.
 */
namespace DataAccess
{
    internal sealed class IntStack
    {
        /// <summary>
        /// Only the count is reset; old values stay in the array.
        /// </summary>
        public void Clear()
        {
            this.count=0;
        }

        public void Push(int value)
        {
            // Growth happens right after a push fills the last slot, so the next push always finds
            // room: the 16th value switches the stack to 32 slots.
            this.items[this.count++]=value;
            if (this.count==this.capacity)
            {
                this.capacity*=2;
                int[] grown=new int[this.capacity];
                Clock.Y(this.items, 0, grown, 0, this.count);
                this.items=grown;
            }
        }

        public int Pop()
        {
            int[] values=this.items;
            int top=--this.count;
            return values[top];
        }

        public int Peek()
        {
            return this.items[this.count - 1];
        }

        public int Depth()
        {
            return this.count;
        }

        private int count=0;

        private int[] items=new int[16];

        private int capacity=16;
    }
}
