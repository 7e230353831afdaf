/*
 * Adds user-defined views, held by a list of ViewDefinition objects, on top of a next IDataAccess.
 * All views appear under one catalog and one schema named from connection settings, and metadata
 * calls merge view entries with the next layer's results. ExecuteQuery runs SELECTs changed by
 * NestedViewExpander itself, sends CREATE and ALTER of local views and DROP LOCAL VIEW to every
 * ViewDefinition, and passes everything else to the base class.
 */
using EvdeFen.Sql;
using System;

namespace SqlFunctions {
  internal class ViewAwareDataAccess : ProxyIDataAccess {
    private IDataContext context;

    /// <summary>
    /// Each view statement reaches every definition here, in the order they were added.
    /// </summary>
    private ItemList<ViewDefinition> views;

    /// <summary>
    /// Cached after the first GetSchemaName: read from UserViewsSchemaName, else UserViews.
    /// </summary>
    private string schemaName;

    public ViewAwareDataAccess(IDataContext context, IDataAccess next) : base(context, next) {
      this.context = context;
      views = new ItemList<ViewDefinition>();
    }

    /// <summary>
    /// The schema name is set before the definition joins the list, so all definitions share it.
    /// </summary>
    public void AddView(ViewDefinition view) {
      view.SetSchemaName(GetSchemaName());
      views.Add(view);
    }

    /// <summary>
    /// The view catalog is offered only when no backing catalog has its name, so the name is not
    /// listed twice; without next only the view catalog, if any, comes back.
    /// </summary>
    public override CatalogInfo[] GetCatalogs() {
      CatalogList catalogs = null;
      if (_next != null) {
        catalogs = new CatalogList(_next.GetCatalogs());
      }
      if (catalogs == null) {
        catalogs = new CatalogList();
      }
      CatalogInfo[] array = GetViewCatalogs();
      foreach (CatalogInfo catalog in array) {
        if (catalogs.IndexOfCatalog(catalog.GetCatalogName()) == -1) {
          catalogs.Q(catalog);
        }
      }
      return catalogs.ToArray();
    }

    /// <summary>
    /// Without next only the view schema is returned; otherwise it joins the backing schemas when
    /// catalog is null or StringUtil2.ch accepts it, and no schema has the same catalog and schema
    /// names.
    /// </summary>
    public override SchemaInfo[] GetSchemas(string catalog) {
      SchemaInfoCollection schemas = null;
      if (_next != null) {
        schemas = new SchemaInfoCollection(_next.GetSchemas(catalog));
      }
      if (schemas != null) {
        string catalogName = GetCatalogName();
        if (catalog == null || StringUtil2.ch(catalog, catalogName)) {
          SchemaInfo[] array = GetViewSchemas();
          foreach (SchemaInfo schemaInfo in array) {
            if (schemas.FindSchemaIndex(schemaInfo.GetCatalogName(), schemaInfo.GetSchemaName()) == -1) {
              schemas.Q(schemaInfo);
            }
          }
        }
        return schemas.GetAllSchemas();
      }
      return GetViewSchemas();
    }

    /// <summary>
    /// View columns are gathered only when catalog and schema are null or fit the view names.
    /// Without next they are returned alone; with none found, the call goes to next; otherwise
    /// next's columns follow them.
    /// </summary>
    public override ColumnInfo[] GetColumns(string catalog, string schema, string table) {
      string catalogName = GetCatalogName();
      string viewSchemaName = GetSchemaName();
      ItemList<ColumnInfo> allColumns = new ItemList<ColumnInfo>();
      if (catalog == null || StringUtil2.ch(catalog, catalogName)) {
        if (schema == null || StringUtil2.ch(schema, viewSchemaName)) {
          string viewName = table;
          // When ge holds for table, columns of every view in every definition are gathered.
          if (StringUtil2.ge(viewName)) {
            ItemEnumerator2<ViewDefinition> enumerator = views.i();
            try {
              while (enumerator.MoveNext()) {
                ViewDefinition current = enumerator.Current;
                string[] array = current.GetViewNames(ViewDefinition.ViewsType);
                foreach (string name in array) {
                  allColumns.H(current.GetViewColumns(catalogName, viewSchemaName, name));
                }
              }
            }
            finally {
              if (enumerator != null) {
                ((IDisposable)enumerator).Dispose();
              }
            }
          }
          else {
            ColumnInfo[] viewColumns = null;
            ItemEnumerator2<ViewDefinition> enumerator2 = views.i();
            try {
              while (enumerator2.MoveNext()) {
                ViewDefinition current2 = enumerator2.Current;
                string[] array2 = current2.GetViewNames(ViewDefinition.ViewsType);
                // Otherwise the first definition with a view matched by StringUtil2.ck wins; its
                // stored name replaces the requested one, and that view's columns return without
                // asking next.
                int index = StringUtil2.ck(array2, viewName);
                if (index >= 0) {
                  viewName = array2[index];
                  viewColumns = current2.GetViewColumns(catalogName, viewSchemaName, viewName);
                  break;
                }
              }
            }
            finally {
              if (enumerator2 != null) {
                ((IDisposable)enumerator2).Dispose();
              }
            }
            if (viewColumns != null) {
              return viewColumns;
            }
          }
        }
      }
      if (_next == null) {
        return allColumns.n();
      }
      if (allColumns.CM() == 0) {
        return _next.GetColumns(catalog, schema, table);
      }

      var columns = _next.GetColumns(catalog, schema, table);
      allColumns.H(columns);

      return allColumns.n();
    }

    /// <summary>
    /// Views are listed only when types is null or cY accepts VIEW, and a given table is checked
    /// against each view name.
    /// </summary>
    public override TableInfo[] GetTables(string catalog, string schema, string table, string[] types) {
      TableInfoCollection tables = new TableInfoCollection();
      string catalogName = GetCatalogName();
      string viewSchemaName = GetSchemaName();
      if (types == null || StringUtil2.cY(types, "VIEW")) {
        if (catalog == null || StringUtil2.ch(catalog, catalogName)) {
          if (schema == null || StringUtil2.ch(schema, viewSchemaName)) {
            if (views != null) {
              for (int i = 0; i < views.CM(); i++) {
                string[] array = views.hx(i).GetViewNames(ViewDefinition.ViewsType);
                // When the session's qt holds, names pass through StringUtil2.gs, and the changed
                // catalog and schema names are also those compared below.
                bool normalizeNames = context.GetSession().qt();
                if (normalizeNames) {
                  catalogName = StringUtil2.gs(catalogName);
                  viewSchemaName = StringUtil2.gs(viewSchemaName);
                }
                foreach (string viewName in array) {
                  if (table == null || StringUtil2.ch(table, viewName)) {
                    string tableName = viewName;
                    if (normalizeNames) {
                      tableName = StringUtil2.gs(tableName);
                    }
                    tables.Q(new TableInfo(catalogName, viewSchemaName, tableName, "VIEW", null, null, false, null));
                  }
                }
              }
            }
          }
        }
      }
      // A request whose catalog and schema both fit the view names returns views only; any other
      // also gets next's tables.
      if (!StringUtil2.ch(catalog, catalogName) || !StringUtil2.ch(schema, viewSchemaName)) {
        if (_next != null) {
          tables.P(_next.GetTables(catalog, schema, table, types));
        }
      }
      return tables.GetAll();
    }

    public override IResultSet ExecuteQuery(IDataStatement statement, QueryParameterCollection parameters, int maxRows) {
      SQLQuery query = statement.GetQuery();
      SqlParser parser = query.GetQuery();
      if (parser.GetSelect() != null) {
        NestedViewExpander expander = new NestedViewExpander(false, false);
        // When Rewrite reports a change, the parse tree runs here as a CachedSelectQuery;
        // otherwise the SELECT goes to the base class.
        if (expander.Rewrite(views, query.GetQuery())) {
          CachedSelectQuery select = new CachedSelectQuery();
          select.Initialize(context.GetEngineMode());
          select.SetParser(query.GetQuery());
          select.SetCommandTimeout(1);
          select.RefreshTable();
          return select.ExecuteQuery2(parameters);
        }
      }
      else {
        if (parser.GetCreateView() != null) {
          SqlCreateViewStatement createView = parser.GetCreateView();
          if (createView.IsLocalView()) {
            // A column list is rejected before any definition is touched; each definition then
            // gets CreateView and its result is ignored. Non-local views fall through to the base
            // class.
            if (createView.GetColumns() != null && createView.GetColumns().Size() > 0) {
              throw ErrorFactory2.d("CustomizedSchemaDataContext", "The user defined view does not support create view with columns.");
            }
            ItemEnumerator2<ViewDefinition> enumerator = views.i();
            try {
              while (enumerator.MoveNext()) {
                ViewDefinition current = enumerator.Current;
                SqlTable table = createView.GetTable();
                current.CreateView(table.GetName(), createView.GetViewQuery());
              }
            }
            finally {
              if (enumerator != null) {
                ((IDisposable)enumerator).Dispose();
              }
            }
            return new ResultSetBuilder(context, null).ApplyLimit(0).GetResultSet();
          }
        }
        else if (parser.GetAlterView() != null) {
          SqlAlterViewStatement alterView = parser.GetAlterView();
          if (alterView.IsLocalView()) {
            if (alterView.GetColumns() != null && alterView.GetColumns().Size() > 0) {
              throw ErrorFactory2.d("CustomizedSchemaDataContext", "The user defined view does not support alter view with columns.");
            }
            ItemEnumerator2<ViewDefinition> enumerator2 = views.i();
            try {
              while (enumerator2.MoveNext()) {
                ViewDefinition current2 = enumerator2.Current;
                SqlTable table2 = alterView.GetTable();
                current2.AlterView(table2.GetName(), alterView.GetViewQuery());
              }
            }
            finally {
              if (enumerator2 != null) {
                ((IDisposable)enumerator2).Dispose();
              }
            }
            return new ResultSetBuilder(context, null).ApplyLimit(0).GetResultSet();
          }
        }
        else if (parser.GetDrop() != null) {
          SqlDropStatement drop = parser.GetDrop();
          // Only a drop whose target type StringUtil2.ch matches to LOCAL VIEW is handled here.
          if (StringUtil2.ch(drop.DropTargetType(), "LOCAL VIEW")) {
            if (drop.GetColumns() != null && drop.GetColumns().Size() > 0) {
              throw ErrorFactory2.d("CustomizedSchemaDataContext", "The user defined view does not support drop view with columns.");
            }
            ItemEnumerator2<ViewDefinition> enumerator3 = views.i();
            try {
              while (enumerator3.MoveNext()) {
                ViewDefinition current3 = enumerator3.Current;
                SqlTable table3 = drop.GetTable();
                current3.DropView(table3.GetName());
              }
            }
            finally {
              if (enumerator3 != null) {
                ((IDisposable)enumerator3).Dispose();
              }
            }
            return new ResultSetBuilder(context, null).ApplyLimit(0).GetResultSet();
          }
        }
      }
      return base.ExecuteQuery(statement, parameters, maxRows);
    }

    public CatalogInfo[] GetViewCatalogs() {
      if (HasViews()) {
        return new CatalogInfo[1] { new CatalogInfo(GetCatalogName(), null) };
      }
      return new CatalogInfo[0];
    }

    public SchemaInfo[] GetViewSchemas() {
      if (HasViews()) {
        return new SchemaInfo[1] { new SchemaInfo(GetCatalogName(), GetSchemaName(), null) };
      }
      return new SchemaInfo[0];
    }

    /// <summary>
    /// The view catalog and schema are listed only when this is true.
    /// </summary>
    public bool HasViews() {
      using (ItemEnumerator2<ViewDefinition> enumerator = views.i()) {
        while (enumerator.MoveNext()) {
          if (enumerator.Current.ContainsViews()) {
            return true;
          }
        }
      }
      return false;
    }

    private string GetSchemaName() {
      if (StringUtil2.ge(schemaName)) {
        schemaName = context.GetConnectionProperty("UserViewsSchemaName");
        if (StringUtil2.ge(schemaName)) {
          schemaName = "UserViews";
        }
      }
      return schemaName;
    }

    /// <summary>
    /// DbOptions.CatalogProperty names the connection property holding the catalog; when ge holds
    /// for it, the property catalog is read.
    /// </summary>
    private string GetCatalogName() {
      string property = context.GetStringOption(DbOptions.CatalogProperty, null);
      string catalogName;
      if (StringUtil2.ge(property)) {
        catalogName = context.GetConnectionProperty("catalog");
      }
      else {
        catalogName = context.GetConnectionProperty(property);
      }
      // With no catalog property, the fixed name EvdeFen is used.
      if (catalogName == null) {
        catalogName = "EvdeFen";
      }
      return catalogName;
    }
  }
}
