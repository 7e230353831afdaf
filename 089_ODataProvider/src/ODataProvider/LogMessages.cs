/*
 * Holds a single shared table that maps the message ids used in log calls to the text that is
 * written, and resolves ids through it. Format hands an id and its arguments to ErrorBuilder.N
 * with the shared instance as resolver. ResolveString swaps in the mapped text only when the
 * source equals ErrorBuilder.T; for any other source, or for an unknown id, it returns the id
 * unchanged. Ids must match their keys exactly, including the double spaces in keys such as
 * "Executed  catalog query".
 */
using EvdeFen.Sql;

namespace ODataProvider
{
    class LogMessages : IStringResolver
    {
        /// <summary>
        /// Created once by the static constructor; Format always uses it.
        /// </summary>
        public static LogMessages Instance;

        /// <summary>
        /// Keys are the ids that callers pass; values are the text that is written, often the same
        /// id with a final period or comma added.
        /// </summary>
        private KeyValueMap<string, string> messages = null;

        static LogMessages() {  Instance = new LogMessages();  }

        protected internal LogMessages() 
        {
            messages = new KeyValueMap<string, string>();

            // Example: "Success: ({0} ms)" resolves to "Success: ({0} ms).", so callers keep
            // passing the id and the period comes from this table.
            messages.N("Page successful: {0} results ({1} ms)", "Page successful: {0} results ({1} ms).");
            messages.N("Success: {0} results ({1} ms)", "Success: {0} results ({1} ms).");
            messages.N("Success: ({0} ms)", "Success: ({0} ms).");
            messages.N("NextPage: [{0}]", "NextPage: [{0}]. ");
            messages.N("Executed query: [{0}]", "Executed query: [{0}].");
            messages.N("Executing query: [{0}]", "Executing query: [{0}].");
            messages.N("Executed batch {0} on [{1}]. Operations: {2}. Affected rows: {3}. Failures: {4}.", "Executed batch {0} on [{1}]. Operations: {2}. Affected rows: {3}. Failures: {4}.");
            // The mapped text starts with a space, so it can follow another message directly.
            messages.N("Mode: [Schema Only]", " Mode: [Schema Only].");
            messages.N("Cache: {0} rows inserted or updated.", "Cache: {0} rows inserted or updated.");
            // The mapped text keeps only two placeholders, so a third argument passed with this id
            // does not appear in the output.
            messages.N("Opened {0} connection. Version: {1}. Git: {2}.", "Opened {0} connection. Version: {1}.");
            messages.N("Edition: [{0}].", "Edition: [{0}].");
            messages.N("Connection String: {0}", "Connection String: {0}");
            // The key has two spaces after "Executed", and the text ends with a comma rather than
            // a period.
            messages.N("Executed  catalog query", "Executed catalog query,");
            messages.N("Executing catalog query", "Executing catalog query.");
            messages.N("Executed  schema query: [{0}]", "Executed schema query: [{0}],");
            messages.N("Executing schema query: [{0}]", "Executing schema query: [{0}].");
            messages.N("Executed  table schema query: Table: [{0}]", "Executed table schema query: Table: [{0}], ");
            messages.N("Executing table schema query: [{0}]", "Executing table schema query: [{0}]. ");
            messages.N("Executed  view schema query: [{0}]", "Executed view schema query: [{0}],");
            messages.N("Executing view schema query: [{0}]", "Executing view schema query: [{0}].");
            messages.N("Executed  column schema query: [{0}]", "Executed column schema query: [{0}], ");
            messages.N("Executing column schema query: [{0}]", "Executing column schema query: [{0}]. ");
            messages.N("Executed procedure schema query: [{0}]", "Executed procedure schema query: [{0}], ");
            messages.N("Executing procedure schema query: [{0}]", "Executing procedure schema query: [{0}], ");
            messages.N("Executed procedure parameters schema query: [{0}]", "Executed procedure parameters schema query: [{0}]. ");
            messages.N("Executing procedure parameters schema query: [{0}]", "Executing procedure parameters schema query: [{0}],");
            messages.N("Executed procedure schema query: [{0}]", "Executed function schema query: [{0}], ");
            messages.N("Executing procedure schema query: [{0}]", "Executing function schema query: [{0}], ");
            messages.N("Executed procedure parameters schema query: [{0}]", "Executed function parameters schema query: [{0}]. ");
            messages.N("Executing procedure parameters schema query: [{0}]", "Executing function parameters schema query: [{0}],");
            messages.N("Executed  indexes schema query: [{0}]", "Executed indexes schema query: [{0}],");
            messages.N("Executing indexes schema query: [{0}]", "Executing indexes schema query: [{0}].");
            messages.N("Executing cache query: [{0}]", "Executing cache query: [{0}] ");
            messages.N("Executed  cache query: [{0}]", "Executed cache query: [{0}] ");
            messages.N("Executed  query: [{0}].  Success: {1} rows deleted {2}  rows inserted/updated ({3} ms).", "Executed query: [{0}].  Success: {1} rows deleted {2}  rows inserted/updated ({3} ms).");
            messages.N("Args: [{0}].", "Args: [{0}].");
            messages.N("Error: {0}", "Error: {0}");
            messages.N("Cache failed: {0}", "Cache failed: {0}");
            messages.N("Warning: {0}", "Warning: {0}");
            messages.N("Invalid object name '{0}'", "Invalid object name '{0}'.");
            messages.N("Column {0} datatype '{1}' does not match the datatype found in the cache.", "Column {0} datatype '{1}' does not match the datatype found in the cache.");
            messages.N("Column {0} size ({1}) does not match the column size found in the cache ({2}).", "Column {0} size ({1}) does not match the column size found in the cache ({2}).");
            // The id and the text are identical, including their spelling, so callers must pass it
            // exactly as written.
            messages.N("Warning: ReplicateIgnoreDeletedErrors is set to true, an error occured in GETDELETED but was ignored.", "Warning: ReplicateIgnoreDeletedErrors is set to true, an error occured in GETDELETED but was ignored.");
            messages.N("Packet parsing error", "Packet parsing error");
            messages.N("Connection: PreLogin", "Connection: PreLogin");
            messages.N("Connection: TLS Negotiation Hello", "Connection: TLS Negotiation Hello");
            messages.N("Connection: TLS Key Exchange", "Connection: TLS Key Exchange");
            messages.N("Connection: Application Data", "Connection: Application Data");
            messages.N("Connection: Login", "Connection: Login");
            messages.N("SQL Batch: {0}", "SQL Batch: {0}");
            messages.N("System Query: {0}", "System query: {0}");
            messages.N("RPCBatch: {0}", "RPCBatch: {0}");
            messages.N("Parameter: {0}", "Parameter: {0}");
            messages.N("Parameter: {0} - {1}", "Parameter: {0} - {1}");
            messages.N("SMP Request Raw: ", "SMP Request Raw: ");
            messages.N("SMP Request: {0}", "SMP Request: {0}");
            messages.N("TDS Request Raw(Fragment):", "TDS Request Raw(Fragment): ");
            messages.N("TDS Request Raw:", "TDS Request Raw: ");
            messages.N("TDS Request: {0}", "TDS Request: {0} ");
            messages.N("The SYN SMP packet is missed", "The SYN SMP packet is missed ");
            // The id and the text use different wording: the written form is "Param @{0}:
            // DataType: {1}, Value: {2}.".
            messages.N("[Parameter Column:{0}, DataType:{1}, Value:{2}]", "Param @{0}: DataType: {1}, Value: {2}.");
            messages.N("Batch Processor: Prepared Parameters: {0}.", "Batch Processor: Prepared Parameters: {0}.");
            messages.N("Batch Processor: Preparing statement: [{0}].", "Batch Processor: Preparing statement: [{0}].");
            messages.N("Get last modified datetime from '{0}' cache table.", "Get last modified datetime from '{0}' cache table.");
            messages.N("The [{0}] cache table is locked.", "The [{0}] cache table is locked.");
        }

        /// <summary>
        /// Calls Equals on source, so a null source throws NullReferenceException; a mapped value
        /// of null keeps the original message.
        /// </summary>
        public string ResolveString(string source, string message)
        {
            string result = message;
            if (source.Equals(ErrorBuilder.T))
            {
                string mapped = messages.N(message);
                if (mapped != null)
                {
                    result = mapped;
                }
            }

            return result;
        }


        /// <summary>
        /// Example: EntityProvider builds its warnings with Format("Warning: {0}", text), which
        /// resolves through this table.
        /// </summary>
        public static string Format(string msgId, params object[] parms)
        {
            return ErrorBuilder.N((IStringResolver)Instance, msgId, parms);
        }
    }
}
