/*
 * Supplies message text for data access errors and logs. A single shared instance, created by the
 * static constructor, holds a table that maps template messages to translated messages.
 * ResolveString replaces a template with its table entry only for the Japanese culture and
 * otherwise returns it unchanged. Format and CreateException pass that shared instance, with the
 * message key and arguments, to Messages.Localize and Messages.CreateError respectively.
 */
namespace DataAccess {
    /// <summary>
    /// Implements IStringResolver, which is the type of resolver Messages.Localize and
    /// Messages.CreateError receive from Format and CreateException.
    /// </summary>
    internal class LocalizedMessages : IStringResolver {
        /// <summary>
        /// Assigned once by the static constructor, but it is a public writable field, so replacing
        /// it changes the resolver used by every later Format and CreateException call.
        /// </summary>
        public static LocalizedMessages Instance;

        /// <summary>
        /// Keyed by the full template text, so a lookup succeeds only with the same string that was
        /// registered here, placeholders included.
        /// </summary>
        private KeyValueMap<string, string> translations;

        /// <summary>
        /// Runs before Instance is first used, so Format and CreateException always find a filled
        /// instance.
        /// </summary>
        static LocalizedMessages() {
            Instance = new LocalizedMessages();
        }

        /// <summary>Fills the table of translated messages.</summary>
        protected internal LocalizedMessages() {
            // The table is filled once per instance in the constructor and is never changed
            // afterwards.
            translations = new KeyValueMap<string, string>();
            // Each key is a template as passed to ResolveString, including its {0}, {1} and {2}
            // placeholders, and each value is the text returned for the Japanese culture.
            translations.x("The '{0}' connection is not opened", "The '{0}' Connection is not opened");
            translations.x("The IDataConnection must be set.", "The IDataConnection must be set.");
            translations.x("The '{0}' connection open failed: {1}", "The '{0}' connection open failed: {1}");
            translations.x("The '{0}' data type is not supported.", "The '{0}' data type is not supported.");
            translations.x("The query string is empty.", "The query string is empty.");
            translations.x("The merge operation is not supported in {0} data base.", "The merge operation is not supported in {0} data base.");
            translations.x("The drop table operation is not supported in {0} data base.", "The drop table operation is not supported in {0} data base.");
            translations.x("The create temp table operation is not supported in {0} data base.", "The create temp table operation is not supported in {0} data base.");
            translations.x("'{0}' operation is not supported in '{1}' database.", "'{0}' operation is not supported in '{1}' database.");
            translations.x("Failed to create the temp table '{0}'. Error message: [{1}].", "Failed to create the temp table '{0}'. Error message: [{1}].");
            translations.x("Failed to merge temp table '{0}' to table '{1}'. Error message: [{2}].", "Failed to merge temp table '{0}' to table '{1}'. Error message: [{2}].");
            translations.x("Executed query: DROP TABLE [{0}].", "Executed query: DROP TABLE [{0}].");
            translations.x("Failed to drop table [{0}]. Error message: [{1}].", "Failed to drop table [{0}]. Error message: [{1}].");
            translations.x("The value [{0}] for column [{1}] is not suitable for type: [{2}].", "The value [{0}] for column [{1}] is not suitable for type: [{2}].");
            translations.x("Prepared Parameters: {0}.", "Prepared Parameters: {0}.");
            translations.x("[Parameter Column:{0}, DataType:{1}, Value:{2}]", "[Parameter Column:{0}, DataType:{1}, Value:{2}]");
            translations.x("Started transaction", "Started transaction");
            translations.x("Ended transaction", "Ended transaction");
            translations.x("Executing merge from [{0}] to [{1}]", "Executing merge from [{0}] to [{1}]");
            translations.x("Cache server or cache driver does not support batch operations. Using single statements.", "Cache server or cache driver does not support batch operations. Using single statements.");
            translations.x("Column name '{0}' does not match the name '{1}' found in the cache.", "Column name '{0}' does not match the name '{1}' found in the cache.");
            translations.x("Column {0} datatype '{1}' does not match the datatype found in the cache.", "Column {0} datatype '{1}' does not match the datatype found in the cache.");
            translations.x("Column {0} size ({1}) does not match the column size found in the cache ({2}).", "Column {0} size ({1}) does not match the column size found in the cache ({2}).");
            translations.x("Data time [{0}] does not fall within the expected range.", "Data time [{0}] does not fall within the expected range.");
            translations.x("The data type {0} is not supported in DDL statement.", "The data type {0} is not supported in DDL statement.");
            translations.x("Drop Table is not supported in Provider Access. Please use the With Truncate option instead or drop the table from the database.", "Drop Table is not supported in Provider Access. Please use the With Truncate option instead or drop the table from the database.");
            translations.x("The '{0}' system table does not support.", "The '{0}' system table does not support.");
            translations.x("The '{0}' metadata query does not support. Such as SELECT * FROM sys_datatypes.", "The '{0}' metadata query does not support. Such as SELECT * FROM sys_datatypes.");
            translations.x("Azure Synapse does not support merging with column counts over 1020.", "Azure Synapse does not support merging with column counts over 1020.");
            translations.x("Columns of merge statement cannot be null or empty.", "Columns of merge statement cannot be null or empty.");
            translations.x("Column criteria of merge statement cannot be null or empty", "Column criteria of merge statement cannot be null or empty");
        }

        /// <summary>Gets a localized message.</summary>
        /// <param name="locale">A local name.</param>
        /// <param name="message">A template message.</param>
        /// <returns>The localized message.</returns>
        public string ResolveString(string locale, string message) {
            // Starts from the template itself, so every path that finds no usable translation
            // returns the message unchanged. A null locale throws from Equals.
            string result = message;
            // Only the Japanese culture consults the table. Example: any other locale with "The
            // query string is empty." returns that exact string.
            if (locale.Equals(Messages.JapaneseCulture)) {
                string translated = translations.J(message);
                // A missing or empty table entry falls back to the template, so an incomplete
                // table never yields an empty message.
                if (!StringUtil.IsNullOrEmpty(translated)) {
                    result = translated;
                }
            }
            return result;
        }

        /// <summary>This method gets a formatted message.</summary>
        /// <param name="messageKey">A message key.</param>
        /// <param name="values">This is an argument array that is used to format the message.</param>
        /// <returns>The Formatted message.</returns>
        public static string Format(string messageKey, params object[] values) {
            // Formatting is left to Messages.Localize, which receives the shared Instance along
            // with the key and values.
            return Messages.Localize(Instance, messageKey, values);
        }

        /// <summary>Creates an exception with a formatted message.</summary>
        /// <param name="className">The name of an inner class.</param>
        /// <param name="messageKey">A message key.</param>
        /// <param name="values">This is an argument array that is used to format the message.</param>
        /// <returns>The exception.</returns>
        public static ProviderException CreateException(string className, string messageKey, params object[] values) {
            // The class name is passed through GetOuterClassName before it reaches
            // Messages.CreateError.
            return Messages.CreateError(Instance, GetOuterClassName(className), messageKey, values);
        }

        /// <summary>Gets an outer class name.</summary>
        /// <param name="innerClassName">The name of an inner class.</param>
        /// <returns>An outer class name.</returns>
        private static string GetOuterClassName(string innerClassName) {
            // Appends a fixed suffix: "Oracle" becomes "OracleDataAccess". A null name gives just
            // "DataAccess", since concatenation treats null as empty.
            return innerClassName + "DataAccess";
        }
    }
}
