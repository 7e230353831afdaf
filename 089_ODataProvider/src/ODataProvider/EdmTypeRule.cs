/*
 * Holds one column's metadata (schema, table, column, server type, description, Edm type name,
 * nullable and key flags) behind getters and setters, and leaves it to each subclass, through
 * IsValidValue, to decide whether a value suits a type. SetNames fills the five name fields
 * together, while the type name and the two flags are set separately. Two helpers classify Edm
 * type names as date/time or boolean.
 */
namespace ODataProvider
{
	using System;

	internal abstract class EdmTypeRule
	{
		private string typeName;

		private string schemaName;

		private string tableName;

		private string columnName;

		private string serverType;

		private string description;

		private bool nullable;

		private bool key;

		/// <summary>
		/// The five Edm date and time type names that IsDateType checks against.
		/// </summary>
		private readonly string[] dateTypes = new string[5] {
			"Edm.Date",
			"Edm.DateTime",
			"Edm.DateTimeOffset",
			"Edm.Time",
			"Edm.TimeOfDay"
		};

		public abstract bool IsValidValue(string type, string value);

		public void SetNames(string schema, string table, string column, string server, string text)
		{
			schemaName = schema;
			tableName = table;
			columnName = column;
			serverType = server;
			description = text;
		}

		public string GetTypeName()
		{
			return typeName;
		}

		public void SetTypeName(string name)
		{
			typeName = name;
		}

		public string GetSchemaName()
		{
			return schemaName;
		}

		public string GetTableName()
		{
			return tableName;
		}

		public string GetColumnName()
		{
			return columnName;
		}

		public string GetServerType()
		{
			return serverType;
		}

		public string GetDescription()
		{
			return description;
		}

		public bool IsNullable()
		{
			return nullable;
		}

		public bool IsKey()
		{
			return key;
		}

		public void SetNullable(bool value)
		{
			nullable = value;
		}

		public void SetKey(bool value)
		{
			key = value;
		}

		public bool IsDateType(string name)
		{
			return StringUtil.TG(dateTypes, name, false);
		}

		public bool IsBooleanType(string name)
		{
			// Case-sensitive comparison; name must not be null, since Equals is called on it.
			return name.Equals("Edm.Boolean");
		}
	}
}
