/*
 * Wraps a base client with path-based operations: each public method passes its path to
 * TransferClient.SplitPath, which fills a container buffer and a name or prefix buffer, then
 * checks them and forwards them to inherited members. SelectContainer raises error 604 when
 * container.k() is 0 and otherwise hands the container to base.D. DeleteDirectory is the only
 * operation that accepts an empty container part. IsProbing is set true only while FileExists runs
 * its probe.
 */
namespace DataAccess {
	internal sealed class BlobFileSystem : BlobClientBase {

		// instance
		public bool IsProbing;

		public BlobFileSystem(object owner, object config) : base(owner, config) {
			this.IsProbing = false;
		}

		/// <summary>
		/// Existence means p(fileName) returned without an EdiException; any other exception type
		/// propagates to the caller.
		/// </summary>
		private bool FileExists(string fileName) {
			bool exists = false;
			this.IsProbing = true;
			try {
				this.p(fileName);
				exists = true;
			} catch (EdiException) {
			}
			this.IsProbing = false;
			return exists;
		}

		private void SelectContainer(ByteBuffer2 container) {
			if (container.k() == 0) {
				throw new EdiException(604, "RemotePath must be specified.");
			}
			base.D(container.f());
		}

		public void DeleteFile(string path) {
			ByteBuffer2 container = new ByteBuffer2();
			ByteBuffer2 name = new ByteBuffer2();
			TransferClient.SplitPath(path, container, name, true);
			this.SelectContainer(container);
			// The container is checked first, so a path with neither part reports the RemotePath
			// error rather than the file-name error.
			if (name.k() == 0) {
				throw new EdiException(604, "Invalid file name.");
			}
			this.R(name.f(), 0);
		}

		public void RemoveFolder(string path) {
			ByteBuffer2 container = new ByteBuffer2();
			ByteBuffer2 name = new ByteBuffer2();
			TransferClient.SplitPath(path, container, name, true);
			this.SelectContainer(container);
			if (name.k() == 0) {
				throw new EdiException(604, "Invalid file name.");
			}
			this.U(name.f());
		}

		/// <summary>
		/// With no container part, XM() runs at least once and repeats while k(U()) is positive; no
		/// container is selected in that branch.
		/// </summary>
		public void DeleteDirectory(string path, bool recursive) {
			ByteBuffer2 container = new ByteBuffer2();
			ByteBuffer2 prefix = new ByteBuffer2();
			TransferClient.SplitPath(path, container, prefix, true);
			if (container.k() == 0) {
				do {
					this.XM();
				}
				while (((EmptyBytes)this).k(this.U()) > 0);
			}
			else {
				base.D(container.f());
				// A non-recursive delete passes "/" to base.C before listing, and a prefix is sent
				// to base.i with a trailing slash, so "logs" becomes "logs/".
				if (!recursive) {
					base.C("/");
				}
				if (prefix.k() > 0) {
					if (!prefix.ux("/")) {
						prefix.x("/");
					}
					base.i(prefix.f());
					this.E(true);
				}
				// The finally block resets C, i and E even when Xf throws, because these values
				// stay on the instance and would otherwise reach the next call.
				try {
					do {
						this.Xf();
					}
					while (((EmptyBytes)this).k(this.k()) > 0);
				}
				finally {
					base.C("");
					base.i("");
					this.E(false);
				}
			}
		}

		public void ClearFolder(string path) {
			ByteBuffer2 container = new ByteBuffer2();
			ByteBuffer2 prefix = new ByteBuffer2();
			TransferClient.SplitPath(path, container, prefix, true);
			this.SelectContainer(container);
			// An empty prefix calls C() with no arguments; otherwise the slash-terminated prefix
			// goes to V with 0 and -1L.
			if (prefix.k() == 0) {
				this.C();
			}
			else {
				if (!prefix.ux("/")) {
					prefix.x("/");
				}
				this.V(prefix.f(), 0, -1L);
			}
		}

		public void PruneFolder(string path) {
			ByteBuffer2 container = new ByteBuffer2();
			ByteBuffer2 prefix = new ByteBuffer2();
			TransferClient.SplitPath(path, container, prefix, true);
			this.SelectContainer(container);
			if (prefix.k() == 0) {
				this.J();
			}
			else {
				if (!prefix.ux("/")) {
					prefix.x("/");
				}
				// Listing runs with IsProbing true and base.i set to the prefix, and finally
				// restores both before the deletion pass.
				this.IsProbing = true;
				try {
					base.i(prefix.f());
					do {
						this.Xf();
					}
					while (((EmptyBytes)this).k(this.k()) > 0);
				}
				finally {
					this.IsProbing = false;
					base.i("");
				}
				string itemName = null;
				// Each listed name for which prefix.k(itemName) is false goes to R, and the prefix
				// entry itself is passed to R last.
				for (int index = 0; index < this.l().Count; index++) {
					itemName = ((ResourceItem)this.l()[index]).TK();
					if (!prefix.k(itemName)) {
						this.R(itemName, 0);
					}
				}
				this.R(prefix.f(), 0);
			}
		}

		public void UploadFile(string path) {
			ByteBuffer2 container = new ByteBuffer2();
			ByteBuffer2 name = new ByteBuffer2();
			TransferClient.SplitPath(path, container, name, true);
			this.SelectContainer(container);
			if (name.k() == 0) {
				throw new EdiException(604, "Cannot upload files to the root of an AzureBlob account.");
			}
			// With Overwrite on, no probe is made; with it off, an existing name stops the upload
			// with error 608.
			if (!this.Overwrite && this.FileExists(name.f())) {
				throw new EdiException(608, "Item with the same name already exists.");
			}
			this.V(name.f(), 0, -1L);
		}

		public void CopyFile(string source, string destination) {
			ByteBuffer2 sourceContainer = new ByteBuffer2();
			ByteBuffer2 sourceName = new ByteBuffer2();
			ByteBuffer2 destinationContainer = new ByteBuffer2();
			ByteBuffer2 destinationName = new ByteBuffer2();
			TransferClient.SplitPath(source, sourceContainer, sourceName, true);
			TransferClient.SplitPath(destination, destinationContainer, destinationName, true);
			// The destination container is selected before the source, which leaves the source
			// selected when f runs; the destination container is also passed to f directly.
			this.SelectContainer(destinationContainer);
			this.SelectContainer(sourceContainer);
			if (sourceName.k() == 0) {
				throw new EdiException(604, "Invalid file name.");
			}
			if (destinationName.k() == 0) {
				throw new EdiException(604, "Invalid file name.");
			}
			this.f(sourceName.f(), destinationName.f(), destinationContainer.f());
		}
	}
}
