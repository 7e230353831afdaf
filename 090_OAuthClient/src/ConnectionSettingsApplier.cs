/*
 * Fills a provider item's attributes from the data connection stored under "connection" in the
 * context, once ProviderUtilities.ApplyConnectionAttributes has run. Almost every step follows one
 * rule: when StringUtil2.Tk holds for an item attribute, that attribute is filled from its
 * connection property, but only if Tk does not hold for the property. Otherwise the item's own
 * value stays. DataModel and JSONFormat are uppercased and checked, and a bad value throws after
 * the earlier attributes are already set. PathResolver.ConfigureConnection runs midway, after uri
 * and uriseparator have been placed.
 */
using System;


using EvdeFen.Sql;
using MelmeTro;

namespace OAuthClient {
    internal class ConnectionSettingsApplier {
        /// <summary>
        /// Changes item in place and returns nothing. conn must hold an object under "connection"
        /// that implements IDataConnection, and also IConnection for the gf and ConfigureConnection
        /// calls, or the explicit casts throw InvalidCastException.
        /// </summary>
        public static void ApplyConnectionSettings(MIRORELContext conn, MIRORELItem item) {
            IDataConnection dataConnection = (IDataConnection)conn.GetObject("connection");

            // Runs before every copy below, so each Tk guard sees the item as it leaves this call.
            ProviderUtilities.ApplyConnectionAttributes(item, dataConnection);

            // The guard tests the Location property, but the value written comes from gf() on the
            // same object seen as IConnection, not from Location itself.
            if (StringUtil2.Tk(item.GetAttr("filelocation")) && !StringUtil2.Tk(dataConnection.GetConnectionProperty("Location"))) {
                item.SetAttr("filelocation", ((IConnection) dataConnection).gf());
            }

            if (StringUtil2.Tk(item.GetAttr("backwardscompatibilitymode")) && !StringUtil2.Tk(dataConnection.GetConnectionProperty("BackwardsCompatibilityMode"))) {
                item.SetAttr("backwardscompatibilitymode", dataConnection.GetConnectionProperty("BackwardsCompatibilityMode"));
            }

            // This step has no guard, unlike the others: uriseparator is rewritten on every call
            // from StringUtil2.kq, given the URISeparator property and ",".
            item.SetAttr("uriseparator", StringUtil2.kq(dataConnection.GetConnectionProperty("URISeparator"), ","));
            if (StringUtil2.Tk(item.GetAttr("uri")) && !StringUtil2.Tk(dataConnection.GetConnectionProperty("URI"))) {
                item.SetAttr("uri", dataConnection.GetConnectionProperty("URI"));
            }

            // Comes after the uri and uriseparator steps, so ConfigureConnection receives an item
            // that already carries them; moving it earlier changes what it sees.
            PathResolver.ConfigureConnection(conn, item, (IConnection) dataConnection);

            // jsonpath takes the first candidate for which Tk fails, in this order: the item's own
            // xpath attribute, then the JSONPath property, then the XPath property. When Tk holds
            // for all three, the attribute is left alone.
            if (StringUtil2.Tk(item.GetAttr("jsonpath"))) {
                if (!StringUtil2.Tk(item.GetAttr("xpath"))) {
                    item.SetAttr("jsonpath", item.GetAttr("xpath"));
                } else if (!StringUtil2.Tk(dataConnection.GetConnectionProperty("JSONPath"))) {
                    item.SetAttr("jsonpath", dataConnection.GetConnectionProperty("JSONPath"));
                } else if (!StringUtil2.Tk(dataConnection.GetConnectionProperty("XPath"))) {
                    item.SetAttr("jsonpath", dataConnection.GetConnectionProperty("XPath"));
                }
            }
            
            // FlattenArrays through PushRepeatElementName below use the same guard rule; only the
            // attribute and property names change from block to block.
            if (StringUtil2.Tk(item.GetAttr("flattenarrays")) && !StringUtil2.Tk(dataConnection.GetConnectionProperty("FlattenArrays"))) {
                item.SetAttr("flattenarrays", dataConnection.GetConnectionProperty("FlattenArrays"));
            }
            if (StringUtil2.Tk(item.GetAttr("flattenobjects")) && !StringUtil2.Tk(dataConnection.GetConnectionProperty("FlattenObjects"))) {
                item.SetAttr("flattenobjects", dataConnection.GetConnectionProperty("FlattenObjects"));
            }
            if (StringUtil2.Tk(item.GetAttr("qualifycolumns")) && !StringUtil2.Tk(dataConnection.GetConnectionProperty("QualifyColumns"))) {
                item.SetAttr("qualifycolumns", dataConnection.GetConnectionProperty("QualifyColumns"));
            }
            if (StringUtil2.Tk(item.GetAttr("dropprefixcount")) && !StringUtil2.Tk(dataConnection.GetConnectionProperty("DropPrefixCount"))) {
                item.SetAttr("dropprefixcount", dataConnection.GetConnectionProperty("DropPrefixCount"));
            }
            if (StringUtil2.Tk(item.GetAttr("datamodel")) && !StringUtil2.Tk(dataConnection.GetConnectionProperty("DataModel"))) {
                // The value is uppercased before the check, so "relational" is stored as
                // "RELATIONAL". Anything other than the three ProviderOperation model constants
                // throws, and the attributes copied by earlier steps stay on the item.
                string dm = dataConnection.GetConnectionProperty("DataModel").ToUpper();
                if (!dm.Equals(ProviderOperation.DocumentModel) && !dm.Equals(ProviderOperation.FlattenedModel) && !dm.Equals(ProviderOperation.RelationalModel)) {
                    throw new MIRORELException("ProviderJSON", "Invalid DataModel Specified: " + dm);
                }
                item.SetAttr("datamodel", dm);
            }
            if (StringUtil2.Tk(item.GetAttr("jsonformat")) && !StringUtil2.Tk(dataConnection.GetConnectionProperty("JSONFormat"))) {
                // Same check as DataModel: "ldjson" becomes "LDJSON" and passes, while "XML"
                // throws.
                string jf = dataConnection.GetConnectionProperty("JSONFormat").ToUpper();
                if (!jf.Equals("JSON") && !jf.Equals("JSONROWS") && !jf.Equals("LDJSON")) {
                    throw new MIRORELException("ProviderJSON", "Invalid JSONFormat Specified: " + jf);
                }
                item.SetAttr("jsonformat", jf);
            }
            // RowScanDepth and PageSize are copied as text; no numeric check happens here.
            if (StringUtil2.Tk(item.GetAttr("rowscandepth")) && !StringUtil2.Tk(dataConnection.GetConnectionProperty("RowScanDepth"))) {
                item.SetAttr("rowscandepth", dataConnection.GetConnectionProperty("RowScanDepth"));
            }
            if (StringUtil2.Tk(item.GetAttr("pagesize")) && !StringUtil2.Tk(dataConnection.GetConnectionProperty("PageSize"))) {
                item.SetAttr("pagesize", dataConnection.GetConnectionProperty("PageSize"));
            }
            if (StringUtil2.Tk(item.GetAttr("metadatadiscoveryuri")) && !StringUtil2.Tk(dataConnection.GetConnectionProperty("MetadataDiscoveryURI"))) {
                item.SetAttr("metadatadiscoveryuri", dataConnection.GetConnectionProperty("MetadataDiscoveryURI"));
            }

            // TableIdentificationOptions, PushKeyColumn and PrefixColumns are stored uppercased;
            // the properties around them are copied as read.
            if (StringUtil2.Tk(item.GetAttr("tableidentificationoptions")) && !StringUtil2.Tk(dataConnection.GetConnectionProperty("TableIdentificationOptions"))) {
                item.SetAttr("tableidentificationoptions", dataConnection.GetConnectionProperty("TableIdentificationOptions").ToUpper());
            }
            if (StringUtil2.Tk(item.GetAttr("pushkeycolumn")) && !StringUtil2.Tk(dataConnection.GetConnectionProperty("PushKeyColumn"))) {
                item.SetAttr("pushkeycolumn", dataConnection.GetConnectionProperty("PushKeyColumn").ToUpper());
            }
            if (StringUtil2.Tk(item.GetAttr("keycolumnname")) && !StringUtil2.Tk(dataConnection.GetConnectionProperty("KeyColumnName"))) {
                item.SetAttr("keycolumnname", dataConnection.GetConnectionProperty("KeyColumnName"));
            }
            if (StringUtil2.Tk(item.GetAttr("columnprefixdelimiter")) && !StringUtil2.Tk(dataConnection.GetConnectionProperty("ColumnPrefixDelimiter"))) {
                item.SetAttr("columnprefixdelimiter", dataConnection.GetConnectionProperty("ColumnPrefixDelimiter"));
            }
            if (StringUtil2.Tk(item.GetAttr("prefixcolumns")) && !StringUtil2.Tk(dataConnection.GetConnectionProperty("PrefixColumns"))) {
                item.SetAttr("prefixcolumns", dataConnection.GetConnectionProperty("PrefixColumns").ToUpper());
            }
            if (StringUtil2.Tk(item.GetAttr("pathdelimiter")) && !StringUtil2.Tk(dataConnection.GetConnectionProperty("PathDelimiter"))) {
                item.SetAttr("pathdelimiter", dataConnection.GetConnectionProperty("PathDelimiter"));
            }
            if (StringUtil2.Tk(item.GetAttr("pushrepeatelementname")) && !StringUtil2.Tk(dataConnection.GetConnectionProperty("PushRepeatElementName"))) {
                item.SetAttr("pushrepeatelementname", dataConnection.GetConnectionProperty("PushRepeatElementName"));
            }

            // The root table name is read from the TableName property, not from a property named
            // after the attribute.
            if (StringUtil2.Tk(item.GetAttr("roottablename")) && !StringUtil2.Tk(dataConnection.GetConnectionProperty("TableName"))) {
                item.SetAttr("roottablename", dataConnection.GetConnectionProperty("TableName"));
            }
            // From here on the properties are looked up by lowercase names.
            if (StringUtil2.Tk(item.GetAttr("enablepaging")) && !StringUtil2.Tk(dataConnection.GetConnectionProperty("enablepaging"))) {
                item.SetAttr("enablepaging", dataConnection.GetConnectionProperty("enablepaging"));
            }

            if (StringUtil2.Tk(item.GetAttr("sorttablecolumns")) && !StringUtil2.Tk(dataConnection.GetConnectionProperty("sorttablecolumns"))) {
                item.SetAttr("sorttablecolumns", dataConnection.GetConnectionProperty("sorttablecolumns"));
            }
            if (StringUtil2.Tk(item.GetAttr("sorttablecolumnsordinal")) && !StringUtil2.Tk(dataConnection.GetConnectionProperty("sorttablecolumnsordinal"))) {
                item.SetAttr("sorttablecolumnsordinal", dataConnection.GetConnectionProperty("sorttablecolumnsordinal"));
            }
            if (StringUtil2.Tk(item.GetAttr("includeresourcecolumns")) && !StringUtil2.Tk(dataConnection.GetConnectionProperty("includeresourcecolumns"))) {
                item.SetAttr("includeresourcecolumns", dataConnection.GetConnectionProperty("includeresourcecolumns"));
            }
            if (StringUtil2.Tk(item.GetAttr("encodepostdata")) && !StringUtil2.Tk(dataConnection.GetConnectionProperty("encodepostdata"))) {
                item.SetAttr("encodepostdata", dataConnection.GetConnectionProperty("encodepostdata"));
            }
            if (StringUtil2.Tk(item.GetAttr("generateschemaoptions")) && !StringUtil2.Tk(dataConnection.GetConnectionProperty("generateschemaoptions"))) {
                item.SetAttr("generateschemaoptions", dataConnection.GetConnectionProperty("generateschemaoptions"));
            }
            if (StringUtil2.Tk(item.GetAttr("typedetectionscheme")) && !StringUtil2.Tk(dataConnection.GetConnectionProperty("typedetectionscheme"))) {
                item.SetAttr("typedetectionscheme", dataConnection.GetConnectionProperty("typedetectionscheme"));
            }
            if (StringUtil2.Tk(item.GetAttr("flattenrowlimit")) && !StringUtil2.Tk(dataConnection.GetConnectionProperty("flattenrowlimit"))) {
                item.SetAttr("flattenrowlimit", dataConnection.GetConnectionProperty("flattenrowlimit"));
            }
            if (StringUtil2.Tk(item.GetAttr("pushrowsfornullrepeat")) && !StringUtil2.Tk(dataConnection.GetConnectionProperty("pushrowsfornullrepeat"))) {
                item.SetAttr("pushrowsfornullrepeat", dataConnection.GetConnectionProperty("pushrowsfornullrepeat"));
            }

            // Each of the three result properties is read once into a local. When copied, it is
            // set on its own attribute and also appended to a second attribute: errorcodepath,
            // successcodepath or errormessagepath.
            string resultcode = dataConnection.GetConnectionProperty("resultcodexpath");
            if (StringUtil2.Tk(item.GetAttr("resultcodexpath")) && !StringUtil2.Tk(resultcode)) {
                item.SetAttr("resultcodexpath", resultcode);
                item.AppendAttr("errorcodepath", resultcode);
            }
            string successcode = dataConnection.GetConnectionProperty("resultsuccesscode");
            if (StringUtil2.Tk(item.GetAttr("resultsuccesscode")) && !StringUtil2.Tk(successcode)) {
                item.SetAttr("resultsuccesscode", successcode);
                item.AppendAttr("successcodepath", successcode);
            }
            string resultmsg = dataConnection.GetConnectionProperty("errormsgxpath");
            if (StringUtil2.Tk(item.GetAttr("errormsgxpath")) && !StringUtil2.Tk(resultmsg)) {
                item.SetAttr("errormsgxpath", resultmsg);
                item.AppendAttr("errormessagepath", resultmsg);
            }

            if (StringUtil2.Tk(item.GetAttr("accept")) && !StringUtil2.Tk(dataConnection.GetConnectionProperty("Accept"))) {
                item.SetAttr("accept", dataConnection.GetConnectionProperty("Accept"));
            }
            if (StringUtil2.Tk(item.GetAttr("acceptcontenttype")) && !StringUtil2.Tk(dataConnection.GetConnectionProperty("AcceptContentType"))) {
                item.SetAttr("acceptcontenttype", dataConnection.GetConnectionProperty("AcceptContentType"));
            }
            if (StringUtil2.Tk(item.GetAttr("ignorecontenttype")) && !StringUtil2.Tk(dataConnection.GetConnectionProperty("ignorecontenttype"))) {
                item.SetAttr("ignorecontenttype", dataConnection.GetConnectionProperty("IgnoreContentType"));
            }
            // StringUtil2.kC matches turn FollowRedirects into a code: False or Never gives "0",
            // True or Always gives "1", and SameScheme gives "2". Any other value leaves
            // followredirects as it was.
            if (StringUtil2.Tk(item.GetAttr("followredirects")) && !StringUtil2.Tk(dataConnection.GetConnectionProperty("FollowRedirects"))) {
                String follow = dataConnection.GetConnectionProperty("FollowRedirects");
                if (StringUtil2.kC(follow, "False") || StringUtil2.kC(follow, "Never")) {
                    item.SetAttr("followredirects", "0");

                } else if (StringUtil2.kC(follow, "True") || StringUtil2.kC(follow, "Always")) {
                    item.SetAttr("followredirects", "1");

                } else if (StringUtil2.kC(follow, "SameScheme")) {
                    item.SetAttr("followredirects", "2");

                }
            }


        }
    }
}
