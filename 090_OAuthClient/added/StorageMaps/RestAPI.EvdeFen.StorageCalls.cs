namespace OAuthClient
{
	// The calls of StorageBase under this storage's own names (see StorageBase.cs), one line each.
	internal partial class AzureFileProvider
	{
		protected override void DoDownload(StorageItem item) { DownloadFile(item); }
		protected override FilteredNodeList DoList(StorageItem item) { return ListFiles(item); }
		protected override void DoAbort() { Disconnect(); }
		protected override bool DoDelete(StorageItem item) { return CanDelete(item); }
		protected override void DoCopy(StorageItem source, StorageItem target) { CopyFile(source, target); }
		protected override void DoMove(StorageItem source, StorageItem target) { MoveFile(source, target); }
		protected override void DoUpload(StorageItem item, BinaryValue content) { UploadFile(item, content); }
		protected override void DoClose() { Release(); }
	}
	internal partial class BoxStorageProvider
	{
		protected override void DoDownload(StorageItem item) { DownloadFile(item); }
		protected override FilteredNodeList DoList(StorageItem item) { return ListFiles(item); }
		protected override void DoAbort() { Disconnect(); }
		protected override bool DoDelete(StorageItem item) { return CanDelete(item); }
		protected override void DoCopy(StorageItem source, StorageItem target) { CopyFile(source, target); }
		protected override void DoMove(StorageItem source, StorageItem target) { MoveFile(source, target); }
		protected override void DoUpload(StorageItem item, BinaryValue content) { UploadFile(item, content); }
		protected override void DoClose() { Release(); }
	}
	internal partial class TempFileCopyProvider
	{
		protected override void DoDownload(StorageItem item) { DownloadFile(item); }
		protected override FilteredNodeList DoList(StorageItem item) { return ListFiles(item); }
		protected override void DoAbort() { Disconnect(); }
		protected override bool DoDelete(StorageItem item) { return CanDelete(item); }
		protected override void DoCopy(StorageItem source, StorageItem target) { CopyFile(source, target); }
		protected override void DoMove(StorageItem source, StorageItem target) { MoveFile(source, target); }
		protected override void DoUpload(StorageItem item, BinaryValue content) { UploadFile(item, content); }
		protected override void DoClose() { Release(); }
	}
}
