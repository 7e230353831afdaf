using EvdeFen.Sql;
using MelmeTro;

namespace OAuthClient
{
	/// <summary>
	/// What src/OAuthClient_ErrorFactory.cs names and no part holds: the state of a persisted token that
	/// CredentialAwareConnection.GetTokenState gives (no token, no lifetime or time stamp, valid, within the refresh
	/// margin, past its lifetime; 087's OAuthManager.TokenState None, Unknown, Valid, ExpiringSoon, Expired), and the
	/// names of its classes for their bases' slots, one line each. With the file,
	/// src/ErrorFactory.Parts.cs holds the classes' fields and constructors and ErrorFactory.Comparers.cs the
	/// comparers' slots (IndexedList's Compare/GetKey/ThrowInvalidIndex/ThrowInvalidName on the file's sp/nnT/nns/nnf).
	/// </summary>
	internal enum ConnectionState2
	{
		Absent,
		Missing,
		Active,
		Expiring,
		RefreshNeeded
	}

	internal partial class PagedQueryReader
	{
		void IJobListener.OnQueued(OAuthClient.ExecutionContext context) { this.StartQuery(context); }
		void IJobListener.OnPaused(OAuthClient.ExecutionContext context) { this.OnJobsPaused(context); }
		void IJobListener.OnCancelled(OAuthClient.ExecutionContext context) { this.OnJobsResumed(context); }
	}

	internal sealed partial class DataAccessProxy
	{
		public ColumnInfo[] GetColumns(string catalog, string schema, string table) { return this.GetColumns(catalog, schema, table, null); }
	}
}
