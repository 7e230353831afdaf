// CacheScope is written in EvdeFen.Sql; the metadata caches of SqlFunctions name it without importing that namespace.
global using CacheScope = EvdeFen.Sql.CacheScope;
