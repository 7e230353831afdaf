/*
 * Runs a stored procedure as an OData function or action call. Execute calls Initialize, then
 * LoadProcedureMetadata to resolve the procedure name and its metadata, then
 * ExecuteStoredProcedure. ExecuteStoredProcedure finds the table the call is bound to and groups
 * unbound parameters by OData parameter name into ProcedureParameterGroup entries. It builds the
 * URL from a bound collection, a bound entity with its key predicate, or the base Url, then adds
 * the procedure name. Parameters go either into the URL or into a JSON or XML body. Response-shape
 * hints are added to Payload before it is handed to ODataMetadataLoader.
 */
using EvdeFen.Sql;

namespace ODataProvider
{
    internal class StoredProcedureOperation : ODataRequestBuilder, CommandBase
    {
        protected internal SqlParser sqlParser;
        protected internal SqlExecStatement execStatement;
        /// <summary>
        /// Set by LoadProcedureMetadata, which guarantees exactly one entry.
        /// </summary>
        protected internal SpInfo[] procedures;
        protected internal StoredProcedureParameterCollection parameters;
        protected internal string procedureName;
        protected internal string catalogName;
        protected internal string schemaName;
        /// <summary>
        /// When true, keys and parameters use parentheses and commas, e.g. Proc(a=1,b=2); when
        /// false they use a query string, e.g. Proc?a=1&amp;b=2.
        /// </summary>
        protected internal bool UseFunctionSyntax = true;
        /// <summary>
        /// Sends parameters in the URL even when the procedure's HTTP method is not GET.
        /// </summary>
        protected internal bool forceQueryParams;

        public string GetDefaultBody()
        {
            return "";
        }

        public void Execute(IStreamContext e)
        {
            Initialize(e);
            this.LoadProcedureMetadata(e);
            this.ExecuteStoredProcedure(e);
        }

        /// <summary>
        /// Reuses the odatabodyformat object from the session when one is present. Otherwise it
        /// builds a new rule: IntegerRangeRule for version 3 or lower, NumericRangeRule above, with
        /// nullable and key set. A rule built here is not stored in the session, so each call
        /// builds a fresh one. Date, time and zone formats are applied only when the rule has no
        /// schema name yet.
        /// </summary>
        private EdmTypeRule GetBodyFormat(double e)
        {
            EdmTypeRule g = (EdmTypeRule)Session.GetObject("odatabodyformat");
            if (g == null)
            {
                if (e <= 3d)
                {
                    g = new IntegerRangeRule();
                }
                else
                {
                    g = new NumericRangeRule();
                }

                g.SetNullable(true);
                g.SetKey(true);
            }

            if (StringUtil.IsNullOrEmpty(g.GetSchemaName()))
            {
                g.SetNames(GetDateFormat(), GetDateTimeFormat(), GetTimeFormat(), this.GetDateTimeOffsetFormat(), ServerTimeZone);
            }

            return g;
        }

        public void ExecuteStoredProcedure(IStreamContext e)
        {
            Connection.ValidateOperation("insert,update,delete", "ExecProcedure");

            // Unless UseDynamicStoredProcedures is true, the call returns without sending
            // anything.
            if (!Connection.GetBoolProperty("UseDynamicStoredProcedures", false))
            {
                return;
            }

            // Metadata is loaded again only when all three fields are still unset.
            if (sqlParser == null && procedures == null && parameters == null)
            {
                this.LoadProcedureMetadata(e);
            }

            if (sqlParser.IsStoredProcedure())
            {
                // True means the procedure name is appended without its schema namespace. It is
                // cleared whenever the URL starts from a table href, so bound calls get a
                // qualified name.
                bool g = true;
                SpInfo n = procedures[0];
                // Collects first-bound input columns, other than _table selectors, so they can be
                // matched to the bound table's key columns.
                ItemList2<SqlColumn> z = new ItemList2<SqlColumn>();
                // Groups unbound parameters by OData parameter name; each group becomes one URL
                // parameter set or one body property.
                KeyValueMap<string, ProcedureParameterGroup> aa = new KeyValueMap<string, ProcedureParameterGroup>();

                if (procedures != null && procedures.Length == 1 && parameters != null)
                {
                    // The variables hold the HTTP method, the single-entity binding table (ba),
                    // the collection binding table (bb, preset from metadata) and the binding
                    // parameter's OData name (bc).
                    string @as = n.GetExtraInfo("other:httpmethod");
                    string ba = null;
                    string bb = n.GetExtraInfo("other:associatedtable");
                    string bc = null;
                    SqlCollection<SqlColumn> be = null;

                    // Without an EXEC statement, each stream parameter with a non-empty value
                    // becomes a string column; parameters without a value are left out.
                    if (execStatement != null)
                    {
                        be = execStatement.GetColumns();
                    }
                    else
                    {
                        be = new SqlCollection<SqlColumn>();
                        for (int br = 0; br < parameters.GetCount(); br++)
                        {
                            string bs = parameters.GetParameterNameAt(br);
                            if (!StringUtil.IsNullOrEmpty(e.GetParameter(bs)))
                            {
                                SqlColumn bt = new SqlGeneralColumn(bs, new SqlValueExpression(SqlValueType.STRING, e.GetParameter(bs)));
                                be.Add(bt);
                            }
                        }
                    }

                    string bg = null;
                    // When metadata names no associated table, the binding table comes from the
                    // first parameter that supplies one. A first-bound "_table" parameter with
                    // type code 1 and no associated table takes its table name from the caller's
                    // value, which must appear in its other:values list. Otherwise a 500 error
                    // lists the allowed options.
                    if (StringUtil.IsNullOrEmpty(bb) == true)
                    {
                        foreach (SqlColumn bx in be)
                        {
                            string by = bx.GetColumnName();
                            // A leading @ is removed, so "@id" matches the parameter "id".
                            if (by.StartsWith("@") == true)
                            {
                                by = StringUtil2.Substring(by, 1);
                            }

                            SpParameterInfo bz = parameters.GetParameterByName(by);

                            if (bz != null)
                            {
                                bool gm = StringUtil.ToBoolean(bz.GetExtraInfo("other:isfirstbound"), false);
                                bg = bz.GetExtraInfo("other:associatedtable");
                                if (gm == true && bg == null && bz.GetParamType() == 1 && bz.GetParameterName().EndsWith("_table") == true && bx.GetValueExpr() != null)
                                {
                                    bg = bx.GetValueExpr().Evaluate().GetValueAsString(null);
                                    if (!StringUtil.Contains(StringUtil.Split(StringUtil.Normalize(bz.GetExtraInfo("other:values"), true)), bg, true))
                                    {
                                        throw LocalizedMessages.CreateError("500", "Table option [ {0} ] specified for {1} is not available. Please pick from the available options of [ {2} ]", new object[] { bg, bz.GetParameterName(), bz.GetExtraInfo("other:values") });
                                    }
                                }

                                if (!StringUtil.IsNullOrEmpty(bg))
                                {
                                    break;
                                }
                            }
                        }
                    }

                    // The second pass sorts each input column into one of three roles: a key of a
                    // bound entity, the binding itself, or an unbound parameter.
                    foreach (SqlColumn ca in be)
                    {
                        string cb = ca.GetColumnName();
                        if (cb.StartsWith("@") == true)
                        {
                            cb = StringUtil2.Substring(cb, 1);
                        }

                        SpParameterInfo ce = parameters.GetParameterByName(cb);
                        bool cg = false;
                        bool cp = false;

                        // Binding flags are read only when the procedure has no associated table.
                        // Otherwise every column is treated as unbound.
                        if (ce != null && StringUtil.IsNullOrEmpty(bb) == true)
                        {
                            cp = ce.GetExtraInfo("other:odataparamtype").StartsWith("Collection(");
                            cg = StringUtil.ToBoolean(ce.GetExtraInfo("other:isfirstbound"), false);
                        }

                        if (cg == true && !StringUtil.IsNullOrEmpty(bg) && !cb.EndsWith("_table"))
                        {
                            z.Add(ca);
                        }

                        // The first non-collection first-bound parameter fixes ba, and a
                        // collection one fixes bb while bb is still null; both record the
                        // binding's OData name.
                        if (cg == true && !StringUtil.IsNullOrEmpty(bg) && ba == null && cp == false)
                        {
                            ba = bg;
                            bc = ce.GetExtraInfo("other:odataparamname");
                        }
                        else if (cg == true && !StringUtil.IsNullOrEmpty(bg) && bb == null && cp == true)
                        {
                            bb = bg;
                            bc = ce.GetExtraInfo("other:odataparamname");
                        }
                        else if (cg == true && !StringUtil.IsNullOrEmpty(bg) && ba.Equals(bg) == false)
                        {
                            if (ce.GetExtraInfo("other:odataparamname").Equals(bc) && cb.EndsWith("_table") == true)
                            {
                                ba = bg;
                            }
                            else
                            {
                                throw new ConnectorException("500", "Unable to honor the request. Keys from tables [" + ba + "] and [" + bg + "] were referenced, but only one may be used at a time.");
                            }
                        }
                        else if (cg == false)
                        {
                            string cq = ce.GetExtraInfo("other:odataparamname");
                            ProcedureParameterGroup cs = null;

                            // The first parameter with a given OData name creates the group, with
                            // its associated table, and later ones with that name join it.
                            if (aa.ContainsKey(cq) == true)
                            {
                                cs = aa.Get(cq);
                            }
                            else
                            {
                                cs = new ProcedureParameterGroup();
                                cs.TableName = ce.GetExtraInfo("other:associatedtable");
                                cs.ODataParamName = cq;
                                aa.Set(cs.ODataParamName, cs);
                            }

                            cs.ColumnParameters.Set(ca, ce);
                        }
                    }

                    SqlStringBuilder bh = new SqlStringBuilder();
                    string bi = null;

                    // The URL starts from the collection href for bb, otherwise the bound entity
                    // for ba, otherwise Url, otherwise the url in Payload.
                    if (StringUtil.IsNullOrEmpty(bb) == false)
                    {
                        EvdeFen.Sql.TableInfo cx = HashUtil.GetTable(e, bb, false);
                        bh.Append(cx.GetExtraInfo("other:TableHref"));
                        g = false;
                    }
                    else if (!StringUtil.IsNullOrEmpty(ba))
                    {
                        EvdeFen.Sql.TableInfo db = HashUtil.GetTable(e, ba, false);
                        ColumnSet dg = HashUtil.GetColumnSet(e, ba);

                        if (db == null || dg == null)
                        {
                            throw new ConnectorException("500", "Unable to find metadata for a table name matching [" + ba + "].");
                        }

                        KeyValueMap<string, SqlColumn> @do = new KeyValueMap<string, SqlColumn>();
                        // Each key column of the bound table needs a first-bound input whose
                        // other:heirarchy text after the first dot matches the column name,
                        // ignoring case. For example, "Customer.ID" matches key ID. Both a missing
                        // match and an empty value raise a 500.
                        for (int dq = 0; dq < dg.GetCount(); dq++)
                        {
                            if (dg.IsKey(dq))
                            {
                                ColumnInfo du = dg.GetColumn(dq);
                                SqlColumn ea = null;
                                string eb = null;

                                using (ItemEnumerator<SqlColumn> ec = z.GetEnumerator())
                                {
                                    while (ec.MoveNext())
                                    {
                                        SqlColumn ee = ec.Current;
                                        string ef = ee.GetColumnName();
                                        if (ef.IndexOf('@') == 0)
                                        {
                                            ef = StringUtil2.Substring(ef, 1);
                                        }

                                        string eg = parameters.GetParameterByName(ef).GetExtraInfo("other:heirarchy");
                                        if (!StringUtil.IsNullOrEmpty(eg))
                                        {
                                            string eh = StringUtil2.Substring(eg, eg.IndexOf('.') + 1);
                                            eg = eg.Replace('.', '_');
                                            if (StringUtil.EqualsIgnoreCase(du.GetColumnName(), eh) == true)
                                            {
                                                ea = ee;
                                                eb = du.GetColumnName();
                                                break;
                                            }
                                        }
                                    }
                                }

                                if (ea == null)
                                {
                                    throw new ConnectorException("500", "Missing primary key input for [" + du.GetTableName() + "." + du.GetColumnName() + "].");
                                }

                                if (StringUtil.IsNullOrEmpty(ea.GetValueExpr().Evaluate().GetValueAsString(null)))
                                {
                                    throw new ConnectorException("500", "Missing primary key input for parameter [" + ea.GetColumnName() + "].");
                                }
                                else
                                {
                                    @do.Set(eb, ea);
                                }
                            }
                        }

                        string dp = db.GetExtraInfo("other:TableHref");
                        // With one key the predicate is just the literal, e.g. href(5). With
                        // several keys each is named, e.g. href(ID=5,Code='A'), or
                        // href?ID=5&Code='A' when UseFunctionSyntax is off.
                        if (@do.GetCount() > 0)
                        {
                            KeyEnumerator ei = @do.GetKeys();
                            while (ei.HasNext())
                            {
                                string ej = (string)ei.Next();
                                SqlColumn ek = @do.Get(ej);
                                string el = ek.GetColumnName();
                                if (el.IndexOf('@') == 0)
                                {
                                    el = StringUtil2.Substring(el, 1);
                                }

                                // The key value is formatted as a literal of the parameter's OData
                                // type.
                                string em = ODataFormatter.FormatLiteralWithFormats(parameters.GetParameterByName(el).GetExtraInfo("other:odataparamtype"), ek.GetValueExpr().Evaluate().GetValueAsString(null), this.GetODataVersionNumber(), "", false, GetDateFormat(), GetDateTimeFormat(), this.GetDateTimeOffsetFormat(), ServerTimeZone, true);

                                if (bh.GetLength() == 0)
                                {
                                    bh.Append(dp).Append(UseFunctionSyntax ? "(" : "?");
                                    g = false;
                                }
                                else if (UseFunctionSyntax == true)
                                {
                                    bh.Append(",");
                                }
                                else
                                {
                                    bh.Append("&");
                                }

                                if (@do.GetCount() > 1)
                                {
                                    bh.Append(StringUtil.EncodeName(ej)).Append("=").Append(em);
                                }
                                else
                                {
                                    bh.Append(em);
                                }
                            }

                            if (UseFunctionSyntax == true)
                            {
                                bh.Append(")");
                            }
                        }
                        else
                        {
                            g = false;
                            bh.Append(dp);
                        }
                    }
                    else if (!StringUtil.IsNullOrEmpty(Url))
                    {
                        bh.Append(Url);
                    }
                    else if (!StringUtil.IsNullOrEmpty(Payload.Get("url")))
                    {
                        bh.Append(Payload.Get("url"));
                    }

                    // A slash is added unless the URL already ends with one, so "Customers(5)"
                    // becomes "Customers(5)/".
                    if (bh.LastIndexOf("/") != bh.GetLength() - 1)
                    {
                        bh.Append('/');
                    }

                    // Bound calls qualify the name with the schema namespace, e.g. "NS.Proc";
                    // unbound calls use the bare procedure name.
                    bh.Append(g ? n.GetProcedureName() : n.GetExtraInfo("other:schemanamespace") + "." + n.GetProcedureName());

                    if (UseFunctionSyntax == true)
                    {
                        bh.Append("(");
                    }
                    else
                    {
                        bh.Append("?");
                    }

                    // For GET, or when forceQueryParams is set, every grouped parameter goes into
                    // the URL and no body is built.
                    if (@as.Equals("GET") || forceQueryParams)
                    {
                        KeyEnumerator en = aa.GetKeys();
                        bool eo = true;
                        while (en.HasNext())
                        {
                            string ep = (string)en.Next();
                            ProcedureParameterGroup eq = aa.Get(ep);
                            KeyEnumerator er = eq.ColumnParameters.GetKeys();

                            while (er.HasNext())
                            {
                                SqlColumn es = (SqlColumn)er.Next();
                                SpParameterInfo et = eq.ColumnParameters.Get(es);

                                string eu = et.GetExtraInfo("other:odataparamtype");
                                // Strips the 11-character "Collection(" prefix up to index Length
                                // - 1, so Collection(Edm.Int32) is formatted as Edm.Int32.
                                if (eu.StartsWith("Collection("))
                                {
                                    eu = StringUtil2.Substring(eu, 11, eu.Length - 1);
                                }

                                string ev = "";
                                // Enumeration parameters pass their type name as an extra
                                // formatting argument.
                                if (StringUtil.ToBoolean(et.GetExtraInfo("other:isenumeration"), false) == true)
                                {
                                    ev = eu;
                                }

                                string ew = ODataFormatter.FormatLiteralWithFormats(eu, es.GetValueExpr().Evaluate().GetValueAsString(null), this.GetODataVersionNumber(), ev, false, GetDateFormat(), GetDateTimeFormat(), this.GetDateTimeOffsetFormat(), ServerTimeZone, true);

                                // The first parameter has no separator and later ones get "," or
                                // "&", e.g. Proc(a=1,b='x').
                                bh.Append(!eo ? (UseFunctionSyntax == true ? "," : "&") : "").Append(et.GetExtraInfo("other:odataparamname")).Append("=").Append(ew);
                                eo = false;
                            }
                        }
                    }
                    else
                    {
                        SqlStringBuilder ex = new SqlStringBuilder();

                        EvdeFen.Sql.TableInfo[] ey = null;
                        // All tables are fetched only to read the first table's content type,
                        // which picks XML or JSON for the body; a failure surfaces as a 500.
                        try { ey = Connection.GetTables(null, null, null); } catch (System.Exception fe) { throw new ConnectorException("500", StringUtil.GetMessage(fe), fe); }

                        string ez = GetContentType(ey[0]);
                        KeyValueMap<string, ColumnMetadata> fa = new KeyValueMap<string, ColumnMetadata>();

                        KeyEnumerator fb = aa.GetKeys();
                        while (fb.HasNext())
                        {
                            string fc = (string)fb.Next();
                            ProcedureParameterGroup fd = aa.Get(fc);
                            // Clearing per group keeps one entity parameter's properties out of
                            // the next.
                            fa.Clear();

                            ColumnSet fp = null;
                            EvdeFen.Sql.TableInfo fq = null;
                            StringPair fs = null;

                            // A group with an associated table is sent as an entity, typed by the
                            // namespace and entity name in its first column's metadata.
                            if (!StringUtil.IsNullOrEmpty(fd.TableName))
                            {
                                fs = new StringPair();
                                fq = HashUtil.GetTable(e, fd.TableName, true);
                                fp = HashUtil.GetColumnSet(e, fq.GetCatalogName(), fq.GetSchemaName(), fd.TableName);
                                fs.Key = fp.GetExtraInfo(0, "other:schemanamespace");
                                fs.Value = fp.GetExtraInfo(0, "other:entityname");
                            }

                            KeyEnumerator ft = fd.ColumnParameters.GetKeys();
                            while (ft.HasNext())
                            {
                                SqlColumn fu = (SqlColumn)ft.Next();
                                SpParameterInfo fx = fd.ColumnParameters.Get(fu);
                                string ga = fx.GetExtraInfo("other:heirarchy");

                                // The hierarchy text after the first dot, with dots turned into
                                // underscores, must be a column of the table. For example,
                                // "Order.Customer.ID" becomes "Customer_ID". A NULL input gives a
                                // null qualifier rather than text.
                                if (fp != null && ga != null && ga.IndexOf('.') > -1)
                                {
                                    ga = StringUtil2.Substring(ga, ga.IndexOf('.') + 1);
                                    ga = ga.Replace('.', '_');

                                    if (fp.HasColumn(ga) == false)
                                    {
                                        throw new ConnectorException("500", "Unable to determine how to reference the parameter [" + fx.GetParameterName() + "] against the table [" + fd.TableName + "].");
                                    }
                                    else
                                    {
                                        ColumnMetadata gb = BuildParameterInfo(e, fp.GetColumn(ga));

                                        if (fu.GetValueExpr().Evaluate().GetValueType() == SqlValueType.NULL)
                                        {
                                            gb.Qualifier = null;
                                        }
                                        else
                                        {
                                            gb.Qualifier = fu.GetValueExpr().Evaluate().GetValueAsString(null);
                                        }

                                        fa.Set(gb.ColumnName.ToLower(), gb);
                                    }
                                }
                                else
                                {
                                    string ge = fx.GetExtraInfo("other:odataparamtype");

                                    // Otherwise the parameter must be an Edm primitive or a
                                    // collection of one, possibly with a leading #. It is written
                                    // straight into the body.
                                    if (StringUtil.IsNullOrEmpty(ge) || (!ge.StartsWith("Edm.") && !ge.StartsWith("Collection(Edm.") && !ge.StartsWith("#Collection(Edm.")))
                                    {
                                        throw new ConnectorException("500", "Unable to determine how to handle the parameter [" + fx.GetParameterName() + "].");
                                    }
                                    else
                                    {
                                        ColumnMetadata gf = new ColumnMetadata();
                                        gf.ColumnName = fx.GetParameterName();
                                        gf.InternalDataType = ge;
                                        gf.InternalColumnName = fx.GetParameterName();
                                        gf.Qualifier = fu.GetValueExpr().Evaluate().GetValueAsString(null);

                                        if (ez.Contains("xml"))
                                        {
                                            ex.Append(ODataFormatter.FormatXmlProperty(gf, "  ", this.GetODataVersionNumber()));
                                        }
                                        else
                                        {
                                            // JSON properties are joined with ",\r\n", while XML
                                            // properties are appended without a separator.
                                            ex.Append(ex.GetLength() > 0 ? ",\r\n" : "").Append(ODataFormatter.FormatJsonProperty(gf, "  ", this.GetODataVersionNumber()));
                                        }
                                    }
                                }
                            }

                            // Each entity group is wrapped as an XML element, or a JSON member,
                            // named after the OData parameter. fs is always set whenever fp is.
                            if (fp != null)
                            {
                                if (ez.Contains("xml"))
                                {
                                    ex.Append("  <" + fd.ODataParamName + ">");
                                    ex.Append(ODataFormatter.BuildXmlEntry("", "", "  ", null, null, fa, this.GetODataVersionNumber(), GetBodyFormat(this.GetODataVersionNumber()), ""));
                                    ex.Append("  </" + fd.ODataParamName + ">");
                                }
                                else
                                {
                                    ex.Append(ex.GetLength() > 0 ? ",\r\n" : "").Append("  \"" + fd.ODataParamName + "\": ");
                                    ex.Append(ODataFormatter.BuildJsonEntry("", "", "  ", fs.Key, fs.Value, fa, this.GetODataVersionNumber(), GetBodyFormat(this.GetODataVersionNumber()), ExcludeType, "storedprocedure"));
                                }
                            }
                        }

                        if (ez.Contains("xml"))
                        {
                            bi = ex.ToString();
                        }
                        else
                        {
                            // Only JSON is wrapped in braces; the XML fragments are left as they
                            // are.
                            bi = "{\r\n" + ex.ToString() + "\r\n}";
                        }
                    }

                    // Closes the parenthesis opened after the procedure name, so a call whose
                    // parameters go in the body ends in "Proc()".
                    if (UseFunctionSyntax == true)
                    {
                        bh.Append(")");
                    }

                    int bk = 0;
                    bool bn = false;
                    string bo = "";
                    bool bp = StringUtil.ToBoolean(n.GetExtraInfo("other:returnscomplextype"), false);
                    bool bq = StringUtil.ToBoolean(n.GetExtraInfo("other:returnsprimitivetype"), false);

                    // UsesEntityBinding returns false in this class, so these response-shape hints
                    // are set unless a subclass overrides it.
                    if (!this.UsesEntityBinding())
                    {
                        if (bp == true && !StringUtil.IsNullOrEmpty(n.GetExtraInfo("other:returnsname")))
                        {
                            Payload.Set("parenttype", "NavigationEntity");
                            Payload.Set("pushonnavigation", n.GetExtraInfo("other:returnsname"));
                        }
                        else if (bq == true)
                        {
                            string gg = "";
                            for (int gh = 0; gh < parameters.GetCount(); gh++)
                            {
                                if (parameters.GetParamTypeAt(gh) == 6 || parameters.GetParamTypeAt(gh) == 2)
                                {
                                    gg = parameters.GetParameterNameAt(gh);
                                    break;
                                }
                            }

                            Payload.Add("setcustompaths", "/json/d/");
                            Payload.Add("elementmap:path", "d/" + n.GetProcedureName());
                            Payload.Add("elementmap:name", gg);
                            Payload.Set("repeatpath", n.GetProcedureName());
                            Payload.Add("elementmap:path", n.GetProcedureName());
                            Payload.Add("elementmap:name", gg);
                        }
                        else
                        {
                            // Each parameter with type code 6 or 2 sets parenttype to EntitySet
                            // for collections of non-primitive types, or Singleton otherwise. The
                            // loop stops after the second such parameter, so that one's value is
                            // kept.
                            for (int gi = 0; gi < parameters.GetCount(); gi++)
                            {
                                if (parameters.GetParamTypeAt(gi) == 6 || parameters.GetParamTypeAt(gi) == 2)
                                {
                                    bk++;
                                    SpParameterInfo gk = parameters.GetParameterAt(gi);
                                    string gl = gk.GetExtraInfo("other:odataparamtype");

                                    if (StringUtil.ToBoolean(gk.GetExtraInfo("other:iscollection"), false) == true || (gl.StartsWith("Collection(") == true && !gl.StartsWith("Collection(Edm.")))
                                    {
                                        Payload.Set("parenttype", "EntitySet");
                                    }
                                    else
                                    {
                                        Payload.Set("parenttype", "Singleton");
                                    }

                                    if (gl.StartsWith("Collection(Edm."))
                                    {
                                        bn = true;
                                        bo = gk.GetExtraInfo("other:odataparamname");
                                    }

                                    if (bk > 1)
                                    {
                                        break;
                                    }
                                }
                            }
                        }
                    }

                    // The primitive-collection path is used only when exactly one such parameter
                    // was counted, e.g. "Result.Items" becomes "/Result/Items".
                    if (bn == true && bk == 1)
                    {
                        Payload.Set("xpathentityname", "/" + bo.Replace(".", "/"));
                    }

                    Payload.Set("url", bh.ToString());
                    Payload.Set("httpmethod", @as);
                    // postdata stays null when the parameters were placed in the URL.
                    Payload.Set("postdata", bi);
                    Payload.Set("addHeadersToOutput", "false");
                    e.ExecuteOperation(new ODataMetadataLoader(), Payload);
                }
            }
        }

        protected internal void LoadProcedureMetadata(IStreamContext e)
        {
            sqlParser = (SqlParser)e.GetObject("query");

            if (sqlParser.IsStoredProcedure())
            {
                execStatement = (SqlExecStatement)sqlParser.GetExec();

                // EXEC takes the catalog, schema and name from the statement's table reference.
                // The SP form uses the connection's catalog and schema with the original SQL text
                // as the name, and other statement types keep the earlier values.
                if (sqlParser.GetStatementType() == StatementType.EXEC)
                {
                    catalogName = execStatement.GetTable().GetCatalog();
                    schemaName = execStatement.GetTable().GetSchema();
                    procedureName = execStatement.GetTableName();
                }
                else if (sqlParser.GetStatementType() == StatementType.SP)
                {
                    catalogName = Connection.GetCatalogName();
                    schemaName = Connection.GetSchemaName();
                    procedureName = sqlParser.GetOriginal();
                }

                try
                {
                    procedures = Connection.GetProcedures(catalogName, schemaName, procedureName);
                    parameters = new StoredProcedureParameterCollection(Connection.GetProcedureParameters(catalogName, schemaName, procedureName));

                    // Exactly one matching procedure and a parameter list are required. This error
                    // and any lookup failure are rethrown as HttpRequestException with the same
                    // message.
                    if (procedures == null || procedures.Length != 1 || parameters == null)
                    {
                        throw new HttpRequestException("Unable to retrieve metadata about the stored procedure " + procedureName + ".");
                    }
                }
                catch (System.Exception g)
                {
                    throw new HttpRequestException(g.Message, g);
                }
            }
        }

        /// <summary>
        /// Copies a table column's metadata into a ColumnMetadata used when building entity-valued
        /// parameters. IsCollection is set only when the column carries that metadata.
        /// </summary>
        protected internal ColumnMetadata BuildParameterInfo(IStreamContext e, ColumnInfo g)
        {
            ColumnMetadata n = new ColumnMetadata();
            n.ColumnName = g.GetColumnName();
            n.InternalColumnName = g.GetExtraInfo("other:internalcolumnname");
            n.TableName = g.GetTableName();
            n.DataType = g.GetDataType();
            n.InternalDataType = g.GetExtraInfo("other:internaldatatype");
            n.SchemaNamespace = g.GetExtraInfo("other:schemanamespace");

            if (!StringUtil.IsNullOrEmpty(g.GetExtraInfo("other:iscollection")))
            {
                n.IsCollection = StringUtil.ToBoolean(g.GetExtraInfo("other:iscollection"), false);
            }

            n.IsKey = g.GetIsKey();
            n.IsNavigation = StringUtil.ToBoolean(g.GetExtraInfo("other:isnavigation"), false);

            // && binds tighter than ||, so the navigation fields are copied when isnavigation is
            // true, or when navproperty is non-empty and BindOnNavigations is on.
            if (n.IsNavigation == true || !StringUtil.IsNullOrEmpty(g.GetExtraInfo("other:navproperty")) && BindOnNavigations == true)
            {
                n.NavigationEntitySet = g.GetExtraInfo("other:navigationentityset");
                n.IsNavigationCollection = g.GetExtraInfo("other:naviscollection");
                n.NavigationProperty = g.GetExtraInfo("other:navproperty");
            }

            return n;
        }

        protected internal virtual bool UsesEntityBinding()
        {
            return false;
        }
    }

    /// <summary>
    /// Holds one OData parameter built from several input columns: its name, the table that makes
    /// it entity-valued (primitive when empty), and each input column's parameter metadata.
    /// </summary>
    internal sealed class ProcedureParameterGroup
    {
        public string ODataParamName;
        public string TableName;
        public KeyValueMap<SqlColumn, SpParameterInfo> ColumnParameters = new KeyValueMap<SqlColumn, SpParameterInfo>();
    }
}
