using System;
using EvdeFen.Sql;
using MelmeTro;

namespace OAuthClient {
	/// <summary>
	/// Main class the object that handles SELECT requests using SFTP protocol.
	/// </summary>
	internal sealed partial class SftpStorage : StorageBase, IStorage {
		/// <summary>
		/// Storage over a single SFTP connection per instance.
		/// </summary>
		private readonly SftpConnection connection;
		private readonly ConnectionContext context;
		private readonly HttpResponseHandler responseHandler;
		/// <summary>
		/// Creates a new instance with the given connection properties.
		/// </summary>
		/// <param name="context">connection properties passed by the user when initializing the provider</param>
		/// <param name="responseHandler">the handler receiving the responses</param>
		internal SftpStorage(ConnectionContext context, HttpResponseHandler responseHandler) {
			this.context = context;
			this.responseHandler = responseHandler;
			connection = new SftpConnection(context);
		}
		/// <summary>
		/// Transfers the given SFTP object through the response handler.
		/// </summary>
		/// <param name="item">SFTP object to locate</param>
		public void Download(StorageItem item) {
			ConnectionSettings2.UploadFile(connection, responseHandler, item);
		}
		/// <summary>
		/// Returns a list of the storage nodes that are found in the given parent path. 
		/// </summary>
		/// <param name="parent">the path being requested to locate the storage nodes from</param>
		/// <returns>Storage nodes that are found in the requested path</returns>
		public FilteredNodeList ListChildren(StorageItem parent) {
			FilteredNodeList nodes = UriParser.BuildFileFilter(context);
			
			try {
				// A missing path gives an empty filtered list; other errors are wrapped.
				nodes = ConnectionSettings2.ListDirectory(connection, context, responseHandler, parent.l());
			} catch (System.Exception ex) {
				if (!StringUtil2.wZ(ex).Contains("path does not exist")) {
					throw new TimeParseException(ex);
				}
			}
			return nodes;
		}
		/// <summary>
		/// Closes the communication with the server.
		/// </summary>
		public void Close() {
			if (responseHandler != null) {
				responseHandler.j();
			}
			connection.ds();
		}
		/// <summary>
		/// Tells whether the given path is reachable on the SFTP host.
		/// </summary>
		/// <param name="item">path to being request</param>
		/// <returns>true on success, false on connection problem</returns>
		public bool Exists(StorageItem item) {
			// Any failure, including a connection error, reports false.
			try {
				connection.j(ToRemotePath(item));
				return true;
			} catch (System.Exception ex) {
				UriParser.LogError(context.GetLogger(), ex);
				return false;
			}
		}
		/// <summary>
		/// Copies the given object to the requested path. This data request doesn't support this method.
		/// </summary>
		/// <param name="source">the current object name and route</param>
		/// <param name="target">the path to copy the object to</param>
		public void Copy(StorageItem source, StorageItem target) {
			throw new TimeParseException("The 'COPY' operation is not supported for this storage.");
		}
		/// <summary>
		/// Moves the given object to the requested path. This data request doesn't support this method.
		/// </summary>
		/// <param name="source">the current object name and route</param>
		/// <param name="target">the path to move the object to</param>
		public void Move(StorageItem source, StorageItem target) {
			throw new TimeParseException("The 'MOVE' operation is not supported for this storage.");
		}
		/// <summary>
		/// Uploads a file to the defined storage type.
		/// </summary>
		/// <param name="item">the current object name and route</param>
		/// <param name="data">the stream containing the data that is being uploaded</param>
		public void Upload(StorageItem item, BinaryValue data) {
			try {
				connection.On(ToRemotePath(item));
				connection.SetUploadSink(data);
				connection.df();
			} catch (System.Exception ex) {
				UriParser.LogError(context.GetLogger(), ex);
				throw new TimeParseException(StringUtil2.wZ(ex));
			}
		}
		/// <summary>
		/// Disposes the current instance.
		/// </summary>
		public void Cancel() {
			if (responseHandler != null) {
				responseHandler.GetCapturedHeaders();
			}
			connection.Dispose();
		}
		/// <summary>
		/// Defines the storages that support this data request.
		/// </summary>
		/// <returns>the list of supported storages</returns>
		public static ConnectionType[] SupportedTypes() {
			return new ConnectionType[]{ConnectionType.SFTP};
		}
		
		/// <summary>
		/// Relative paths are made absolute, e.g. "a/b" becomes "/a/b"; an empty path stays as it
		/// is.
		/// </summary>
		private String ToRemotePath(StorageItem item) {
			String path = item.l();
			if (!StringUtil2.Tk(path) && !path.StartsWith("/")) {
				path = "/" + path;
			}
			return path;
		}
	}
}
