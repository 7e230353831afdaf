namespace OAuthClient
{
	/// <summary>
	/// A file storage of the provider (local files, FTP/SFTP, S3, Azure, Google, Dropbox, Box, OneDrive, SharePoint, HTTP,
	/// and the wrappers that log, retry, recurse or filter): it reads an item into the response handler, lists a folder,
	/// aborts the transfer, deletes (or checks) an item, copies, moves, uploads and closes. Each storage names these eight
	/// calls in its own words (see the files of added/StorageMaps/); callers reach them under any of those names.
	/// </summary>
	internal abstract partial class StorageBase : IStorage
	{
		protected abstract void DoDownload(StorageItem item);
		protected abstract FilteredNodeList DoList(StorageItem item);
		protected abstract void DoAbort();
		protected abstract bool DoDelete(StorageItem item);
		protected abstract void DoCopy(StorageItem source, StorageItem target);
		protected abstract void DoMove(StorageItem source, StorageItem target);
		protected abstract void DoUpload(StorageItem item, BinaryValue content);
		protected abstract void DoClose();

		public void Download(StorageItem item) { DoDownload(item); }
		public void Read(StorageItem item) { DoDownload(item); }
		public FilteredNodeList ListChildren(StorageItem item) { return DoList(item); }
		public FilteredNodeList ListItems(StorageItem item) { return DoList(item); }
		public FilteredNodeList ListResources(StorageItem item) { return DoList(item); }
		public void Abort() { DoAbort(); }
		public void Interrupt() { DoAbort(); }
		public bool Delete(StorageItem item) { return DoDelete(item); }
		public void Copy(StorageItem source, StorageItem target) { DoCopy(source, target); }
		public void Move(StorageItem source, StorageItem target) { DoMove(source, target); }
		public void Upload(StorageItem item, BinaryValue content) { DoUpload(item, content); }
		public void Write(StorageItem item, BinaryValue content) { DoUpload(item, content); }
		public void Close() { DoClose(); }
	}
}
