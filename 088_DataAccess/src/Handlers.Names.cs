namespace DataAccess
{
	// The operations' run methods and the receivers' item methods under the names of
	// CacheHandlerBase.Execute and IPageHandler.AddItem, one line each.
	internal partial class AdminLinksRequestHandler { void CacheHandlerBase.Execute(CacheContext context) { SendAdminRequest(context); } }
	internal partial class AnalyticsDataReader
	{
		void CacheHandlerBase.Execute(CacheContext context) { ExecuteQuery(context); }
		void IPageHandler.AddItem(ConnectionProperties2 item) { ProcessPage(item); }
	}
	internal sealed partial class CacheTableCleaner { void CacheHandlerBase.Execute(CacheContext context) { ClearCacheTables(context); } }
	internal partial class GooglePeopleProfile { void CacheHandlerBase.Execute(CacheContext context) { FetchProfile(context); } }
	internal partial class GoogleCertProcedure { void CacheHandlerBase.Execute(CacheContext context) { RunCertProcedure(context); } }
	internal partial class GoalsRequestHandler { void CacheHandlerBase.Execute(CacheContext context) { SendGoalsRequest(context); } }
	internal partial class GoogleSignalsSettingsOperation { void CacheHandlerBase.Execute(CacheContext context) { ExecuteQuery(context); } }
	internal partial class MetadataRequestHandler { void CacheHandlerBase.Execute(CacheContext context) { SendMetadataRequest(context); } }
	partial class OAuthOperation { void IPageHandler.AddItem(ConnectionProperties2 item) { HandleItem(item); } }
	internal partial class ProfileResolver { void IPageHandler.AddItem(ConnectionProperties2 item) { CollectProfile(item); } }
	internal partial class ProfilesRequestHandler { void CacheHandlerBase.Execute(CacheContext context) { SendProfilesRequest(context); } }
	internal sealed partial class RegistrationActivator { void CacheHandlerBase.Execute(CacheContext context) { RegisterLicense(context); } }
}
