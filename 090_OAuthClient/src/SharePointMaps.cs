namespace OAuthClient
{
	/// <summary>The SharePoint document operations' names for the SOAP client's listing and version events (IBinarySink), one line each (each file got the word partial).</summary>
	internal partial class GetFileVersions
	{
		void IBinarySink.OnListItem(string fileName, string fileRef, string created, string modified, string author, string checkedOutBy, string version, bool isFolder) { this.OnFileVersion(fileName, fileRef, created, modified, author, checkedOutBy, version, isFolder); }

		void IBinarySink.OnVersion(string comments, string createdBy, string created, long size, string url, string version) { this.OnFileSize(comments, createdBy, created, size, url, version); }
	}

	internal partial class AddDocumentOperation
	{
		void IBinarySink.OnListItem(string fileName, string fileRef, string created, string modified, string author, string checkedOutBy, string version, bool isFolder) { this.OnDocumentProperty(fileName, fileRef, created, modified, author, checkedOutBy, version, isFolder); }

		void IBinarySink.OnVersion(string comments, string createdBy, string created, long size, string url, string version) { this.OnDocumentLong(comments, createdBy, created, size, url, version); }
	}
}
