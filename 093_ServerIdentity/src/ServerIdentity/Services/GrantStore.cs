/*
 * Stores and queries identity-server grants through PersistedGrantRepository as an
 * IPersistedGrantStore. Each method wraps its repository call in a timed-operation scope from the
 * logger, does the work synchronously and returns an already completed task. Writes convert grants
 * with ToEntity and key lookups convert back with AsBase, while both filter methods apply the same
 * matching rule.
 */
using Duende.IdentityServer.Models;
using Duende.IdentityServer.Stores;
using Microsoft.Extensions.Logging;
using MyLiteDB.Database.Loggers;
using ServerIdentity.Repository;

namespace ServerIdentity.Services;

public class GrantStore(PersistedGrantRepository grantStoreManager, ILogger<GrantStore> logger) : IPersistedGrantStore
{
	private readonly PersistedGrantRepository grantStoreManager = grantStoreManager;
	private readonly ILogger<GrantStore> logger = logger;

	public Task StoreAsync(PersistedGrant grant)
	{
		using (logger.TimedOperation("StoreAsync"))
		{
			grantStoreManager.Insert(grant.ToEntity());
			return Task.CompletedTask;
		}
	}

	public Task<PersistedGrant> GetAsync(string key)
	{
		using (logger.TimedOperation("GetAsync"))
		{
			// The ?. turns a null lookup result into a null grant rather than an exception, so a
			// missing key yields null.
			return Task.FromResult(grantStoreManager.TryGetValue(key)?.AsBase());
		}
	}

	public Task<IEnumerable<PersistedGrant>> GetAllAsync(PersistedGrantFilter filter)
	{
		using (logger.TimedOperation("GetAllAsync"))
		{
			// Each non-null filter field adds an AND condition and null fields match everything;
			// e.g. SubjectId s1 with ClientId c1 keeps only grants having both. The Where clauses
			// are deferred, so they run when the caller enumerates the result.
			var tempGrant = grantStoreManager.Values().Cast<PersistedGrant>().AsQueryable();
			if (filter.SubjectId != null)
			{
				tempGrant = tempGrant.Where(_ => _.SubjectId == filter.SubjectId);
			}
			if (filter.Type != null)
			{
				tempGrant = tempGrant.Where(_ => _.Type == filter.Type);
			}
			if (filter.SessionId != null)
			{
				tempGrant = tempGrant.Where(_ => _.SessionId == filter.SessionId);
			}
			if (filter.ClientId != null)
			{
				tempGrant = tempGrant.Where(_ => _.ClientId == filter.ClientId);
			}
			IEnumerable<PersistedGrant> results = tempGrant.AsEnumerable();
			return Task.FromResult(results);
		}
	}

	public Task RemoveAsync(string key)
	{
		using (logger.TimedOperation("RemoveAsync"))
		{
			grantStoreManager.Remove(key);
			return Task.CompletedTask;
		}
	}

	public Task RemoveAllAsync(PersistedGrantFilter filter)
	{
		using (logger.TimedOperation("RemoveAllAsync"))
		{
			var subset = grantStoreManager.Values().AsEnumerable();
			if (filter.SubjectId != null)
			{
				subset = subset.Where(_ => _.SubjectId == filter.SubjectId);
			}
			if (filter.Type != null)
			{
				subset = subset.Where(_ => _.Type == filter.Type);
			}
			if (filter.SessionId != null)
			{
				subset = subset.Where(_ => _.SessionId == filter.SessionId);
			}
			if (filter.ClientId != null)
			{
				subset = subset.Where(_ => _.ClientId == filter.ClientId);
			}
			// With every filter field null, the keys of all stored grants reach Remove.
			var keys = subset.Select(x => x.Key);
			grantStoreManager.Remove(keys);
			return Task.CompletedTask;
		}
	}
}
