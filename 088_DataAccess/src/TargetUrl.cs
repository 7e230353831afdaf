namespace DataAccess
{
	// TransferClient's local file (087's TransferCore.LocalFile, a RequestUrl: clear w, set H, length X, text i): the path
	// a download is written to or an upload read from, "" for none
	internal sealed class TargetUrl
	{
		private string path = "";

		// clears it (087's w)
		public void q() { path = ""; }

		// sets it, null as "" (087's H)
		public void q(string value) { path = value ?? ""; }

		// its length, 0 when none is set (087's X)
		public int o() { return path.Length; }

		// the path (087's i)
		public string J() { return path; }

		// takes the path of another (SetTarget)
		public void h(TargetUrl other) { path = other != null ? other.path : ""; }
	}
}
