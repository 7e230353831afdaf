/*
 * Orders connection-property rows by "Category" and then "Name", keys each row by its "Name", and
 * gives the ComparableList base the ProviderException messages for a bad index or an unknown name.
 * The static constructor fills PropertyNames once, when the type is first used.
 */
namespace SqlFunctions
{
	internal partial class ConnectionPropertyComparer : ComparableList<DataRow2>
	{
		public override int CompareItems(DataRow2 left, DataRow2 right) { return CompareRecords(left, right); }
		public int CompareRecords(DataRow2 left, DataRow2 right)
		{
			if (left != null && right != null)
			{
				// Category decides first and Name only breaks ties. For example, rows (A, Z) and
				// (B, A) sort by A before B, and Name is never read.
				string[] array = new string[] { "Category", "Name" };
				int num = 0;
				try
				{
					for (int i = 0; i < array.Length; i++)
					{
						string c = left.UM(array[i]);
						string s = right.UM(array[i]);
						num = c.CompareTo(s);
						if (num != 0)
						{
							break;
						}
					}
				}
				catch (ProviderException)
				{
				}
				// A ProviderException while reading either key leaves num at the last comparison
				// that finished, so a failure on Category returns 0.
				return num;
			}
			return 0;
		}

		protected internal override string GetItemName(DataRow2 row) { return GetRecordKey(row); }
		protected internal string GetRecordKey(DataRow2 row)
		{
			try
			{
				return row.UM("Name");
			}
			catch (ProviderException)
			{
			}
			// Rows whose Name can't be read all share the key "".
			return "";
		}

		protected internal override void ThrowIndexOutOfRange(int index) { ThrowInvalidIndex(index); }
		protected internal void ThrowInvalidIndex(int index)
		{
			throw new ProviderException("SqlException", ErrorFactory2.b("Invalid porperty index [{0}].", new object[]
			{
				index
			}));
		}

		protected internal override void ThrowKeyNotFound(string name) { ThrowInvalidName(name); }
		protected internal void ThrowInvalidName(string name)
		{
			throw new ProviderException("SqlException", ErrorFactory2.b("Invalid property name '{0}'.", new object[]
			{
				name
			}));
		}

		static ConnectionPropertyComparer()
		{
			ConnectionPropertyComparer.PropertyNames = new string[]
			{
				"Name", "ShortDescription", "Type", "Values", "Default", "Category", "Required", "Value", "IsSessionProperty", "Sensitivity",
				"PropertyName", "Ordinal", "CatOrdinal", "Hierarchy", "alias", "display", "placeholder", "usercredential"
			};
		}
	}
}
