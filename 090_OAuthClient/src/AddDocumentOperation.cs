/*
 * Uploads a local file to a document library through SharePointClient. Exec resolves the library,
 * the local file, the target name and an optional comment, then calls RequestDispatcher.k and
 * reports success. OnDocumentFile is the one callback with a body. It reads the context field that
 * Exec stores first.
 */
using System;
using System.IO;
using MelmeTro;

namespace OAuthClient
{
	internal partial class AddDocumentOperation : MIRORELOperation, IBinarySink
	{
		/// <summary>
		/// Set at the start of Exec and read by OnDocumentFile, so the callback needs Exec to have
		/// run first.
		/// </summary>
		MIRORELContext context;
		public void Exec(MelmeTro.MIRORELContext mirorelContext)
		{
			context = mirorelContext;
			SharePointClient list = new SharePointClient(this);
			RequestDispatcher.j(mirorelContext, list);

			//Retrieve the query arguments
			RequestDispatcher.Y("library", mirorelContext);

			if (StringUtil2.V())
			{
				StringUtil2.Eh(mirorelContext, null);
				list.GetPropertyValue("UsePlatformHTTPClient=true");
			}

			string file;
			string name;
			string comment;
			try
			{
				list.ChangeLibrary(mirorelContext.GetInput("library"));
			}
			catch (Exception e)
			{
				RequestDispatcher.a(mirorelContext, list, e);
				// A library failure is passed to a with the client and then rethrown wrapped in
				// TimeParseException.
				throw new TimeParseException(e);
			}
			file = mirorelContext.GetInput("file");
			name = mirorelContext.GetInput("name");
			comment = RequestDispatcher.V("comment", mirorelContext, "");
			if (StringUtil2.Tk(file))
			{
				throw ResourceStrings.CreateException("SharePoint Exception", "The local filename is invalid.");
			}
			// Without a name input, the target name comes from the file service's GetFileName for
			// the local path. An IOException from it is wrapped in TimeParseException.
			if (StringUtil2.Tk(name))
			{
				MIRORELFileService fileService = (MIRORELFileService)mirorelContext.GetService("file.service");
				try
				{
					name = fileService.GetFileName(file);
				}
				catch (IOException e)
				{
					throw new TimeParseException(e);
				}
			}
			try
			{
				list.SetServerUrl2(file);
				list.CompareIgnoreCase(name, comment);
				// Outputs are set and the item pushed only after k returns. Any exception here
				// goes to a and o instead.
				RequestDispatcher.k(mirorelContext, list);
				mirorelContext.SetOutput("result", "true");
				mirorelContext.PushItem("Successfully added the document to document library " + mirorelContext.GetInput("library"), null);
			}
			catch (Exception e)
			{
				RequestDispatcher.a(mirorelContext, list, e);
				RequestDispatcher.o(mirorelContext, e);
			}
		}


		public string Info()
		{
			return "";
		}

		public void OnDocumentProperty(string result, string response, string method, string uri, string contentType, string contentEncoding, string acceptHeader, bool success)
		{

		}

		public void OnDocumentLong(string result, string response, string method, long elapsedMs, string receivedCookies, string error)
		{

		}

		public void OnDocumentIndexed(int level, string transferType, string message)
		{

		}

		public void OnDocumentFile(byte[] bytes, string chunkType, string chunkContentType, string chunkFilename, bool[] success)
		{
			try
			{
				// Any exception from the validator is swallowed, so success[0] keeps the value it
				// came in with.
				success[0] = CertificateValidator.ValidateContext(context, bytes, success[0]);
			}
			catch (Exception)
			{

			}
		}
	}
}
