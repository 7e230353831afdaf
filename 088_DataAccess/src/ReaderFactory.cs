/*
 * Creates a writable MirorelItemView over a new DataItem, returned as connection properties.
 */
using EvdeFen.Sql;

namespace DataAccess
{
	internal class ReaderFactory
	{
		public static ConnectionProperties2 CreateReader()
		{
			MirorelItemView obj = new MirorelItemView(new DataItem());
			obj.SetWritable(true);
			return obj;
		}
	}
}
