/*
 * Child list for path nodes, kept as first and last pointers plus a count, with the children
 * chained through their sibling links; it is kind 0 and the base of most node types here.
 */
namespace DataAccess
{
	internal class NodeList : PathNode3
	{
		private PathNode3 last;

		private PathNode3 first;

		private int count;

		public override int GetChildCount()
		{
			return this.count;
		}

		public override PathNode3 GetFirstChild()
		{
			return this.first;
		}

		public override PathNode3 GetLastChild()
		{
			return this.last;
		}

		public override int GetNodeKind()
		{
			return 0;
		}

        /// <summary>
        /// Sets the parent, then appends after the current last child.
        /// </summary>
        public override void AddChild(PathNode3 d)
		{
			d.SetParent(this);
			this.InsertAfter(this.last, d);
		}

		public override void AddChildAt(PathNode3 d, int d1)
		{
			d.SetParent(this);
			// Position 1 makes d the only child and resets the count to 1; any other position
			// appends.
			if (d1 == 1)
			{
				this.first = (this.last = d);
				this.count = 1;
				return;
			}
			this.AddChild(d);
		}

		/// <summary>
		/// The count is raised before linking; an empty list or a null anchor falls back to
		/// Prepend, and last moves only when the anchor had no successor.
		/// </summary>
		private void InsertAfter(PathNode3 d, PathNode3 d1)
		{
			this.count++;
			if (this.first == null || this.last == null || d == null)
			{
				this.Prepend(d1);
				return;
			}
			PathNode3 next = d.GetNextSibling();
			d.SetNextSibling(d1);
			d1.SetNextSibling(next);
			if (next == null)
			{
				this.last = d1;
			}
		}

		private void Prepend(PathNode3 d)
		{
			PathNode3 oldFirst = this.first;
			if (oldFirst == null)
			{
				this.first = (this.last = d);
				d.SetPreviousSibling(null);
				d.SetNextSibling(null);
				return;
			}
			d.SetNextSibling(oldFirst);
			d.SetPreviousSibling(null);
			oldFirst.SetPreviousSibling(d);
			this.first = d;
		}
	}
}
