/*
 * Holds a table from message templates to replacement texts and serves it as an IStringResolver.
 * Format hands the single Instance, created by the static constructor, to Messages.Localize
 * together with the template and arguments. ResolveString returns the table's text only when the
 * context equals Messages.JapaneseCulture and the template is a key; otherwise the template comes
 * back unchanged. Callers such as EngineContext pass templates like "Warning: {0}" and "Invalid
 * object name '{0}'", which must match a key character for character.
 */
using System;
using EvdeFen.Sql;

namespace DataAccess
{
  internal class MessageCatalog : IStringResolver
  {
    public static MessageCatalog Instance; // singleton pattern

    // <[key], [value]>  where key is unlocalized description and value is localized description
    private KeyValueMap<string, string> m_resources;

    static MessageCatalog()
    {
      Instance = new MessageCatalog();
    }

    protected internal MessageCatalog()
    {
      // Keys are the templates as callers write them, and values are what is returned instead.
      // Many values differ only by an added period or space; for example, "Invalid object name
      // '{0}'" becomes "Invalid object name '{0}'.".
      m_resources = new KeyValueMap<string, string>();

      m_resources.x("Page successful: {0} results ({1} ms)", "Page successful: {0} results ({1} ms).");
      m_resources.x("Success: {0} results ({1} ms)", "Success: {0} results ({1} ms).");
      m_resources.x("Success: ({0} ms)", "Success: ({0} ms).");
      m_resources.x("NextPage: [{0}]", "NextPage: [{0}]. ");
      m_resources.x("Executed query: [{0}]", "Executed query: [{0}].");
      m_resources.x("Executing query: [{0}]", "Executing query: [{0}].");
      m_resources.x("Executed batch {0} on [{1}]. Operations: {2}. Affected rows: {3}. Failures: {4}.", "Executed batch {0} on [{1}]. Operations: {2}. Affected rows: {3}. Failures: {4}.");
      m_resources.x("Mode: [Schema Only]", " Mode: [Schema Only].");
      m_resources.x("Cache: {0} rows inserted or updated.", "Cache: {0} rows inserted or updated.");
      m_resources.x("Opened {0} connection. Version: {1}.", "Opened {0} connection. Version: {1}.");
      m_resources.x("Edition: [{0}].", "Edition: [{0}].");
      m_resources.x("Connection String: {0}", "Connection String: {0}");
      // These keys have two spaces after "Executed", so a caller must use the double-spaced form
      // to get a match; the values have one space.
      m_resources.x("Executed  catalog query", "Executed catalog query,");
      m_resources.x("Executing catalog query", "Executing catalog query.");
      m_resources.x("Executed  schema query: [{0}]", "Executed schema query: [{0}],");
      m_resources.x("Executing schema query: [{0}]", "Executing schema query: [{0}].");
      m_resources.x("Executed  table schema query: Table: [{0}]", "Executed table schema query: Table: [{0}], ");
      m_resources.x("Executing table schema query: [{0}]", "Executing table schema query: [{0}]. ");
      m_resources.x("Executed  view schema query: [{0}]", "Executed view schema query: [{0}],");
      m_resources.x("Executing view schema query: [{0}]", "Executing view schema query: [{0}].");
      m_resources.x("Executed  column schema query: [{0}]", "Executed column schema query: [{0}], ");
      m_resources.x("Executing column schema query: [{0}]", "Executing column schema query: [{0}]. ");
      m_resources.x("Executed  procedure schema query: [{0}]", "Executed procedure schema query: [{0}], ");
      m_resources.x("Executed  procedure parameters schema query: [{0}]", "Executed procedure parameters schema query: [{0}]. ");
      m_resources.x("Executing procedure parameters schema query: [{0}]", "Executing procedure parameters schema query: [{0}],");
      m_resources.x("Executed  indexes schema query: [{0}]", "Executed indexes schema query: [{0}],");
      m_resources.x("Executing indexes schema query: [{0}]", "Executing indexes schema query: [{0}].");
      m_resources.x("Executing cache query: [{0}]", "Executing cache query: [{0}] ");
      m_resources.x("Executed  cache query: [{0}]", "Executed cache query: [{0}] ");
      m_resources.x("Executed  query: [{0}].  Success: {1} rows deleted {2}  rows inserted/updated ({3} ms).", "Executed query: [{0}].  Success: {1} rows deleted {2}  rows inserted/updated ({3} ms).");
      m_resources.x("Args: [{0}].", "Args: [{0}].");
      m_resources.x("Error: {0}", "Error: {0}");
      m_resources.x("Cache failed: {0}", "Cache failed: {0}");
      m_resources.x("Warning: {0}", "Warning: {0}");
      m_resources.x("Invalid object name '{0}'", "Invalid object name '{0}'.");
      m_resources.x("Column {0} datatype '{1}' does not match the datatype found in the cache.", "Column {0} datatype '{1}' does not match the datatype found in the cache.");
      m_resources.x("Column {0} size ({1}) does not match the column size found in the cache ({2}).", "Column {0} size ({1}) does not match the column size found in " + "the cache ({2}).");
      m_resources.x("Warning: ReplicateIgnoreDeletedErrors is set to true, an error occured in GETDELETED but was ignored.", "Warning: ReplicateIgnoreDeletedErrors is set " + "to true, an error occured in GETDELETED but was ignored.");

      // Fixed labels without placeholders map to themselves, so resolving them returns the same
      // text either way.
      m_resources.x("Packet parsing error", "Packet parsing error");
      m_resources.x("Connection: PreLogin", "Connection: PreLogin");
      m_resources.x("Connection: TLS Negotiation Hello", "Connection: TLS Negotiation Hello");
      m_resources.x("Connection: TLS Key Exchange", "Connection: TLS Key Exchange");
      m_resources.x("Connection: Application Data", "Connection: Application Data");
      m_resources.x("Connection: Login", "Connection: Login");

      m_resources.x("SQL Batch: {0}", "SQL Batch: {0}");
      m_resources.x("System Query: {0}", "System query: {0}");

      m_resources.x("RPCBatch: {0}", "RPCBatch: {0}");
      m_resources.x("Parameter: {0}", "Parameter: {0}");
      m_resources.x("Parameter: {0} - {1}", "Parameter: {0} - {1}");
      m_resources.x("SMP Request Raw: ", "SMP Request Raw: ");
      m_resources.x("SMP Request: {0}", "SMP Request: {0}");
      m_resources.x("TDS Request Raw(Fragment):", "TDS Request Raw(Fragment): ");
      m_resources.x("TDS Request Raw:", "TDS Request Raw: ");
      m_resources.x("TDS Request: {0}", "TDS Request: {0} ");
      m_resources.x("The SYN SMP packet is missed", "The SYN SMP packet is missed ");

      // The value reshapes this message but keeps the three placeholders in the same order, so the
      // arguments given for the key still fill it correctly.
      m_resources.x("[Parameter Column:{0}, DataType:{1}, Value:{2}]", "Param @{0}: DataType: {1}, Value: {2}.");
      m_resources.x("Batch Processor: Prepared Parameters: {0}.", "Batch Processor: Prepared Parameters: {0}.");
      m_resources.x("Batch Processor: Preparing statement: [{0}].", "Batch Processor: Preparing statement: [{0}].");

      m_resources.x("Get last modified datetime from '{0}' cache table.", "Get last modified datetime from '{0}' " + "cache table.");
      m_resources.x("The [{0}] cache table is locked.", "The [{0}] cache table " + "is locked.");
    }

    /// <summary>
    /// A null context throws NullReferenceException from Equals. A missing key, or a null stored
    /// value, leaves the template as passed.
    /// </summary>
    public String ResolveString(String context, String unlocalizedString)
    {
      String localizedMessage = unlocalizedString;
      if (context.Equals(Messages.JapaneseCulture))
      {
        String loc = m_resources.J(unlocalizedString);
        if (loc != null)
        {
          localizedMessage = loc;
        }
      }
      return localizedMessage;
    }

    public static String Format(String url, params Object[] args)
    {
      return Messages.Localize(Instance, url, args);
    }
  }
}
