namespace DataAccess
{
	/// <summary>
	/// The S3/Google Storage component that LegacyAdapter derives from, held by no part: made with nothing or with
	/// the listener of its events, which ObjectStoreConnector passes as itself (both interfaces are it), as 089's twin
	/// StorageClient passes its IStorageCallbacks to its LegacyBase. Its settings and object calls (D, E, h, b, ..., Di)
	/// are in src/LegacyBase.Storage.cs.
	/// </summary>
	internal partial class LegacyBase
	{
		protected internal ILegacyOptions listener;

		public LegacyBase()
		{
		}

		public LegacyBase(ILegacyOptions listener)
		{
			this.listener = listener;
		}
	}

	/// <summary>The storage component's maker (LegacyAdapter's argument), which ObjectStoreConnector implements.</summary>
	internal partial interface ILegacyHost
	{
	}

	/// <summary>The listener of the storage component's events, which ObjectStoreConnector implements.</summary>
	internal partial interface ILegacyOptions
	{
	}
}
