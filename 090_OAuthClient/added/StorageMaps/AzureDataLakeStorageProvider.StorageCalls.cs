namespace OAuthClient
{
	// The calls of StorageBase under this storage's own names (see StorageBase.cs), one line each.
	internal partial class AzureDataLakeStorageProvider
	{
		protected override void DoDownload(StorageItem item) { DownloadFile(item); }
		protected override FilteredNodeList DoList(StorageItem item) { return GetItemInfo(item); }
		protected override void DoAbort() { ReleaseListener(); }
		protected override bool DoDelete(StorageItem item) { return Relocate(item); }
		protected override void DoCopy(StorageItem source, StorageItem target) { Copy(source, target); }
		protected override void DoMove(StorageItem source, StorageItem target) { MoveItem(source, target); }
		protected override void DoUpload(StorageItem item, BinaryValue content) { UploadStream(item, content); }
		protected override void DoClose() { Close(); }
	}
}
