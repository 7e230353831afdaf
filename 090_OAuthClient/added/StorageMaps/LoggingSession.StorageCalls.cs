namespace OAuthClient
{
	// The calls of StorageBase under this storage's own names (see StorageBase.cs), one line each.
	internal partial class LoggingSession
	{
		protected override void DoDownload(StorageItem item) { Read(item); }
		protected override FilteredNodeList DoList(StorageItem item) { return ListResources(item); }
		protected override void DoAbort() { Interrupt(); }
		protected override bool DoDelete(StorageItem item) { return Delete(item); }
		protected override void DoCopy(StorageItem source, StorageItem target) { Copy(source, target); }
		protected override void DoMove(StorageItem source, StorageItem target) { Move(source, target); }
		protected override void DoUpload(StorageItem item, BinaryValue content) { Upload(item, content); }
		protected override void DoClose() { Close(); }
	}
}
