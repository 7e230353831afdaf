/*
 * Resolves error-message templates for the default error category and offers shortcuts that format
 * messages or build ConnectorException objects through ErrorBuilder. The constructor fills a map
 * from each template to its display text. ResolveString swaps a known template for its mapped
 * text. GetMessage and CreateError hand the shared Instance to ErrorBuilder as the resolver,
 * together with the template and its arguments. Templates that aren't in the map pass through
 * unchanged.
 */
namespace ODataProvider
{
    /// <summary>
    /// Implements IStringResolver so ErrorBuilder can call ResolveString with a category and a
    /// template.
    /// </summary>
    internal class ErrorMessages2 : IStringResolver
    {
        /// <summary>
        /// The shared resolver that GetMessage and CreateError pass to ErrorBuilder; it is a plain
        /// static field, so reassigning it changes the resolver they use.
        /// </summary>
        public static ErrorMessages2 Instance = new ErrorMessages2();

        /// <summary>
        /// Keyed by the exact template text that callers pass in; each value is what ResolveString
        /// returns for that key.
        /// </summary>
        private KeyValueMap<string, string> messages = new KeyValueMap<string, string>();

        protected internal ErrorMessages2()
        {
            // Every other key here maps to identical text; only this entry changes its value,
            // capitalizing Connection, so for the rest the lookup returns the template as given.
            messages.Put("The '{0}' connection is not opened", "The '{0}' Connection is not opened");
            messages.Put("The IDataConnection must be set.", "The IDataConnection must be set.");
            messages.Put("The '{0}' connection open failed: {1}", "The '{0}' connection open failed: {1}");
            messages.Put("The '{0}' data type is not supported.", "The '{0}' data type is not supported.");
            messages.Put("The query string is empty.", "The query string is empty.");
            messages.Put("The merge operation is not supported in {0} data base.",
                "The merge operation is not supported in {0} data base.");
            messages.Put("The drop table operation is not supported in {0} data base.",
                "The drop table operation is not supported in {0} data base.");
            messages.Put("The create temp table operation is not supported in {0} data base.",
                "The create temp table operation is not supported in {0} data base.");
            messages.Put("'{0}' operation is not supported in '{1}' database.",
                "'{0}' operation is not supported in '{1}' database.");
            messages.Put("Failed to create the temp table '{0}'. Error message: [{1}].",
                "Failed to create the temp table '{0}'. Error message: [{1}].");
            messages.Put("Failed to merge temp table '{0}' to table '{1}'. Error message: [{2}].",
                "Failed to merge temp table '{0}' to table '{1}'. Error message: [{2}].");
            messages.Put("Executed query: DROP TABLE [{0}].", "Executed query: DROP TABLE [{0}].");
            messages.Put("Failed to drop table [{0}]. Error message: [{1}].", "Failed to drop table [{0}]. Error message: [{1}].");
            messages.Put("The value [{0}] for column [{1}] is not suitable for type: [{2}].",
                "The value [{0}] for column [{1}] is not suitable for type: [{2}].");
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
            messages.Put("The data type {0} is not supported in DDL statement.",
                "The data type {0} is not supported in DDL statement.");
            messages.Put("Drop Table is not supported in Provider Access. Please use the With Truncate option instead or drop the table from the database.", "Drop Table is not supported in Provider Access. Please use the With Truncate option instead or drop the table from the database.");
            messages.Put("The '{0}' system table does not support.", "The '{0}' system table does not support.");
            messages.Put("The '{0}' metadata query does not support. Such as SELECT * FROM sys_datatypes.", "The '{0}' metadata query does not support. Such as SELECT * FROM sys_datatypes.");
            messages.Put("Azure Synapse does not support merging with column counts over 1020.", "Azure Synapse does not support merging with column counts over 1020.");
            messages.Put("Columns of merge statement cannot be null or empty.", "Columns of merge statement cannot be null or empty.");
            messages.Put("Column criteria of merge statement cannot be null or empty", "Column criteria of merge statement cannot be null or empty");
        }

        /// <summary>
        /// Consults the map only when category equals ErrorBuilder.DefaultCategory. Any other
        /// category, an unknown template or an empty mapped value returns message unchanged. For
        /// example, the template "The '{0}' connection is not opened" comes back as "The '{0}'
        /// Connection is not opened". A null category throws from Equals.
        /// </summary>
        public string ResolveString(string category, string message)
        {
            string result = message;
            if (category.Equals(ErrorBuilder.DefaultCategory))
            {
                string text = this.messages.Get(message);
                if (!StringUtil.IsNullOrEmpty(text))
                {
                    result = text;
                }
            }
            return result;
        }

        /// <summary>
        /// Formats message with args through ErrorBuilder, using Instance for the template lookup.
        /// </summary>
        public static string GetMessage(string message, params object[] args)
        {
            return ErrorBuilder.Format(ErrorMessages2.Instance, message, args);
        }

        /// <summary>
        /// Builds a ConnectorException whose source name is source plus DataAccess; for example,
        /// source Oracle becomes OracleDataAccess.
        /// </summary>
        public static ConnectorException CreateError(string source, string message, params object[] args)
        {
            return ErrorBuilder.CreateError(ErrorMessages2.Instance, ErrorMessages2.GetSourceName(source), message, args);
        }

        /// <summary>
        /// Plain concatenation, so a null source gives just DataAccess.
        /// </summary>
        private static string GetSourceName(string source)
        {
            return source + "DataAccess";
        }
    }
}
