/*
 * Maps slash-separated paths to ids through a cache held in two parallel lists, then forwards the
 * ids to inherited members. ResolveId looks a path up and, on a miss, first resolves the parent
 * recursively. It then pages through the parent's children with D and w(), caching every child
 * path it builds. A child missing from the listing raises error 604. Public operations act only
 * when an id was found. DeleteFile, RemoveTree and MoveFile evict cache entries, while CopyFile,
 * MoveFile and CopyFolder add one. IsFetchingOnly is set only while DeleteTree resolves its id.
 */
namespace DataAccess {
	internal sealed class WebDavFileSystem : DavClientBase {

		// instance
		public bool IsFetchingOnly;

		// work
		private StringList cachedPaths = new StringList();
		private StringList cachedIds = new StringList();

		public WebDavFileSystem(object owner, object config) : base(owner, config) {
			this.IsFetchingOnly = false;
		}

		/// <summary>
		/// After i() on both lists, the root is seeded with "/" and id "d:0". A lookup of "/", or
		/// of an empty path, which LookupCached maps to "/", therefore finds an entry.
		/// </summary>
		private void ResetCache() {
			this.cachedPaths.i();
			this.cachedIds.i();
			this.cachedPaths.f("/");
			this.cachedIds.f("d:0");
		}

		/// <summary>
		/// The first id recorded for a path is kept, and both lists grow together so their indices
		/// stay paired.
		/// </summary>
		private void CacheEntry(string path, string id) {
			if (this.cachedPaths.S(path) < 0) {
				this.cachedPaths.f(path);
				this.cachedIds.f(id);
			}
		}

		private void UncacheEntry(string path, bool includeChildren) {
			if (includeChildren) {
				ByteBuffer2 cachedPath = new ByteBuffer2();
				// Each entry for which uq(path) holds is removed from both lists, which can
				// include the path itself. After a removal, the index steps back by one so the
				// entry that slid into that slot is also tested.
				for (int index = 0; index < this.cachedPaths.Y(); index++) {
					cachedPath.M(this.cachedPaths.a(index));
					if (cachedPath.uq(path)) {
						this.cachedPaths.i(index);
						this.cachedIds.i(index);
						index--;
					}
				}
			}
			else {
				int position = this.cachedPaths.S(path);
				if (position > -1) {
					this.cachedPaths.i(position);
					this.cachedIds.i(position);
				}
			}
		}

		/// <summary>
		/// On a miss, id is left untouched, so callers test id afterwards instead of a return
		/// value.
		/// </summary>
		private void LookupCached(string path, ByteBuffer2 id) {
			if (((EmptyBytes)this).k(path) == 0) {
				path = "/";
			}
			int index = this.cachedPaths.S(path);
			if (index > -1) {
				id.M(this.cachedIds.a(index));
			}
		}

		private void ResolveId(string path, ByteBuffer2 id, bool reset) {
			// Every call in this class passes false for reset, so the cache is seeded only when it
			// is empty.
			if (reset || (this.cachedPaths.Y() == 0)) {
				this.ResetCache();
			}
			this.LookupCached(path, id);
			if (id.k() == 0) {
				ByteBuffer2 parent = new ByteBuffer2();
				ByteBuffer2 name = new ByteBuffer2();
				ByteBuffer2 childPath = new ByteBuffer2();
				TransferClient.SplitPath(path, parent, name, false);
				this.ResolveId(parent.f(), id, false);
				if (id.k() > 0) {
					bool found = false;
					string parentId = id.f();
					// The break leaves only the inner for loop, so the do loop still asks w() for
					// further pages after a match.
					do {
						this.D(parentId);
						for (int index = 0; index < this.E().Count; index++) {
							PropertyEntry entry = (PropertyEntry)this.E()[index];
							childPath.M(parent.f());
							childPath.V('/');
							childPath.x(entry.z());
							this.CacheEntry(childPath.f(), entry.J());
							// Child paths are built as parent + '/' + entry.z(), so a match needs
							// SplitPath to have returned the parent in that same form.
							if (childPath.k(path)) {
								id.M(entry.J());
								found = true;
								break;
							}
						}
					}
					while (((EmptyBytes)this).k(this.w()) > 0);
					if (!found) {
						id.l();
						ByteBuffer2 message = new ByteBuffer2();
						message.M("File not found: ");
						message.x(path);
						throw new EdiException(604, message.f());
					}
				}
			}
		}

		public void DeleteFile(string path) {
			ByteBuffer2 id = new ByteBuffer2();
			this.ResolveId(path, id, false);
			if (id.k() > 0) {
				this.k(id.f());
				this.UncacheEntry(path, false);
			}
		}

		public void DeleteFolder(string path) {
			ByteBuffer2 id = new ByteBuffer2();
			this.ResolveId(path, id, false);
			if (id.k() > 0) {
				this.T(id.f());
			}
		}

		public bool ResourceExists(string path) {
			ByteBuffer2 id = new ByteBuffer2();
			try {
				this.ResolveId(path, id, false);
			}
			catch (EdiException error) {
				// The error is rethrown when k(bT()) is 0, or when ab(bT()) matches neither "404"
				// nor "200" under Y. Otherwise it is swallowed and the result depends on whatever
				// id holds.
				if ((((EmptyBytes)this).k(this.bT()) == 0) || ((this.Y(this.ab(this.bT()), "404") != 0) && (this.Y(this.ab(this.bT()), "200") != 0))) {
					throw error;
				}
			}
			return id.k() > 0;
		}

		public void DeleteTree(string path) {
			ByteBuffer2 id = new ByteBuffer2();
			try {
				this.IsFetchingOnly = true;
				this.ResolveId(path, id, false);
			}
			finally {
				this.IsFetchingOnly = false;
			}
			if (id.k() > 0) {
				do {
					this.D(id.f());
				}
				while (((EmptyBytes)this).k(this.w()) > 0);
			}
		}

		public void CopyFile(string source, string destination) {
			ByteBuffer2 id = new ByteBuffer2();
			this.ResolveId(source, id, false);
			if (id.k() > 0) {
				PropertyEntry entry = new PropertyEntry();
				// The cache key for the copy is the source path + '/' + the name D writes into
				// entry, not the destination.
				string newId = this.b(destination, id.f());
				this.D(newId, entry);
				ByteBuffer2 entryPath = new ByteBuffer2();
				entryPath.M(source);
				entryPath.V('/');
				entryPath.x(entry.z());
				this.CacheEntry(entryPath.f(), entry.J());
			}
		}

		public void RemoveTree(string path) {
			ByteBuffer2 id = new ByteBuffer2();
			this.ResolveId(path, id, false);
			if (id.k() > 0) {
				this.k(id.f());
				this.UncacheEntry(path, true);
			}
		}

		public void MoveFile(string path, string newName) {
			ByteBuffer2 id = new ByteBuffer2();
			this.ResolveId(path, id, false);
			if (id.k() > 0) {
				PropertyEntry entry = new PropertyEntry();
				ByteBuffer2 parent = new ByteBuffer2();
				ByteBuffer2 name = new ByteBuffer2();
				// Once D fills entry, b sets newName on it, E() is made to hold only this entry,
				// and J receives its id. The old path is then evicted and parent + '/' + entry.z()
				// is cached.
				this.D(id.f(), entry);
				entry.b(newName);
				this.E().Clear();
				this.E().Add((object)entry);
				this.J(entry.J());
				this.UncacheEntry(path, false);
				TransferClient.SplitPath(path, parent, name, false);
				parent.V('/');
				parent.x(entry.z());
				this.CacheEntry(parent.f(), entry.J());
			}
		}

		public void CopyFolder(string path, string folderName) {
			ByteBuffer2 id = new ByteBuffer2();
			this.ResolveId(path, id, false);
			if (id.k() > 0) {
				ByteBuffer2 folderPath = new ByteBuffer2();
				// The new folder is cached as path + "/" + folderName with the id C returned.
				string folderId = this.C(folderName, id.f());
				folderPath.M(path);
				folderPath.x("/");
				folderPath.x(folderName);
				this.CacheEntry(folderPath.f(), folderId);
			}
		}

		public void FetchProperties(string path) {
			ByteBuffer2 id = new ByteBuffer2();
			this.ResolveId(path, id, false);
			if (id.k() > 0) {
				PropertyEntry entry = new PropertyEntry();
				this.D(id.f(), entry);
				this.E().Clear();
				this.E().Add((object)entry);
				this.J(id.f());
			}
		}

		public void UpdateProperties(string path, string destination) {
			ByteBuffer2 id = new ByteBuffer2();
			ByteBuffer2 targetId = new ByteBuffer2();
			this.ResolveId(path, id, false);
			if (id.k() > 0) {
				ByteBuffer2 parent = new ByteBuffer2();
				ByteBuffer2 name = new ByteBuffer2();
				TransferClient.SplitPath(destination, parent, name, false);
				// The destination parent is rewritten through o with the "/%s" pattern before its
				// id is resolved into targetId.
				parent.o("/%s", new object[]{parent.f()});
				this.ResolveId(parent.f(), targetId, false);
				this.Y(id.f(), targetId.f(), name.f());
			}
		}
	}
}
