/*
 * Adds path-based operations over a base client: each method passes its path through
 * NormalizePath, splits it into a bucket part and a key or prefix part, and forwards them to
 * inherited members. A cache in two parallel lists pairs normalized paths with bucket values.
 * ResolveBucket consults that cache first. On a miss it calls pp() and scans the x() entries,
 * caching each one it passes until one matches by name. StoreMetadata can add to the cache without
 * a listing, and RemoveItems evicts a bucket after its last call. FormatTimestamp and
 * NormalizePath build their results in per-instance buffers.
 */
using System;

namespace DataAccess {
	internal sealed class BucketFileSystem : BucketClientBase {

		// instance
		public bool IsTransferring;

		// work
		private ByteBuffer2 pathBuffer = new ByteBuffer2();
		private DateFormatter dateFormatter = new DateFormatter();
		private ByteBuffer2 timestampBuffer = new ByteBuffer2();
		/// <summary>
		/// cachedBuckets and cachedPaths are parallel: the bucket at index n belongs to the path at
		/// index n. Every add and every removal therefore touches both lists at the same index.
		/// </summary>
		private StringList cachedBuckets = new StringList();
		private StringList cachedPaths = new StringList();

		public BucketFileSystem(object owner, object config) : base(owner, config) {
			this.IsTransferring = false;
		}

		/// <summary>
		/// A time of 0 skips formatting entirely. If dateFormatter throws any exception, the raw
		/// number is written into the buffer through T instead.
		/// </summary>
		public string FormatTimestamp(long time) {
			this.timestampBuffer.l();
			if (time != 0L) {
				try {
					this.dateFormatter.q(time);
					this.dateFormatter.Y(this.timestampBuffer, "yyyy-MM-ddTHH:mm:ss.xxx'Z'");
				}
				catch (Exception) {
					this.timestampBuffer.T(time);
				}
			}
			return this.timestampBuffer.f();
		}

		/// <summary>
		/// The result is built in the shared pathBuffer, so f() reads it out before the next
		/// NormalizePath call rewrites the buffer.
		/// </summary>
		private string NormalizePath(string path) {
			this.pathBuffer.M(path);
			if (this.pathBuffer.uq("/")) {
				this.pathBuffer.S(1);
			}
			if (this.pathBuffer.ux("/")) {
				this.pathBuffer.h(0, this.pathBuffer.k() - 1);
			}
			return this.pathBuffer.f();
		}

		private void CacheBucket(string path, string bucket) {
			// Paths failing this test (k(path) is 0, or Y("/", path) is 0) are never stored, and
			// TryGetCachedBucket applies the same test, so they always miss.
			if ((((EmptyBytes)this).k(path) == 0) || (((EmptyBytes)this).Y("/", path) == 0)) {
				return;
			}
			path = this.NormalizePath(path);
			// A path already found by S is not added again, so the first bucket cached for it is
			// kept.
			if (this.cachedPaths.S(path) < 0) {
				this.cachedPaths.f(path);
				this.cachedBuckets.f(bucket);
			}
		}

		/// <summary>
		/// Eviction is keyed by the bucket value, not the path. It removes the pair at the index S
		/// finds in both lists so they stay aligned.
		/// </summary>
		private void UncacheBucket(string bucket) {
			int index = this.cachedBuckets.S(bucket);
			if (index > -1) {
				this.cachedPaths.i(index);
				this.cachedBuckets.i(index);
			}
		}

		private bool TryGetCachedBucket(string path, ByteBuffer2 bucket) {
			if ((((EmptyBytes)this).k(path) == 0) || (((EmptyBytes)this).Y("/", path) == 0)) {
				return false;
			}
			path = this.NormalizePath(path);
			int index = this.cachedPaths.S(path);
			if (index > -1) {
				bucket.M(this.cachedBuckets.a(index));
				return true;
			}
			return false;
		}

		/// <summary>
		/// On a miss, every entry up to and including the matching one is cached; entries after the
		/// match stay uncached. With no match, bucket is reset through l() and error 604 names the
		/// missing bucket.
		/// </summary>
		private void ResolveBucket(string path, ByteBuffer2 bucket) {
			ByteBuffer2 normalized = new ByteBuffer2();
			normalized.M(this.NormalizePath(path));
			if (!this.TryGetCachedBucket(normalized.f(), bucket)) {
				ByteBuffer2 bucketName = new ByteBuffer2();
				ByteBuffer2 key = new ByteBuffer2();
				TransferClient.SplitPath(normalized.f(), bucketName, key, true);
				this.pp();
				bool found = false;
				for (int index = 0; index < this.x().Count; index++) {
					BucketEntry entry = (BucketEntry)this.x()[index];
					this.CacheBucket(entry.V(), entry.x());
					if (bucketName.k(entry.V())) {
						bucket.M(entry.x());
						found = true;
						break;
					}
				}
				if (!found) {
					bucket.l();
					ByteBuffer2 message = new ByteBuffer2();
					message.M("Bucket not found: ");
					message.x(bucketName.f());
					throw new EdiException(604, message.f());
				}
			}
		}

		public void CreateItem(string path) {
			ByteBuffer2 bucket = new ByteBuffer2();
			ByteBuffer2 key = new ByteBuffer2();
			path = this.NormalizePath(path);
			TransferClient.SplitPath(path, bucket, key, true);
			// ResolveBucket reads bucket.f() and then writes the resolved value back into the same
			// buffer.
			this.ResolveBucket(bucket.f(), bucket);
			this.i(bucket.f(), key.f());
		}

		public void DeleteItem(string path) {
			ByteBuffer2 bucket = new ByteBuffer2();
			ByteBuffer2 key = new ByteBuffer2();
			path = this.NormalizePath(path);
			TransferClient.SplitPath(path, bucket, key, true);
			// Unlike CreateItem, the bucket part goes to U without passing through ResolveBucket.
			this.U(bucket.f(), key.f());
		}

		public void DeleteTree(string path, bool recursive) {
			ByteBuffer2 bucket = new ByteBuffer2();
			ByteBuffer2 prefix = new ByteBuffer2();
			path = this.NormalizePath(path);
			TransferClient.SplitPath(path, bucket, prefix, true);
			// An empty bucket part only calls pp().
			if (bucket.k() == 0) {
				this.pp();
			}
			else {
				// IsTransferring is true only while ResolveBucket runs, and finally clears it even
				// when the bucket is not found.
				try {
					this.IsTransferring = true;
					this.ResolveBucket(bucket.f(), bucket);
				}
				finally {
					this.IsTransferring = false;
				}
				if (!recursive) {
					this.a("/");
				}
				if (prefix.k() > 0) {
					if (!prefix.ux("/")) {
						prefix.x("/");
					}
					base.q(prefix.f());
				}
				// w runs at least once and repeats while k(b()) is positive. The finally block
				// resets a, q and b so values set for this delete do not carry into later calls.
				try {
					do {
						this.w(bucket.f());
					}
					while (((EmptyBytes)this).k(this.b()) > 0);
				}
				finally {
					this.a("");
					base.q("");
					this.b("");
				}
			}
		}

		public void StoreMetadata(string path) {
			ByteBuffer2 bucket = new ByteBuffer2();
			ByteBuffer2 key = new ByteBuffer2();
			path = this.NormalizePath(path);
			TransferClient.SplitPath(path, bucket, key, true);
			// A path with no key takes an id from base.Y and caches it under the bucket name
			// without any listing.
			if (key.k() == 0) {
				string bucketId = base.Y(bucket.f(), "");
				this.CacheBucket(bucket.f(), bucketId);
			}
			else {
				if (!key.ux("/")) {
					key.x("/");
				}
				this.ResolveBucket(bucket.f(), bucket);
				this.V(bucket.f(), key.f());
			}
		}

		public void RemoveItems(string path) {
			ByteBuffer2 bucket = new ByteBuffer2();
			ByteBuffer2 key = new ByteBuffer2();
			path = this.NormalizePath(path);
			TransferClient.SplitPath(path, bucket, key, true);
			this.ResolveBucket(bucket.f(), bucket);
			// With no key, T repeats while k(z()) is positive. E() is then walked from the end,
			// sending entries whose S() compares equal to "start" under Y to base.i and all others
			// to R. After that, k runs on the bucket and the bucket is evicted from the cache.
			if (key.k() == 0) {
				do {
					this.T(bucket.f());
				}
				while (((EmptyBytes)this).k(this.z()) > 0);
				ListingEntry entry = null;
				for (int index = this.E().Count - 1; index >= 0; index--) {
					entry = (ListingEntry)this.E()[index];
					if (((EmptyBytes)this).Y("start", entry.S()) == 0) {
						base.i(entry.U());
					}
					else {
						this.R(entry.U());
					}
				}
				this.k(bucket.f());
				this.UncacheBucket(bucket.f());
			}
			else {
				if (!key.ux("/")) {
					key.x("/");
				}
				this.i(bucket.f(), key.f());
			}
		}

		public void UploadItem(string path, bool overwrite) {
			ByteBuffer2 bucket = new ByteBuffer2();
			ByteBuffer2 key = new ByteBuffer2();
			path = this.NormalizePath(path);
			TransferClient.SplitPath(path, bucket, key, true);
			// The existence check receives the bucket name as split, before ResolveBucket replaces
			// it.
			if (!overwrite && this.a(bucket.f(), key.f())) {
				throw new EdiException(608, "Item with the same name already exists.");
			}
			this.ResolveBucket(bucket.f(), bucket);
			this.V(bucket.f(), key.f());
		}

		/// <summary>
		/// Only the source path is normalized, and the destination bucket is resolved before the
		/// source. The E() scan runs from the end; the first entry whose n() matches the key swaps
		/// in that entry's U(), and with no match the key reaches f unchanged.
		/// </summary>
		public void MoveItem(string source, string destination) {
			ByteBuffer2 sourceBucket = new ByteBuffer2();
			ByteBuffer2 sourceKey = new ByteBuffer2();
			ByteBuffer2 destinationBucket = new ByteBuffer2();
			ByteBuffer2 destinationKey = new ByteBuffer2();
			source = this.NormalizePath(source);
			TransferClient.SplitPath(source, sourceBucket, sourceKey, true);
			TransferClient.SplitPath(destination, destinationBucket, destinationKey, true);
			this.ResolveBucket(destinationBucket.f(), destinationBucket);
			this.ResolveBucket(sourceBucket.f(), sourceBucket);
			do {
				this.w(sourceBucket.f());
			}
			while (((EmptyBytes)this).k(this.z()) > 0);
			ListingEntry entry = null;
			for (int index = this.E().Count - 1; index >= 0; index--) {
				entry = (ListingEntry)this.E()[index];
				if (((EmptyBytes)this).Y(sourceKey.f(), entry.n()) == 0) {
					sourceKey.M(entry.U());
					break;
				}
			}
			this.f(sourceKey.f(), destinationBucket.f(), destinationKey.f());
		}
	}
}
