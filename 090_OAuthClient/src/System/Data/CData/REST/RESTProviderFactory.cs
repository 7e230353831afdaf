using System;
using System.Collections.Generic;
using System.Data.Common;

using OAuthClient;

using MyDb = global::EvdeFen.Sql;

namespace System.Data.CData.REST {
  /// <summary>
  /// Represents a set of methods for creating instances of the System.Data.CData.REST provider namespace classes.
  /// </summary>
  public class RESTProviderFactory : ProviderFactoryBase, IServiceProvider {
    /// <summary>
    /// The static instance of the provider factory.
    /// </summary>
    public static RESTProviderFactory Instance;
    
    /// <summary>
    /// Type of DbProviderServices
    /// </summary>
    private static Type dbProviderServicesType;

    /// <summary>
    /// The shared Instance is ready as soon as the type is first used.
    /// </summary>
    static RESTProviderFactory() {
      Instance = new RESTProviderFactory();
      // The final false means a missing assembly yields null instead of throwing, so the factory
      // still loads where this type is absent.
      dbProviderServicesType = Type.GetType("System.Data.Common.DbProviderServices, System.Data.Entity, Version=3.5.0.0, Culture=neutral, PublicKeyToken=b77a5c561934e089", false);
    }

    /// <summary>
    /// Returns a strongly-typed <see cref="System.Data.Common.DbConnection"/> instance.
    /// </summary>
    public override DbConnection CreateConnection() {
      return new RESTConnection();
    }

    /// <summary>
    /// Returns a strongly-typed <see cref="System.Data.Common.DbCommand"/> instance.
    /// </summary>
    public override DbCommand CreateCommand() {
      return new RESTCommand();
    }

    /// <summary>
    /// Returns a strongly-typed <see cref="System.Data.Common.DbConnectionStringBuilder"/> instance.
    /// </summary>
    public override DbConnectionStringBuilder CreateConnectionStringBuilder() {
      return new RESTConnectionStringBuilder();
    }

    /// <summary>
    /// Returns a strongly-typed <see cref="System.Data.Common.DbParameter"/> instance.
    /// </summary>
    public override DbParameter CreateParameter() {
      return new RESTParameter();
    }

    /// <summary>
    /// Returns a strongly-typed <see cref="System.Data.Common.DbDataAdapter"/> instance.
    /// </summary>
    public override DbDataAdapter CreateDataAdapter() {
      return new RESTDataAdapter();
    }

    /// <summary>
    /// Returns a strongly-typed <see cref="System.Data.Common.DbCommandBuilder"/> instance.
    /// </summary>
    public override DbCommandBuilder CreateCommandBuilder() {
      return new RESTCommandBuilder();
    }

    /// <summary>
    /// Note: this method always throws because RESTs do not require an enumerator.
    /// </summary>
    public override DbDataSourceEnumerator CreateDataSourceEnumerator() {
      // This provider has no data source enumeration, so every call throws.
      throw new NotSupportedException();
    }

    /// <summary>
    /// Returns a dictionary with product information for the specified platform.
    /// </summary>
    /// <param name="platform">An identifer of the product and platform to get information for.</param>
    public static Dictionary<string, string> GetInformation(string platform) {
      // The keys are added in a fixed order, and Add throws on a duplicate, so each key must
      // appear only once.
      Dictionary<string, string> ret = new Dictionary<string, string>();
      ret.Add("Product", ProviderInfo.GetProviderProperty("Product"));
      ret.Add("Version", ProviderInfo.GetProviderProperty("Version"));
      ret.Add("Datasource", ProviderInfo.GetProviderProperty("Datasource"));
      ret.Add("NodeId", ProviderInfo.GetProviderProperty("NodeId"));
      ret.Add("HelpURL", ProviderInfo.GetProviderProperty("HelpURL"));
      ret.Add("SKU", ProviderInfo.GetProviderProperty("SKU"));
      ret.Add("Location", ProviderInfo.GetProviderProperty("Location"));
      ret.Add("Environment", ProviderInfo.GetProviderProperty("Environment"));
      ret.Add("AppCfg", ProviderInfo.GetProviderProperty("AppCfg"));      
      ret.Add("MarketingCategory", ProviderInfo.GetProviderProperty("MarketingCategory"));
      ret.Add("RealDB", ProviderInfo.GetProviderProperty("RealDB"));
      
      // The "sync" platform gets cache options and data sync details in addition to the base set.
      if (StringUtil2.IsEqual("sync", platform)) {
        ret.Add(MyDb.DbOptions.PreferredCacheOptions.ToString(), DataAccessFactory.GlobalConfig.GetConfigAsString(MyDb.DbOptions.PreferredCacheOptions));
        ret.Add("DataSyncVersion", ProviderInfo.GetProviderProperty("DataSyncVersion"));
        ret.Add("DataSyncCategory", ProviderInfo.GetProviderProperty("DataSyncCategory"));
      }
      // The License entry is left out for the cloudhub, enterprisehub and sync platforms and
      // included for every other value, including null.
      if (!StringUtil2.IsEqual("cloudhub", platform) && !StringUtil2.IsEqual("enterprisehub", platform) && !StringUtil2.IsEqual("sync", platform)) {
        ret.Add("License", ProviderInfo.GetProviderProperty("License"));
      }
      return ret;
    }

    object IServiceProvider.GetService(Type serviceType) {
      // Always null, so this factory offers no services, DbProviderServices included.
      return null;
    }
  }
}
