/*
 * Finds which repeat elements of an XML document can serve as tables. Exec configures a
 * JsonStyleBuilder with this object as item sink and requests the first uri. SinkContext collects
 * each distinct repeatelement value from at most RowScanDepth rows. Exec then pushes one item per
 * table path in repeatelement: all of them for FLATTENEDDOCUMENTS and RELATIONAL, and only
 * top-level ones for DOCUMENT. When none are found, "/" is used if the builder is at the root;
 * otherwise Exec throws.
 */
using MelmeTro;

namespace OAuthClient
{
    internal class XmlTableDiscovery : DataGetOperationBase, MIRORELOperation, IContextReceiver
    {

        /// <summary>
        /// Zero or less turns off the row limit in SinkContext.
        /// </summary>
        internal int RowScanDepth;
        internal int dataModel;
        internal int rowCount;

        public string Info()
        {
            return "";
        }

        public void Exec(MIRORELContext context)
        {
            RowScanDepth = StringUtil2.kW(context.GetInput("RowScanDepth"), 100);

            string datamodel = StringUtil2.kq(context.GetInput("DataModel"), "DOCUMENT").ToUpper();
            if (datamodel.Equals("DOCUMENT"))
            {
                dataModel = 0;
            }
            else if (datamodel.Equals("FLATTENEDDOCUMENTS"))
            {
                dataModel = 1;
            }
            else if (datamodel.Equals("RELATIONAL"))
            {
                dataModel = 2;
            }
            else
            {
                throw new MIRORELException("JSONStreamTablesParser", "Invalid DataModel specified: " + datamodel);
            }

            resultHandler = new JsonStyleBuilder(context);
            resultHandler.SetItemSink(this);
            ((JsonStyleBuilder)resultHandler).ParseFormats(StringUtil2.kq(context.GetInput("tableidentificationoptions"), ""));

            HeaderCollection predicates = new HeaderCollection();

            if (!StringUtil2.Tk(context.GetInput("resultcodexpath")))
            {
                predicates.t(context.GetInput("resultcodexpath"), "resultcodexpath");
            }
            if (!StringUtil2.Tk(context.GetInput("resultsuccesscode")))
            {
                predicates.t(context.GetInput("resultsuccesscode"), "resultsuccesscode");
            }
            if (!StringUtil2.Tk(context.GetInput("errormsgxpath")))
            {
                predicates.t(context.GetInput("errormsgxpath"), "errormsgxpath");
            }

            resultHandler.Initialize("");

            ExecuteRequest(context, context.GetInput("uri", 0));

            if (pendingError != null)
            {
                throw pendingError;
            }

            // An empty result counts as a single root table only when IsAtRoot holds; any other
            // empty result throws.
            if (tableNames.yC() == 0)
            {
                if (((JsonStyleBuilder)resultHandler).IsAtRoot())
                {
                    tableNames.Add("/");
                }
                else
                    throw new MIRORELException("XML Parsing", "Unexpected state reached while parsing XML document.");
            }

            if (dataModel == 0)
            {
                string[] sortableTables = tableNames.l(typeof(string));
                // In the DOCUMENT model the names are sorted, and any name that is an already
                // pushed table or lies under one is skipped, so only top-level tables are pushed.
                sortableTables = StringUtil2.wc(sortableTables);
                if (sortableTables.Length > 0)
                {
                    // The first name is pushed before the loop. When the loop meets it again, it
                    // matches itself and is skipped, so it is not pushed twice. If "/" is pushed
                    // first, every name starting with "/" counts as under it. For sorted names
                    // "/a", "/a/b", "/c", only "/a" and "/c" are pushed.
                    ItemList<string> topLevelTables = new ItemList<string>();
                    topLevelTables.Add(sortableTables[0]);
                    MIRORELItem firstItem = context.GetOutputItem();
                    firstItem.ClearAttrs("*");
                    firstItem.SetAttr("repeatelement", sortableTables[0]);
                    context.PushItem();
                    foreach (string tables in sortableTables)
                    {
                        bool topLevel = true;
                        foreach (string parent in topLevelTables)
                        {
                            if (tables.Equals(parent) || tables.StartsWith(parent.EndsWith("/") ? parent : parent + "/"))
                            {
                                topLevel = false;
                                break;
                            }
                        }
                        if (topLevel)
                        {
                            MIRORELItem tableItem = context.GetOutputItem();
                            tableItem.ClearAttrs("*");
                            tableItem.SetAttr("repeatelement", tables);
                            context.PushItem();
                            topLevelTables.Add(tables);
                        }
                    }
                    return;
                }
            }
            else
            {
                // Every distinct name is pushed, in the order SinkContext first saw it.
                for (int n = 0; n < tableNames.yC(); n++)
                {
                    MIRORELItem item = context.GetOutputItem();
                    item.ClearAttrs("*");
                    item.SetAttr("repeatelement", tableNames.bf(n));
                    context.PushItem();
                }
            }
        }

        /// <summary>
        /// Distinct repeat element names, in the order they were first seen.
        /// </summary>
        internal ItemList<string> tableNames = new ItemList<string>();

        public void SinkContext(MIRORELContext context)
        {
            rowCount += 1;

            // With the default 100, row 101 aborts parsing and is not recorded.
            if (RowScanDepth > 0 && rowCount > RowScanDepth)
            {
                Abort();
                return;
            }

            string element = context.GetOutputItem().GetAttr("repeatelement");
            if (!tableNames.Contains(element))
            {
                tableNames.Add(element);
                // After 100000 distinct names, parsing is aborted and the run fails, instead of
                // continuing to build a huge table list.
                if (tableNames.yC() > 100000)
                {
                    Abort();
                    throw new MIRORELException("XmlTables", "Too many tables have been identified.  Please ensure your path and DataModel are set correctly based on the file structure.");
                }
            }
        }
    }
}
