using System.Collections.Generic;

namespace OAuthClient
{
	/// <summary>
	/// A stack of objects read by position from the bottom: the scripts being included (FeatureFlags.Nodes, pushed
	/// and popped around an include) and the states of ODataParser.
	/// </summary>
	internal sealed class XmlNodeReader
	{
		private readonly List<object> items = new List<object>();

		/// <summary>Pushes an object.</summary>
		public void k(object item) { this.items.Add(item); }
		public void Push(object item) { this.k(item); }

		/// <summary>Removes and returns the top object.</summary>
		public object t()
		{
			object top = this.Peek();
			this.items.RemoveAt(this.items.Count - 1);
			return top;
		}
		public object Pop() { return this.t(); }

		/// <summary>The top object.</summary>
		public object Peek()
		{
			if (this.items.Count == 0)
			{
				throw new System.InvalidOperationException("The stack is empty.");
			}
			return this.items[this.items.Count - 1];
		}

		/// <summary>The count of objects.</summary>
		public int g() { return this.items.Count; }
		public int Count() { return this.items.Count; }

		/// <summary>The object at the position, from the bottom.</summary>
		public object E(int index) { return this.items[index]; }
	}
}
