namespace SqlFunctions
{
	// OperationBase's gt and UZ (src/SqlFunctions/ShortNames.QueryPlan.cs) under LicenseDownloader's own names
	// (one file for each implementer, so that no two of them share a file).
	internal sealed partial class LicenseDownloader
	{
		public string gt() { return this.GetSourceName(); }

		public void UZ(ConnectionProperties properties) { this.DownloadLicense(properties); }
	}
}
