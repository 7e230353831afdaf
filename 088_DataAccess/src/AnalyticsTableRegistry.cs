/*
 * Fills columnValues with the input columns each table requires, keyed by lower-case table name.
 */
using EvdeFen.Sql;

namespace DataAccess {
	/* 
	 * Registers the inputs each table requires.
	 */
	class AnalyticsTableRegistry : SqlQueryFilterBase
    {
		public override void ApplyFilters() {

			// traffic needs three inputs, most of the older report tables need only Profile, and
			// events needs both Profile and PropertyId.
			columnValues.Put("traffic", new string[] { "Dimensions", "Segments", "Profile" } );
			columnValues.Put("useractivity", new string[] { "ClientId" } );
			columnValues.Put("adsense", new string[] { "Profile" } );
			columnValues.Put("adwords", new string[] { "Profile" } );
			columnValues.Put("ecommerce", new string[] { "Profile" } );
			columnValues.Put("events", new string[] { "Profile", "PropertyId" } );
			columnValues.Put("global_access_object", new string[] { "Profile" } );
			columnValues.Put("goalcompletions", new string[] { "Profile" } );
			columnValues.Put("sitecontent", new string[] { "Profile" } );
			columnValues.Put("sitesearch", new string[] { "Profile" } );
			columnValues.Put("sitespeed", new string[] { "Profile" } );

            // These tables need only PropertyId, the column AnalyticsQueryRewriter accepts with
            // any operator for them.
            columnValues.Put("acquisitions", new string[] { "PropertyId" });
            columnValues.Put("activeusers", new string[] { "PropertyId" });
            columnValues.Put("demographics", new string[] { "PropertyId" });
            columnValues.Put("engagement", new string[] { "PropertyId" });
            columnValues.Put("gamesreporting", new string[] { "PropertyId" });
            columnValues.Put("monetization", new string[] { "PropertyId" });
            columnValues.Put("tech", new string[] { "PropertyId" });


            // The property link tables are also keyed by PropertyId, though AnalyticsQueryRewriter
            // filters them on parent with IN.
            columnValues.Put("propertiesfirebaselinks", new string[] { "PropertyId" });
            columnValues.Put("propertiesgoogleadslinks", new string[] { "PropertyId" });
            columnValues.Put("propertiesdatastreams", new string[] { "PropertyId" });
        }
	}
}
