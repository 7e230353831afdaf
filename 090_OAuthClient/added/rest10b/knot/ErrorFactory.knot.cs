using EvdeFen.Sql;
using MelmeTro;

namespace OAuthClient
{
	/// <summary>
	/// What src/OAuthClient_ErrorFactory.cs names and no part holds: the state of a persisted token that
	/// CredentialAwareConnection.GetTokenState gives (no token, no lifetime or time stamp, valid, within the refresh
	/// margin, past its lifetime; 087's OAuthManager.TokenState None, Unknown, Valid, ExpiringSoon, Expired), and the
	/// names of its classes for their bases' slots, one line each (not the comparers': the file's overrides sp/nnT/nns/nnf wait
	/// for their declarations in IndexedList, which names those slots Compare/GetKey/ThrowInvalidIndex/ThrowInvalidName). Trial only (out of the build with the file): its three
	/// classes still lack their fields and constructors (CredentialAwareConnection's innerAccess, ius, credentialKeys and
	/// QpX; PagedQueryReader's queue, buffer, counters and its job state's d/jdh/jdi/jdg/S/y/N/e, after 087's
	/// ParallelPageProvider; DataAccessProxy's innerAccess), and nothing makes any of them.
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
