/*
 * Infers a table schema from a JSON response. It configures a JsonItemParser and runs the request,
 * and parsed rows arrive in SinkItems, where the first row fixes the column names and each cell
 * feeds a TypeDetectionCache. Sampling stops after RowScanDepth rows by aborting the request.
 * Afterwards, a parked error or a failed result code check throws; otherwise CreateSchema pushes
 * one schema item per column with its type, size and path.
 */
using EvdeFen.Sql;
using MelmeTro;
using System;
using System.Text;

namespace OAuthClient {
    internal class GetColumnsOperation : RequestProcessor, MIRORELOperation, IItemReceiver {
        /// <summary>
        /// Single-character separator for flattened column paths, used by the parser and by both
        /// schema name conversions.
        /// </summary>
        internal string pathDelimiter = "|";
        internal bool isRowScan = true;
        private TypeDetectionCache metadataInfo;
        internal int rowsSeen;
        /// <summary>
        /// Rows to sample; zero or less turns off the limit check in SinkItems.
        /// </summary>
        internal int rowScanDepth;
        internal bool stopped;
        /// <summary>
        /// Columns seen with more than one value in a cell; the schema marks them with valueFormat
        /// delimited.
        /// </summary>
        internal VariableDictionary<string, int> delimitedColumns = new VariableDictionary<string, int>();
        /// <summary>
        /// Set from the first row only. Null means no rows arrived, so no schema is pushed.
        /// </summary>
        internal string[] columnNames;

        public string Info() {
            return "";
        }

        public void Exec(MIRORELContext context) {
            IDataConnection connection = (IDataConnection) context.GetObject("connection");

            var opt = TypeDetectionOptions.WithLengthTracking();
            // StrictParsing follows kd of the EnablePlatformDateTimeParsing connection property.
            opt.StrictParsing = StringUtil2.kd(connection.GetConnectionProperty("EnablePlatformDateTimeParsing"), true);
            this.metadataInfo = new TypeDetectionCache(opt);
            var control = StringUtil2.kq(context.GetInput("TypeDetectionScheme"), "rowscan");
            // Any scheme other than rowscan forces every sampled column to string in SinkItems.
            isRowScan = StringUtil2.kC(control, "rowscan");
            rowScanDepth = StringUtil2.kW(context.GetInput("RowScanDepth"), 100);

            //use rowscan depth for pagesize if it's smaller
            var ps = StringUtil2.kW(context.GetInput("PageSize"), 1000);
            // For example, RowScanDepth 100 with PageSize 1000 gives 100.
            if (rowScanDepth < ps)
                ps = rowScanDepth;

            pathDelimiter = StringUtil2.kq(context.GetInput("pathdelimiter"), "|").Substring(0, 1);

            Consumer = new JsonItemParser(context);
            Consumer.SetItemSink(this);
            Consumer.SetSkipCount(ps);
            Consumer.SetUseVectorItems(true);
            Consumer.SetIncludeIndex(false);
            Consumer.SetRepeatOrder(false);
            Consumer.SetSeparatorChar(pathDelimiter[0]);
            Consumer.SetTrimValues(true);
            Consumer.SetRawStrings(true);

            // The response status xpaths are mapped to fixed names so the checks after the request
            // can look them up by those names.
            var elementmap = new HeaderCollection();

            if (!(StringUtil2.Tk(context.GetInput("resultcodexpath"))))
                elementmap.t(context.GetInput("resultcodexpath"), "resultcodexpath");
            if (!(StringUtil2.Tk(context.GetInput("resultsuccesscode"))))
                elementmap.t(context.GetInput("resultsuccesscode"), "resultsuccesscode");
            if (!(StringUtil2.Tk(context.GetInput("errormsgxpath"))))
                elementmap.t(context.GetInput("errormsgxpath"), "errormsgxpath");

            ItemList<string> paths = new ItemList<string>();
            for (var i = 0; i < context.GetInputItem().GetAttrCount("repeatelement"); i++) {
                paths.Add(context.GetInput("repeatelement", i));
            }
            Consumer.SetKeepAttributes(StringUtil2.kd(context.GetInput("indexparentnodes"), true));

            var subpaths = new ItemList<string>();
            for (var i = 0; i < context.GetInputItem().GetAttrCount("subrepeatelement"); i++) {
                subpaths.Add(context.GetInput("subrepeatelement", i));
            }
            Consumer.AddRepeatPaths(subpaths);

            Consumer.ConfigureParser(elementmap, paths, StringUtil2.kd(context.GetInput("getallrepeatelementtags"), true));
            ProcessRequest(context);
            // A parked error from the request is thrown before the result codes are checked.
            if (PendingError != null)
                throw PendingError;

            var resultMap = Consumer.GetRecordMap();
            if (resultMap.ContainsKey("resultcodexpath")) {
                // The first value at the result code path must equal the resultsuccesscode input,
                // ignoring case. Otherwise the message is the first value under "" in the record
                // map.
                if (!resultMap.N("resultcodexpath").P(0).ToLower().Equals(context.GetInput("resultsuccesscode").ToLower())) {
                    throw new MIRORELException("XMLGetOps", resultMap.N("").P(0));
                }
            } else if (resultMap.ContainsKey("errormsgxpath")) {
                throw new MIRORELException("XMLGetOps", resultMap.N("").P(0));
            }
            if(columnNames != null)
                CreateSchema(context);
        }

        public void SinkContext(MIRORELContext context) {
        }

        public void SinkItems(ItemList<MIRORELItem> results) {
            // Once stopped, later batches from the parser are ignored.
            if(stopped)
                return;
            using (var enumerator = results.a()) {
                while (enumerator.MoveNext()) {
                    MIRORELItem item2 = enumerator.Current;
                    ++rowsSeen;
                    // With depth 100, rows 1 to 100 are analysed, and row 101 triggers the abort
                    // without being examined.
                    if (rowScanDepth > 0 && rowsSeen > rowScanDepth) {
                        stopped = true;
                        Abort();
                        return;
                    }
                    if (columnNames == null) {
                        // Each key of the first row's key index is placed at the position k(key)
                        // gives. Later rows are read only at these positions.
                        columnNames = new string[((HeaderCollection)item2.GetKeyIndex()).c()];
                        AttributeEnumerator keyEnum = StringUtil2.jd((HeaderCollection)item2.GetKeyIndex());
                        while (keyEnum.nwb()) {
                             var key = (string) keyEnum.nwm();
                             columnNames[(int)((HeaderCollection)item2.GetKeyIndex()).k(key)] = key;
                        }
                    }
                    for (var i = 0; i < columnNames.Length; i++) {
                        // A column stays in delimitedColumns even if later rows hold single
                        // values.
                        if (item2.GetAttrCount(i) > 1) {
                            if (!(delimitedColumns.ContainsKey(columnNames[i]))){
                               delimitedColumns.S(columnNames[i], i);
                            }
                            //if there's multiple values for a cell we will set to text
                            metadataInfo.SetType(columnNames[i], "string");
                        }
                        var cellVal = item2.GetAttr(i, 0);
                        var stringHint = false;
                        // Quote handling applies only while the column is not yet string. A cell
                        // wrapped in double quotes is passed to StringHelper.S with positions 1
                        // and last - 1 and is flagged as a string hint.
                        if (cellVal != null && !metadataInfo.GetTypeName(columnNames[i]).Equals("string"))
                        {
                            int last = cellVal.Length;
                            if (last > 0 && cellVal[0] == '"' && cellVal[last - 1] == '"')
                            {
                                cellVal = StringHelper.S(cellVal, 1, last - 1);
                                stringHint = true;
                            }
                        }
                        
                        var type = metadataInfo.DetectType(columnNames[i], cellVal);
                        var cellIsNotString = type.Equals("integer") || type.Equals("long") || type.Equals("double") || type.Equals("boolean");
                        // The column becomes string after detection for any cell outside rowscan
                        // mode, or for a quoted cell whose detected type is integer, long, double
                        // or boolean.
                        if (!isRowScan || (stringHint && cellIsNotString))
                        {
                            metadataInfo.SetType(columnNames[i], "string");
                        }
                    }
                }
            }
        }

        private void CreateSchema(MIRORELContext context) {
            // When kd passes for sorttablecolumns, columnNames is replaced by StringUtil2.uq's
            // result, which is given the sorttablecolumnsordinal flag.
            if (StringUtil2.kd(context.GetInput("sorttablecolumns"), true)) {
                var sortByOrdinalPath = StringUtil2.kd(context.GetInput("sorttablecolumnsordinal"), false);
                columnNames = StringUtil2.uq(columnNames, sortByOrdinalPath);
            }

            for (var i = 0; i < columnNames.Length; i++) {
                // The same output item is reused for every push, so its attributes are cleared for
                // each column.
                context.GetOutputItem().ClearAttrs("*");
                context.SetOutput("ColumnName", normalizexPath(columnNames[i]));
                context.SetOutput("TableName", context.GetInput("TableName"));
                context.SetOutput("IsKey", "false");

                var typename = metadataInfo.GetTypeName(columnNames[i]);
                var precOrLen = "NumericPrecision";

                // currency is reported as decimal. Decimal gets no size, string gets ColumnSize,
                // boolean, date and datetime get none, and every other type gets NumericPrecision
                // from GetSize; for example, integer with size 5 outputs NumericPrecision 5.
                if (typename.Equals("currency")) {
                    typename = "decimal";
                }
                if (typename.Equals("decimal")) {
                    precOrLen = null;
                }
                context.SetOutput("DataTypeName", typename);
                if (typename.Equals("string")) {
                    precOrLen = "ColumnSize";
                }
                else if (typename.Equals("boolean") || typename.Equals("date") || typename.Equals("datetime"))
                {
                    precOrLen = null;
                }
                if (precOrLen != null)
                {
                    context.SetOutput(precOrLen, "" + metadataInfo.GetSize(columnNames[i]));
                }
                context.SetOutput("Required", "false");
                context.SetOutput("IsReadOnly", "false");
                context.SetOutput("Description", "This is a generated column, no description is available.");
                // other:xPath carries the convertDotToArrayPath form, while ColumnName carries the
                // normalizexPath form.
                context.SetOutput("other:xPath", convertDotToArrayPath(columnNames[i]));

                if (delimitedColumns.ContainsKey(columnNames[i]))
                {
                    context.SetOutput("other:valueFormat", "delimited");
                }

                context.SetOutput("@isschema", "true");
                context.PushItem();
            }
        }

        private string normalizexPath(String xpath) {
            // A leading delimiter is passed to StringHelper.S with the delimiter length, and then
            // JE is given the delimiter and an underscore.
            if (xpath.StartsWith(pathDelimiter))
            {
                xpath = StringHelper.S(xpath, pathDelimiter.Length);
            }
            xpath = StringUtil2.JE(xpath, pathDelimiter, "_");
            return StringUtil2.Ed(xpath);
        }

        private string convertDotToArrayPath(string xpath) {
            // Without a dot, JE is given the delimiter and a slash; otherwise the segments from LN
            // are rebuilt one by one.
            if (xpath.IndexOf('.') < 0)
                return StringUtil2.JE(xpath, pathDelimiter, "/");
            StringBuilder newPath = new StringBuilder();
            var paths = StringUtil2.LN(xpath, pathDelimiter);
            // For example, segments a, b.c and 2, with Ij(2) holding, give a/['b.c']/[2].
            for (var i = 0; i < paths.Length; i++) {
                if (paths[i].IndexOf('.') >= 0) {
                    newPath.Append("['");
                    newPath.Append(paths[i]);
                    newPath.Append("']");
                } else if (StringUtil2.Ij(paths[i])) {
                    newPath.Append("[");
                    newPath.Append(paths[i]);
                    newPath.Append("]");
                } else {
                    newPath.Append(paths[i]);
                }
                if (i < paths.Length - 1) {
                    newPath.Append("/");
                }
            }
            return newPath.ToString();
        }
    }

}
