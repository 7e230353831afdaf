/*
 * Lets SELECT queries with a CROSS APPLY chain over JSONTABLE, XMLTABLE, CSVTABLE or STRING_SPLIT
 * run against the wrapped data access. CrossApplyParser rewrites the query, the rewritten query
 * runs through the wrapped access, and each output column is then served either from a base result
 * column or from a table-valued source built over that result. BuildBindings maps each selected
 * column to its source, CreateFormatters builds one source per CROSS APPLY in chain order, and
 * CreateReaders joins the two. Statements with no CROSS APPLY pass straight through to the base.
 */
using EvdeFen.Sql;
using System;
namespace OAuthClient {
internal class TableValuedFunctionProxy : ProxyIDataAccess {
    private IDataConnection connection;
    /// <summary>
    /// True when kC matches the name to XMLTABLE, JSONTABLE or CSVTABLE.
    /// </summary>
    public static bool IsTableValuedFunction(string name){
      return StringUtil2.kC(name, "XMLTABLE") || StringUtil2.kC(name, "JSONTABLE") || StringUtil2.kC(name, "CSVTABLE");
    }

    /// <summary>
    /// The given access is wrapped first in EnhancedQueryAccess and then in CachingDataAccess
    /// before it reaches the base proxy.
    /// </summary>
    public TableValuedFunctionProxy(IDataConnection connection, IDataAccess access) : base(connection, new CachingDataAccess(connection, new EnhancedQueryAccess(connection, access))){
      this.connection=connection;
    }

    public override PreparedResult PrepareQuery(IDataStatement statement) {
      SqlParser parser=statement.GetQuery().GetQuery();
      if(UsesCrossApply(parser)){
        // The parser writes a value into element 0 that becomes the index of the first source in
        // CreateFormatters; each later CROSS APPLY gets the next number.
        int[] firstIndex=new int[1];
        SQLQuery query=CrossApplyParser.E(statement.GetQuery(), firstIndex);
        ColumnBinding[] bindings=BuildBindings(parser, query);
        // Preparation uses a new statement, so the caller's query is left unchanged here, unlike
        // in ExecuteQuery.
        IDataStatement rewritten=CreateStatement(query);
        PreparedResult prepared=base.PrepareQuery(rewritten);
        ResultSetFactory factory=new ResultSetFactory((IDataSession)connection,null);
        IResultSet resultSet;
        IColumnFormatter[] formatters;
        IColumnReader[] readers;
        EvdeFen.Sql.ColumnInfo[] columns=prepared.GetColumns();
        // An empty result set with the prepared columns lets the sources and readers be built
        // exactly as in ExecuteQuery, so the reported metadata matches what execution returns.
        resultSet=factory.g(columns, (ItemQueue<ItemList2>)null).H();
        formatters=CreateFormatters(parser, firstIndex[0], resultSet);
        readers=CreateReaders(bindings, formatters, resultSet);
        return new PreparedResult(InfoUtilities.ConvertToMetaInfos(new TableValuedResultSet(resultSet, (IDataSession)connection, readers, formatters).GetMetadata()), null);
      } else {
        return base.PrepareQuery(statement);
      }
    }

    public override IResultSet ExecuteQuery(IDataStatement statement, QueryParameterCollection parameters, int maxRows) {
      SqlParser parser=statement.GetQuery().GetQuery();
      if(UsesCrossApply(parser)){
        int[] firstIndex=new int[1];
        SQLQuery query=CrossApplyParser.E(statement.GetQuery(), firstIndex);
        ColumnBinding[] bindings=BuildBindings(parser, query);
        // The caller's statement is rewritten in place before it runs.
        statement.GetQuery().SetQuery(query.GetQuery());
        IResultSet resultSet=base.ExecuteQuery(statement, parameters, maxRows);
        try{
          IColumnFormatter[] formatters=CreateFormatters(parser, firstIndex[0], resultSet);
          IColumnReader[] readers=CreateReaders(bindings, formatters, resultSet);
          return new TableValuedResultSet(resultSet, (IConnection)connection, readers, formatters);
        } catch (Exception ex) {
          if(resultSet != null){
            try{
              resultSet.Close();
            } catch (Exception) {
            }

          }

          throw ex;
        }
      } else {
        return base.ExecuteQuery(statement, parameters, maxRows);
      }
    }

    /// <summary>
    /// Each selected column is resolved in this order: a general column declared by a CROSS APPLY
    /// reads through that source; otherwise the first rewritten column whose alias matches under kC
    /// gives its ordinal; otherwise the column is marked unmatched with ordinal -1 and no source.
    /// </summary>
    private ColumnBinding[] BuildBindings(SqlParser parser, SQLQuery query) {
      SqlCrossApply firstCrossApply=parser.GetSelect().GetTable().GetCrossApply();
      SqlCollection<SqlColumn> columns=parser.GetSelect().GetColumns();
      SqlCollection<SqlColumn> rewrittenColumns=query.GetQuery().GetSelect().GetColumns();
      ColumnBinding[] bindings=new ColumnBinding[columns.Size()];
      for(int index=0; index < columns.Size(); index++){
        SqlColumn column=columns.Get(index);
        if(column is SqlGeneralColumn){
          SqlCrossApply crossApply=FindDeclaringCrossApply(column, firstCrossApply);
          if(crossApply != null){
            bindings[index]=new ColumnBinding(column, -1, crossApply);
            continue;
          }

        }

        for(int ordinal=0; ordinal < rewrittenColumns.Size(); ordinal++){
          SqlColumn rewritten=rewrittenColumns.Get(ordinal);
          if(StringUtil2.kC(column.GetAlias(), rewritten.GetAlias())){
            bindings[index]=new ColumnBinding(column, ordinal, null);
            break;
          }

        }

        if(bindings[index] == null){
          bindings[index]=new ColumnBinding(column, -1, null);
        }

      }

      return bindings;
    }

    /// <summary>
    /// A column bound to a real table is not a CROSS APPLY output. A column with no table, or with
    /// a pseudo table, is checked against each CROSS APPLY in the chain, and the first one that
    /// declares it wins.
    /// </summary>
    private SqlCrossApply FindDeclaringCrossApply(SqlColumn column, SqlCrossApply firstCrossApply) {
      SqlTable table=column.GetTable();
      if(table != null && !table.IsPseudoTable()){
        return null;
      }

      for(SqlCrossApply crossApply=firstCrossApply; crossApply != null; crossApply=crossApply.GetCrossApply()){
        if(crossApply.DeclaresColumn(column, false)){
          return crossApply;
        }

      }

      return null;
    }

    /// <summary>
    /// A stored parse failure is thrown here, so both entry points raise parse errors before
    /// routing the query. Non-SELECT statements never take the CROSS APPLY path.
    /// </summary>
    private SqlCrossApply GetCrossApply(SqlParser parser) {
      if(parser.failedParseException != null){
        throw parser.failedParseException;
      }

      if(parser.GetStatementType() != StatementType.SELECT){
        return null;
      }

      return parser.GetSelect().GetTable().GetCrossApply();
    }

    private bool UsesCrossApply(SqlParser parser) {
      return GetCrossApply(parser) != null;
    }

    /// <summary>
    /// Walks the chain from the first CROSS APPLY. Each one must define at least one column in its
    /// WITH clause, and STRING_SPLIT must define exactly one; any other function name is rejected.
    /// </summary>
    private IColumnFormatter[] CreateFormatters(SqlParser parser, int startIndex, IResultSet resultSet) {
      SqlCrossApply crossApply=parser.GetSelect().GetTable().GetCrossApply();
      ItemList<IColumnFormatter> formatters=new ItemList<IColumnFormatter>();
      int index=startIndex;
      while(crossApply != null){
        string functionName=CrossApplyParser.l(crossApply);
        if(crossApply.GetColumnDefinitions().Size() == 0){
          throw SqlErrorFactory.S("SqlException", "Table-valued function requires '{0}' at least 1 column definition in the WITH clause.", new object[] {functionName});
        }

        if(StringUtil2.kC("JSONTABLE", functionName)){
          formatters.Add(new JsonTableSource(resultSet, index, crossApply));
        } else if(StringUtil2.kC("XMLTABLE", functionName)){
          formatters.Add(new XmlTableSource(resultSet, index, crossApply));
        } else if(StringUtil2.kC("CSVTABLE", functionName)){
          formatters.Add(new CsvTableSource(resultSet, index, crossApply));
        } else if(StringUtil2.kC("STRING_SPLIT", functionName)){
          if(crossApply.GetColumnDefinitions().Size() > 1){
            throw SqlErrorFactory.S("SqlException", "STRING_SPLIT table-valued function only supports a single column definition.", System.Array.Empty<object>());
          }

          formatters.Add(new StringSplitSource(resultSet, index, crossApply));
        } else{
          throw SqlErrorFactory.S("SqlException", "CROSS APPLY clause is followed by unsupported table-valued function '{0}'.", new object[] {functionName});
        }

        crossApply=crossApply.GetCrossApply();
        index++;
      }

      return formatters.S();
    }

    /// <summary>
    /// An unmatched column gets a raw mapping of the parsed column. A CROSS APPLY column reads
    /// through its source using the column definition with the same name. Any other column copies
    /// from the base result at its ordinal.
    /// </summary>
    private IColumnReader[] CreateReaders(ColumnBinding[] bindings, IColumnFormatter[] formatters, IResultSet resultSet) {
      EvdeFen.Sql.ColumnInfo[] metadata=resultSet.GetMetadata();
      IColumnReader[] readers=new IColumnReader[bindings.Length];
      for(int index=0; index < readers.Length; index++){
        SqlColumn column=bindings[index].GetColumn();
        if(bindings[index].IsUnmatched()){
          readers[index]=new RawColumnMapping(column);
        } else if(bindings[index].HasCrossApply()){
          SqlCrossApply crossApply=bindings[index].GetCrossApply3();
          SqlColumnDefinition definition=crossApply.GetColumnDef(column.GetColumnName());
          IColumnFormatter formatter=FindFormatter(formatters, crossApply);
          readers[index]=new CrossApplyColumnMapping(index, formatter, definition, column.GetAlias());
        } else{
          readers[index]=new OrdinalColumnMapping(metadata[bindings[index].GetOrdinal()], index);
        }

      }

      return readers;
    }

    /// <summary>
    /// Returns the source that claims this CROSS APPLY, or null when none does.
    /// </summary>
    private IColumnFormatter FindFormatter(IColumnFormatter[] formatters, SqlCrossApply crossApply) {
      foreach(IColumnFormatter formatter in formatters){
        if(formatter.IsCrossApply(crossApply)){
          return formatter;
        }

      }

      return null;
    }

    /// <summary>
    /// Records where one selected column gets its value: an ordinal into the rewritten result, a
    /// CROSS APPLY source, or neither.
    /// </summary>
    private sealed class ColumnBinding {
      private readonly int ordinal;
      private readonly SqlCrossApply crossApply;
      private readonly SqlColumn column;
      public ColumnBinding(SqlColumn column, int ordinal, SqlCrossApply crossApply){
        this.column=column;
        this.ordinal=ordinal;
        this.crossApply=crossApply;
      }

      public int GetOrdinal(){
        return this.ordinal;
      }

      public SqlColumn GetColumn(){
        return column;
      }


      public SqlCrossApply GetCrossApply3(){
        return crossApply;
      }

      public bool HasCrossApply(){
        return crossApply != null;
      }

      /// <summary>
      /// A binding with a CROSS APPLY has ordinal -1 but is not unmatched; only a binding with
      /// neither a source nor an ordinal is.
      /// </summary>
      public bool IsUnmatched() {
        return crossApply == null && this.ordinal < 0;
      }
    }
}
}
