/*
 * Writes a new .rsd schema script for one table into a folder named by the context's location
 * input. Run stores the context and connection first, so the abstract hooks it calls afterwards
 * can read both. It checks that the folder exists, that the target file stays inside it and that
 * it does not already exist, and that the per-column input lists agree in count. It then assembles
 * the script from the info element, the subclass's column XML, header XML and one script block per
 * HTTP method, and writes it out. It reports AffectedTables as 1 on a write and 0 when
 * CreateNotExist lets it skip an existing file.
 */
using System;
using System.IO;

using EvdeFen.Sql;

namespace DataAccess
{
  internal abstract class CreateSchemaBase : CacheHandlerBase
  {
    /// <summary>
    /// The array order sets the order of the method script blocks in the output, and each entry is
    /// passed to GetMethodScript.
    /// </summary>
    public static System.String[] HttpMethods = new System.String[] { "GET", "POST", "MERGE", "DELETE" };

    protected internal CacheContext Context;
    protected internal ProviderConnection Connection;

    public string Describe()
    {
      return null;
    }
    public void Execute(CacheContext context)
    {
      Run(context);
    }
    public void Run(CacheContext context)
    {
      Context = context;
      Connection = (ProviderConnection)context.dH("connection");
      string text = context.dN("location");
      string text2 = context.dN("TableName");
      string description = "";
      bool flag = StringUtil.Id(context.dN("CreateNotExist"), false);
      // The target file is the table name plus ".rsd", combined with the location by StringUtil.o.
      string text3 = StringUtil.o(text, text2 + ".rsd");
      if (!StringUtil.HJ(text))
      {
        throw ErrorFactory.Y("CreateSchemaBase", "The {0} folder does not exist.", text);
      }
      // Rejects table names that resolve outside the location folder, such as ones with ".."
      // segments or rooted paths.
      if (!IsInsideFolder(text, text3))
      {
        throw ErrorFactory.Y("CreateSchemaBase", "The table name {0} is not a valid schema file name.", text2);
      }
      if (StringUtil.C(text3))
      {
        // With CreateNotExist set, an existing file is not an error: zero affected tables are
        // reported and nothing is rewritten.
        if (flag)
        {
          context.WA("AffectedTables", "0");
          context.Pu();
          return;
        }
        throw ErrorFactory.Y("CreateSchemaBase", "The {0} file exists.", text3);
      }
      TextBuffer buffer = new TextBuffer();
      buffer.Append("<api:script xmlns:api=\"http://scripting.example/ns?v1\" xmlns:xs=\"http://www.w3.org/2001/XMLSchema\" xmlns:other=\"http://scripting.example/ns?v1\">\n\n");
      buffer.Append("  <api:info title=\"" + StringUtil.aL(text2) + "\" desc=\"" + description + "\" other:version=\"20\" ");
      buffer.Append(GetInfoAttributes());
      buffer.Append(">\n");
      buffer.Append("    <!-- You can modify the name, type, and column size here.  The name must match the values in the api:script block below -->\n");
      int num = Context.dX("ColumnNames");
      // All eight per-column inputs must match ColumnNames in count. For example, 3 names with 2
      // data types throws before any column XML is built.
      if (num != context.dX("ColumnAutoIncrements") || num != context.dX("ColumnDataTypes") || num != context.dX("ColumnSizes") || num != context.dX("ColumnScales") || num != context.dX("ColumnIsKeys") || num != context.dX("ColumnIsNulls") || num != context.dX("ColumnDefaults"))
      {
        throw ErrorFactory.Y("Create SchemaBase", "The count of attribute for columns does not match.");
      }
      buffer.Append(GetColumnsXml());
      buffer.Append("  </api:info>\n\n");
      buffer.Append(GetHeaderXml());
      for (int i = 0; i < HttpMethods.Length; i++)
      {
        string value = GetMethodScript(HttpMethods[i]);
        if (!StringUtil.IsNullOrEmpty(value))
        {
          buffer.Append("  <api:script method=\"").Append(HttpMethods[i]).Append("\">\n");
          buffer.Append(value);
          buffer.Append("  </api:script>\n");
        }
      }
      buffer.Append("</api:script>");
      try
      {
        // Any exception raised while writing or while pushing the result is rewrapped with its
        // message.
        FileWriter.f(context, buffer.ToString(), text3, 2, false);
        context.WA("AffectedTables", "1");
        context.Pu();
      }
      catch (Exception ex)
      {
        throw ErrorFactory.Y("CreateSchemaBase", "Writing CreateSchema script is failed. Error:{0}", StringUtil.sw(ex));
      }
    }
    private static bool IsInsideFolder(string folder, string path)
    {
      // An empty folder means the current directory. A separator is appended so that a base of
      // "/data/s" becomes "/data/s/" and "/data/sx/t.rsd" fails the ordinal, case-sensitive prefix
      // test.
      string basePath = Path.GetFullPath(string.IsNullOrEmpty(folder) ? "." : folder);
      if (!basePath.EndsWith(Path.DirectorySeparatorChar.ToString()) && !basePath.EndsWith(Path.AltDirectorySeparatorChar.ToString()))
      {
        basePath += Path.DirectorySeparatorChar;
      }
      string fullPath = Path.GetFullPath(path);
      return fullPath.StartsWith(basePath, StringComparison.Ordinal);
    }
    /// <summary>
    /// The returned text is placed right after `other:version="20" ` and before the closing "&gt;"
    /// of the info element.
    /// </summary>
    protected internal virtual string GetInfoAttributes()
    {
      return "";
    }
    protected internal abstract string GetColumnsXml();
    protected internal abstract string GetHeaderXml();

    /// <summary>
    /// Returning null or empty omits the script block for that method.
    /// </summary>
    protected internal abstract string GetMethodScript(string method);
  }
}
