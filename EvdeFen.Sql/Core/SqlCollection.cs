using System.Collections.Generic;

namespace EvdeFen.Sql
{
	/// <summary>
	/// The ordered list of parts of a statement (columns, tables, orderings, ...). Clone copies the
	/// items that can be cloned, so a cloned statement never shares them with its source.
	/// </summary>
	public partial class SqlCollection<T> : List<T>, ISqlCloneable
	{
		public SqlCollection() { }

		public SqlCollection(int capacity) : base(capacity) { }

		public SqlCollection(IEnumerable<T> items) : base(items) { }

		public int Size()
		{
			return Count;
		}

		public T Get(int index)
		{
			return this[index];
		}

		public void AddAll(System.Collections.Generic.IEnumerable<T> items)
		{
			AddRange(items);
		}

		public bool IsEmpty()
		{
			return Count == 0;
		}

		public virtual object Clone()
		{
			SqlCollection<T> c = (SqlCollection<T>)System.Activator.CreateInstance(GetType());
			foreach (T item in this)
			{
				c.Add(item is ISqlCloneable cl ? (T)cl.Clone() : item);
			}
			return c;
		}
	}
}
