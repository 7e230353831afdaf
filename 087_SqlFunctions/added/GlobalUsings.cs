// CacheScope is written in EvdeFen.Sql; the metadata caches of SqlFunctions name it without importing that namespace.
global using CacheScope = EvdeFen.Sql.CacheScope;
// ConfigStore is the callers' other name for ConfigHost, the engine's option defaults (ConfigStore.ConfigSource).
global using ConfigStore = SqlFunctions.ConfigHost;
