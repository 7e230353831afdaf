namespace DataAccess
{
	internal partial class HybridReaderWriterLock
	{
		// RelationalDataAccess's names of the schema generation lock at the step where SchemaFileConnection calls U, f and E:
		// the test (GetError, 089's GetOwner), the write lock taken and given back
		public ProviderException GetDirectory() { return GetError(); }

		public void Acquire() { AcquireWriteLock(); }

		public void Release() { ReleaseWriteLock(); }
	}
}
