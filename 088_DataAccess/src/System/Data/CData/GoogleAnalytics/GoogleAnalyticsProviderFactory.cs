/*
 * Supplies the provider's ADO.NET objects through DbProviderFactory-style Create methods, each
 * returning a fresh default instance, plus a shared static Instance. GetInformation assembles a
 * name-to-value map of provider settings and, depending on the platform string, adds either
 * sync-only entries or the License entry.
 */
using System.Data.CData.GoogleAnalytics;
using System.Collections.Generic;

namespace System.Data.CData.GoogleAnalytics
{
	public class GoogleAnalyticsProviderFactory
		  :DataAccess.ProviderFactoryBase, IServiceProvider
	{
		/// <summary>
		/// Shared instance for callers that resolve the factory through its static Instance field.
		/// </summary>
		public static GoogleAnalyticsProviderFactory Instance = new GoogleAnalyticsProviderFactory();
    private static Type dbProviderServicesType;

    /// <summary>
    /// Resolves the type by assembly-qualified name with throwOnError false, so a missing assembly
    /// leaves dbProviderServicesType null instead of throwing.
    /// </summary>
    static GoogleAnalyticsProviderFactory()
    {
      dbProviderServicesType = Type.GetType("System.Data.Common.DbProviderServices, System.Data.Entity, Version=3.5.0.0, Culture=neutral, PublicKeyToken=b77a5c561934e089", false);
    }

    public override System.Data.Common.DbConnection CreateConnection () {
			return new GoogleAnalyticsConnection();
    }

    public override System.Data.Common.DbCommand CreateCommand () {
			return new GoogleAnalyticsCommand();
    }

    public override System.Data.Common.DbConnectionStringBuilder CreateConnectionStringBuilder () {
			return new GoogleAnalyticsConnectionStringBuilder();
    }

    public override System.Data.Common.DbParameter CreateParameter () {
			return new GoogleAnalyticsParameter();
    }
		
    public override System.Data.Common.DbDataAdapter CreateDataAdapter () {
			return new GoogleAnalyticsDataAdapter();
    }
    public override System.Data.Common.DbCommandBuilder CreateCommandBuilder(){
      return new GoogleAnalyticsCommandBuilder();
    }

    /// <summary>
    /// Data source enumeration is not offered; callers get NotSupportedException.
    /// </summary>
    public override System.Data.Common.DbDataSourceEnumerator CreateDataSourceEnumerator(){
      throw new NotSupportedException();
    }

    /// <summary>
    /// Every call builds a new dictionary, and the eleven base keys are always filled from
    /// ProviderSettings.
    /// </summary>
    public static Dictionary<string, string> GetInformation(string platform) {
      Dictionary<string, string> info = new Dictionary<string, string>();

      info.Add("Product", DataAccess.ProviderSettings.GetPropertyValue("Product"));
      info.Add("Version", DataAccess.ProviderSettings.GetPropertyValue("Version"));
      info.Add("Datasource", DataAccess.ProviderSettings.GetPropertyValue("Datasource"));
      info.Add("NodeId", DataAccess.ProviderSettings.GetPropertyValue("NodeId"));
      info.Add("HelpURL", DataAccess.ProviderSettings.GetPropertyValue("HelpURL"));
      info.Add("SKU", DataAccess.ProviderSettings.GetPropertyValue("SKU"));
      info.Add("Location", DataAccess.ProviderSettings.GetPropertyValue("Location"));
      info.Add("Environment", DataAccess.ProviderSettings.GetPropertyValue("Environment"));
      info.Add("AppCfg", DataAccess.ProviderSettings.GetPropertyValue("AppCfg"));
      info.Add("MarketingCategory", DataAccess.ProviderSettings.GetPropertyValue("MarketingCategory"));
      info.Add("RealDB", DataAccess.ProviderSettings.GetPropertyValue("RealDB"));

      // When StringUtil.Iq matches the platform with "sync", the preferred cache option's value is
      // added under that option's name, along with the two DataSync entries.
      if (DataAccess.StringUtil.Iq("sync", platform)) {
#pragma warning disable 0618
        info.Add(global::EvdeFen.Sql.DbOptions.PreferredCacheOptions.ToString(), DataAccess.AppConfig.l.GetConfigAsString(global::EvdeFen.Sql.DbOptions.PreferredCacheOptions));
#pragma warning restore 0618
        info.Add("DataSyncVersion", DataAccess.ProviderSettings.GetPropertyValue("DataSyncVersion"));
        info.Add("DataSyncCategory", DataAccess.ProviderSettings.GetPropertyValue("DataSyncCategory"));
      }

      // License is added only when StringUtil.Iq matches none of "cloudhub", "enterprisehub" or
      // "sync"; in particular, the sync platform never gets it.
      if (!DataAccess.StringUtil.Iq("cloudhub", platform)
        && !DataAccess.StringUtil.Iq("enterprisehub", platform)
        && !DataAccess.StringUtil.Iq("sync", platform)
        ) {

        info.Add("License", DataAccess.ProviderSettings.GetPropertyValue("License"));
      }

      return info;
    }

    /// <summary>
    /// No services are offered through IServiceProvider; every request returns null.
    /// </summary>
    object IServiceProvider.GetService (Type serviceType) {
	    return null;
    }
}
}
