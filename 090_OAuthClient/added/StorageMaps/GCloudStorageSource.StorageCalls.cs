namespace OAuthClient
{
	// The calls of StorageBase under this storage's own names (see StorageBase.cs), one line each.
	internal partial class GCloudStorageSource
	{
		protected override void DoDownload(StorageItem item) { DownloadObject(item); }
		protected override FilteredNodeList DoList(StorageItem item) { return ListObjects(item); }
		protected override void DoAbort() { CloseStreams(); }
		protected override bool DoDelete(StorageItem item) { return ObjectExists(item); }
		protected override void DoCopy(StorageItem source, StorageItem target) { CopyFolder(source, target); }
		protected override void DoMove(StorageItem source, StorageItem target) { MoveObject(source, target); }
		protected override void DoUpload(StorageItem item, BinaryValue content) { UploadObject(item, content); }
		protected override void DoClose() { FlushStreams(); }
	}
}
