namespace DataAccess
{
	internal static partial class StringUtil
	{
		/// <summary>
		/// Copies every attribute of one row into another: a name with several values as its list, one value as
		/// itself. Every caller passes false as the third argument, whose meaning is not shown; it is not used.
		/// </summary>
		public static void QM(ConnectionProperties2 source, ConnectionProperties2 target, bool flag)
		{
			foreach (string name in source.GetNames())
			{
				int count = source.GetValueCount(name);
				if (count > 1)
				{
					ObjectList values = new ObjectList();
					for (int i = 0; i < count; i++)
						values.Add(source.GetValueAt(name, i));
					target.SetValues(name, values);
				}
				else
				{
					target.SetValue(name, source.GetValue(name));
				}
			}
		}
	}
}
