namespace OAuthClient
{
	// The calls of StorageBase under this storage's own names (see StorageBase.cs), one line each.
	internal partial class GoogleDriveProvider
	{
		protected override void DoDownload(StorageItem item) { OpenRead(item); }
		protected override FilteredNodeList DoList(StorageItem item) { return ListItems(item); }
		protected override void DoAbort() { Close(); }
		protected override bool DoDelete(StorageItem item) { return Delete(item); }
		protected override void DoCopy(StorageItem source, StorageItem target) { Copy(source, target); }
		protected override void DoMove(StorageItem source, StorageItem target) { Move(source, target); }
		protected override void DoUpload(StorageItem item, BinaryValue content) { Upload(item, content); }
		protected override void DoClose() { Finish(); }
	}
	internal partial class HttpProvider
	{
		protected override void DoDownload(StorageItem item) { OpenRead(item); }
		protected override FilteredNodeList DoList(StorageItem item) { return ListItems(item); }
		protected override void DoAbort() { Close(); }
		protected override bool DoDelete(StorageItem item) { return Delete(item); }
		protected override void DoCopy(StorageItem source, StorageItem target) { Copy(source, target); }
		protected override void DoMove(StorageItem source, StorageItem target) { Move(source, target); }
		protected override void DoUpload(StorageItem item, BinaryValue content) { Upload(item, content); }
		protected override void DoClose() { Finish(); }
	}
	internal partial class S3Provider
	{
		protected override void DoDownload(StorageItem item) { OpenRead(item); }
		protected override FilteredNodeList DoList(StorageItem item) { return ListItems(item); }
		protected override void DoAbort() { Close(); }
		protected override bool DoDelete(StorageItem item) { return Delete(item); }
		protected override void DoCopy(StorageItem source, StorageItem target) { Copy(source, target); }
		protected override void DoMove(StorageItem source, StorageItem target) { Move(source, target); }
		protected override void DoUpload(StorageItem item, BinaryValue content) { Upload(item, content); }
		protected override void DoClose() { Finish(); }
	}
	internal partial class RecursiveListingProvider
	{
		protected override void DoDownload(StorageItem item) { OpenRead(item); }
		protected override FilteredNodeList DoList(StorageItem item) { return ListItems(item); }
		protected override void DoAbort() { Close(); }
		protected override bool DoDelete(StorageItem item) { return Delete(item); }
		protected override void DoCopy(StorageItem source, StorageItem target) { Copy(source, target); }
		protected override void DoMove(StorageItem source, StorageItem target) { Move(source, target); }
		protected override void DoUpload(StorageItem item, BinaryValue content) { Upload(item, content); }
		protected override void DoClose() { Finish(); }
	}
	internal partial class LocalFileProvider
	{
		protected override void DoDownload(StorageItem item) { OpenRead(item); }
		protected override FilteredNodeList DoList(StorageItem item) { return ListItems(item); }
		protected override void DoAbort() { Close(); }
		protected override bool DoDelete(StorageItem item) { return Delete(item); }
		protected override void DoCopy(StorageItem source, StorageItem target) { Copy(source, target); }
		protected override void DoMove(StorageItem source, StorageItem target) { Move(source, target); }
		protected override void DoUpload(StorageItem item, BinaryValue content) { Upload(item, content); }
		protected override void DoClose() { Finish(); }
	}
	internal partial class ProviderDecorator
	{
		protected override void DoDownload(StorageItem item) { OpenRead(item); }
		protected override FilteredNodeList DoList(StorageItem item) { return ListItems(item); }
		protected override void DoAbort() { Close(); }
		protected override bool DoDelete(StorageItem item) { return Delete(item); }
		protected override void DoCopy(StorageItem source, StorageItem target) { Copy(source, target); }
		protected override void DoMove(StorageItem source, StorageItem target) { Move(source, target); }
		protected override void DoUpload(StorageItem item, BinaryValue content) { Upload(item, content); }
		protected override void DoClose() { Finish(); }
	}
}
