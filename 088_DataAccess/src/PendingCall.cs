/*
 * Records one storage call for later replay against a backend. Each Queue method stores a kind
 * code from 1 to 5 plus its arguments in fields, overwriting any call not yet run. Run, under the
 * lock object taken from the backend, reads and clears the kind, passes the stored arguments to
 * the matching backend method, then calls DictionaryUtil.Y with that lock. The Queue methods take
 * no lock.
 */
using System.Runtime.CompilerServices;
using System.Data.Common;
using System.Net.Sockets;
using System.Net.Security;
using System.Security.Authentication;
using System.Security.Cryptography.X509Certificates;
namespace DataAccess
{
	internal sealed class PendingCall
	{
		private StorageBackend backend;

		private object syncRoot;

		private int pendingKind;

		private int handle;

		private int start;

		private int length;

		internal string name;

		internal int version;

		internal byte[] payload;

		internal bool isReadOnly;

		internal bool isTemporary;

		internal string path;

		internal int timeout;

		internal int priority;

		internal string keyName;
		internal PendingCall(StorageBackend storage)
		{
			backend = storage;
			// Run locks the backend's hmx object, so it is serialized with any other code that
			// locks the same object.
			syncRoot = storage.hmx;
		}

		internal void QueueRangeOp(int target, int rangeStart, int rangeLength, int callPriority)
		{
			pendingKind = 1;
			handle = target;
			start = rangeStart;
			length = rangeLength;
			priority = callPriority;
		}

		internal void QueueWriteOp(int target, string entryName, int entryVersion, byte[] data, bool readOnly, bool temporary)
		{
			pendingKind = 2;
			handle = target;
			name = entryName;
			version = entryVersion;
			payload = data;
			isReadOnly = readOnly;
			isTemporary = temporary;
		}

		internal void QueuePathOp(string entryPath, int entryTimeout, int callPriority)
		{
			pendingKind = 3;
			path = entryPath;
			timeout = entryTimeout;
			priority = callPriority;
		}

		internal void QueueKeyOp(string key, int callPriority)
		{
			pendingKind = 4;
			keyName = key;
			priority = callPriority;
		}

		/// <summary>
		/// Shares its fields with QueueWriteOp; only the kind code decides which backend method
		/// receives them.
		/// </summary>
		internal void QueueUpdateOp(int target, string entryName, int entryVersion, byte[] data, bool readOnly, bool temporary)
		{
			pendingKind = 5;
			handle = target;
			name = entryName;
			version = entryVersion;
			payload = data;
			isReadOnly = readOnly;
			isTemporary = temporary;
		}

		internal void Run()
		{
			lock (syncRoot)
			{
				int kind = pendingKind;
				// The kind is cleared before dispatch, so a call whose backend method throws is
				// not run again.
				pendingKind = 0;
				// Kind 0 or any other unmatched value skips every case, so Run still reaches
				// DictionaryUtil.Y.
				switch (kind)
				{
				case 1:
					backend.a(handle, start, length, priority);
					break;
				case 2:
					backend.f(handle, name, version, payload, isReadOnly, isTemporary);
					break;
				case 3:
					backend.T(path, timeout, priority);
					break;
				case 4:
					backend.D(keyName, priority);
					break;
				case 5:
					backend.V(handle, name, version, payload, isReadOnly, isTemporary);
					break;
				}
				DictionaryUtil.Y(syncRoot);
			}
		}

		/// <summary>
		/// Reads the kind without taking the lock.
		/// </summary>
		internal bool IsIdle()
		{
			return pendingKind == 0;
		}
	}
}
