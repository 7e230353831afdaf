namespace DataAccess {
	using System;
	using EvdeFen.Sql;
	
	/// <summary>
	/// This class constructs a metadata provider and returns it via the 'CreateProvider()' method.
	/// </summary>
		internal sealed class MetadataProviderFactory {	

		/// <summary>
		/// Constructs a metadata provider for the given connection.
		/// When the CacheMetadata property is true, a cached provider storing under SchemaCachePrefix is constructed.
		/// Otherwise a non-persistent provider is constructed.
		/// </summary>
    public SchemaMetadataProvider CreateProvider(IConnectionHost dataConnection) {
    	SchemaMetadataProvider metadata;
			// The "cachemetadata" property defaults to false when it cannot be read as a boolean.
			// When it is true, the storage is keyed by the SchemaCachePrefix property, which may
			// be null.
			if (StringUtil.Id(dataConnection.GetConnectionProperty("cachemetadata"), false)) {
     		String catalogName = dataConnection.GetConnectionProperty("SchemaCachePrefix");
     		metadata = new CachedMetadataProvider(new DbMetadataStorage(dataConnection, catalogName), dataConnection);
			} else {
				metadata = new SqlMetadataCache(dataConnection);
    	}
    	return metadata;
		}
	}
	}
