/*
 * Holds six values, each behind a getter and setter pair with no checks, and defaults from the
 * language only: false for the flag and null for the strings and arrays.
 */
using EvdeFen.Sql;

#pragma warning disable 0168

namespace DataAccess
{
	internal class ProviderInfo
	{
		private bool isEnabled;
		private string dataType;
		private string lengthFormat;
		private string defaultValue;
		private string[] keyColumns;
		private string[] columnNames;

		public bool GetIsEnabled()
		{
			return this.isEnabled;
		}

		public string GetDataType()
		{
			return this.dataType;
		}

		public string GetLengthFormat()
		{
			return this.lengthFormat;
		}

		public string GetDefaultValue()
		{
			return this.defaultValue;
		}

		public string[] GetKeyColumns()
		{
			return this.keyColumns;
		}

		public string[] GetColumnNames()
		{
			return this.columnNames;
		}

		public void SetIsEnabled(bool paramBoolean)
		{
			this.isEnabled = paramBoolean;
		}

		public void SetDataType(string paramString)
		{
			this.dataType = paramString;
		}

		public void SetLengthFormat(string paramString)
		{
			this.lengthFormat = paramString;
		}

		public void SetDefaultValue(string paramString)
		{
			this.defaultValue = paramString;
		}

		/// <summary>
		/// The array is stored as given, not copied, so later changes made by the caller, or by
		/// code that reads it back through GetKeyColumns, show up here; SetColumnNames behaves the
		/// same way.
		/// </summary>
		public void SetKeyColumns(string[] paramArrayOfString)
		{
			this.keyColumns = paramArrayOfString;
		}

		public void SetColumnNames(string[] paramArrayOfString)
		{
			this.columnNames = paramArrayOfString;
		}
	}
}
