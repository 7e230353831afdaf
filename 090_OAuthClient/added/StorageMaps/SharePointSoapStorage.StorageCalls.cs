namespace OAuthClient
{
	// The calls of StorageBase under this storage's own names (see StorageBase.cs), one line each.
	internal partial class SharePointSoapStorage
	{
		protected override void DoDownload(StorageItem item) { nwO(item); }
		protected override FilteredNodeList DoList(StorageItem item) { return nwz(item); }
		protected override void DoAbort() { nwU(); }
		protected override bool DoDelete(StorageItem item) { return nJQ(item); }
		protected override void DoCopy(StorageItem source, StorageItem target) { hp(source, target); }
		protected override void DoMove(StorageItem source, StorageItem target) { hI(source, target); }
		protected override void DoUpload(StorageItem item, BinaryValue content) { he(item, content); }
		protected override void DoClose() { On(); }
	}
}
