/*
 * Infers a table schema from a sample of an XML document. Exec configures an XmlStreamTable for
 * XMLTABLE or a TableXmlBuilder for XML, with this object as item sink, and requests only the
 * first uri. SinkContext records column names and feeds one value per column per row to type
 * detection, for at most RowScanDepth rows. PushSchema then pushes one schema item per column with
 * type, size, key, reference and xPath details, optionally followed by a resource URI column. A
 * column seen with more than one value, or every column when the scheme is not rowscan, ends up
 * typed as string.
 */
using System;
using MelmeTro;

namespace OAuthClient
{
    internal class XmlStreamTablesParser : DataGetOperationBase, MIRORELOperation, IContextReceiver
    {
        /// <summary>
        /// XmlGetOperation3 lowercases this name for its resource column, and PushSchema describes
        /// it.
        /// </summary>
        public static string ResourceUriColumn = "_ResourceURI";

        /// <summary>
        /// Zero or less turns the row limit off; otherwise SinkContext aborts on the row after this
        /// count.
        /// </summary>
        internal int RowScanDepth;
        /// <summary>
        /// 0, 1 or 2 for DOCUMENT, FLATTENEDDOCUMENTS or RELATIONAL.
        /// </summary>
        internal int DataModel;
        /// <summary>
        /// Built once per instance, so types and sizes build up across every sampled row.
        /// </summary>
        internal TypeDetectionCache columnTypes;
        /// <summary>
        /// Parallel with columnIndexes: column i is named columnNames[i] and read from the row's
        /// key index columnIndexes[i].
        /// </summary>
        internal string[] columnNames = null;
        internal int[] columnIndexes = null;
        internal int rowCounter = 0;
        internal char pathDelimiter = '.';
        internal bool rowScanMode = true;
        /// <summary>
        /// Exclusion paths relative to their repeat element, normalized with pathDelimiter, that
        /// SinkContext drops from the column list.
        /// </summary>
        internal ItemList<string> excludedPaths = new ItemList<string>();
        internal string xmlFormat = "XML";
        internal string parentTableName = "";
        internal string keyColumnName = "";
        /// <summary>
        /// Records the column position i where a name was first seen with more than one value.
        /// </summary>
        internal VariableDictionary<string, int> columnOrdinals = new VariableDictionary<string, int>();

        public XmlStreamTablesParser()
        {
            // Length tracking and decimal detection are turned on before the cache is created.
            TypeDetectionOptions options = TypeDetectionOptions.WithLengthTracking();
            options.AllowDecimal = true;
            columnTypes = new TypeDetectionCache(options);
        }

        public string Info()
        {
            return "";
        }

        public void Exec(MIRORELContext context)
        {
            string typeDetectionScheme = StringUtil2.kq(context.GetInput("TypeDetectionScheme"), "rowscan");
            // When kC rejects the scheme, SinkContext still runs detection but then forces each
            // column to string.
            rowScanMode = StringUtil2.kC(typeDetectionScheme, "rowscan");

            // The uppercased text is also passed to SetOutputModeFromText, so it must be one of
            // the three accepted names.
            string dataModelText = StringUtil2.kq(context.GetInput("DataModel"), "DOCUMENT").ToUpper();
            if (dataModelText.Equals("DOCUMENT"))
            {
                DataModel = 0;
            }
            else if (dataModelText.Equals("FLATTENEDDOCUMENTS"))
            {
                DataModel = 1;
            }
            else if (dataModelText.Equals("RELATIONAL"))
            {
                DataModel = 2;
            }
            else
            {
                throw new MIRORELException("XMLStreamTablesParser", "Invalid DataModel specified: " + dataModelText);
            }

            xmlFormat = StringUtil2.kq(context.GetInput("XMLFormat"), "XML").ToUpper();
            if (!xmlFormat.Equals("XML") && !xmlFormat.Equals("XMLTABLE"))
            {
                throw new MIRORELException("XMLStreamTableColumnsParser", "Invalid XMLFormat specified: " + xmlFormat);
            }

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

            RowScanDepth = StringUtil2.kW(context.GetInput("RowScanDepth"), 100);

            // Only the first character of the kq result (fallback ".") is kept.
            pathDelimiter = StringUtil2.kq(context.GetInput("pathdelimiter"), ".")[0];

            parentTableName = context.GetInput("parenttablename");
            // keyColumnName is used later to build References values, where it is cut from the end
            // of id column names.
            keyColumnName = StringUtil2.kq(context.GetInput("keycolumnname"), "_id");
            if (xmlFormat.Equals("XMLTABLE"))
            {
                streamHandler = new XmlStreamTable(context);
                streamHandler.SetItemSink(this);
                streamHandler.SetKeepNulls(false);
                streamHandler.SetColumnMap(predicates);
                streamHandler.SetRowPath(context.GetInput("rowspath"));
                streamHandler.SetColumnNamePath(context.GetInput("columnnamepath"));
                streamHandler.SetColumnValuePath(context.GetInput("columnvaluepath"));
                streamHandler.AddBufferName(StringUtil2.kq(context.GetInput("qualifycolumns"), "none"));
                streamHandler.SetRowCapacity(StringUtil2.kW(context.GetInput("dropprefixcount"), 0));
                streamHandler.SetStartRow(StringUtil2.kW(context.GetInput("flattenrowlimit"), 0));
                streamHandler.Open();
            }
            else
            {
                resultHandler = new TableXmlBuilder(context);
                resultHandler.SetItemSink(this);
                resultHandler.SetOutputFlag(false);
                resultHandler.AppendChar(pathDelimiter);
                resultHandler.SetWriteAttributes(StringUtil2.kd(context.GetInput("pushattributes"), false));
                resultHandler.AppendOutput(StringUtil2.kq(context.GetInput("qualifycolumns"), "none"));
                resultHandler.SetCounter(StringUtil2.kW(context.GetInput("dropprefixcount"), 0));
                resultHandler.AdvanceCounter(StringUtil2.kW(context.GetInput("flattenrowlimit"), 0));
                resultHandler.SetRootName(StringUtil2.kq(context.GetInput("AcceptContentType"), ""));
                ((TableXmlBuilder)resultHandler).SetOutputModeFromText(dataModelText);
                ((TableXmlBuilder)resultHandler).SetEmitColumns(StringUtil2.kd(context.GetInput("pushkeycolumn"), true));
                ((TableXmlBuilder)resultHandler).SetIdColumn(keyColumnName);
                ((TableXmlBuilder)resultHandler).SetTableMode(StringUtil2.kq(context.GetInput("prefixcolumns"), "NONE"));
                ((TableXmlBuilder)resultHandler).SetSeparator(StringUtil2.kq(context.GetInput("columnprefixdelimiter"), ":"));
                ((TableXmlBuilder)resultHandler).SetBasePath(StringUtil2.kq(context.GetInput("parenttablepath"), ""));
                ((XmlStreamFlatten)(TableXmlBuilder)resultHandler).SetMaxItems(StringUtil2.kW(context.GetInput("FlattenArrays"), 0));
                ((TableXmlBuilder)resultHandler).SetExpandChildren(StringUtil2.kd(context.GetInput("FlattenObjects"), true));
                ((TableXmlBuilder)resultHandler).SetRecordPaths(StringUtil2.kd(context.GetInput("xpathoutputprefix"), false));

                ItemList<string> repeatElements = new ItemList<string>();
                for (int n = 0; n < context.GetInputItem().GetAttrCount("repeatelement"); n++)
                {
                    // Repeat elements are normalized first so the prefix tests on exclusion paths
                    // compare like with like.
                    repeatElements.Add(XmlPathBase.NormalizePath(context.GetInput("repeatelement", n)));
                }

                // With no repeat elements, the root "/" is the only one.
                if (repeatElements.yC() == 0)
                {
                    repeatElements.Add("/");
                }

                VariableDictionary<string, string> skipPaths = new VariableDictionary<string, string>();
                for (int n = 0; n < context.GetInputItem().GetAttrCount("excludecolumnpaths"); n++)
                {
                    string x = XmlPathBase.NormalizePath(context.GetInput("excludecolumnpaths", n));
                    string y = x;

                    // Only the first repeat element that x starts with decides y. If x equals that
                    // element, y becomes null. If it is the one-character root, S is given offset
                    // 1; otherwise it is given the element length plus one.
                    foreach (string e in repeatElements)
                    {
                        if (x.StartsWith(e))
                        {
                            if (x.Length == e.Length)
                            {
                                y = null;
                            }
                            else if (e.Length == 1)
                            {
                                y = StringHelper.S(x, 1);
                            }
                            else
                            {
                                y = StringHelper.S(x, e.Length + 1);
                            }
                            break;
                        }
                    }
                    // If y fails the !Tk check, for example when the exclusion equals a repeat
                    // element, the path is left out of skipPaths and excludedPaths.
                    if (!StringUtil2.Tk(y))
                    {
                        skipPaths.S(x, "");
                        excludedPaths.Add(OutputFlattener.NormalizePath(y, pathDelimiter));
                    }
                }
                ((TableXmlBuilder)resultHandler).SetSkipPaths(skipPaths);
                resultHandler.Configure(repeatElements);
            }

            // Only the first uri input is sampled.
            ExecuteRequest(context, context.GetInput("uri", 0));

            // A request error is thrown before any schema item is pushed.
            if (pendingError != null)
            {
                throw pendingError;
            }
            PushSchema(context);
        }

        /// <summary>
        /// Receives each row given to this sink during sampling. It refreshes the column list when
        /// needed and feeds one value per column to type detection.
        /// </summary>
        public void SinkContext(MIRORELContext context)
        {
            rowCounter += 1;

            // With RowScanDepth 100, rows 1 to 100 are sampled and row 101 aborts without being
            // read.
            if (RowScanDepth > 0 && rowCounter > RowScanDepth)
            {
                Abort();
                return;
            }

            MIRORELItem item = context.GetOutputItem();
            // The list is rebuilt on the first row and whenever the key index's c() exceeds the
            // stored count, so a wider later row replaces the columns and a narrower one keeps
            // them.
            if (columnNames == null || columnNames.Length < item.GetKeyIndex().c())
            {

                if (excludedPaths != null && excludedPaths.yC() > 0)
                {
                    ItemList<string> keptColumns = new ItemList<string>();
                    for (AttributeEnumerator p = StringUtil2.jd(item.GetKeyIndex()); p.nwb(); )
                    {
                        string key = (string)p.nwm();
                        foreach (string excluded in excludedPaths)
                        {
                            // A key equal to an excluded path, or starting with it followed by
                            // ".", is dropped along with its children. For example, exclusion "a"
                            // drops "a" and "a.b" but keeps "ab".
                            if (key.Equals(excluded) || key.StartsWith(excluded + "."))
                            {
                                key = null;
                                break;
                            }
                        }
                        if (key != null)
                        {
                            keptColumns.Add(key);
                        }
                    }
                    columnNames = new string[keptColumns.yC()];
                    columnIndexes = new int[keptColumns.yC()];
                    for (int i = 0; i < keptColumns.yC(); i += 1)
                    {
                        columnNames[i] = keptColumns.bf(i);
                        // Kept names keep their own key index from k, so columnIndexes[i] need not
                        // equal i.
                        columnIndexes[i] = (int)item.GetKeyIndex().k(keptColumns.bf(i));
                    }
                }
                else
                {
                    columnNames = new string[item.GetKeyIndex().c()];
                    columnIndexes = new int[item.GetKeyIndex().c()];

                    for (AttributeEnumerator x = StringUtil2.jd(item.GetKeyIndex()); x.nwb(); )
                    {
                        string key = (string)x.nwm();
                        int index = (int)item.GetKeyIndex().k(key);
                        // Each key goes to the slot given by its own index, so columnIndexes[i]
                        // equals i here.
                        columnNames[index] = key;
                        columnIndexes[index] = index;
                    }
                }
            }

            // do a second pass over the columns to detect multiple occurrences of the same field - forces STRING type
            for (int i = 0; i < columnNames.Length; i++)
            {
                if (item.GetAttrCount(columnIndexes[i]) > 1)
                {
                    if (!columnOrdinals.ContainsKey(columnNames[i]))
                    {
                        columnOrdinals.S(columnNames[i], i);
                    }
                    columnTypes.SetType(columnNames[i], "string");
                }
                // Only the first value of each column is passed to DetectType.
                string value = item.GetAttr(columnIndexes[i], 0);
                columnTypes.DetectType(columnNames[i], value);
                if (!rowScanMode)
                {
                    columnTypes.SetType(columnNames[i], "string");
                }
            }
        }

        /// <summary>
        /// Pushes one schema row per sampled column. Every row gets fixed flags, an xPath and a
        /// data type; a size is added depending on the type.
        /// </summary>
        private void PushSchema(MIRORELContext context)
        {
            // With no sampled rows, nothing is pushed, including the resource column.
            if (columnNames == null)
            {
                return;
            }
            VariableDictionary<string, string> pathLookup = null;

            if (resultHandler != null)
            {
                // Only the XML builder supplies a path lookup; with XMLTABLE the column name
                // itself is used as the path.
                pathLookup = resultHandler.GetFlatIndex();
            }

            ItemList<string> usedNames;
            // With sorttablecolumns (kd fallback true), uq reorders the names, with
            // sorttablecolumnsordinal as its flag.
            if (StringUtil2.kd(context.GetInput("sorttablecolumns"), true))
            {
                bool sortByOrdinal = StringUtil2.kd(context.GetInput("sorttablecolumnsordinal"), false);
                columnNames = StringUtil2.uq(columnNames, sortByOrdinal);
            }

            // The output item is emptied once here, and each schema row below also clears its
            // attributes before filling them.
            context.GetOutputItem().GetKeyIndex().Clear();
            context.GetOutputItem().GetValues().Clear();
            usedNames = new ItemList<string>();
            for (int n = 0; n < columnNames.Length; n++)
            {
                context.GetOutputItem().UseVectorItem(true);
                context.GetOutputItem().ClearAttrs("*");
                string path;
                bool isKey = false;
                if (resultHandler != null)
                {
                    path = resultHandler.GetFlatMap().N(columnNames[n]);
                    // Paths listed by GetFlatList are marked with valueFormat aggregate.
                    if (resultHandler.GetFlatList().ContainsKey(path))
                    {
                        context.SetOutput("other:valueFormat", "aggregate");
                    }
                    if (((TableXmlBuilder)resultHandler).GetColumnNames().Contains(columnNames[n]))
                    {
                        context.SetOutput("IsKey", "true");
                        isKey = true;
                    }
                    else
                    {
                        context.SetOutput("IsKey", "false");
                    }
                    if (((TableXmlBuilder)resultHandler).GetIdNames().Contains(columnNames[n]))
                    {
                        // Without a parent table, the referenced table is the column name minus
                        // the key suffix. For example, "order_id" with keyColumnName "_id" gives
                        // "[order].[_id]".
                        if (!StringUtil2.Tk(parentTableName))
                        {
                            context.SetOutput("References", FormatReference(parentTableName, keyColumnName));
                        }
                        else
                        {
                            context.SetOutput("References", FormatReference(columnNames[n].Substring(0, columnNames[n].Length - keyColumnName.Length), keyColumnName));
                        }
                        isKey = true;
                    }
                }
                else
                {
                    path = columnNames[n];
                }

                string columnName = StringUtil2.Y(usedNames, columnNames[n], true);

                context.SetOutput("@isschema", "true");
                context.SetOutput("ColumnName", columnName);
                context.SetOutput("TableName", context.GetInput("TableName"));
                context.SetOutput("Required", "false");
                context.SetOutput("IsReadOnly", "false");
                context.SetOutput("Description", "This is a generated column, no description is available.");
                // The xPath comes from the flat index when it knows the path; otherwise the path
                // is written as is.
                if (pathLookup != null && pathLookup.ContainsKey(path))
                {
                    context.SetOutput("other:xPath", pathLookup.N(path));
                }
                else
                {
                    context.SetOutput("other:xPath", path);
                }
                // Key and id columns are always strings. Currency is reported as decimal. Decimal,
                // boolean, date and datetime get no size, string gets ColumnSize, and any other
                // type gets NumericPrecision from GetSize.
                string dataType = isKey ? "string" : columnTypes.GetTypeName(columnNames[n]);
                string sizeAttr = "NumericPrecision";
                if (dataType.Equals("currency"))
                {
                    dataType = "decimal";
                }
                if (dataType.Equals("decimal"))
                {
                    sizeAttr = null;
                }
                context.SetOutput("DataTypeName", dataType);

                if (dataType.Equals("string"))
                {
                    sizeAttr = "ColumnSize";
                }
                else if (dataType.Equals("boolean") || dataType.Equals("date") || dataType.Equals("datetime"))
                {
                    sizeAttr = null;
                }
                if (sizeAttr != null)
                {
                    context.SetOutput(sizeAttr, "" + columnTypes.GetSize(columnNames[n]));
                }
                context.PushItem();
            }
            // The resource URI column is appended last, marked read-only, and given no data type
            // or size.
            if (StringUtil2.kd(context.GetInput("includeresourcecolumns"), false))
            {
                context.GetOutputItem().UseVectorItem(true);
                context.GetOutputItem().ClearAttrs("*");
                context.SetOutput("@isschema", "true");
                context.SetOutput("ColumnName", ResourceUriColumn);
                context.SetOutput("TableName", context.GetInput("TableName"));
                context.SetOutput("Required", "false");
                context.SetOutput("IsReadOnly", "true");
                context.SetOutput("Description", "The URI of the XML Resource.");
                context.PushItem();
            }
        }

        /// <summary>
        /// For example, ("orders", "_id") gives "[orders].[_id]".
        /// </summary>
        private string FormatReference(string table, string column)
        {
            return "[" + table + "].[" + column + "]";
        }
    }
}
