using System;
using System.IO;
using System.Threading;

namespace SqlFunctions
{
    /// <summary>
	/// Allows multiple processes to lock the same file for read, and provides
	/// exclusive access to that file for write.
	/// </summary>
	/// <remarks>
	/// <para>
	/// A relative lock file name is placed in the temporary folder; the file is
	/// created if it does not exist. Within the current process access is also
	/// guarded by a <see cref="ReaderWriterLock"/>.
	/// </para>
	/// </remarks>
	internal sealed class FileLock
	{
		private String lockFilePath = null;
		private int readLockCount = 0;
		private FileStream lockStream = null;
		private ReaderWriterLock threadLock = null;
        private Object syncRoot = new Object();

		public FileLock(String fileName)
		{
			readLockCount = 0;
			// A rooted name is used as given; any other name is combined with the temporary
			// folder.
			if ( Path.IsPathRooted(fileName) ) {
				lockFilePath = fileName;
			} else {
				lockFilePath = StringUtil2.k(Path.GetTempPath(), fileName);
			}
			threadLock = new ReaderWriterLock();
			if ( !StringUtil2.e(lockFilePath) ) {
				// Creating the file here lets the acquire loops open it with FileMode.Open;
				// File.Create truncates any existing file, which is harmless since only its
				// locking matters.
				File.Create(lockFilePath).Close();
			}
		}
		
		public void AcquireReadLock(int timeout)
		{
			// The in-process reader lock is taken first, so threads wait on it before polling the
			// file.
			threadLock.AcquireReaderLock(timeout);
			lock (this.syncRoot) {
				// if we already have a read lock, just re-entry
                if (readLockCount > 0)
                {
                    // already have a read lock
                    readLockCount++;
                    return;
                }
				// timeout is in milliseconds, the same value the in-process lock received, so the
				// total wait can approach twice the timeout.
				long deadline = SystemHelpers.NowUnixMillis() + timeout;
				while ( deadline > SystemHelpers.NowUnixMillis() ) {
					try {
						// FileShare.Read lets other processes hold read locks too, but makes
						// opening for write fail while any reader holds the file.
						lockStream = new FileStream(lockFilePath, FileMode.Open, FileAccess.Read, FileShare.Read); 
						if (lockStream != null)
							break;
					} catch (System.IO.IOException) {
						// someone holds the lock so wait and try again
						SyncHelper.WaitOn(this.syncRoot, 20);
					}
				}
			// The stream stays null only if every attempt failed before the deadline.
			if ( lockStream == null ) {
				threadLock.ReleaseReaderLock();
				throw new ProviderException(
					"ProcessReaderWriterLock",
					"This operation returned because the timeout period expired."
					);
			}
			readLockCount++;
            }
		}

		public void ReleaseReadLock()
		{
			// Every read acquire must be paired with one release; the file stream closes only when
			// the count drops from one.
			threadLock.ReleaseReaderLock();
			lock (this.syncRoot) {
				// if there are additional read locks, just entry-exit
					if (readLockCount > 1 ) {
					//already has a read lock
					readLockCount--;
					return;
				}
				if ( lockStream != null ) {
					lockStream.Close();
					lockStream = null;
				}
				readLockCount = 0;
			}
		}

		public void AcquireWriteLock(int timeout)
		{
			threadLock.AcquireWriterLock(timeout);
			long deadline = SystemHelpers.NowUnixMillis() + timeout;
			while ( deadline > SystemHelpers.NowUnixMillis() ) {
				try {
					// FileShare.None makes this open fail while any other process has the file
					// open, which gives exclusive access.
					lockStream = new FileStream(lockFilePath, FileMode.Open, FileAccess.Write, FileShare.None); 
					if (lockStream != null)
						break;
				} catch (System.IO.IOException) {
					// someone holds the lock so wait and try again
					lock (this.syncRoot) {
						SyncHelper.WaitOn(this.syncRoot, 20);
					}
				}
			}
			if ( lockStream == null ) {
				threadLock.ReleaseWriterLock();
				throw new ProviderException(
					"ProcessReaderWriterLock",
					"This operation returned because the timeout period expired."
					);
			}
		}

        public void ReleaseWriteLock()
		{
			threadLock.ReleaseWriterLock();
			// Releasing without a held write lock throws after the in-process writer lock has
			// already been released.
			if ( lockStream != null ) {
				lockStream.Close();
				lockStream = null;
			} else {
				throw new ProviderException(
					"ProcessReaderWriterLock",
					"This operation was invalid since there's no write lock."
					);
			}
		}
	}
}
