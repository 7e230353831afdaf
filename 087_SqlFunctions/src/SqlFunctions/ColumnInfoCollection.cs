using System;

namespace SqlFunctions
{
    /// <summary>
    /// Column metadata list with lookup by index and by name, qualified lookup, filtering and
    /// ordering by catalog, schema, table and column.
    /// </summary>
    internal partial class ColumnInfoCollection : ComparableList<EvdeFen.Sql.ColumnInfo>
    {
    public ColumnInfoCollection(EvdeFen.Sql.ColumnInfo[] columns)
      : base(columns)
    {
    }

    public ColumnInfoCollection()
      : base(new EvdeFen.Sql.ColumnInfo[0])
    {
    }

    public EvdeFen.Sql.ColumnInfo GetColumn(int index)
    {
      return this.GetItem(index);
    }

    public EvdeFen.Sql.ColumnInfo GetColumnByName(string name)
    {
      return this.GetItemByName(name);
    }

    public string GetTableName2(int index)
    {
      return this.GetItem(index).GetTableName();
    }

    public string GetColumnName2(int index)
    {
      return this.GetItem(index).GetColumnName();
    }

    public string GetColumnNameByName(string name)
    {
      return this.GetItemByName(name).GetColumnName();
    }

        public string GetColumnAlias2(int index)
        {
            return this.GetItem(index).GetColumnAlias();
        }

        public int GetDataTypeAt(int index)
        {
            return this.GetItem(index).GetDataType();
        }

        public int GetDataTypeByName(string name)
        {
            return this.GetItemByName(name).GetDataType();
        }

    public bool IsReadonlyByName(string name)
    {
      return this.GetItemByName(name).GetIsReadonly();
    }

        public bool IsKeyAt(int index)
        {
            return this.GetItem(index).GetIsKey();
        }

        public bool IsKeyByName(string name)
        {
            return this.GetItemByName(name).GetIsKey();
        }

        public bool HasColumn(string table, string column)
        {
            return this.FindColumn(table, column) != null;
        }

    protected internal override string GetItemValue(EvdeFen.Sql.ColumnInfo column, string property) { return GetColumnProperty(column, property); }
    protected internal string GetColumnProperty(EvdeFen.Sql.ColumnInfo column, string property)
    {
      if (StringUtil2.EqualsIgnoreCase("CatalogName", property))
        return column.GetCatalogName();
      if (StringUtil2.EqualsIgnoreCase("SchemaName", property))
        return column.GetSchemaName();
      if (StringUtil2.EqualsIgnoreCase("TableName", property))
        return column.GetTableName();
      if (StringUtil2.EqualsIgnoreCase("ColumnName", property))
        return column.GetColumnName();
      // Any unknown property name falls back to the table name.
      return column.GetTableName();
    }

        public EvdeFen.Sql.ColumnInfo FindColumn(string table, string column)
        {
            int index = this.IndexOfColumn(table, column);
            EvdeFen.Sql.ColumnInfo result;
            try
            {
                // An invalid index throws ProviderException, which is turned into null here.
                result = ((index > -1) ? this.GetItem(index) : null);
            }
            catch (ProviderException)
            {
                result = null;
            }
            return result;
        }

        public int IndexOfColumn(string table, string column)
        {
            return this.IndexOfQualifiedColumn(null, table, column);
        }

        /// <summary>
        /// The arguments shift by one position: table goes to tableAlias and tableAlias goes to
        /// column, so this is called with table as null.
        /// </summary>
        public int IndexOfQualifiedColumn(string table, string tableAlias, string column)
        {
            return this.IndexOfFullColumn(null, table, tableAlias, column);
        }

        /// <summary>
        /// Returns the first match or -1. An alias is used only when it is set and differs from the
        /// matching name. Any exception is swallowed and also gives -1.
        /// </summary>
        public int IndexOfFullColumn(string table, string tableAlias, string column, string columnAlias)
        {
            try
            {
                bool useTableAlias = !StringUtil2.IsNullOrEmpty(tableAlias) && !StringHelper.EqualsIgnoreCase(tableAlias, table);
                bool useColumnAlias = !StringUtil2.IsNullOrEmpty(columnAlias) && !StringHelper.EqualsIgnoreCase(columnAlias, column);
                for (int i = 0; i < this.GetCount(); i++)
                {
                    EvdeFen.Sql.ColumnInfo info = this.GetItem(i);
                    if (useTableAlias)
                    {
                        bool aliasDiffers = !StringHelper.EqualsIgnoreCase(tableAlias, info.GetTableAlias());
                        if (aliasDiffers)
                        {
                            continue;
                        }
                    }
                    else
                    {
                        // A null table matches columns from every table.
                        bool tableDiffers = table != null && !StringHelper.EqualsIgnoreCase(table, info.GetTableName());
                        if (tableDiffers)
                        {
                            continue;
                        }
                    }
                    if (useColumnAlias)
                    {
                        bool aliasMatches = StringHelper.EqualsIgnoreCase(columnAlias, info.GetColumnAlias());
                        if (aliasMatches)
                        {
                            return i;
                        }
                    }
                    else
                    {
                        bool nameMatches = column != null && StringHelper.EqualsIgnoreCase(column, info.GetColumnName());
                        if (nameMatches)
                        {
                            return i;
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
            return -1;
        }

    public EvdeFen.Sql.ColumnInfo[] ToArray()
    {
      return this.items.ToArray();
    }

    /// <summary>
    /// Keeps pseudo columns only when they are known for their table, and drops hidden columns
    /// unless includeHidden is set. Any failure is wrapped as a ProviderException.
    /// </summary>
    public ColumnInfoCollection FilterColumns(string defaultTable, bool includeHidden, string provider)
    {
      bool noTable = defaultTable == null;
      if (noTable)
      {
        // Pseudo columns with no table name are looked up under defaultTable, which becomes ""
        // when it is null.
        defaultTable = "";
      }
      ItemList<EvdeFen.Sql.ColumnInfo> filtered = new ItemList<EvdeFen.Sql.ColumnInfo>();
      try
      {
        TypedHashtable<string, ItemList<PseudoColumn>> pseudoColumnsByTable = new TypedHashtable<string, ItemList<PseudoColumn>>();
        ItemEnumerator2<EvdeFen.Sql.ColumnInfo> enumerator = this.items.GetItemEnumerator();
        try
        {
          while (enumerator.MoveNext())
          {
            EvdeFen.Sql.ColumnInfo columnInfo = enumerator.Current;
            bool isPseudo = StringUtil2.ToBool(columnInfo.GetExtraInfo("IsPseudoColumn"), false);
            if (isPseudo)
            {
              string text = (columnInfo.GetTableName() == null) ? defaultTable : columnInfo.GetTableName();
              ItemList<PseudoColumn> pseudoColumns;
              // The pseudo column lookup is cached per table name in upper case, so the per-table
              // lookup runs only once for each table regardless of case.
              if (pseudoColumnsByTable.ContainsKey(text.ToUpper()))
              {
                pseudoColumns = pseudoColumnsByTable.Get(text.ToUpper());
              }
              else
              {
                pseudoColumns = SqlMetadataHelpers.PseudoColumnsFor(provider, text);
                pseudoColumnsByTable.Put(text.ToUpper(), pseudoColumns);
              }
              bool notMatched = !SqlMetadataHelpers.MatchesPseudoColumn(pseudoColumns, columnInfo.GetColumnName());
              if (notMatched)
              {
                continue;
              }
            }
            bool include = includeHidden || !columnInfo.GetIsHidden();
            if (include)
            {
              filtered.Add(columnInfo);
            }
          }
        }
        finally
        {
          if (enumerator != null)
          {
            ((IDisposable) enumerator).Dispose();
          }
        }
      }
      catch (Exception ex)
      {
        throw new ProviderException("ConnectionException", ProviderException2.GetExceptionMessage(ex), ex);
      }
      return new ColumnInfoCollection(filtered.ToArray(typeof (EvdeFen.Sql.ColumnInfo)));
    }

        public override string GetExtraInfo(int index, string name) { return ExtraInfoAt(index, name); }
        public string ExtraInfoAt(int index, string name)
        {
            return this.GetItem(index).GetExtraInfo(name);
        }

        public override string GetExtraInfo(string column, string name) { return ExtraInfoByName(column, name); }
        public string ExtraInfoByName(string column, string name)
        {
            return this.GetItemByName(column).GetExtraInfo(name);
        }

        public override string[] GetExtraInfoArray(int index, string name) { return ExtraInfoNamesAt(index, name); }
        public string[] ExtraInfoNamesAt(int index, string name)
        {
            return this.GetItem(index).ListExtraInfoNames();
        }

        public override string[] GetExtraInfoKeys(string column) { return ExtraInfoNamesByName(column); }
        public string[] ExtraInfoNamesByName(string column)
        {
            return this.GetItemByName(column).ListExtraInfoNames();
        }

        /// <summary>
        /// Null on either side compares as equal. Otherwise the order is catalog, then schema, then
        /// table, then column.
        /// </summary>
        public override int CompareItems(EvdeFen.Sql.ColumnInfo first, EvdeFen.Sql.ColumnInfo second) { return CompareColumns(first, second); }
        public int CompareColumns(EvdeFen.Sql.ColumnInfo first, EvdeFen.Sql.ColumnInfo second)
        {
            bool anyNull = first == null || second == null;
            int result;
            if (anyNull)
            {
                result = 0;
            }
            else
            {
                int comparison = this.CompareStrings(first.GetCatalogName(), second.GetCatalogName());
                bool catalogDiffers = comparison != 0;
                if (catalogDiffers)
                {
                    result = comparison;
                }
                else
                {
                    comparison = this.CompareStrings(first.GetSchemaName(), second.GetSchemaName());
                    bool schemaDiffers = comparison != 0;
                    if (schemaDiffers)
                    {
                        result = comparison;
                    }
                    else
                    {
                        comparison = this.CompareStrings(first.GetTableName(), second.GetTableName());
                        bool tableDiffers = comparison != 0;
                        if (tableDiffers)
                        {
                            result = comparison;
                        }
                        else
                        {
                            result = this.CompareStrings(first.GetColumnName(), second.GetColumnName());
                        }
                    }
                }
            }
            return result;
        }

        protected internal override string GetItemName(EvdeFen.Sql.ColumnInfo column) { return GetColumnKey(column); }
        protected internal string GetColumnKey(EvdeFen.Sql.ColumnInfo column)
        {
            return column.GetColumnName();
        }

    /// <summary>
    /// The table named in the message is the first column's table, even when the index is past the
    /// end.
    /// </summary>
    protected internal override void ThrowIndexOutOfRange(int index) { ThrowInvalidColumnIndex(index); }
    protected internal void ThrowInvalidColumnIndex(int index)
    {
      if (this.GetCount() > 0)
        throw new ProviderException("SqlException", ErrorFactory2.FormatMessage("Invalid column index [{0}] for table '{1}'.", new object[2]
        {
          (object) index,
          (object) this.GetTableName2(0)
        }));
      throw new ProviderException("SqlException", ErrorFactory2.FormatMessage("Invalid column index [{0}]", new object[1]
      {
        (object) index
      }));
    }

    protected internal override void ThrowKeyNotFound(string name) { ThrowInvalidColumnName(name); }
    protected internal void ThrowInvalidColumnName(string name)
    {
      if (this.GetCount() > 0)
        throw new ProviderException("SqlException", ErrorFactory2.FormatMessage("Invalid column name '{0}' for table '{1}'.", new object[2]
        {
          (object) name,
          (object) this.GetTableName2(0)
        }));
      throw new ProviderException("SqlException", ErrorFactory2.FormatMessage("Invalid column name '{0}'.", new object[1]
      {
        (object) name
      }));
    }

        /// <summary>
        /// Filter 1001 keeps visible columns. Filter 1002 keeps non-pseudo columns and drops any
        /// column whose flag cannot be parsed. Other filters go to the base class.
        /// </summary>
        protected internal override bool MatchesCriteria(EvdeFen.Sql.ColumnInfo column, int filter, string pattern, string extra) { return MatchesFilter(column, filter, pattern, extra); }
        protected internal bool MatchesFilter(EvdeFen.Sql.ColumnInfo column, int filter, string pattern, string extra)
        {
            bool result;
            if (filter == 1001)
            {
                result = !column.GetIsHidden();
            }
            else
            {
                if (filter == 1002)
                {
                    bool notPseudo;
                    try
                    {
                        notPseudo = !StringUtil2.ToBool(column.GetExtraInfo("IsPseudoColumn"), false);
                    }
                    catch (Exception)
                    {
                        notPseudo = false;
                    }
                    result = notPseudo;
                }
                else
                {
                    result = base.MatchesCriteria(column, filter, pattern, extra);
                }
            }
            return result;
        }
    }
}
