/*
 * Provides path-based file operations over a base client: each public method splits its path into
 * a share part and a name part, checks them and forwards the name to inherited members.
 * SelectShare raises error 604 for an empty share and otherwise passes it to base.w.
 * DeleteDirectory skips that guard. IsProbing is true only while FileExists calls i(fileName).
 */
namespace DataAccess {
	internal sealed class FileShareFileSystem : FileClientBase {

		// instance
		public bool IsProbing;

		public FileShareFileSystem(object owner, object config) : base(owner, config) {
			this.IsProbing = false;
		}

		/// <summary>
		/// Existence means i(fileName) returned without an EdiException; any other exception type
		/// propagates.
		/// </summary>
		private bool FileExists(string fileName) {
			bool exists = false;
			this.IsProbing = true;
			try {
				this.i(fileName);
				exists = true;
			} catch (EdiException) {
			}
			this.IsProbing = false;
			return exists;
		}

		private void SelectShare(ByteBuffer2 share) {
			if (share.k() == 0) {
				throw new EdiException(604, "RemotePath must be specified.");
			}
			base.w(share.f());
		}

		public void DeleteFile(string path) {
			ByteBuffer2 share = new ByteBuffer2();
			ByteBuffer2 name = new ByteBuffer2();
			TransferClient.SplitPath(path, share, name, true);
			this.SelectShare(share);
			if (name.k() == 0) {
				throw new EdiException(604, "Invalid file name.");
			}
			base.M(name.f());
		}

		public void RemoveFile(string path) {
			ByteBuffer2 share = new ByteBuffer2();
			ByteBuffer2 name = new ByteBuffer2();
			TransferClient.SplitPath(path, share, name, true);
			this.SelectShare(share);
			if (name.k() == 0) {
				throw new EdiException(604, "Invalid file name.");
			}
			this.a(name.f());
		}

		public void DeleteDirectory(string path) {
			ByteBuffer2 share = new ByteBuffer2();
			ByteBuffer2 name = new ByteBuffer2();
			TransferClient.SplitPath(path, share, name, true);
			// An empty share part runs the parameterless w() at least once and repeats it while
			// k(h()) is positive.
			if (share.k() == 0) {
				do {
					this.w();
				}
				while (((EmptyBytes)this).k(this.h()) > 0);
			}
			else {
				// With a share part, base.w receives it directly, and Lf(name) then repeats while
				// k(T()) is positive, even when the name part is empty.
				base.w(share.f());
				do {
					this.Lf(name.f());
				}
				while (((EmptyBytes)this).k(this.T()) > 0);
			}
		}

		public void ClearDirectory(string path) {
			ByteBuffer2 share = new ByteBuffer2();
			ByteBuffer2 name = new ByteBuffer2();
			TransferClient.SplitPath(path, share, name, true);
			this.SelectShare(share);
			if (name.k() == 0) {
				this.J();
			}
			else {
				base.D(name.f());
			}
		}

		public void DeleteEntry(string path) {
			ByteBuffer2 share = new ByteBuffer2();
			ByteBuffer2 name = new ByteBuffer2();
			TransferClient.SplitPath(path, share, name, true);
			this.SelectShare(share);
			// An empty name part calls E() on the selected share; otherwise the name goes to
			// base.S.
			if (name.k() == 0) {
				this.E();
			}
			else {
				base.S(name.f());
			}
		}

		public void UploadFile(string path) {
			ByteBuffer2 share = new ByteBuffer2();
			ByteBuffer2 name = new ByteBuffer2();
			TransferClient.SplitPath(path, share, name, true);
			this.SelectShare(share);
			if (name.k() == 0) {
				throw new EdiException(604, "Cannot upload files to the root of an AzureFile account.");
			}
			// The probe runs whatever Overwrite is set to. With Overwrite on, an existing name is
			// passed to base.M, the same call DeleteFile makes, before LL uploads; with it off,
			// the upload fails with error 608.
			if (this.FileExists(name.f())) {
				if (this.Overwrite) {
					base.M(name.f());
				}
				else {
					throw new EdiException(608, "Item with the same name already exists.");
				}
			}
			this.LL(name.f());
		}

		public void CopyFile(string source, string destination) {
			ByteBuffer2 sourceShare = new ByteBuffer2();
			ByteBuffer2 sourceName = new ByteBuffer2();
			ByteBuffer2 destinationShare = new ByteBuffer2();
			ByteBuffer2 destinationName = new ByteBuffer2();
			TransferClient.SplitPath(source, sourceShare, sourceName, true);
			TransferClient.SplitPath(destination, destinationShare, destinationName, true);
			// The destination share is selected first and the source share second, leaving the
			// source selected when Y runs; the destination share is also passed to Y directly.
			this.SelectShare(destinationShare);
			this.SelectShare(sourceShare);
			if (sourceName.k() == 0) {
				throw new EdiException(604, "Invalid file name.");
			}
			if (destinationName.k() == 0) {
				throw new EdiException(604, "Invalid file name.");
			}
			this.Y(sourceName.f(), destinationName.f(), destinationShare.f());
		}
	}
}
