/*
 * Copies settings from the connection held under "connection" in the callback onto a result item,
 * so later connection or procedure logic can read them as item attributes.
 * ProviderUtilities.ApplyConnectionAttributes runs first. Then each attribute is checked in a
 * fixed order: most are copied only when StringUtil2.Tk holds for the item's current value and
 * does not hold for the matching connection property, so that test decides whether a value the
 * item already carries is replaced. PathResolver.ConfigureConnection runs partway through that
 * sequence. DataModel and XMLFormat are upper-cased and validated, throwing MIRORELException on an
 * unknown value, and FollowRedirects is mapped to a numeric code.
 */
using System;
using System.Linq;
using MelmeTro;
using EvdeFen.Sql;

namespace OAuthClient
{
    // Summary:
    //     A class that contains a function that copies the connection settings onto a MIRORELItem
    //     so they can be used by any connection or procedure related logic.
    internal class ConnectionAttributes
    {
        /**
	 * Pulls relevant options from the current connection and stores them in the passed in result MIRORELItem.
	 * @param callback the current callback
	 * @param result the MIRORELItem to be populated with connection options
	 */
        public static void ApplyConnectionProperties(MIRORELContext callback, MIRORELItem result)
        {
            // The cast assumes the callback stores an IDataConnection under "connection"; the same
            // object is cast to IConnection further down for gf() and for ConfigureConnection.
            IDataConnection con = (IDataConnection)callback.GetObject("connection");
            // Runs before every check below, so the Tk tests on result see whatever this call has
            // already set on it.
            ProviderUtilities.ApplyConnectionAttributes(result, con);

            // Unlike the guarded copies that follow, connectionid is written without looking at
            // result's current value, so the _userconnection property takes over whenever Tk does
            // not hold for it.
            if ( !StringUtil2.Tk(con.GetConnectionProperty("_userconnection"))) {
                result.SetAttr("connectionid", con.GetConnectionProperty("_userconnection"));
            }

            // The guard tests the Location property, but the value written comes from gf() on the
            // connection rather than from Location itself.
            if ( StringUtil2.Tk(result.GetAttr("filelocation")) && !StringUtil2.Tk(con.GetConnectionProperty("Location")))
            {
                result.SetAttr("filelocation", ((IConnection)con).gf());
            }

            // This and the plain copies that follow pass the property string through unchanged;
            // only the paired Tk test decides whether it is written.
            if ( StringUtil2.Tk(result.GetAttr("backwardscompatibilitymode")) && !StringUtil2.Tk(con.GetConnectionProperty("BackwardsCompatibilityMode")))
            {
                result.SetAttr("backwardscompatibilitymode", con.GetConnectionProperty("BackwardsCompatibilityMode"));
            }

            // uriseparator is set on every call, with no guard on result; kq receives the
            // URISeparator property and ",".
            result.SetAttr("uriseparator", StringUtil2.kq(con.GetConnectionProperty("URISeparator"), ","));
            // Both uri and uriseparator are in place on result before ConfigureConnection is
            // called below.
            if ( StringUtil2.Tk(result.GetAttr("uri")) && !StringUtil2.Tk(con.GetConnectionProperty("URI")))
            {
                result.SetAttr("uri", con.GetConnectionProperty("URI"));
            }

            // Called between the uri copies and the remaining attributes, so it receives a result
            // that already holds the connection-level uri, while the attributes from xpath onward
            // are applied after it returns.
            PathResolver.ConfigureConnection(callback, result, (IConnection)con);

            if ( StringUtil2.Tk(result.GetAttr("xpath")) && !StringUtil2.Tk(con.GetConnectionProperty("XPath")))
            {
                result.SetAttr("xpath", con.GetConnectionProperty("XPath"));
            }

            if ( StringUtil2.Tk(result.GetAttr("flattenarrays")) && !StringUtil2.Tk(con.GetConnectionProperty("FlattenArrays")))
            {
                result.SetAttr("flattenarrays", con.GetConnectionProperty("FlattenArrays"));
            }

            if ( StringUtil2.Tk(result.GetAttr("flattenobjects")) && !StringUtil2.Tk(con.GetConnectionProperty("FlattenObjects")))
            {
                result.SetAttr("flattenobjects", con.GetConnectionProperty("FlattenObjects"));
            }

            if ( StringUtil2.Tk(result.GetAttr("qualifycolumns")) && !StringUtil2.Tk(con.GetConnectionProperty("QualifyColumns")))
            {
                result.SetAttr("qualifycolumns", con.GetConnectionProperty("QualifyColumns"));
            }

            if ( StringUtil2.Tk(result.GetAttr("dropprefixcount")) && !StringUtil2.Tk(con.GetConnectionProperty("DropPrefixCount")))
            {
                result.SetAttr("dropprefixcount", con.GetConnectionProperty("DropPrefixCount"));
            }

            // The value is upper-cased once here, so the further ToUpper calls in the test leave
            // it the same. Example: a DataModel of "foo" throws with the message "Invalid
            // DataModel Specified: FOO" and nothing is set.
            if ( StringUtil2.Tk(result.GetAttr("datamodel")) && !StringUtil2.Tk(con.GetConnectionProperty("DataModel"))) {
                String datamodel = con.GetConnectionProperty("DataModel").ToUpper();
                // Only a value equal to one of the three ProviderOperation model constants passes,
                // and that same upper-cased value is what gets stored.
                if ( !datamodel.ToUpper().Equals(ProviderOperation.DocumentModel) && !datamodel.ToUpper().Equals(ProviderOperation.FlattenedModel) && !datamodel.ToUpper().Equals(ProviderOperation.RelationalModel))
                {
                    throw new MelmeTro.MIRORELException("JSONStreamTablesParser", "Invalid DataModel Specified: " + datamodel);
                }
                result.SetAttr("datamodel", datamodel);
            }

            if ( StringUtil2.Tk(result.GetAttr("pushattributes")) && !StringUtil2.Tk(con.GetConnectionProperty("PushAttributes")))
            {
                result.SetAttr("pushattributes", con.GetConnectionProperty("PushAttributes"));
            }

            if ( StringUtil2.Tk(result.GetAttr("xmlformat")) && !StringUtil2.Tk(con.GetConnectionProperty("XMLFormat"))) {
                // XMLFormat accepts only XML and XMLTABLE after upper-casing: "xmltable" is stored
                // as "XMLTABLE", while "json" throws "Invalid XMLFormat Specified: JSON".
                String xmlformat = con.GetConnectionProperty("XMLFormat").ToUpper();
                if ( !xmlformat.Equals("XML") && !xmlformat.Equals("XMLTABLE"))
                {
                    throw new MelmeTro.MIRORELException("ProviderXML", "Invalid XMLFormat Specified: " + xmlformat);
                }
                result.SetAttr("xmlformat", xmlformat);
            }

            if ( StringUtil2.Tk(result.GetAttr("rowscandepth")) && !StringUtil2.Tk(con.GetConnectionProperty("RowScanDepth")))
            {
                result.SetAttr("rowscandepth", con.GetConnectionProperty("RowScanDepth"));
            }

            if ( StringUtil2.Tk(result.GetAttr("pagesize")) && !StringUtil2.Tk(con.GetConnectionProperty("PageSize")))
            {
                result.SetAttr("pagesize", con.GetConnectionProperty("PageSize"));
            }

            if ( StringUtil2.Tk(result.GetAttr("typedetectionscheme")) && !StringUtil2.Tk(con.GetConnectionProperty("typedetectionscheme")))
            {
                result.SetAttr("typedetectionscheme", con.GetConnectionProperty("typedetectionscheme"));
            }

            if ( StringUtil2.Tk(result.GetAttr("metadatadiscoveryuri")) && !StringUtil2.Tk(con.GetConnectionProperty("MetadataDiscoveryURI")))
            {
                result.SetAttr("metadatadiscoveryuri", con.GetConnectionProperty("MetadataDiscoveryURI"));
            }

            // TableIdentificationOptions, PushKeyColumn and PrefixColumns are stored upper-cased
            // but, unlike DataModel and XMLFormat, are not checked against any list of allowed
            // values.
            if ( StringUtil2.Tk(result.GetAttr("tableidentificationoptions")) && !StringUtil2.Tk(con.GetConnectionProperty("TableIdentificationOptions")))
            {
                result.SetAttr("tableidentificationoptions", con.GetConnectionProperty("TableIdentificationOptions").ToUpper());
            }

            if ( StringUtil2.Tk(result.GetAttr("pushkeycolumn")) && !StringUtil2.Tk(con.GetConnectionProperty("PushKeyColumn")))
            {
                result.SetAttr("pushkeycolumn", con.GetConnectionProperty("PushKeyColumn").ToUpper());
            }

            if ( StringUtil2.Tk(result.GetAttr("keycolumnname")) && !StringUtil2.Tk(con.GetConnectionProperty("KeyColumnName")))
            {
                result.SetAttr("keycolumnname", con.GetConnectionProperty("KeyColumnName"));
            }

            if ( StringUtil2.Tk(result.GetAttr("columnprefixdelimiter")) && !StringUtil2.Tk(con.GetConnectionProperty("ColumnPrefixDelimiter")))
            {
                result.SetAttr("columnprefixdelimiter", con.GetConnectionProperty("ColumnPrefixDelimiter"));
            }

            if ( StringUtil2.Tk(result.GetAttr("prefixcolumns")) && !StringUtil2.Tk(con.GetConnectionProperty("PrefixColumns")))
            {
                result.SetAttr("prefixcolumns", con.GetConnectionProperty("PrefixColumns").ToUpper());
            }

            if ( StringUtil2.Tk(result.GetAttr("pathdelimiter")) && !StringUtil2.Tk(con.GetConnectionProperty("PathDelimiter")))
            {
                result.SetAttr("pathdelimiter", con.GetConnectionProperty("PathDelimiter"));
            }

            if ( StringUtil2.Tk(result.GetAttr("identifyaggregates")) && !StringUtil2.Tk(con.GetConnectionProperty("IdentifyAggregates")))
            {
                result.SetAttr("identifyaggregates", con.GetConnectionProperty("IdentifyAggregates"));
            }

            // roottablename is filled from the TableName property, not from a property named after
            // the attribute.
            if ( StringUtil2.Tk(result.GetAttr("roottablename")) && !StringUtil2.Tk(con.GetConnectionProperty("TableName")))
            {
                result.SetAttr("roottablename", con.GetConnectionProperty("TableName"));
            }

            // enablepaging through flattenrowlimit use the same guard and copy the raw string,
            // with no parsing of booleans or numbers here.
            if ( StringUtil2.Tk(result.GetAttr("enablepaging")) && !StringUtil2.Tk(con.GetConnectionProperty("enablepaging")))
            {
                result.SetAttr("enablepaging", con.GetConnectionProperty("enablepaging"));
            }
            
            if ( StringUtil2.Tk(result.GetAttr("sorttablecolumns")) && !StringUtil2.Tk(con.GetConnectionProperty("sorttablecolumns")))
            {
                result.SetAttr("sorttablecolumns", con.GetConnectionProperty("sorttablecolumns"));
            }

            if ( StringUtil2.Tk(result.GetAttr("sorttablecolumnsordinal")) && !StringUtil2.Tk(con.GetConnectionProperty("sorttablecolumnsordinal")))
            {
                result.SetAttr("sorttablecolumnsordinal", con.GetConnectionProperty("sorttablecolumnsordinal"));
            }
            
            if ( StringUtil2.Tk(result.GetAttr("includeresourcecolumns")) && !StringUtil2.Tk(con.GetConnectionProperty("includeresourcecolumns")))
            {
                result.SetAttr("includeresourcecolumns", con.GetConnectionProperty("includeresourcecolumns"));
            }
            
            if ( StringUtil2.Tk(result.GetAttr("generateschemaoptions")) && !StringUtil2.Tk(con.GetConnectionProperty("generateschemaoptions")))
            {
                result.SetAttr("generateschemaoptions", con.GetConnectionProperty("generateschemaoptions"));
            }
            
            if ( StringUtil2.Tk(result.GetAttr("ignorecontenttype")) && !StringUtil2.Tk(con.GetConnectionProperty("IgnoreContentType")))
            {
                result.SetAttr("ignorecontenttype", con.GetConnectionProperty("IgnoreContentType"));
            }

            if ( StringUtil2.Tk(result.GetAttr("flattenrowlimit")) && !StringUtil2.Tk(con.GetConnectionProperty("flattenrowlimit")))
            {
                result.SetAttr("flattenrowlimit", con.GetConnectionProperty("flattenrowlimit"));
            }

            if ( StringUtil2.Tk(result.GetAttr("selfclosingtagsasempty")) && !StringUtil2.Tk(con.GetConnectionProperty("selfclosingtagsasempty")))
            {
                result.SetAttr("selfclosingtagsasempty", con.GetConnectionProperty("selfclosingtagsasempty"));
            }

            // accept and acceptcontenttype are kept as separate attributes, each filled from its
            // own property.
            if ( StringUtil2.Tk(result.GetAttr("accept")) && !StringUtil2.Tk(con.GetConnectionProperty("Accept")))
            {
                result.SetAttr("accept", con.GetConnectionProperty("Accept"));
            }

            if ( StringUtil2.Tk(result.GetAttr("acceptcontenttype")) && !StringUtil2.Tk(con.GetConnectionProperty("AcceptContentType")))
            {
                result.SetAttr("acceptcontenttype", con.GetConnectionProperty("AcceptContentType"));
            }

            if ( StringUtil2.Tk(result.GetAttr("encodepostdata")) && !StringUtil2.Tk(con.GetConnectionProperty("encodepostdata")))
            {
                result.SetAttr("encodepostdata", con.GetConnectionProperty("encodepostdata"));
            }

            // FollowRedirects is translated with kC comparisons: False or Never become "0", True
            // or Always "1", SameScheme "2". Any other value matches no branch, so followredirects
            // stays as it was and no error is raised.
            if ( StringUtil2.Tk(result.GetAttr("followredirects")) && !StringUtil2.Tk(con.GetConnectionProperty("FollowRedirects"))) {
                String followRedirects = con.GetConnectionProperty("FollowRedirects");
                if ( StringUtil2.kC(followRedirects, "False") || StringUtil2.kC(followRedirects, "Never"))
                {
                    result.SetAttr("followredirects", "0");
                } else if ( StringUtil2.kC(followRedirects, "True") || StringUtil2.kC(followRedirects, "Always"))
                {
                    result.SetAttr("followredirects", "1");
                } else if ( StringUtil2.kC(followRedirects, "SameScheme"))
                {
                    result.SetAttr("followredirects", "2");
                }
            }
        }
    }
}
