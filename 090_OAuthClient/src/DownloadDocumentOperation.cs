/*
 * Downloads one remote document and reports it as a single result item. Exec checks the inputs and
 * points a SharePointClient at the parsed remote location. It then gives the client either the
 * caller's FileDownloadStream or the localfile path; when neither is present, it returns the
 * content as base64 filedata. The client is built with this instance, and OnSslCertificate reads
 * the context that Exec stores in operationContext before any request, so that field must be set
 * first. Failures inside the request block go to RequestDispatcher.HandleError and then
 * RaiseError.
 */
using System;

namespace OAuthClient
{
	/// <summary>
	/// Downloads a document from the document library.
	/// </summary>
	internal partial class DownloadDocumentOperation : MelmeTro.MIRORELOperation  , IBinarySink {
		
		public void Exec(MelmeTro.MIRORELContext context) {
			// Assigned before the client is created so that OnSslCertificate has the context
			// during the download.
			operationContext = context;
			SharePointClient client = new SharePointClient(this);

			RequestDispatcher.ConfigureClient(context, client);

			// The platform check comes after the client is configured but before any input is
			// read, so on that platform the operation fails whatever the inputs are.
			if (StringUtil2.IsGae()) {
				throw ResourceStrings.CreateException("SharePoint Exception", "This operation is not supported in the GAE platform.");
			}

			// Only library is required here; the remote file is checked below through the parsed
			// location's kind.
			RequestDispatcher.RequireInput("library", context);

			string localfile = context.GetInput("localfile");
			Object stream = context.GetObject("FileDownloadStream");

			XmlAttributeInfo remoteFileLocation = RequestDispatcher.ParseFileLocation(context.GetInput("siteurl"), context.GetInput("library"), context.GetInput("remotefile"));
		
			// This is a plain null test on the same object as stream, while the branch at 45 also
			// needs stream to be a BinaryValue.
			bool streamExists = context.GetObject("FileDownloadStream") != null;

			// kind holds the remote file part of the parsed location, and DownloadDocument is
			// later called with it.
			if (StringUtil2.IsNullOrEmpty(remoteFileLocation.kind)) {
				throw ResourceStrings.CreateException("SharePoint Exception", "The remote file must be specified.");
			}
			
			// Disk I/O is recorded only when a local file path is given.
			if (!(StringUtil2.IsNullOrEmpty(localfile))) {
				((IConnection)context.GetObject("connection")).RecordOperation(OperationKinds.DiskIoKeyword, "DownloadDocument");
			}

			try {
				((SharePointOnlineClient)client).SetServerUrl(remoteFileLocation.name);
				client.ChangeLibrary(remoteFileLocation.library);
				client.SetServerUrl2(localfile);

				client.SetUserName("DownloadDocument");
				
				// A non-null FileDownloadStream that is not a BinaryValue takes the else branch,
				// yet streamExists stays true, so no filedata output is written for it.
				if (stream is BinaryValue) {
					client.SetResponseState((BinaryValue) stream);
				}
				else {
					client.SetServerUrl2(localfile);
				}
				
				// With no stream and no local file, response parsing is turned off and the content
				// is read back through GetResultText at 64.
				if (!(streamExists)) {
					if (StringUtil2.IsNullOrEmpty(localfile)) {
						client.SetParseResponse(false);
					}
				}

				client.DownloadDocument(remoteFileLocation.kind);
								
				RequestDispatcher.ReportResult(context, client);

				if (!(streamExists)) {
					if (StringUtil2.IsNullOrEmpty(localfile)) {
						context.SetOutput("filedata", StringUtil2.ToBase64(client.GetResultText()));
					}
				}

				// Success and the message are set only after DownloadDocument and ReportResult
				// return without throwing.
				context.SetOutput("Success", "true");

				context.PushItem("Successfully download the document from document library " + context.GetInput("library"), null);
			}

			catch (Exception ex) {
				RequestDispatcher.HandleError(context, client, ex);
				RequestDispatcher.RaiseError(context, ex);
			}
		}

        public string Info() {
			return "";
		}

		public void OnReplicationStart(string dbUrl, string tableName, string uidColumn, string modifiedColumn, string changedColumns, string deletedTables, string cursorFile, bool isFirstExec) {
		}

		public void OnRowChanged(string dbUrl, string tableName, string operation, string primaryKeyValue, long tableHashCode, string changedColumns) {
		}

		public void OnLog(int level, string category, string json) {
		}

		/// <summary>
		/// retry[0] carries the current retry flag in and the validator's answer out; if the
		/// validator throws, retry[0] keeps its incoming value.
		/// </summary>
		public void OnSslCertificate(byte[] raw_request, string method, string url, string userAgent, bool[] retry) {
			try {
				retry[0] = CertificateValidator.ValidateContext(operationContext, raw_request, retry[0]);
			} catch (Exception) {
			}
		}

        MelmeTro.MIRORELContext operationContext;
	}
}
