namespace DataAccess
{
	/// <summary>
	/// The node id of this machine that the provider's "NodeId" setting (ProviderSettings.GetPropertyValue) and the licence
	/// activation request (RegistrationActivator) read. As in 087's twin (Licence.cs: NodeInfo and
	/// LicenseBase.GetNodeId), no machine id is made: unset, "". The licence check is untouched.
	/// </summary>
	internal static class NodeIdProvider
	{
		// 087's NodeInfo.GetNodeId: the provider's node id, unset
		public static string a() { return ""; }
		// 087's LicenseBase.GetNodeId: the same value, for the activation request
		public static string GetNodeId() { return a(); }
	}
}
