namespace OAuthClient
{
	/// <summary>The SharePoint document operations' names for the SOAP client's listing and version events (IBinarySink), one line each (each file got the word partial); DownloadDocumentOperation's own handlers, both empty, by their shapes.</summary>
	internal partial class AddDocument
	{
		void IBinarySink.OnListItem(string fileName, string fileRef, string created, string modified, string author, string checkedOutBy, string version, bool isFolder) { this.HandleUploadRequest(fileName, fileRef, created, modified, author, checkedOutBy, version, isFolder); }

		void IBinarySink.OnVersion(string comments, string createdBy, string created, long size, string url, string version) { this.HandleDownloadRequest(comments, createdBy, created, size, url, version); }
	}

	internal partial class CheckOutDocument
	{
		void IBinarySink.OnListItem(string fileName, string fileRef, string created, string modified, string author, string checkedOutBy, string version, bool isFolder) { this.HandleUploadRequest(fileName, fileRef, created, modified, author, checkedOutBy, version, isFolder); }

		void IBinarySink.OnVersion(string comments, string createdBy, string created, long size, string url, string version) { this.HandleDownloadRequest(comments, createdBy, created, size, url, version); }
	}

	internal partial class DeleteDocument
	{
		void IBinarySink.OnListItem(string fileName, string fileRef, string created, string modified, string author, string checkedOutBy, string version, bool isFolder) { this.HandleUploadRequest(fileName, fileRef, created, modified, author, checkedOutBy, version, isFolder); }

		void IBinarySink.OnVersion(string comments, string createdBy, string created, long size, string url, string version) { this.HandleDownloadRequest(comments, createdBy, created, size, url, version); }
	}

	internal partial class DiscardCheckOut
	{
		void IBinarySink.OnListItem(string fileName, string fileRef, string created, string modified, string author, string checkedOutBy, string version, bool isFolder) { this.HandleUploadRequest(fileName, fileRef, created, modified, author, checkedOutBy, version, isFolder); }

		void IBinarySink.OnVersion(string comments, string createdBy, string created, long size, string url, string version) { this.HandleDownloadRequest(comments, createdBy, created, size, url, version); }
	}

	internal partial class DownloadDocumentOperation
	{
		void IBinarySink.OnListItem(string fileName, string fileRef, string created, string modified, string author, string checkedOutBy, string version, bool isFolder) { this.OnReplicationStart(fileName, fileRef, created, modified, author, checkedOutBy, version, isFolder); }

		void IBinarySink.OnVersion(string comments, string createdBy, string created, long size, string url, string version) { this.OnRowChanged(comments, createdBy, created, url, size, version); }
	}
}
