namespace ODataProvider {
    // Copies of small interfaces that src/ODataProvider/System.Data.EvdeFen.OData.2.cs declares. That file is
    // still out of the build (it names the connection knot), so these copies of its lines compile instead;
    // they go when that file builds.

    /// <summary>The message translator of ErrorBuilder/ErrorMessages.</summary>
    internal interface IStringResolver
    {
        string ResolveString(string name, string defaultValue);
    }

    /// <summary>Where a decoder writes the characters it decodes (Redactor's StreamingDecoder).</summary>
    internal interface ICharWriter
    {
        void WriteChars(char[] buffer, int offset, int count);
    }

    /// <summary>What a metadata lock makes for a table or column (RefCountedLock).</summary>
    internal interface IValueFactory
    {
        object CreateValue(string catalog, string schema, string table, string column);
        object CreateValueAlt(string catalog, string schema, string table, string column);
    }

    // Copied as they stand there:
    internal interface IColumnReader
    {
      bool MoveNextColumn();
      object ReadColumnValue(EvdeFen.Sql.IResultSet resultSet, int index);
      string ReadColumnName(EvdeFen.Sql.IResultSet resultSet);
      EvdeFen.Sql.ColumnInfo GetCurrentColumn();
    }
    internal interface ISqlColumnBuilder
    {
      void SetNullable(bool nullable);
      bool IsPrimaryKey();
      bool IsIdentity();
      string ResolveColumnName(string name);
      EvdeFen.Sql.SqlColumnDefinition BuildColumnDefinition(EvdeFen.Sql.SqlColumn column);
      bool IsCrossApplyDefinition(EvdeFen.Sql.SqlCrossApply crossApply);
    }
    internal interface IParameterBinder
    {
      void BindParameter(EvdeFen.Sql.ILogger logger, byte[] data, object value, bool[] flags);
      bool HasParameters();
    }
    internal interface IConstraintVisitor
    {
      void VisitConstraint(ODataProvider.SqlStringBuilder builder);
      void VisitConstraintNamed(ODataProvider.SqlStringBuilder builder, string name);
    }
    internal interface IAliasResolver
    {
      void ResolveAlias(string alias);
      void ClearAliases();
    }
    internal interface IEventArgsWriter
    {
      string GetEventName();
      void SetEventState(ODataProvider.IStateHolder state);
    }
    internal interface IKeyProvider
    {
      string[] GetKeyNames();
    }
    internal interface ICharBufferWriter
    {
      void WriteCharsAll(char[] buffer);
      void WriteCharRange(char[] buffer, int offset, int count);
      void Flush();
      void Close();
    }
    internal interface IStateHolder
    {
      object GetState();
      void SetState(object state);
    }
    internal interface IStreamPosition
    {
      void Reset();
      void Seek();
      long GetPosition();
    }
    internal interface IPropertyStore
    {
      string GetProperty(string name);
      void SetProperty(string name, string value);
      void SetIntProperty(string name, int value);
      void RemoveProperty(string name);
      bool HasProperty(string name);
    }
    internal interface INameList
    {
      ODataProvider.ItemList2<string> GetNames();
      string GetNameAt(string name);
    }

    /// <summary>The callback that FilteredLogger hands each log line to.</summary>
    internal interface INameProvider
    {
      void GetName(string name);
    }
}
