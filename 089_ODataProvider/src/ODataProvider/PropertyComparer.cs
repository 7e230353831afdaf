/*
 * Orders property rows by Category and then by Name, and supplies row display names and error
 * messages for the property list; the static constructor fills PropertyNames with the property
 * column names.
 */
namespace ODataProvider
{
	using System;

	internal partial class PropertyComparer : ColumnInfoList<DataRow2>
	{
		static PropertyComparer()
		{
			PropertyComparer.PropertyNames = new string[] {"Name", "ShortDescription", "Type", "Values", "Default", "Category", "Required", "Value", "IsSessionProperty", "Sensitivity", "PropertyName", "Ordinal", "CatOrdinal", "Hierarchy", "alias", "display", "placeholder", "usercredential"};
		}

		public override int Compare(DataRow2 left, DataRow2 right)
		{
			if (left != null && right != null)
			{
				// The first non-zero string comparison decides, so rows with equal categories fall
				// through to Name.
				string[] keys = new string[] {"Category", "Name"};
				int result = 0;
				try
				{
					for (int i = 0; i < keys.Length; i++)
					{
						string leftValue = left.Dq(keys[i]);
						string rightValue = right.Dq(keys[i]);
						result = leftValue.CompareTo(rightValue);
						if (result != 0)
						{
							break;
						}
					}
				}
				catch (ConnectorException)
				{
				}
				// A ConnectorException from Dq ends the loop and keeps the result reached so far,
				// which is 0 if the first key failed.
				return result;
			}
			// A null on either side counts as equal.
			return 0;
		}

		protected internal override string GetDisplayName(DataRow2 row)
		{
			try
			{
				return row.Dq("Name");
			}
			catch (ConnectorException)
			{
			}
			// A row whose Name lookup raises ConnectorException displays as an empty string.
			return "";
		}

		protected internal override void ThrowInvalidIndex(int index)
		{
			throw new ConnectorException("SqlException", ErrorFactory.m("Invalid porperty index [{0}].", new object[] {index}));
		}

		protected internal override void ThrowInvalidName(string name)
		{
			throw new ConnectorException("SqlException", ErrorFactory.m("Invalid property name '{0}'.", new object[] {name}));
		}
	}
}
