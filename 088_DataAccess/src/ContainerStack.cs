/*
 * Stack of container names, each paired with an integer counter, plus a separate pending-kind
 * value. The name and counter arrays always share one capacity, starting at 16, and grow together.
 */
namespace DataAccess
{
    internal sealed class ContainerStack
    {
        public void Push(string name)
        {
            // When full, the capacity doubles (16 to 32) and both arrays are replaced; the first
            // count entries are passed to Clock.Y with each new array before it takes over.
            if (this.count==this.capacity)
            {
                this.capacity*=2;
                string[] grownNames=new string[this.capacity];
                Clock.Y(this.names, 0, grownNames, 0, this.count);
                this.names=grownNames;
                int[] grownCounts=new int[this.capacity];
                Clock.Y(this.counts, 0, grownCounts, 0, this.count);
                this.counts=grownCounts;
            }
            // Each new entry starts with a counter of zero.
            this.names[this.count]=name;
            this.counts[this.count]=0;
            this.count++;
        }

        /// <summary>
        /// PeekName, SetCount and IncrementCount all use index count - 1, so they need at least one
        /// entry on the stack.
        /// </summary>
        public void Pop()
        {
            this.count--;
        }

        public void SetPendingKind(int kind)
        {
            this.pendingKind=kind;
        }

        public string PeekName()
        {
            return this.names[this.count - 1];
        }

        public void SetCount(int value)
        {
            this.counts[this.count - 1]=value;
        }

        public void IncrementCount()
        {
            this.counts[this.count - 1]++;
        }

        public int Depth()
        {
            return this.count;
        }

        private string[] names=new string[16];

        private int[] counts=new int[16];

        private int capacity=16;

        private int count=0;

        private int pendingKind=0;
    }
}
