/*
 * Turns an XML sync document into SyncBlock objects whose RowChangeBuilder entries each render an
 * INSERT, UPSERT, UPDATE or DELETE. SyncScriptParser receives callbacks from XmlTextParser and
 * tracks its position in state: 0 outside any sync, 4 inside sync, 1 inside before, 2 inside
 * after, 3 inside a table element whose children are columns. A before and the after that follows
 * it fill one RowChangeBuilder. Errors found while parsing are stored and thrown by GetSyncs once
 * the whole input has been fed. RowChangeBuilder.ToSql then picks the statement kind and collects
 * the parameters its placeholders refer to.
 */
using System;
using System.Xml;
using EvdeFen.Sql;

namespace SqlFunctions
{
    /// <summary>
    /// Parses sync XML made of before / after row blocks into row changes.
    /// </summary>
    internal partial class SyncScriptParser : XmlEventHandler
    {
        private int state;
        private XmlTextParser parser;
        /// <summary>
        /// Once set, both element handlers return at their first line, so the first error recorded
        /// is the one GetSyncs throws.
        /// </summary>
        private System.Exception error;
        private string input;
        private TextBuilder text;
        /// <summary>
        /// Points at either beforeValues or afterValues of the current RowChangeBuilder; column end
        /// tags add to whichever list it points at.
        /// </summary>
        private ItemList<ColumnValue> values;
        private SyncBlock currentSync;
        private string columnName = "";
        private string columnType = "";
        /// <summary>
        /// Every sync start element adds one SyncBlock here, in document order.
        /// </summary>
        private ItemList<SyncBlock> transaction = new ItemList<SyncBlock>();

        /// <summary>
        /// Constructs new instance of the class for the given XML text.
        /// </summary>
        /// <param name="input">
        /// The XML text to parse.
        /// </param>
        public SyncScriptParser(string input)
        {
            parser = new XmlTextParser(this, new object());
            parser.ResetParser();

            parser.ApplyConfigString("CacheContent=false");

            state = 0;
            this.input = input;
            text = new TextBuilder();
        }

        /// <summary>
        /// Parses the input into zero or more sync blocks.
        /// </summary>
        public SyncBlock[] GetSyncs()
        {
            // An error recorded by any handler is thrown here, after the parser has been given the
            // whole input.
            parser.WriteString(input);

            if (error != null)
            {
                throw error;
            }

            return this.transaction.f(typeof(SyncBlock));
        }

        public void AppendText(string c)
        {
            // Text is kept only inside a table element; because OnEndElement sets text to null, a
            // column's value holds only the text seen since the previous end tag.
            if (state == 3)
            {
                if (text == null)
                {
                    text = new TextBuilder();
                }

                text.oS(StringUtil2.oQ(c));
            }
        }

        public void OnWhitespace(string whitespace) { }

        public void OnEndElement(string uri, string elementName, string qualifiedName, bool isEmpty)
        {
            if (error != null)
            {
                // an error occured, no need to proceed; rethrow the error later.
                return;
            }

            string name = LocalName(elementName);

            // A column end tag records the collected text, or "" if there was none, with the type
            // read from the column's start tag. The end tag of the table element matches none of
            // these branches, so state stays 3 until the before or after closes.
            if (state == 3 && StringHelper.n(name, this.columnName))
            {
                if (this.values != null)
                {
                    this.values.Add(new ColumnValue(this.columnName, text == null ? "" : text.ToString(), columnType));
                }
            }
            else if (StringHelper.n(name, "after"))
            {
                if (currentSync != null)
                {
                    // Clearing currentBlock means the next before or after starts a new
                    // RowChangeBuilder; ending a before does not clear it, which is what lets the
                    // following after share its block.
                    currentSync.currentBlock = null;
                }

                this.state = 2;
            }
            else if (StringHelper.n(name, "before"))
            {
                this.state = 1;
            }
            else if (StringHelper.n(name, "sync"))
            {
                // Closing sync returns to state 0, where unknown elements are ignored again.
                currentSync = null;
                values = null;
                state = 0;
            }

            text = null;
        }

        public void OnProcessingInstruction(string data) { }

        public void OnParseError(int code, string message) { }

        public void OnEmptyElement(string name, string[] attributes) { }

        public void OnComment(string comment) { }

        public void OnEntityReference(string name) { }

        public void OnDocType(string docType) { }

        public void OnEntityDeclaration(string name, string value) { }

        public void OnStartElement(string uri, string elementName, string qualifiedName, bool isEmpty)
        {
            if (error != null)
            {
                // an error occured, no need to proceed; rethrow the error later.
                return;
            }

            string name = LocalName(elementName);

            // An after that follows a before reuses the block the before created; an after with no
            // before opens a new block, which ToSql turns into an insert or upsert.
            if (StringHelper.n(name, "after"))
            {
                if (this.currentSync.currentBlock == null)
                {
                    this.currentSync.currentBlock = this.currentSync.AddBlock();
                }

                this.state = 2;

                // peek the type of statement
                if (!this.currentSync.currentBlock.useUpsert)
                {
                    // scan the fields for 'upsert'
                    for (int i = 0; i < this.parser.GetAttributeCount(); i++)
                    {
                        // An attribute whose decoded name matches "isupsert" under StringUtil2.ch
                        // and whose value StringUtil2.cS reads as true, with false as its second
                        // argument, marks the block as upsert; an exception while reading one
                        // attribute skips only that attribute.
                        try
                        {
                            if (StringUtil2.ch(DecodeName(this.parser.GetAttributeName(i)), "isupsert")
                                && StringUtil2.cS(StringUtil2.oQ(this.parser.GetAttributeValue(i)), false))
                            {
                                this.currentSync.currentBlock.useUpsert = true;
                                break;
                            }
                        }
                        catch (System.Exception)
                        {
                            /* ignore */
                        }
                    }
                }
            }
            else if (StringHelper.n(name, "before"))
            {
                // Every before starts a fresh RowChangeBuilder that the following after then
                // reuses.
                this.currentSync.currentBlock = currentSync.AddBlock();
                this.state = 1;
            }
            else if (StringHelper.n(name, "sync"))
            {
                currentSync = new SyncBlock();
                transaction.Add(currentSync);
                // State 4 means inside sync but outside before and after; any element other than
                // before or after here is reported by the last branch.
                this.state = 4;
            }
            else if (state == 2 || state == 1)
            {
                if (currentSync.currentBlock == null)
                {
                    // add an exception to the back.
                    error = new System.Exception("The <before> and <after> blocks must be contained in <sync> blocks. More than one set of <before> and <after> blocks must appear in pairs. Error Position: (" + parser.lineNumber + "," + parser.GetCharsetMode() + ").");
                    return;
                }

                bool g = false;
                RowChangeBuilder r = currentSync.currentBlock;

                string q = r.table;

                // The qualified form needs an element named exactly "table" (case-sensitive) with
                // exactly three attributes that decode to catalog, schema and name in that order;
                // anything else is read as a table whose element name is the table name.
                if ("table".Equals(name))
                {
                    if (parser.GetAttributeCount() == 3)
                    {
                        if ("catalog".Equals(DecodeName(parser.GetAttributeName(0))) &&
                               "schema".Equals(DecodeName(parser.GetAttributeName(1))) &&
                               "name".Equals(DecodeName(parser.GetAttributeName(2))))
                        {
                            g = true;
                        }
                    }
                }

                if (g)
                {
                    // in this case, <table catalog schema name><after/></table>
                    r.catalog = StringUtil2.oQ(this.parser.GetAttributeValue(0));
                    r.schema = StringUtil2.oQ(this.parser.GetAttributeValue(1));
                    r.table = StringUtil2.oQ(this.parser.GetAttributeValue(2));

                    r.isQualified = true;
                }
                else
                {
                    // The first table element of a block sets the table name; the element in the
                    // paired after must match it under StringHelper.n, otherwise an error is
                    // recorded, though the element is still processed.
                    if (q.Length == 0)
                    {
                        r.table = name;
                    }
                    else
                    {
                        if (!StringHelper.n(q, name))
                        {
                            error = new System.Exception("The table name does not match. Expected: [" + q + "]. Error Position: (" + parser.lineNumber + "," + parser.GetCharsetMode() + ").");
                        }
                    }
                }

                // state is still 1 or 2 here, which decides whether this element's columns go to
                // beforeValues or afterValues.
                this.values = this.state == 2 ? r.afterValues : r.beforeValues;

                // In the unqualified form every attribute of the table element is a column too,
                // with an empty type, so an attribute id="1" adds column id with value 1; in the
                // qualified form the three attributes only name the table.
                if (!g)
                {
                    for (int i = 0; i < this.parser.GetAttributeCount(); i++)
                    {
                        this.values.Add(new ColumnValue(DecodeName(this.parser.GetAttributeName(i)), StringUtil2.oQ(this.parser.GetAttributeValue(i)), ""));
                    }
                }

                this.state = 3;
            }
            else if (state == 3)
            {
                // The type attribute becomes the ColumnValue extra and later the extra of the
                // matching parameter.
                this.columnName = name;
                this.columnType = parser.GetAttributeValueByName("type");
            }
            else if (state != 0)
            {
                // Only before and after are allowed directly inside sync; at state 0 unknown
                // elements, such as a wrapping root, pass without error.
                this.error = new System.Exception("Unexpected element encountered: [" + elementName + "]");
            }
        }

        public void OnAttribute(string name, string value) { }

        /// <summary>
        /// Parses a qualified xml name and returns the tag name itself.
        /// </summary>
        private static string LocalName(string a)
        {
            string s = a;

            int pfxIdx;
            if ((pfxIdx = s.IndexOf(':')) > -1)
            {
                s = StringHelper.Y(a, pfxIdx + 1);
            }

            return s;
        }

        private static string DecodeName(string x)
        {
            // Standard XML name decoding, so an attribute written as first_x0020_name is read as
            // "first name".
            return XmlConvert.DecodeName(x);
        }

    }

    /// <summary>
    /// A single pair of after / before statements.
    /// </summary>
    internal class SyncBlock
    {
        /// <summary>
        /// The statement currently being filled.
        /// </summary>
        public RowChangeBuilder currentBlock;

        public int GetCount()
        {
            return statements.CM();
        }

        public RowChangeBuilder GetBlock(int idx)
        {
            return statements.hx(idx);
        }

        /// <summary>
        /// Appends a new builder and returns it; the parser keeps it as currentBlock until the
        /// after closes.
        /// </summary>
        public RowChangeBuilder AddBlock()
        {
            RowChangeBuilder weavable = new RowChangeBuilder();
            this.statements.Add(weavable);
            return weavable;
        }

        /// <summary>
        /// The list of modifications within this item.
        /// </summary>
        private ItemList<RowChangeBuilder> statements = new ItemList<RowChangeBuilder>();
    }

    /// <summary>
    /// Describes an update made during call back.
    /// </summary>
    internal class ColumnValue
    {
        /// <summary>
        /// In parameters, column holds the placeholder name such as "_0" rather than a table
        /// column.
        /// </summary>
        public string column;
        public string value;
        public string extra;

        public ColumnValue(string column, string value, string extra)
        {
            this.column = column;
            this.value = value;
            this.extra = extra;
        }
    }

    /// <summary>
    /// Describes a sql operation to do.
    /// </summary>
    internal class RowChangeBuilder
    {

        /// <summary>
        /// Flag to check if the statement is an upsert or an update.
        /// </summary>
        public bool useUpsert;

        /// <summary>
        /// True if this update comes from a table update.
        /// </summary>
        public bool isQualified;

        public string ToSql()
        {
            return ToSql(null);
        }

        /// <summary>
        /// Builds the SQL text of the necessary command.
        /// </summary>
        public string ToSql(SqlBuilder pb)
        {
            // No after values give a DELETE with the before values as criteria; the upsert flag or
            // no before values give an UPSERT or INSERT of the after values; both present give an
            // UPDATE. With neither present an exception is thrown.
            if (this.afterValues.CM() == 0 && this.beforeValues.CM() == 0)
            {
                throw new System.Exception("Unable to execute command: either 'after' or 'before' must be present.");
            }

            SqlStatement q;

            if (this.afterValues.CM() == 0)
            {
                q = BuildDelete();
            }
            else if (this.useUpsert || this.beforeValues.CM() == 0)
            {
                q = BuildInsert();
            }
            else
            {
                q = BuildUpdate();
            }

            if (pb == null)
            {
                pb = SqlBuilder.CreateBuilder();
            }

            // Values do not appear in the SQL text; they are appended to parameters, whose names
            // match the @_ placeholders.
            return pb.Build(q);
        }


        private SqlStatement BuildUpdate()
        {
            SqlTable vu;
            SqlCollection<SqlColumn> vc = new SqlCollection<SqlColumn>();

            // SET gets only after columns whose before entry is missing or holds a different
            // value, compared case-sensitively. Example: before id=1, name=a and after id=1,
            // name=b give SET name = @_0 with _0 = b, then BuildCriteria adds WHERE id = @_1 AND
            // name = @_2.
            using (ItemEnumerator2<ColumnValue> fi = this.afterValues.i())
            {
                while (fi.MoveNext())
                {
                    ColumnValue ad = fi.Current;

                    bool cv = false;
                    string av = ad.value;

                    using (ItemEnumerator2<ColumnValue> fi2 = this.beforeValues.i())
                    {
                        while (fi2.MoveNext())
                        {
                            ColumnValue aq = fi2.Current;

                            if (aq.column.Equals(ad.column))
                            {
                                if (!aq.value.Equals(av))
                                {
                                    break;
                                }

                                cv = true;

                                break;
                            }
                        }
                    }

                    if (!cv)
                    {
                        // The placeholder number is the current parameter count, so numbers follow
                        // the order parameters are added and stay unique within one builder.
                        int b = this.parameters.CM();

                        vc.Add(new SqlGeneralColumn(UnquoteName(ad.column), new SqlValueExpression("@_" + b)));
                        // Values go through UnquoteName just as column names do.
                        this.parameters.Add(new ColumnValue("_" + b, UnquoteName(ad.value), ad.extra));
                    }
                }
            }

            // Each part for which StringUtil2.ge is true is passed to SqlTable as null;
            // BuildInsert and BuildDelete make the same choice.
            if (this.isQualified)
            {
                vu = new SqlTable(StringUtil2.ge(this.catalog) ? null : this.catalog,
                    StringUtil2.ge(this.schema) ? null : this.schema,
                    StringUtil2.ge(this.table) ? null : this.table);
            }
            else
            {
                vu = new SqlTable(this.table);
            }

            SqlUpdateStatement u = new SqlUpdateStatement(null);
            u.SetTable(vu);
            // Criteria are built after the SET loop, so WHERE placeholders are numbered after the
            // SET ones.
            u.SetCriteria(this.BuildCriteria());

            u.SetColumns(vc);

            return u;
        }


        private SqlStatement BuildInsert()
        {
            SqlTable vz;
            SqlCollection<SqlColumn> va = new SqlCollection<SqlColumn>();

            // Every after value becomes a column with its own placeholder; before values play no
            // part here, even when present with useUpsert.
            using (ItemEnumerator2<ColumnValue> fi = this.afterValues.i())
            {
                while (fi.MoveNext())
                {
                    ColumnValue kt = fi.Current;

                    int dv = this.parameters.CM();

                    va.Add(new SqlGeneralColumn(UnquoteName(kt.column), new SqlValueExpression("@_" + dv)));
                    this.parameters.Add(new ColumnValue("_" + dv, UnquoteName(kt.value), kt.extra));
                }
            }

            if (this.isQualified)
            {
                vz = new SqlTable(StringUtil2.ge(this.catalog) ? null : this.catalog,
                    StringUtil2.ge(this.schema) ? null : this.schema,
                    StringUtil2.ge(this.table) ? null : this.table);
            }
            else
            {
                vz = new SqlTable(this.table);
            }

            SqlStatement a;
            if (useUpsert)
            {
                a = new SqlUpsertStatement(null);
            }
            else
            {
                a = new SqlInsertStatement(null);
            }

            a.SetTable(vz);
            a.SetColumns(va);

            return a;
        }

        protected internal static string UnquoteName(string dn)
        {
            // Only a value longer than two characters that starts and ends with a double quote is
            // changed; a bare pair of quotes or an unquoted name comes back as is.
            if (dn.Length > 2 && dn.StartsWith("\"") && dn.EndsWith("\""))
            {
                return StringHelper.e(dn, 1, dn.Length - 1);
            }
            return dn;
        }

        private SqlStatement BuildDelete()
        {
            // Table and criteria come from this builder; after values play no part in a delete.
            SqlDeleteStatement m = new SqlDeleteStatement(null);

            SqlTable w;
            if (this.isQualified)
            {
                w = new SqlTable(StringUtil2.ge(this.catalog) ? null : this.catalog,
                    StringUtil2.ge(this.schema) ? null : this.schema,
                    StringUtil2.ge(this.table) ? null : this.table);
            }
            else
            {
                w = new SqlTable(this.table);
            }

            m.SetTable(w);
            m.SetCriteria(this.BuildCriteria());
            return m;
        }

        private SqlConditionNode BuildCriteria()
        {
            // Each before value adds one equality joined with AND, nesting to the left, so columns
            // a, b, c give ((a AND b) AND c); with no before values the result is null.
            SqlConditionNode y = null;
            using (ItemEnumerator2<ColumnValue> uk = this.beforeValues.i())
            {
                while (uk.MoveNext())
                {
                    ColumnValue cl = uk.Current;

                    int dm = this.parameters.CM();
                    if (y == null)
                    {
                        y = new SqlCriteria(new SqlGeneralColumn(UnquoteName(cl.column)),
                        ComparisonType.EQUAL,
                        new SqlValueExpression("@_" + dm));
                    }
                    else
                    {
                        y = new SqlCondition(y, SqlLogicalOperator.And,
                        new SqlCriteria(new SqlGeneralColumn(UnquoteName(cl.column)),
                        ComparisonType.EQUAL,
                        new SqlValueExpression("@_" + dm)));
                    }

                    this.parameters.Add(new ColumnValue("_" + dm, UnquoteName(cl.value), cl.extra));
                }
            }

            return y;
        }

        public string catalog = "";
        public string schema = "";
        public string table = "";

        public ItemList<ColumnValue> beforeValues = new ItemList<ColumnValue>();
        public ItemList<ColumnValue> afterValues = new ItemList<ColumnValue>();
        /// <summary>
        /// This list is never cleared, so calling ToSql twice appends a second set of parameters
        /// numbered after the first.
        /// </summary>
        public ItemList<ColumnValue> parameters = new ItemList<ColumnValue>();
    }
}
