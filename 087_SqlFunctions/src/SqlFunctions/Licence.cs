namespace SqlFunctions
{
	// Members as the callers named on each member call them. The licence check stays in force: the licence pieces here hold
	// no key and no verification material and make no machine id (090's LicenseKeyCodec.GetMachineId hashes the machine name
	// through its licence hash; that is not ported). LicenseValidator still refuses every runtime and OEM key; nothing here
	// lets anything pass the check.

	/// <summary>GetNodeId: the node id of this machine that the _about item shows (AboutItem "nodeid"): the provider's
	/// "NodeId" setting, as LocalInfoConnect and ConnectConnection's info read it (ConnectionDefaults.Q, unset here: "").</summary>
	internal static class NodeInfo
	{
		public static string GetNodeId() { return ConnectionDefaults.Q("NodeId"); }
	}

	/// <summary>GetNodeId: the node id that the licence download sends (LicenseDownloader.DownloadLicense), the same value.</summary>
	internal static class LicenseBase
	{
		public static string GetNodeId() { return NodeInfo.GetNodeId(); }
	}

	/// <summary>SetRequestMode(1): set by the licence download before its GET (and by 090's CloudFileClient when it resets);
	/// no caller tells what the mode does, so it is only kept among the request's config settings (Xz("RequestMode")).</summary>
	internal static class NativeRequestMode
	{
		public static void SetRequestMode(this NativeRequest request, int mode) { request.Xz("RequestMode=" + mode); }
	}
}
