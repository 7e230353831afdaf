using System;

namespace SqlFunctions
{
	/// <summary>
	/// A standard stack.
	/// </summary>
	internal sealed class IntStack {
        private int[] items = new int[16];
        private int capacity = 16;
        private int count = 0;

        /// <summary>
        /// Clears the stack.
        /// </summary>
        public void Clear() {
            count = 0;
        }

        /// <summary>
        /// Push an item onto the top of this stack.
        /// </summary>
        /// <param name="item">The item to be pushed onto this stack.</param>
        public void Push(int item) {
            // The array grows as soon as it becomes full, so there is always a free slot for the
            // next push.
            items[count++] = item;

            if (count == capacity) {
                capacity *= 2;

                int[] grown = new int[capacity];
                Array.Copy(items, 0, grown, 0, count);
                items = grown;
            }
        }

        /// <summary>
        /// Removes the object at the top of this stack and returns that object as the value of this function.
        /// </summary>
        /// <returns>The object at the top of this stack.</returns>
        public int Pop() {
            // Pop and Peek do not check for an empty stack; calling either on an empty stack goes
            // outside the array.
            return items[--count];
        }

        /// <summary>
        /// Looks at the object at the top of this stack without removing it from the stack.
        /// </summary>
        /// <returns>The object at the top of this stack.</returns>
        public int Peek() {
            return items[count - 1];
        }

        /// <summary>
        /// Returns the number of items in this stack.
        /// </summary>
        /// <returns>The number of items in this stack.</returns>
        public int Count() {
            return count;
        }
    }
}
