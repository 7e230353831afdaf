/*
 * Writes one VIEW row per reporting table when the request asks for views, recording the listing
 * operation, the Reporting service and a new-report-view flag for each.
 */
namespace DataAccess {
    /*
     * Lists the reporting views.
     */
    class ReportingTableRegistrar : ProfileResolverBase, CacheHandlerBase
    {
        public void Execute(CacheContext context)
        {
            Initialize(context);
            // Nothing is written unless the request targets views.
            if (!ProviderHelpers.IsViewTable(context))
            {
                return;
            }
            // GlobalAccessObject and Acquisitions are flagged false and every other report is
            // flagged true; AnalyticsQueryRewriter reads this flag as other:newreportview to push
            // down Date comparisons. The names, lower-cased, are the keys of
            // AnalyticsMetadataReader's resource map.
            AddTable("GlobalAccessObject", context, "googleanalyticsReportingList", "Reporting", "false");
            AddTable("Acquisitions", context, "googleanalyticsReportingList", "Reporting", "false");
            AddTable("AcquisitionsFirstUserSourceReport", context, "googleanalyticsReportingList", "Reporting", "true");
            AddTable("AcquisitionsFirstUserSourcePlatformReport", context, "googleanalyticsReportingList", "Reporting", "true");
            AddTable("AcquisitionsFirstUserSourceMediumReport", context, "googleanalyticsReportingList", "Reporting", "true");
            AddTable("AcquisitionsFirstUserMediumReport", context, "googleanalyticsReportingList", "Reporting", "true");
            AddTable("AcquisitionsFirstUserCampaignReport", context, "googleanalyticsReportingList", "Reporting", "true");
            AddTable("AcquisitionsSessionCampaignReport", context, "googleanalyticsReportingList", "Reporting", "true");
            AddTable("AcquisitionsSessionDefaultChannelGroupingReport", context, "googleanalyticsReportingList", "Reporting", "true");
            AddTable("AcquisitionsSessionMediumReport", context, "googleanalyticsReportingList", "Reporting", "true");
            AddTable("AcquisitionsSessionSourceMediumReport", context, "googleanalyticsReportingList", "Reporting", "true");
            AddTable("AcquisitionsSessionSourcePlatformReport", context, "googleanalyticsReportingList", "Reporting", "true");
            AddTable("AcquisitionsSessionSourceReport", context, "googleanalyticsReportingList", "Reporting", "true");
        }

        /// <summary>
        /// Each call fills the output fields and pushes them as one row, so the order of calls is
        /// the order of the rows.
        /// </summary>
        private void AddTable(string tableName, CacheContext context, string operation, string service, string newReportView)
        {
            context.SetOutputValue("TableName", tableName);
            context.SetOutputValue("BaseCatalogName", Connection.GetCatalogName());
            context.SetOutputValue("BaseSchemaName", Connection.GetSchemaName());
            context.SetOutputValue("TableType", "VIEW");
            context.SetOutputValue(ProfileResolverBase.OperationKey, operation);
            context.SetOutputValue("service", service);
            context.SetOutputValue("other:newreportview", newReportView);
            context.PushItem();
        }

        public string GetDescription()
        {
            return null;
        }
    }
}
