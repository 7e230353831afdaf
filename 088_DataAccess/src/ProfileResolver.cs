/*
 * Looks up Google Analytics identifiers by running requests with the service setting switched to
 * management and gathering the returned rows into one shared list. ResolveProfileIds keeps
 * requesting pages while CollectProfile has recorded a nextLink. It then returns either the first
 * id whose website URL contains the given profile text, or every id joined by commas.
 * ResolvePropertyId takes the first account's name, filters a properties request by that account
 * and returns the property id taken from the first property row. Both methods read and empty the
 * same items list.
 */
namespace DataAccess {
    using System.Xml.XPath;
    using EvdeFen.Drivers.Core;
    using EvdeFen.Sql;
    
    
    internal partial class ProfileResolver : IPageHandler {
        
        /// <summary>
        /// Holds the paging link from the first row collected on the current page.
        /// ResolveProfileIds blanks it before each follow-up request, so the loop stops once a page
        /// brings no link.
        /// </summary>
        private string nextLink;

        /// <summary>
        /// Rows gathered by CollectProfile across every page of a request. The list is emptied
        /// before the properties request and on each successful return.
        /// </summary>
        private ObjectList items = new ObjectList();
        
        public string ResolveProfileIds(CacheContext context, ConnectionProperties2 properties, string profile) {
            string service = properties.dL("service");
            properties.cH("service", "management");
            context.Hu(new ProfilesRequestHandler(), properties, this);
            while (!StringUtil.IsNullOrEmpty(this.nextLink)) {
                properties.cH("url", this.nextLink);
                // Cleared before the call because CollectProfile only stores a link while this
                // field is empty. If it stayed set, the next page's link would never be picked up.
                this.nextLink = "";
                context.Hu(new ProfilesRequestHandler(), properties, this);
            }
            properties.cH("service", service);
            TextBuffer profileIds = new TextBuffer();
            if (this.items.f() > 0) {
                if (!StringUtil.IsNullOrEmpty(profile)) {
                    for (int index = 0; (index < this.items.f()); index = (index + 1)) {
                        DataItem item = ((DataItem)(this.items.f(index)));
                        if (WildcardMatcher.MatchesCore((item.g("websiteurl") > 0 ? item.U("websiteurl") : ""), ("*" + (profile + "*")))) {
                            profileIds = profileIds.Append(item.U("id"));
                            break;
                        }
                    }
                }
                else {
                    // The buffer is still empty before the first id, so commas only go between
                    // ids: ids 7 and 12 give 7,12.
                    for (int index = 0; (index < this.items.f()); index = (index + 1)) {
                        // The length check is > 0, so a comma follows every id, including a
                        // single-character first id; "7" and "12" join as "7,12".
                        profileIds.Append(((profileIds.GetLength() > 0) ? "," : "")).Append(((DataItem)(this.items.f(index))).U("id"));
                    }
                }
            }
            else {
                if (StringUtil.IsNullOrEmpty(profile)) {
                    throw new ProviderException("Google Analytics Error", "No profiles found.");
                }
                throw LocalizedErrorMessages.CreateException("Google Analytics Error", "No profiles found for specified profile \'{0}\'", new object[] {
                                profile});
            }
            this.items.Clear();
            return profileIds.ToString();
        }
        
        public string ResolvePropertyId(CacheContext context, ConnectionProperties2 properties) {
            string propertyId = "";
            string accountName = "";
            properties.cH("service", "management");
            // Only one account is requested, and the name from its row becomes the parent filter
            // below.
            properties.cH("maxresults", "1");
            context.Hu(new ListAccountsProcedure(), properties, this);
            if (this.items.f() > 0) {
                accountName = ((DataItem)(this.items.f(0))).U("name");
            }
            if (!StringUtil.IsNullOrEmpty(accountName)) {
                EvdeFen.Sql.SqlParser parser = ((EvdeFen.Sql.SqlParser)(context.dH("query")));
                AnalyticsRequestBuilder requestBuilder;
                if ((parser == null)) {
                    requestBuilder = new AnalyticsRequestBuilder();
                }
                else {
                    requestBuilder = new AnalyticsRequestBuilder(parser.GetSelect());
                }
                requestBuilder.AddFilter("parent", accountName, false);
                ((DisposableRegistry)(context.dH("statestore"))).RegisterHandler("attrBuilder", requestBuilder);
                // Emptied so the account row from the first request is not read as a property.
                this.items.Clear();
                properties.cH("maxresults", "1");
                context.Hu(new PropertiesQuery(), properties, this);
                // The parent filter is blanked after the call, so the builder registered under
                // attrBuilder no longer holds this account name.
                requestBuilder.AddFilter("parent", "", false);
                if (this.items.f() > 0) {
                    propertyId = StringUtil.CH(((DataItem)(this.items.f(0))).U("name"), "properties/", "");
                }
            }
            // An empty id from either step, whether no account or no property under it, ends in
            // this error.
            if (StringUtil.IsNullOrEmpty(propertyId)) {
                throw LocalizedErrorMessages.CreateException("Google Analytics Error", "To retrieve data from Google Analytics Reports, either set PropertyId connection property or specify PropertyId in WHERE clause.", new object[] {
                                propertyId});
            }
            this.items.Clear();
            return propertyId;
        }
        
        public void CollectProfile(ConnectionProperties2 row) {
            if (StringUtil.IsNullOrEmpty(this.nextLink)) {
                // Only the first row's link on each page is kept, because the field is reset to
                // empty before each page is requested.
                this.nextLink = row.dL("nextLink");
            }
            // The row must be a MirorelItemView; a row of any other non-null type makes this cast
            // throw.
            DataItem item = ((MirorelItemView)((object)(row))).GetRow();
            this.items.Add(item);
        }
    }
}
