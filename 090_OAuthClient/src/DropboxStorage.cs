/*
 * Carries out storage operations against the Dropbox HTTP API: listing goes to
 * DropboxFolderLister, uploads go either in one request or through DropboxConcurrentUploader, and
 * the other operations each build one request from DropboxRequests.CreateRequest. The latest
 * request processor is kept in a field so Abort and Close can reach it.
 */
using MelmeTro;
using System;

namespace OAuthClient
{
	internal sealed partial class DropboxStorage : StorageBase, IStorage
	{
		private readonly ConnectionContext context;

		private readonly HttpResponseHandler responseHandler;

		/// <summary>
		/// Set by Download, Delete, Copy, Move and the single-request upload, each replacing the
		/// previous processor; ListChildren and chunked uploads leave it unchanged.
		/// </summary>
		private HttpRequestProcessor request;

		internal DropboxStorage(ConnectionContext context, HttpResponseHandler responseHandler)
		{
			this.context = context;
			this.responseHandler = responseHandler;
		}

		public void Download(StorageItem item)
		{
			HttpRequestSettings settings = DropboxRequests.CreateRequest(this.context, true);
			// Dropbox download takes its path in the Dropbox-API-Arg header rather than in the
			// body.
			settings.SetHeader("Dropbox-API-Arg", "{\"path\": \"" + this.NormalizePath(item.l()) + "\"}");
			this.request = new HttpRequestProcessor(settings);
			this.request.B(this.responseHandler);
			this.request.k();
		}

		public FilteredNodeList ListChildren(StorageItem item)
		{
			return new DropboxFolderLister().ListFolder(this.context, item.l());
		}

		public void Abort()
		{
			if (this.responseHandler != null)
			{
				this.responseHandler.j();
			}
			if (this.request != null)
			{
				this.request.j();
			}
		}

		public bool Delete(StorageItem item)
		{
			bool result;
			try
			{
				HttpRequestSettings settings = DropboxRequests.CreateRequest(this.context, false);
				settings.SetUrl("https://api.dropboxapi.com/2/files/delete_v2");
				this.request = new HttpRequestProcessor(settings);
				this.request.P("{\"path\": \"" + this.NormalizePath(item.l()) + "\"}");
				string response = new ReceiverAdapter().Y(this.request);
				if (!StringUtil2.Tk(response))
				{
					FormattedFileParser parser = new FormattedFileParser();
					parser.u(true);
					parser.E(response);
					parser.x();
					// Deletion counts as done only when the status is a success and the reply
					// passes the OT check on /json/metadata/id; an empty reply falls through to
					// false, and any exception is logged and also gives false.
					result = (UriParser.IsSuccessStatus(this.request.ka()) && parser.OT("/json/metadata/id"));
					return result;
				}
			}
			catch (Exception ex)
			{
				UriParser.LogError(this.context.GetLogger(), ex);
				result = false;
				return result;
			}
			result = false;
			return result;
		}

		public void Copy(StorageItem source, StorageItem target)
		{
			HttpRequestSettings settings = DropboxRequests.CreateRequest(this.context, false);
			settings.SetUrl("https://api.dropboxapi.com/2/files/copy_v2");
			this.request = new HttpRequestProcessor(settings);
			// to_path is target.l(), a slash and source.V(), so the source keeps its V() inside
			// the target folder; NormalizePath then cleans the joined path.
			this.request.P("{\"from_path\": \"" + this.NormalizePath(source.l()) + "\",\"to_path\": \"" + this.NormalizePath(target.l() + "/" + source.V()) + "\"}");
			this.request.a();
		}

		public void Move(StorageItem source, StorageItem target)
		{
			HttpRequestSettings settings = DropboxRequests.CreateRequest(this.context, false);
			settings.SetUrl("https://api.dropboxapi.com/2/files/move_v2");
			this.request = new HttpRequestProcessor(settings);
			this.request.P("{\"from_path\": \"" + this.NormalizePath(source.l()) + "\",\"to_path\": \"" + this.NormalizePath(target.l() + "/" + source.V()) + "\"}");
			this.request.a();
		}

		public void Upload(StorageItem item, BinaryValue content)
		{
			// Only -1 selects the single request; the 5 here matters only for that test, since
			// UploadChunked reads ChunkSize again with its own 4.
			if (StringUtil2.kW(this.context.GetAttribute("ChunkSize"), StringUtil2.kW(this.context.GetConnectionProperty("ChunkSize"), 5)) == -1)
			{
				HttpRequestSettings settings = DropboxRequests.CreateRequest(this.context, false);
				settings.SetUrl("https://content.dropboxapi.com/2/files/upload");
				settings.SetContentType("application/octet-stream");
				JsonPathWriter writer = new JsonPathWriter();
				writer.SetKeepEmpty(false);
				writer.AddPathWithType("/json/path", this.NormalizePath(item.l()), JsonNodeKind<EmptyMarker>.F);
				writer.AddPathWithType("/json/mode", "overwrite", JsonNodeKind<EmptyMarker>.F);
				settings.SetHeader("Dropbox-API-Arg", writer.ToString());
				this.request = new HttpRequestProcessor(settings);
				this.request.q(StringUtil2.k(content));
				this.request.a();
				return;
			}
			new DropboxConcurrentUploader(this.context).UploadChunked(this.NormalizePath(item.l()), content);
		}

		public void Close()
		{
			if (this.responseHandler != null)
			{
				this.responseHandler.GetCapturedHeaders();
			}
			if (this.request != null)
			{
				this.request.Y();
			}
		}

		/// <summary>
		/// Only the Dropbox connection type is served here.
		/// </summary>
		public static ConnectionType[] GetSupportedTypes()
		{
			return new ConnectionType[]
			{
				ConnectionType.Dropbox
			};
		}

		private string NormalizePath(string path)
		{
			if (!StringUtil2.Tk(path))
			{
				// The pattern \/+ matches any run of slashes and is given to EL with a single
				// slash; then a leading slash is added if missing, so a/b becomes /a/b.
				path = StringUtil2.EL(path, "\\/+", "/");
				if (!path.StartsWith("/"))
				{
					path = "/" + path;
				}
				if (path.EndsWith("/"))
				{
					path = StringHelper.S(path, 0, path.Length - 1);
				}
			}
			return path;
		}
	}
}
