/*
 * Keeps an in-memory dictionary of TType entities keyed by Index next to a LiteDB collection of
 * the same type. The constructor loads every stored entity into EntityCache through Startup;
 * Insert, Update and Remove then write to the database first and mirror the change into the cache.
 * Each database operation opens its own LiteDatabase from the connection string, disposes it when
 * its block ends, and runs under one shared lock. Subclasses hook in through OnStartup, OnInsert
 * and OnIRemove, which receive the open collection before the main step.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using LiteDB;
using Microsoft.Extensions.Logging;
using MyLiteDB.Database.Loggers;
using MyLiteDB.Database.Entity;

namespace MyLiteDB.Database;

public abstract class MyLiteRepositoryBase<TType> where TType : ILiteEntitty
{
    /// <summary>
    /// Serializes database access and cache changes within this instance.
    /// </summary>
    private readonly object _Sync = new object();
    protected readonly ILogger _Logger;
    protected Dictionary<string, TType> EntityCache { get; set; } = new Dictionary<string, TType>();
    private readonly string _ConnectionString;
    protected string ConnectionString => _ConnectionString;

    protected MyLiteRepositoryBase(string connectionString, ILogger logger)
    {
        _Logger = logger;
        _ConnectionString = connectionString;
        // The timer covers Startup and is logged when the constructor returns, after the entry
        // count message.
        using var time = _Logger.TimedOperation("MyLiteDB startup");
        this.Startup();
        _Logger.LogInformation($"MyLiteDB with {EntityCache.Count} entries.");
    }

    protected virtual void Startup()
    {
        lock (_Sync) 
        {
            using var DatabaseInstance = new LiteDatabase(_ConnectionString);
            var col = DatabaseInstance.GetCollection<TType>();
            // A unique index on Index is created if missing before OnStartup and loading; it keeps
            // keys distinct, which EntityCache.Add needs since Add throws on a repeated key.
            col.EnsureIndex(x => x.Index, true);

            OnStartup(col);

            foreach (var item in col.FindAll())
            {
                EntityCache.Add(item.Index, item);
            }
        }
    }

    protected virtual void OnStartup(ILiteCollection<TType> col)
    {
        // To be overridden
    }

    public virtual void Update(TType item)
    {
        lock (_Sync)
        {
            using var time = _Logger.TimedOperation("MyLiteDB Update");
            // Items whose key is not already cached are skipped silently, so Update never creates
            // an entry.
            if ( EntityCache.ContainsKey(item.Index) == false) return;
            using var DatabaseInstance = new LiteDatabase(_ConnectionString);
            var col = DatabaseInstance.GetCollection<TType>();
            col.Update(item);

            EntityCache[item.Index] = item;
        }
    }

    /// <summary>
    /// Queries the database rather than EntityCache, and returns default when no document matches.
    /// </summary>
    public virtual TType? Find(string key)
    {
        lock (_Sync)
        {
            using var time = _Logger.TimedOperation("MyLiteDB Find");
            using var DatabaseInstance = new LiteDatabase(_ConnectionString);
            var col = DatabaseInstance.GetCollection<TType>();
            var qry = col.FindOne(x => x.Index == key);
            return qry;
        }
    }

    public virtual IEnumerable<TType> Values()
    {
        return EntityCache.Values.AsEnumerable();
    }

    public virtual TType? TryGetValue(string key)
    {
        lock (_Sync)
        {
            // A missing key yields default(TType) instead of throwing.
            return EntityCache.GetValueOrDefault(key);
        }
    }

    public virtual void Insert(TType item)
    {
        lock (_Sync)
        {
            using var time = _Logger.TimedOperation("MyLiteDB Update");
            using var DatabaseInstance = new LiteDatabase(_ConnectionString);
            var col = DatabaseInstance.GetCollection<TType>();

            OnInsert(col);
            // The cache is written only after col.Insert returns, and the indexer overwrites any
            // cached entry with the same key.
            col.Insert(item);
            this.EntityCache[item.Index] = item;
        }
    }

    protected virtual void OnInsert(ILiteCollection<TType> col)
    {
        // To be overridden
    }

    protected virtual void OnIRemove(ILiteCollection<TType> col)
    {
        // To be overridden
    }

    public virtual void Insert(IEnumerable<TType> items)
    {
        lock (_Sync)
        {
            using var time = _Logger.TimedOperation("MyLiteDB Update");
            using var DatabaseInstance = new LiteDatabase(_ConnectionString);
            var col = DatabaseInstance.GetCollection<TType>();
            OnInsert(col);

            // Materializes the items once so the same items go to InsertBulk and to the cache; an
            // array is used as is.
            var itemArray = items as TType[] ?? items.ToArray();
            col.InsertBulk(itemArray);

            foreach (var item in itemArray) this.EntityCache[item.Index] = item;
        }
    }

    public virtual void Remove(string key)
    {
        lock (_Sync)
        {
            using var time = _Logger.TimedOperation("MyLiteDB Remove");
            using var DatabaseInstance = new LiteDatabase(_ConnectionString);
            var col = DatabaseInstance.GetCollection<TType>();
            OnIRemove(col);
            // Ordinal comparison, so keys that differ only in case are not deleted.
            col.DeleteMany(x => x.Index.Equals(key, StringComparison.Ordinal));
            this.EntityCache.Remove(key);
        }
    }
    
    public virtual void Remove(IEnumerable<string> keys)
    {
        lock (_Sync)
        {
            using var time = _Logger.TimedOperation("MyLiteDB Remove");
            using var DatabaseInstance = new LiteDatabase(_ConnectionString);
            var col = DatabaseInstance.GetCollection<TType>();
            OnIRemove(col);
            var removes = col.DeleteMany(x => keys.Contains(x.Index));
            _Logger.LogInformation($"{removes} elements removed.");
            // Dictionary.Remove ignores keys that were not cached.
            foreach (var key in keys) this.EntityCache.Remove(key);
        }
    }
}
