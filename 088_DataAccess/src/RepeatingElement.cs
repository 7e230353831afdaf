/*
 * Repeating item with an occurrence count that starts at 1 and a list of child items;
 * ResolveFirstItem acts on the first child only.
 */
namespace DataAccess
{



	internal sealed class RepeatingElement : ItemBase
	{
		public RepeatingElement()
		{
			occurrence = 1;
			l(1);
		}
		public int GetOccurrence()
		{
			return occurrence;
		}
		public void SetOccurrence(int value)
		{
			occurrence = value;
		}
		public ObjectList3 GetItems()
		{
			return items;
		}
		public void ResolveFirstItem()
		{
			// With zero or one item nothing happens; the first item is handled only when there are
			// at least two.
			if (items.Count > 1)
			{
				object first = items[0];
				if (first is ElementItem)
				{
					((ElementItem) first).n(true);
					// This item's own J() value is replaced through n only when it is empty.
					if (J().Length == 0)
					{
						n(((ItemBase) (ElementItem) first).J());
					}
				}
			}
		}
		private int occurrence;
		private ObjectList3 items = new ObjectList3();
	}
}
