/*
 * Lists a list's columns as output items. Exec sends the list request with this operation as
 * parent, and SinkContext, the only place columns are added, turns each received output item into
 * a ListColumn. The first received item also supplies the regional settings copied onto the
 * client. Exec then orders the collected columns with key columns first and the rest by name, and
 * pushes one item per column with its type, size, display name and flags.
 */
namespace OAuthClient
{
    internal class GetListColumns : MelmeTro.MIRORELOperation, IContextReceiver
    {
        private MelmeTro.MIRORELContext context;

        private ListManagementClient client;

        /// <summary>
        /// Filled only by SinkContext; Exec replaces it with the ordered list before writing
        /// outputs.
        /// </summary>
        private ItemList<ListColumn> columns = new ItemList<ListColumn>();

        /// <summary>
        /// Ensures that only the first received item sets the regional values on the client.
        /// </summary>
        private bool regionalSettingsLoaded;

        public void Exec(MelmeTro.MIRORELContext ctx)
        {
            int index;

            context = ctx;
            client = new ListManagementClient(this);
            RequestDispatcher.j(ctx, client);
            if (StringUtil2.V() != false)
            {
                StringUtil2.Eh(ctx, null);
                client.GetPropertyValue("UsePlatformHTTPClient=true");
            }

            RequestDispatcher.Y("list", ctx);
            try
            {
                // This operation is registered as the client's parent request before the list call
                // is made.
                client.SetParentRequest(this);
                client.SetServerUrl(ctx.GetInput("list"));
            }
            catch (SoapException soapError)
            {
                RequestDispatcher.a(ctx, client, soapError);
                RequestDispatcher.o(ctx, soapError);
            }
            catch (MelmeTro.MIRORELException error)
            {
                RequestDispatcher.a(ctx, client, error);
                throw;
            }

            // Sorting happens after the list call, so every column collected by SinkContext is
            // included.
            columns = SortColumns(columns);
            index = 0;
            while (index < columns.yC())
            {
                ListColumn column;
                column = columns.bf(index);
                context.SetOutput("name", column.name);
                // A calculated column with a formula is shown as type(formula); for example, type
                // Calculated with formula Number gives Calculated(Number).
                if (column.type.Equals("Calculated") && !column.calculatedFormula.Equals(""))
                {
                    context.SetOutput("type", column.type + "(" + column.calculatedFormula + ")");
                }
                else
                {
                    context.SetOutput("type", column.type);
                }

                // Only taxonomy columns get the three term ids; other columns produce no such
                // outputs.
                if (column.type.Equals("TaxonomyFieldType"))
                {
                    context.SetOutput("termstoreid", column.termStoreId);
                    context.SetOutput("termsetid", column.termSetId);
                    context.SetOutput("anchorid", column.anchorId);
                }

                // Concatenating with "" turns the integer into text, so 255 becomes "255".
                context.SetOutput("columnsize", "" + column.maxLength);
                context.SetOutput("displayname", column.displayName);
                // Boolean flags are written with ToString, giving "True" or "False".
                context.SetOutput("isrequired", column.isRequired.ToString() ?? "");
                context.SetOutput("hidden", column.isHidden.ToString() ?? "");
                context.SetOutput("iskey", column.isKey.ToString() ?? "");
                context.SetOutput("readonly", column.isReadOnly.ToString() ?? "");
                context.SetOutput("frombasetype", column.isFromBaseType.ToString() ?? "");
                context.SetOutput("filterable", column.isFilterable.ToString() ?? "");
                // One item per column is pushed, labelled with the column name.
                context.PushItem(column.name, "");
                index++;
            }

            RequestDispatcher.k(ctx, client);
        }

        public System.String Info()
        {
            return "";
        }

        /// <summary>
        /// Splits source into key columns (isKey set or name exactly "id") and all others. The
        /// others are sorted by name through ListColumn.CompareTo, and each key column is then
        /// inserted at index 0. Because every insert goes to the front, key columns end up in
        /// reverse of their original order: keys A then B followed by others Z and M yield B, A, M,
        /// Z.
        /// </summary>
        private ItemList<ListColumn> SortColumns(ItemList<ListColumn> source)
        {
            var keyColumns = new ItemList<ListColumn>();
            var otherColumns = new ItemList<ListColumn>();
            var enumerator = source.a();
            try
            {
                while (enumerator.MoveNext())
                {
                    ListColumn current;
                    current = enumerator.Current;
                    if (current.isKey || current.name.Equals("id"))
                    {
                        // A column named "id" is marked as key here, so its iskey output reads
                        // True even when primarykey was false.
                        current.isKey = true;
                        keyColumns.Add(current);
                    }
                    else
                    {
                        otherColumns.Add(current);
                    }
                }
            }
            finally
            {
                if (enumerator != null)
                {
                    enumerator.Dispose();
                }
            }

            System.Collections.Generic.List<ListColumn> sorted;
            sorted = otherColumns.B();
            // List.Sort uses the IComparable implementation of ListColumn, which compares names
            // with String.Compare.
            sorted.Sort();
            otherColumns.W(sorted);
            var keyEnumerator = keyColumns.a();
            try
            {
                while (keyEnumerator.MoveNext())
                {
                    ListColumn keyColumn;
                    keyColumn = keyEnumerator.Current;
                    otherColumns.Insert(0, keyColumn);
                }
            }
            finally
            {
                if (keyEnumerator != null)
                {
                    keyEnumerator.Dispose();
                }
            }

            return otherColumns;
        }

		/// <summary>
		/// Called with each received output item. It builds one ListColumn from the item's
		/// attributes and appends it to columns, after copying the regional settings onto the
		/// client on the first call only.
		/// </summary>
		public void SinkContext(MelmeTro.MIRORELContext ctx)
		{
            MelmeTro.MIRORELItem item;
            System.String resultType;
            ListColumn column;
            item = ctx.GetOutputItem();
            if (!regionalSettingsLoaded)
            {
                regionalSettingsLoaded = true;
                // The five regional values are each read through StringUtil2.kW with 0 as the
                // fallback argument.
                client.RegionalLanguage = StringUtil2.kW(item.GetAttr("language"), 0);
                client.RegionalLocale = StringUtil2.kW(item.GetAttr("locale"), 0);
                client.RegionalCalendarType = StringUtil2.kW(item.GetAttr("calendertype"), 0);
                client.RegionalTimeZone = StringUtil2.kW(item.GetAttr("timezone"), 0);
                client.RegionalSortOrder = StringUtil2.kW(item.GetAttr("sortorder"), 0);
            }

            // resultType is filled from the ResultType attribute through RequestDispatcher.k and
            // is kept as calculatedFormula only for calculated columns.
            resultType = RequestDispatcher.k(item.GetAttr("ResultType"));
            column = new ListColumn();
            column.type = item.GetAttr("Type");
            if (StringUtil2.kC("calculated", item.GetAttr("type")) && !StringUtil2.Tk(resultType))
            {
                column.calculatedFormula = resultType;
            }
            else if (StringUtil2.kC("TaxonomyFieldType", item.GetAttr("type")))
            {
                // Each property name attribute is checked for SSpId, TermSetId or AnchorId. The
                // matching value is read from the attribute whose name StringUtil2.JE rewrites
                // from .name to .value. If a property name repeats, the last match wins.
                foreach (System.String attrName in item.ListAttrs("customization.arrayofproperty.property*.name"))
                {
                    column.termStoreId = StringUtil2.kC(item.GetAttr(attrName), "SSpId") ? item.GetAttr(StringUtil2.JE(attrName, ".name", ".value")) : column.termStoreId;
                    column.termSetId = StringUtil2.kC(item.GetAttr(attrName), "TermSetId") ? item.GetAttr(StringUtil2.JE(attrName, ".name", ".value")) : column.termSetId;
                    column.anchorId = StringUtil2.kC(item.GetAttr(attrName), "AnchorId") ? item.GetAttr(StringUtil2.JE(attrName, ".name", ".value")) : column.anchorId;
                }
            }

            column.name = item.GetAttr("name");
            column.displayName = item.GetAttr("displayname");
            column.columnName = item.GetAttr("colname");
            // These flags use StringUtil2.kd with false as the fallback; isFilterable below uses
            // true.
            column.isRequired = StringUtil2.kd(item.GetAttr("required"), false);
            column.isHidden = StringUtil2.kd(item.GetAttr("hidden"), false);
            column.isKey = StringUtil2.kd(item.GetAttr("primarykey"), false);
            column.isReadOnly = StringUtil2.kd(item.GetAttr("readonly"), false);
            column.isFromBaseType = StringUtil2.kd(item.GetAttr("frombasetype"), false);
            column.maxLength = StringUtil2.kW(item.GetAttr("maxlength"), 0);
            column.isFilterable = StringUtil2.kd(item.GetAttr("frombasetype"), true);
            columns.Add(column);
		}

        public GetListColumns()
		{
		}
	}
}
