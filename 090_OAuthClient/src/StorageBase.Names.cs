namespace OAuthClient
{
	/// <summary>
	/// StorageBase's eight calls under the names the storage chain's callers give them (the name each wrapper gives its
	/// own member at that place: RecursiveStorageProvider, TempFileCopyProvider, the providers of REST_mpJ4.cs,
	/// SharePointSoapStorage; the CSV reader's Process and Stop).
	/// </summary>
	internal abstract partial class StorageBase
	{
		public void OpenRead(StorageItem item) { DoDownload(item); }
		public void DownloadFile(StorageItem item) { DoDownload(item); }
		public void Process(StorageItem item) { DoDownload(item); }
		public FilteredNodeList GetItemInfo(StorageItem item) { return DoList(item); }
		public FilteredNodeList ListFiles(StorageItem item) { return DoList(item); }
		public FilteredNodeList nwz(StorageItem item) { return DoList(item); }
		public void ReleaseListener() { DoAbort(); }
		public void Disconnect() { DoAbort(); }
		public void nwU() { DoAbort(); }
		public void Stop() { DoAbort(); }
		public bool Relocate(StorageItem item) { return DoDelete(item); }
		public bool CanDelete(StorageItem item) { return DoDelete(item); }
		public void MoveItem(StorageItem source, StorageItem target) { DoMove(source, target); }
		public void MoveFile(StorageItem source, StorageItem target) { DoMove(source, target); }
		public void UploadStream(StorageItem item, BinaryValue content) { DoUpload(item, content); }
		public void UploadFile(StorageItem item, BinaryValue content) { DoUpload(item, content); }
		public void Finish() { DoClose(); }
		public void Release() { DoClose(); }
		public void On() { DoClose(); }
		// FileOperation's names (its DeleteFile, CopyFile and MoveFile operations).
		public bool nJQ(StorageItem item) { return DoDelete(item); }
		public void hp(StorageItem source, StorageItem target) { DoCopy(source, target); }
		public void hI(StorageItem source, StorageItem target) { DoMove(source, target); }

		// The names ReflectiveStorage finds on the storage it wraps (by reflection, its own names: Exists at the fourth
		// place, Cancel at the last): the wrapped storages of ConnectionFactory's chain name those calls otherwise.
		public bool Exists(StorageItem item) { return DoDelete(item); }
		public void Cancel() { DoClose(); }
	}
}
