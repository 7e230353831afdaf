namespace OAuthClient
{
	/// <summary>The SharePoint document operations' names for the SOAP client's listing and version events (IBinarySink), one line each (each file got the word partial); these go in with their files, which wait on RequestDispatcher's file location (o with three texts, ParseFileLocation), held by no part.</summary>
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
}
