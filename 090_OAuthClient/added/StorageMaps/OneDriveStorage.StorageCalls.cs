namespace OAuthClient
{
	// The calls of StorageBase under this storage's own names (see StorageBase.cs), one line each.
	internal partial class OneDriveStorage
	{
		protected override void DoDownload(StorageItem item) { Download(item); }
		protected override FilteredNodeList DoList(StorageItem item) { return ListChildren(item); }
		protected override void DoAbort() { Close(); }
		protected override bool DoDelete(StorageItem item) { return Exists(item); }
		protected override void DoCopy(StorageItem source, StorageItem target) { Copy(source, target); }
		protected override void DoMove(StorageItem source, StorageItem target) { Move(source, target); }
		protected override void DoUpload(StorageItem item, BinaryValue content) { Upload(item, content); }
		protected override void DoClose() { Cancel(); }
	}
}
