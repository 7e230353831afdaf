/*
 * LiteDB-backed storage for IdentityServer persisted grants. ToEntity copies a PersistedGrant into
 * MyPersistedGrant, which adds an Index set to the grant key, and AsBase hands the same instance
 * back as its base type. The repository purges expired grants from the collection and from its
 * entity cache at startup, then again on inserts at most once per hour.
 */
using Duende.IdentityServer.Models;
using MyLiteDB.Database;
using MyLiteDB.Database.Entity;
using MyLiteDB.Database.Loggers;

namespace ServerIdentity.Repository
{
    public sealed class MyPersistedGrant : PersistedGrant, ILiteEntitty
    {
        public MyPersistedGrant()
        {

        }

        // --- Overwrite the CODE -> to generate Hased indexing ---
        private string index;
        public string Index { 
            get {
                return index;
                } 
            set { 
                index = value;
            }
        }

        public PersistedGrant AsBase()
        {
            return this;
        }
    }

    public static class PersistedGrantExtension
    {
        public static MyPersistedGrant ToEntity(this PersistedGrant grant)
        {
            return new MyPersistedGrant
            {
                Index = grant.Key,
                Key = grant.Key,
                Type = grant.Type,
                SubjectId = grant.SubjectId,
                SessionId = grant.SessionId,
                ClientId = grant.ClientId,
                Description = grant.Description,
                CreationTime = grant.CreationTime,
                Expiration = grant.Expiration,
                ConsumedTime = grant.ConsumedTime,
                Data = grant.Data,
            };
        }
    }

    public sealed class PersistedGrantRepository : MyLiteRepositoryBase<MyPersistedGrant>
    {
        private DateTime _lastCacheVerification = DateTime.Now;

        public PersistedGrantRepository(ILogger<PersistedGrantRepository> logger, IPersistedGrantRepositoryOption option) : base(option.ConnectionString, logger)
        {
        }

        private void RemoveExpired(LiteDB.ILiteCollection<MyPersistedGrant> col)
        {
            var liteCol = col;
            // Grants without an expiration are kept, and expiry is judged against DateTime.Now.
            // The cache is pruned only when the collection delete removed something.
            var deleteCount = liteCol.DeleteMany(p => p.Expiration.HasValue && p.Expiration.Value < DateTime.Now);
            if (deleteCount > 0 && EntityCache.Count > 0)
            {
                // Et maintenant le cache
                foreach (var entity in EntityCache.Where(p => p.Value.Expiration.HasValue && p.Value.Expiration.Value < DateTime.Now))
                {
                    EntityCache.Remove(entity.Key);
                }
            }
            _Logger.LogInformation($"Suppression des anciennes session : {deleteCount}");
        }

        protected override void OnStartup(LiteDB.ILiteCollection<MyPersistedGrant> col)
        {
            RemoveExpired(col);
        }

        protected override void OnInsert(LiteDB.ILiteCollection<MyPersistedGrant> col)
        {
            // Example: with the last check at 10:00, an insert at 10:59 skips the purge and one at
            // 11:00 runs it. The field starts at construction time, so the first insert-driven
            // purge comes at least an hour after that.
            if ((DateTime.Now - _lastCacheVerification).TotalHours >= 1)
            {
                using var timer = _Logger.TimedOperation("Suppression périodique des grants");
                // The timestamp is set before purging, so a purge that throws is not retried on
                // each insert until another hour passes.
                _lastCacheVerification = DateTime.Now;
                RemoveExpired(col);
            }
        }
    }
}
