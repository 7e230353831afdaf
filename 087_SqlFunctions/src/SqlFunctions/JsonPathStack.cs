using System;

namespace SqlFunctions
{
	/// <summary>
	/// JSON path marker.
	/// </summary>
	internal sealed class JsonPathStack {
		private String[] names = new String[16];
		private int[] itemCounts = new int[16];
		private int[] indices = new int[16];
		private int capacity = 16;
		private int depth = 0;

		private int lastKind = 0;

		/// <summary>
		/// Push an item onto the top of this stack.
		/// </summary>
		/// <param name="name">The item to be pushed onto this stack.</param>
		public void Push(string name) {
			if (depth == capacity) {
				capacity *= 2;

				string[] grownNames = new string[capacity];
				Array.Copy(names, 0, grownNames, 0, depth);
				names = grownNames;

				int[] grownCounts = new int[capacity];
				Array.Copy(itemCounts, 0, grownCounts, 0, depth);
				itemCounts = grownCounts;
				int[] grownIndices = new int[capacity];
				Array.Copy(indices, 0, grownIndices, 0, depth);
				indices = grownIndices;
			}

			// indices keeps counting pushes at each level until that level is popped, which
			// numbers siblings 1, 2, 3 and so on.
			indices[depth]++;

			names[depth] = name;
			itemCounts[depth] = 0;
			depth++;
		}

		/// <summary>
		/// Removes an item within this stack.
		/// </summary>
		public void Pop() {
			// When the stack is full there is no slot above the top, so no index needs resetting.
			if (depth < capacity)
				indices[depth] = 0;

			depth--;
		}

		/// <summary>
		/// Sets the type of the current path.
		/// </summary>
		/// <param name="kind">One of {0, 1, 2, 3, 4, 5}.</param>
		public void SetLastKind(int kind) {
			lastKind = kind;
		}

		/// <summary>
		/// Returns the type of the current path.
		/// </summary>
		/// <returns>One of {0, 1, 2, 3, 4, 5}.</returns>
		public int GetLastKind() {
			return lastKind;
		}

		/// <summary>
		/// Looks at the JSON path segment at the top of this stack without removing it from the stack.
		/// </summary>
		/// <returns>The path segment at the top of this stack.</returns>
		public String Peek() {
			return names[depth - 1];
		}

		/// <summary>
		/// Looks at the JSON path segment at the specified position in this stack without removing it from the stack.
		/// </summary>
		/// <param name="index">The position within the stack to look at.</param>
		/// <returns>The path segment at the specified position in this stack.</returns>
		public String GetNameAt(int index) {
			// Callers must pass an index from 0 to GetDepth() - 1.
			return (String) names[index];
		}

		/// <summary>
		/// Sets the item count of the JSON path segment at the top of this stack.
		/// </summary>
		/// <param name="count">The item count.</param>
		public void SetTopCount(int count) {
			itemCounts[depth - 1] = count;
		}

		/// <summary>
		/// Gets the item count of the JSON path segment at the specified position in this stack.
		/// </summary>
		/// <param name="index">The position within the stack to look at.</param>
		/// <returns>The item count.</returns>
		public int GetCountAt(int index) {
			return itemCounts[index];
		}

		/// <summary>
		/// Increments the item position of the JSON path segment at the top of this stack.
		/// </summary>
		public void IncrementTopCount() {
			itemCounts[depth - 1]++;
		}

		/// <summary>
		/// Returns the number of items in this stack.
		/// </summary>
		/// <returns>The number of items in this stack.</returns>
		public int GetDepth() {
			return depth;
		}

		/// <summary>
		/// Returns the path that corresponds to the contents of this stack.
		/// </summary>
		/// <returns>The path this stack represents.</returns>
		public String GetPath() {
			string path = "";
			for (int index = 0; index < depth; index++) {
				if (names[index].Length > 0)
					path = path + "/" + names[index];
				else
					path = path + "/[" + indices[index] + "]";
			}

			return path;
		}
	}
}
