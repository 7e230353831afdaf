/*
 * Turns a text argument into rows. XML and JSON text is parsed into DataRow2 objects through a
 * RowCollector, and text naming a '#temp' table is answered from a BulkRowsManager.
 * RegisterTempTable drops such a '#temp' table from the manager by name. RowCollector gathers the
 * rows the readers report, in report order, and LoadRows copies them into an array.
 */
using System;
using EvdeFen.Sql;
namespace ODataProvider
{
    internal class ContentRowLoader
	{
        public static DataRow2[] LoadRows(BulkRowsManager manager, string content, string tableName, string rootName, bool allowXml, bool allowJson)
        {
            DataRow2[] result = null;
            content = StringUtil.IE(content);
            content = StringUtil.Iy(content);
            bool isTemp = false;
            bool isXml = false;
            bool isJson = false;
            if (!StringUtil.Nm(content))
            {
                // The format is chosen only from the first and last characters, after the two
                // StringUtil normalizations. XML wins over JSON, and both win over the '#temp'
                // test. A '#temp' at index 0 does not count. On a match, the content is reduced
                // with StringUtil2.d using the marker's index before the lookup.
                if (content.StartsWith("<") && content.EndsWith(">"))
                {
                    isXml = true;
                }
                else if ((content.StartsWith("{") && content.EndsWith("}")) || (content.StartsWith("[") && content.EndsWith("]")))
                {
                    isJson = true;
                }
                else if (content.ToLower().IndexOf("#temp") > 0)
                {
                    content = StringUtil2.d(content, 0, content.ToLower().IndexOf("#temp"));
                    isTemp = true;
                }
                if (isXml & allowXml)
                {
                    RecordReader reader = new RecordReader(new StandardProvider().GetConnection());
                    RowCollector collector = new RowCollector();
                    reader.SetCollector(collector);
                    reader.SetKeepRepeatOrder(false);
                    // When a rootName is given, rows starting with <Row> or <row> are wrapped in a
                    // rootName element so the /rootName/Row path below can match them. Without a
                    // rootName the path is just /Row.
                    if (!StringUtil.Nm(rootName))
                    {
                        if (content.IndexOf("<Row>") == 0 || content.IndexOf("<row>") == 0)
                        {
                            content = string.Concat(new string[]
				            {
					            "<",
					            rootName,
					            ">",
					            content,
					            "</",
					            rootName,
					            ">"
				            });
                        }
                    }
                    reader.ReadRecord(content, (!StringUtil.Nm(rootName) ? ("/" + rootName) : "") + "/Row");
                    ItemList<DataRow2> rows = collector.GetRows();
                    result = new DataRow2[rows.y()];
                    for (int i = 0; i < rows.y(); i++)
                    {
                        result[i] = rows.E(i);
                    }
                }
                else if (isJson & allowJson)
                {
                    FeedReaderBase feedReader = new FeedReaderBase(new StandardProvider().GetConnection());
                    RowCollector jsonCollector = new RowCollector();
                    feedReader.NN(jsonCollector);
                    feedReader.Nc(false);
                    feedReader.u(content, "/json");
                    ItemList<DataRow2> jsonRows = jsonCollector.GetRows();
                    result = new DataRow2[jsonRows.y()];
                    for (int j = 0; j < jsonRows.y(); j++)
                    {
                        result[j] = jsonRows.E(j);
                    }
                }
                else
                {
                    // This branch is reached for unrecognized text, and also for XML or JSON whose
                    // format is not allowed. It throws unless the text named a '#temp' table and a
                    // manager exists. Empty content skips everything and returns null.
                    if (!isTemp || manager == null)
                    {
                        throw ErrorFactory.N("500", "The input for [{0}] was not recognized as a valid table name or aggregate.", new object[]
				{
					tableName
				});
                    }
                    result = manager.QueryRowsByName(content);
                }
            }
            return result;
        }
        public static void RegisterTempTable(BulkRowsManager manager, string content)
        {
            content = StringUtil.IE(content);
            content = StringUtil.Iy(content);
            // Only a '#temp' marker after the first character triggers the drop. The whole
            // normalized content is passed, not the reduced name LoadRows uses.
            if (content.ToLower().IndexOf("#temp") > 0 && manager != null)
            {
                manager.DropTableByName(content);
            }
        }
    }
    internal sealed class RowCollector : IExpressionVisitor, IOrderVisitor
    {
        public ItemList<DataRow2> GetRows()
        {
            return this.rows;
        }
        /// <summary>
        /// Adds each reported row after StringUtil.NI is applied with the context, so GetRows keeps
        /// report order. List notifications are ignored.
        /// </summary>
        public void VisitExpression(IStreamContext context)
        {
            DataRow2 row = context.pI();
            StringUtil.NI(context.ph(), row, false);
            this.rows.Add(row);
        }
        public void VisitExpressionList(ItemList2<DataRow2> items)
        {
        }
        private ItemList<DataRow2> rows = new ItemList<DataRow2>();
    }
}
