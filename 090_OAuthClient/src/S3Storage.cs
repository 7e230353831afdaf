using System;
using System.IO;
using EvdeFen.Sql;

using MelmeTro;

namespace OAuthClient {
	/// <summary>
	/// Main class the object that handles SELECT requests using AWS S3 protocol.
	/// </summary>
	internal partial class S3Storage : StorageBase, IStorage {
		private readonly S3Connection connection;
		private readonly ConnectionContext context;
		private readonly HttpResponseHandler responseHandler;
		
		/// <summary>
		/// Creates a new instance with the given connection properties.
		/// </summary>
		/// <param name="context">connection properties passed by the user when initializing the provider</param>
		/// <param name="responseHandler">the handler receiving the responses</param>
		public S3Storage(ConnectionContext context, HttpResponseHandler responseHandler) : this(context, responseHandler, false) {
		}
		/// <summary>
		/// Creates a new instance with the given connection properties.
		/// </summary>
		/// <param name="context">connection properties passed by the user when initializing the provider</param>
		/// <param name="responseHandler">the handler receiving the responses</param>
		/// <param name="forUploadObject">true if the connection is used to upload objects</param>
		public S3Storage(ConnectionContext context, HttpResponseHandler responseHandler, bool forUploadObject) {
			this.context = context;
			this.responseHandler = responseHandler;
			connection = new S3Connection(context, forUploadObject);
		}
		/// <summary>
		/// Puts the responses of the requests being performed on the response handler.
		/// </summary>
		/// <param name="item">the object to download</param>
		public void Download(StorageItem item) {
			try {
				if (StringUtil2.V()) {
					throw new MelmeTro.MIRORELException("S3Storage", "The download operation is not supported for the GAE platform.");
				}
				if (!StringUtil2.Tk(context.GetAttribute("Range"))) {
					connection.rb(context.GetAttribute("Range"));
				}
				// Download is limited to 10,000,000 bytes and the data is passed only through
				// transfer events to the handler.
				connection.dd("TransferredDataLimit=10000000");
				connection.dd("AllowTransferEventOnly=true");
				connection.SetDelegate(responseHandler);
				String path = item.l();
				if (path != null) {
					connection.rU(path);
				}
			} finally {
				// Transfer-only mode is switched off even after a failure so later calls return
				// normal results.
				connection.dd("AllowTransferEventOnly=false");
			}
		}
		/// <summary>
		/// Returns a list of the storage nodes that are found in the given parent path. 
		/// </summary>
		/// <param name="parent">the path being requested to locate the storage nodes from</param>
		/// <returns>Storage nodes that are found in the requested path</returns>
		public FilteredNodeList ListChildren(StorageItem parent) {
			// A non-empty prefix gets a trailing "/" so listing "a" does not also match "ab".
			String prefix = parent.l();
			if (prefix.Length > 0 && !prefix.EndsWith("/")) {
				prefix += "/";
			}
			
			connection.k(prefix);
			FilteredNodeList nodes = UriParser.BuildFileFilter(context);
			
			// Fetches pages until no continuation marker remains.
			do {
				connection.hj();
			} while (!StringUtil2.Tk(connection.W()));
			
			int index = 0;
			for (; index < connection.j(); index++) {
				String name = connection.Z(index);
				// Folder keys end with "/"; the display name is the last segment, e.g. "x/y/"
				// gives "y".
				if (name.EndsWith("/")) {
					name = StringHelper.S(name, 0, name.Length - 1);
				}
				if (name.LastIndexOf('/') != -1) {
					name = StringHelper.S(name, name.LastIndexOf('/') + 1);
				}
				
				long modified = !StringUtil2.Tk(connection.F(index)) ? DateParser.F(connection.F(index)).Ey() : -1;
				nodes.Add(new StorageItem(context.GetConnectionType(), connection.Z(index), name, !connection.Z(index).EndsWith("/"), modified));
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
			connection.hu();
		}
		public bool Exists(StorageItem item) {
			try {
				String path = item.l();
				// Succeeds when the call does not throw; a null path is reported as missing.
				if (path != null) {
					connection.rx(path);
					return true;
				}
				return false;
			} catch (System.Exception e) {
				UriParser.LogError(context.GetLogger(), e);
				return false;
			}
		}
		/// <summary>
		/// Copies the given object to the requested path. Only for the same bucket.
		/// </summary>
		/// <param name="source">the current object name and route</param>
		/// <param name="target">the path to copy the object to</param>
		public void Copy(StorageItem source, StorageItem target) {
			connection.c(source.l(), context.GetAttribute("Bucket"), target.l());
		}
		/// <summary>
		/// Moves the given object to the requested path. Not supported for this data provider.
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
			// The default chunk size is 5; only -1 selects a single-request upload.
			int chunkSize = StringUtil2.kW(context.GetAttribute("ChunkSize"), StringUtil2.kW(context.GetConnectionProperty("ChunkSize"), 0x5));
			String path = item.l();
			
			if (chunkSize == -1) {
				S3Connection uploader = new S3Connection(context, true);
				uploader.ra(new BufferedStream((Stream) data));
				uploader.P(S3RequestConfigurator.GetContentType(path, context.GetAttribute("ExtensionMap")));
				uploader.ri(path);
			} else {
				new ConcurrentUploadManager(context).UploadMultipart(path, data);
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
			return new ConnectionType[]{ConnectionType.GCS, ConnectionType.OCS, ConnectionType.S3, ConnectionType.FTP};
		}
	}
}
