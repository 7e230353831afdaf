/*
 * Supplies localized provider message text and builds provider errors from message templates. The
 * static constructor creates a single shared Instance holding a table keyed by template text.
 * GetMessage and CreateError pass that instance, as the IStringCombiner, to Localizer. Combine
 * then chooses the table's text when the culture is the alternate one.
 */
using System;
using EvdeFen.Sql;
using SqlFunctions;

namespace SqlFunctions
{
internal class ProviderMessages : IStringCombiner
{
	/// <summary>
	/// Set by the static constructor before any static member runs, so GetMessage and CreateError
	/// find it already set.
	/// </summary>
	public static ProviderMessages Instance;

	/// <summary>
	/// Maps each template, exactly as callers pass it, to the text used for the alternate culture.
	/// </summary>
	private TypedHashtable<string, string> messages;

	static ProviderMessages()
	{
		ProviderMessages.Instance = new ProviderMessages();
	}

	protected internal ProviderMessages()
	{
		messages = new TypedHashtable<string, string>();
		// Keys must match call-site strings character for character. For example,
		// CatalogSchemaModifier's DDL type error uses the key "The data type {0} is not supported
		// in DDL statement.". A template missing from the table is simply returned unchanged by
		// Combine.
		messages.Put("The '{0}' connection is not opened", "The '{0}' Connection is not opened");
		messages.Put("The IDataConnection must be set.", "The IDataConnection must be set.");
		messages.Put("The '{0}' connection open failed: {1}", "The '{0}' connection open failed: {1}");
		messages.Put("The '{0}' data type is not supported.", "The '{0}' data type is not supported.");
		messages.Put("The query string is empty.", "The query string is empty.");
		messages.Put("The merge operation is not supported in {0} data base.", "The merge operation is not supported in {0} data base.");
		messages.Put("The drop table operation is not supported in {0} data base.", "The drop table operation is not supported in {0} data base.");
		messages.Put("The create temp table operation is not supported in {0} data base.", "The create temp table operation is not supported in {0} data base.");
		messages.Put("'{0}' operation is not supported in '{1}' database.", "'{0}' operation is not supported in '{1}' database.");
		messages.Put("Failed to create the temp table '{0}'. Error message: [{1}].", "Failed to create the temp table '{0}'. Error message: [{1}].");
		messages.Put("Failed to merge temp table '{0}' to table '{1}'. Error message: [{2}].", "Failed to merge temp table '{0}' to table '{1}'. Error message: [{2}].");
		messages.Put("Executed query: DROP TABLE [{0}].", "Executed query: DROP TABLE [{0}].");
		messages.Put("Failed to drop table [{0}]. Error message: [{1}].", "Failed to drop table [{0}]. Error message: [{1}].");
		messages.Put("The value [{0}] for column [{1}] is not suitable for type: [{2}].", "The value [{0}] for column [{1}] is not suitable for type: [{2}].");
		messages.Put("Prepared Parameters: {0}.", "Prepared Parameters: {0}.");
		messages.Put("[Parameter Column:{0}, DataType:{1}, Value:{2}]", "[Parameter Column:{0}, DataType:{1}, Value:{2}]");
		messages.Put("Started transaction", "Started transaction");
		messages.Put("Ended transaction", "Ended transaction");
		messages.Put("Executing merge from [{0}] to [{1}]", "Executing merge from [{0}] to [{1}]");
		messages.Put("Cache server or cache driver does not support batch operations. Using single statements.", "Cache server or cache driver does not support batch operations. Using single statements.");
		messages.Put("Column name '{0}' does not match the name '{1}' found in the cache.", "Column name '{0}' does not match the name '{1}' found in the cache.");
		messages.Put("Column {0} datatype '{1}' does not match the datatype found in the cache.", "Column {0} datatype '{1}' does not match the datatype found in the cache.");
		messages.Put("Column {0} size ({1}) does not match the column size found in the cache ({2}).", "Column {0} size ({1}) does not match the column size found in the cache ({2}).");
		messages.Put("Data time [{0}] does not fall within the expected range.", "Data time [{0}] does not fall within the expected range.");
		messages.Put("The data type {0} is not supported in DDL statement.", "The data type {0} is not supported in DDL statement.");
		messages.Put("Drop Table is not supported in Provider Access. Please use the With Truncate option instead or drop the table from the database.", "Drop Table is not supported in Provider Access. Please use the With Truncate option instead or drop the table from the database.");
		messages.Put("The '{0}' system table does not support.", "The '{0}' system table does not support.");
		messages.Put("The '{0}' metadata query does not support. Such as SELECT * FROM sys_datatypes.", "The '{0}' metadata query does not support. Such as SELECT * FROM sys_datatypes.");
	}

	public string Combine(string culture, string message)
	{
		// culture must not be null, because Equals is called on it. The table's text replaces the
		// message only for Localizer.AlternateCulture, and only when StringUtil2.ge is false for
		// the looked-up value.
		string text = message;
		if (culture.Equals(Localizer.AlternateCulture))
		{
			string text2 = messages.Get(message);
			if (!StringUtil2.ge(text2))
			{
				text = text2;
			}
		}
		return text;
	}

	public static string GetMessage(string message, params object[] args)
	{
		// Formats the template with args through Localizer, using the shared instance.
		return Localizer.Localize(ProviderMessages.Instance, message, args);
	}

	public static ProviderException CreateError(string source, string message, params object[] args)
	{
		// The source gets DataAccess appended, so Oracle becomes OracleDataAccess. The exception
		// is returned rather than thrown, so callers write throw CreateError(...).
		return Localizer.CreateException(ProviderMessages.Instance, ProviderMessages.GetSourceName(source), message, args);
	}

	private static string GetSourceName(string source)
	{
		return source + "DataAccess";
	}
}
}
