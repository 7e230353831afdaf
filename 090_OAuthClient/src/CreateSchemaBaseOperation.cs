/*
 * Writes a new .rsd script file, named after the TableName input, into the location folder, using
 * column, header and per-method text that subclasses supply. Run first checks that the folder
 * exists, that the resolved path stays inside it, and that the file is absent; with CreateNotExist
 * set, an existing file instead ends the run reporting zero affected tables. It then requires each
 * per-column input list to be as long as ColumnNames before it calls BuildColumnBlock,
 * BuildHeaderBlock and BuildMethodBlock for each entry in MethodNames. Context and Connection are
 * stored on the instance so the subclass builders can read them during Run.
 */
using EvdeFen.Sql;
using MelmeTro;
using System;
using System.IO;
namespace OAuthClient {
internal abstract class CreateSchemaBaseOperation : MIRORELOperation {
    /// <summary>
    /// The order of this array sets the order of the api:script method blocks in the output.
    /// </summary>
    public static string[] MethodNames=new[] {"GET", "POST", "MERGE", "DELETE"};
    protected internal MIRORELContext Context;
    protected internal IConnection Connection;
    /// <summary>
    /// Returns the column text placed inside api:info; Run calls it only after the column input
    /// counts have been checked.
    /// </summary>
    protected internal abstract string BuildColumnBlock();
    protected internal abstract string BuildHeaderBlock();
    /// <summary>
    /// Returning an empty string for a method leaves out that method's whole api:script element.
    /// </summary>
    protected internal abstract string BuildMethodBlock(string method);
    public string Info() {
      return null;
    }

    public void Exec(MIRORELContext context) {
      Run(context);
    }

    public void Run(MIRORELContext context) {
      Context = context;
      Connection = (IConnection)context.GetObject("connection");
      string location = context.GetInput("location");
      string tableName = context.GetInput("TableName");
      string description = "";
      // CreateNotExist is read with false as the fallback value given to kd.
      bool createNotExist = StringUtil2.kd(context.GetInput("CreateNotExist"), false);
      // Joins location with TableName plus .rsd, so TableName Orders gives a path ending in
      // Orders.rsd inside location.
      string filePath = StringUtil2.V(location, tableName + ".rsd");
      if (!StringUtil2.cA(location)) {
        throw ErrorFactory.Y("CreateSchemaBase", "The {0} folder does not exist.", new object[] {location});
      }

      // A TableName containing parent-directory segments can resolve outside location, so it is
      // rejected here before anything is written.
      if (!IsInsideFolder(location, filePath)) {
        throw ErrorFactory.Y("CreateSchemaBase", "The {0} file is outside the {1} folder.", new object[] {filePath, location});
      }

      if (StringUtil2.cT(filePath)) {
        if (createNotExist) {
          // An existing file with CreateNotExist set is not an error: the run reports zero
          // affected tables, pushes the item and writes nothing.
          context.SetOutput("AffectedTables", "0");
          context.PushItem();
          return;
        }

        throw ErrorFactory.Y("CreateSchemaBase", "The {0} file exists.", new object[] {filePath});
      }

      TextBuilder2 builder = new TextBuilder2();
      builder.nwd("<api:script xmlns:api=\"http://apiscript.com/ns?v1\" xmlns:xs=\"http://www.w3.org/2001/XMLSchema\" xmlns:other=\"http://apiscript.com/ns?v1\">\n\n");
      builder.nwd("  <api:info title=\"" + tableName + "\" desc=\"" + description + "\" other:version=\"20\" ");
      builder.nwd(GetInfoAttributes());
      builder.nwd(">\n");
      builder.nwd("    <!-- You can modify the name, type, and column size here.  The name must match the values in the api:script block below -->\n");
      int count = Context.GetInputCount("ColumnNames");
      // Each per-column input list is read in parallel with ColumnNames, so a length mismatch in
      // any of them is rejected before any column text is built.
      if (count != context.GetInputCount("ColumnAutoIncrements") ||
          count != context.GetInputCount("ColumnDataTypes") ||
          count != context.GetInputCount("ColumnSizes") ||
          count != context.GetInputCount("ColumnScales") ||
          count != context.GetInputCount("ColumnIsKeys") ||
          count != context.GetInputCount("ColumnIsNulls") ||
          count != context.GetInputCount("ColumnDefaults")) {
        throw ErrorFactory.Y("Create SchemaBase", "The count of attribute for columns does not match.", System.Array.Empty<object>());
      }

      builder.nwd(BuildColumnBlock());
      builder.nwd("  </api:info>\n\n");
      builder.nwd(BuildHeaderBlock());
      for (int index=0; index<MethodNames.Length; index++) {
        string block=BuildMethodBlock(MethodNames[index]);
        if (!StringUtil2.Tk(block)){
          builder.nwd("  <api:script method=\"").nwd(MethodNames[index]).nwd("\">\n");
          builder.nwd(block);
          builder.nwd("  </api:script>\n");
        }
      }
      builder.nwd("</api:script>");
      try {
        // AffectedTables becomes 1 only after the write returns. Any exception from the write or
        // the push is rethrown as a CreateSchemaBase error that carries the original exception
        // text.
        FileLoader.V(context, builder.ToString(), filePath, 2, false);
        context.SetOutput("AffectedTables", "1");
        context.PushItem();
      } catch (Exception ex) {
        throw ErrorFactory.Y("CreateSchemaBase", "Writing CreateSchema script is failed. Error:{0}", new object[] {
          StringUtil2.wZ(ex)
        });
      }
    }

    /// <summary>
    /// Extra text placed in the api:info start tag after the version attribute; the base returns an
    /// empty string.
    /// </summary>
    protected internal virtual string GetInfoAttributes() {
      return "";
    }

    /// <summary>
    /// Resolves both paths to absolute form and runs an ordinal prefix test. The separator appended
    /// to the base stops a sibling such as /data/schemas2/x.rsd from matching the base
    /// /data/schemas. An empty folder stands for the current directory.
    /// </summary>
    private static bool IsInsideFolder(string folder, string path) {
      string baseDir = Path.GetFullPath(string.IsNullOrEmpty(folder) ? "." : folder);
      if (!baseDir.EndsWith(Path.DirectorySeparatorChar.ToString()) && !baseDir.EndsWith(Path.AltDirectorySeparatorChar.ToString())) {
        baseDir += Path.DirectorySeparatorChar;
      }

      return Path.GetFullPath(path).StartsWith(baseDir, StringComparison.Ordinal);
    }

}
}
