/*
 * Builds and sends a request that links an existing source entity to a target entity through a
 * navigation property. BuildAssociation first requires both update and insert support. It then
 * reads the source table's columns to get the key type and the table and collection flag behind
 * the requested navigation property. Next it resolves the target table's key type and writes the
 * version, format, source id, destination id and method into Payload. Finally it hands Payload and
 * this instance to e.ML, and ProcessEntry ends the session for each returned row.
 */
using System;

namespace ODataProvider
{
    internal class CreateAssociationOperation : ODataRequestBuilder, CommandBase, IOperationListener
    {
        /// <summary>
        /// Passed to BuildResourcePath and HashUtil.N, so it affects both the entity paths and the
        /// format header.
        /// </summary>
        protected internal bool UseAbsoluteUrls;

        public string GetDefaultBody()
        {
            return "";
        }

        public void Execute(IStreamContext e)
        {
            // Initialize runs first because BuildAssociation reads Connection, Session, Payload
            // and Url.
            Initialize(e);
            BuildAssociation(e);
        }

        public void BuildAssociation(IStreamContext e)
        {
            bool bn = Connection.SupportsFeature(ProviderFeature.Update);
            bool g = Connection.SupportsFeature(ProviderFeature.Insert);

            // Both features must be supported; if either is missing, the call fails before any
            // metadata is read.
            if (!bn || !g)
            {
                throw ErrorFactory.Create("CreateAssociation", "The provider does not allow the \"{0}\" operation.", new object[] { "CreateAssociation" });
            }

            string n = Session.GetParameter("fromtable");
            EvdeFen.Sql.ColumnInfo[] z = HashUtil.o(Connection, n);
            string aa = "";
            string @as = "";
            string ba = e.GetParameter("tonavigationproperty");
            bool bb = false;

            // A key column supplies the source key type, and the last key column found wins. A
            // non-key navigation column whose internal name matches tonavigationproperty, ignoring
            // case, supplies the referenced table and whether the navigation is a collection.
            for (int bi = 0; bi < z.Length; bi++)
            {
                if (z[bi].GetIsKey())
                {
                    aa = z[bi].GetExtraInfo("other:internaldatatype");
                }
                else if (StringUtil.ToBoolean(z[bi].GetExtraInfo("other:isnavigation"), false) && StringUtil.EqualsIgnoreCase(z[bi].GetExtraInfo("other:internalcolumnname"), ba))
                {
                    @as = z[bi].GetExtraInfo("other:navgationreftable");
                    bb = StringUtil.ToBoolean(z[bi].GetExtraInfo("other:naviscollection"), false);
                }
            }

            // If Url is empty, the url value already in Payload is used as the base.
            if (StringUtil.IsNullOrEmpty(Url))
            {
                Url = Payload.Get("url");
            }

            // Without a referenced table no destination path can be formed, so the request is
            // refused with a 500.
            if (StringUtil.IsNullOrEmpty(@as))
            {
                throw new ConnectorException("500", "Unable to perform an association on [" + ba + "]. Could not identify a matching EntitySet to reference the existing entity from.");
            }

            // HasBaseUrl defaults to true, which routes both paths through BuildResourcePath. When
            // it is false the names are simply appended, e.g. "svc/" + "Orders" gives
            // "svc/Orders".
            string bc = HasBaseUrl ? ODataRequestBuilder.BuildResourcePath(Url, @as, e, UseAbsoluteUrls) : Url + @as;
            string be = HasBaseUrl ? ODataRequestBuilder.BuildResourcePath(Url, n, e, UseAbsoluteUrls) : Url + n;

            try
            {
                // The referenced table's columns are reloaded, and the first key column's internal
                // type is used to format the destination key.
                z = HashUtil.o(Connection, @as);
                for (int bk = 0; bk < z.Length; bk++)
                {
                    if (z[bk].GetIsKey())
                    {
                        TargetKeyType = z[bk].GetExtraInfo("other:internaldatatype");
                        break;
                    }
                }
            }
            catch (ConnectorException bq)
            {
                // Only the exact "unable to retrieve columns" message for this table falls back to
                // Edm.String; every other connector error is rethrown.
                if (StringUtil.EqualsIgnoreCase(StringUtil.GetMessage(bq), ErrorFactory.Format("Unable to retrieve columns for table [{0}].", new object[] { @as })))
                {
                    TargetKeyType = "Edm.String";
                }
                else
                {
                    throw;
                }
            }

            bool bg = Connection.GetBoolProperty("convertdatetimetogmt", false) ? Connection.GetBoolProperty("convertdatetimetogmt", false) : Connection.GetBoolProperty("ConvertToGMT", false);
            double bh = this.GetODataVersionNumber();
            // Any comma in the formatted version is turned into a dot, so a culture that writes
            // 4,01 still sends "4.01".
            Payload.Set("odataversion", (this.GetODataVersionNumber() + "").Replace(',', '.'));
            this.SetFormatHeader(Payload, HashUtil.N(e, n, UseAbsoluteUrls));

            // An explicit UrlId replaces the built source id. Otherwise the id is the source path,
            // then "(", the formatted key literal of fromid, then ")/".
            if (!StringUtil.IsNullOrEmpty(e.GetParameter("UrlId")))
            {
                Payload.Set("sourceid", e.GetParameter("UrlId"));
            }
            else
            {
                Payload.Set("sourceid", be + "(" + this.FormatKeyPredicate(aa, e.GetParameter("fromid"), bh, "", bg, GetDateFormat(), GetDateTimeFormat(), this.GetDateTimeOffsetFormat(), "", true) + ")/");
            }

            Payload.Set("destinationentityset", ba);

            // ToUrlId plays the same role for the destination, whose key is formatted with
            // TargetKeyType.
            if (!StringUtil.IsNullOrEmpty(e.GetParameter("ToUrlId")))
            {
                Payload.Set("destinationid", e.GetParameter("ToUrlId"));
            }
            else
            {
                Payload.Set("destinationid", bc + "(" + this.FormatKeyPredicate(TargetKeyType, e.GetParameter("toid"), bh, "", bg, GetDateFormat(), GetDateTimeFormat(), this.GetDateTimeOffsetFormat(), "", true) + ")/");
            }

            if (!StringUtil.IsNullOrEmpty(e.GetParameter("")))
            {
                Payload.Set("method", e.GetParameter("").ToUpper());
            }
            else if (!bb)
            {
                Payload.Set("method", "PUT");
            }

            e.ML(new ODataLink(), Payload, this);
        }

        /// <summary>
        /// Passes all ten arguments unchanged and in the same order to
        /// ODataFormatter.FormatLiteralWithFormats.
        /// </summary>
        public string FormatKeyPredicate(string e, string g, double n, string z, bool aa, string @as, string ba, string bb, string bc, bool be)
        {
            return ODataFormatter.FormatLiteralWithFormats(e, g, n, z, aa, @as, ba, bb, bc, be);
        }

        /// <summary>
        /// The row is ignored; each entry simply finishes the session.
        /// </summary>
        public void ProcessEntry(DataRow2 e)
        {
            Session.Finish();
        }

        protected internal bool HasBaseUrl = true;
        /// <summary>
        /// Empty until BuildAssociation sets it, either from the target table's key or the
        /// Edm.String fallback.
        /// </summary>
        protected internal string TargetKeyType = "";
    }
}
