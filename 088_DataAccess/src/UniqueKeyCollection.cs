using System;
using System.Collections.Generic;
using System.Collections.Concurrent;

namespace DataAccess

{
	/// <summary>
	/// Manages a collection of cursor objects, each stored once under a case-insensitive unique id.
	/// </summary>
	/// <typeparam name="T">The type of cursor stored</typeparam>
	internal class UniqueKeyCollection<T>
	{

		/// <summary>
		/// Store the cursor. </summary>
		/// <param name="id"> A unique id for the object.  If the id is already present, the cursor will not be added </param>
		/// <param name="cursor"> The object storing the results </param>
        public void Add(string id, T cursor)
        {
            // Ids compare ignoring case, so "Orders" and "orders" are one id; the first cursor is
            // kept and later ones are dropped silently. A null id throws ArgumentNullException.
            if (!cursors.ContainsKey(id))
            {
                cursors.Add(id, UniqueKeyCollection<T>.marker);
                theCollection.Add(cursor);
            }
        }
        public ItemList2<T> GetItems()
		{
			// Returns the backing list itself.
			return this.theCollection;
		}

        /// <summary>
        /// A set of Ids to keep track of all cursors stored in the Collection
        /// </summary>
        private System.Collections.Generic.Dictionary<string, object> cursors = new System.Collections.Generic.Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);

		/// <summary>
		/// A backing store for the cursors. </summary>
		private ItemList2<T> theCollection = new ItemList2<T>();

        public UniqueKeyCollection()
        {
        }

        /// <summary>
        /// Only the dictionary keys matter; every value is this shared object.
        /// </summary>
        private static object marker = new object();
    }
}
