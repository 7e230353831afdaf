/*
 * Keeps the settings of one remote-storage session and carries each file action to one of fourteen
 * provider clients chosen by the integer serviceProvider. Settings come in through the setters and
 * ApplyOption, and ApplyOption also forwards option names it does not handle to the current
 * provider's client. The settings sit in fields until RunAction has checked that no action is
 * running and recorded the new one. PrepareClient then creates the client on first use and pushes
 * every setting to it. The action's Internal method joins remoteFile with remotePath through
 * CombineRemotePath and calls the provider's operation. OnItemListed collects listing results in
 * listedItems, and the Relay methods forward events to the owner when it implements IRecordSink3.
 */
using System;

namespace OAuthClient
{
	internal sealed partial class TransferSession : SessionBase, IRecordSink3, IEventSink
	{
		/// <summary>
		/// These are the values currentAction takes. ActionNone marks the session as idle, which
		/// EnsureIdle requires before a new action can start or the remote path can change.
		/// </summary>
		private const int ActionNone = 0;
		private const int ActionMakeDirectory = 1;
		private const int ActionRemoveDirectory = 2;
		private const int ActionUpload = 3;
		private const int ActionDownload = 4;
		private const int ActionRenameFile = 5;
		private const int ActionDeleteFile = 6;
		private const int ActionListDirectory = 7;
		private const int ActionCopyFile = 8;

		/// <summary>
		/// When true, a download may go ahead with neither a local file nor a download stream.
		/// ProcessChunk also calls gn() on the active client before it relays each chunk.
		/// </summary>
		private bool allowTransferEventOnly;
		private int transferMode;
		/// <summary>
		/// OnItemListed passes this as the ignoreCase argument when it matches listed names against
		/// remoteFile. Reset makes it true.
		/// </summary>
		private bool ignoreFileMaskCasing;
		/// <summary>
		/// Read only by the provider 1 upload branch. There an overwrite of an existing item calls
		/// a(path) in place of W(path) followed by a fresh upload.
		/// </summary>
		private bool newVersionOnOverwrite;
		private bool overwrite;
		/// <summary>
		/// Decides whether a listing passes "/" to yH for providers 0, 8 and 7. Providers 6, 12, 9,
		/// 13 and 14 receive it directly as an argument of their listing call.
		/// </summary>
		protected internal bool recursiveDirList;
		/// <summary>
		/// Selects which client every dispatching switch uses. The numbers with a case are 0 to 4
		/// and 6 to 14, and Reset sets 0. Any other number makes PrepareClient throw 601 and sends
		/// ApplyOption to the base class.
		/// </summary>
		private int serviceProvider;
		/// <summary>
		/// PrepareClient passes this to each client through D. Uploads call D(0L) afterwards. The
		/// download checks require a local file to be absent or present depending on whether this
		/// is zero or positive.
		/// </summary>
		private long startByte;
		/// <summary>
		/// The client fields start null and are filled on first use by ApplyOption or
		/// PrepareClient. A client is then reused across actions until Reset clears it; Close does
		/// not clear it.
		/// </summary>
		private hsh azureBlobClient;
		private hss azureFileClient;
		private hsD backblazeB2Client;
		private hsQ provider1Client;
		private hsX provider2Client;
		private hsb googleDriveClient;
		private hsL provider10Client;
		private hsm provider4Client;
		/// <summary>
		/// RunAction sets this for the length of one action. OnItemListed records items only while
		/// it equals ActionListDirectory.
		/// </summary>
		private int currentAction;
		private FirewallSettings firewall;
		private DataStream downloadStream;
		private DataStream uploadStream;
		private ProxyCredentials proxy;
		private IProgressHandler progressHandler;
		private IProgressHandler secondaryHandler;
		/// <summary>
		/// Every PrepareClient branch overwrites this with the value the selected client returns
		/// from Cx(), after the two progress handlers have been handed to that client.
		/// </summary>
		private IProgressHandler activeHandler;
		private int concurrencyLimit;
		/// <summary>
		/// Every Relay method forwards to this field. It stays null when the constructor's owner
		/// does not implement IRecordSink3, and then events are dropped without error.
		/// </summary>
		private IRecordSink3 eventSink;
		/// <summary>
		/// Supplies the provider-specific values that PrepareClient hands to the clients. Which
		/// getter feeds which client call differs from provider to provider.
		/// </summary>
		private RequestContext2 requestContext = new RequestContext2();
		/// <summary>
		/// OnItemListed fills this during a listing. It is cleared at the start of each listing and
		/// by Reset, and the NormalizedFileName option reads its entries by index.
		/// </summary>
		private DirEntryList listedItems = new DirEntryList();
		private ByteBuffer baseDirectory = new ByteBuffer();
		private ByteBuffer dateFormat = new ByteBuffer();
		private ByteBuffer encryptionPassword = new ByteBuffer();
		private ByteBuffer encryptionIv = new ByteBuffer();
		private ByteBuffer encryptionKey = new ByteBuffer();
		private FileMaskList localFiles = new FileMaskList();
		private ByteBuffer localHost = new ByteBuffer();
		/// <summary>
		/// Plays several roles. It is the source name for download, upload, rename and copy, and
		/// the file mask for listings. MakeDirectoryInternal also overwrites it with the new
		/// directory's combined path.
		/// </summary>
		private ByteBuffer remoteFile = new ByteBuffer();
		/// <summary>
		/// SetRemotePath rebuilds this from remotePathSegments. CombineRemotePath uses it as the
		/// directory that relative names are joined to, and a listing uses it as the listed
		/// location.
		/// </summary>
		private ByteBuffer remotePath = new ByteBuffer();
		/// <summary>
		/// Kept in step with remotePath. A relative SetRemotePath call is resolved against these
		/// stored segments, not against the remotePath text.
		/// </summary>
		private PathSegments remotePathSegments = new PathSegments();

		/// <summary>
		/// FormatDate hands these patterns to DateFormatter.S together with a listed item's raw
		/// modified time. The patterns vary in fractional-second width and zone style.
		/// </summary>
		public static string[] DateFormats = new string[] {
			"yyyy-MM-dd'T'HH:mm:ss.SSS'Z'",
			"yyyy-MM-dd'T'HH:mm:ss.fff'Z'",
			"yyyy-MM-dd'T'HH:mm:ss.SS'Z'",
			"yyyy-MM-dd'T'HH:mm:ss.ff'Z'",
			"yyyy-MM-dd'T'HH:mm:ss.S'Z'",
			"yyyy-MM-dd'T'HH:mm:ss.f'Z'",
			"yyyy-MM-dd'T'HH:mm:ss'Z'",
			"yyyy-MM-dd'T'HH:mm:sszzzz",
			"yyyy-MM-dd HH:mm:ss",
			"yyyyMMdd HH:mm:ss",
			"E, dd MMM yyyy HH:mm:ss z",
			"ddd, dd MMM yyyy HH':'mm':'ss 'GMT'"
		};

		/// <summary>
		/// Only an owner that implements IRecordSink3 becomes the event sink. Reset runs last, so a
		/// new session gets the same defaults as a reset one.
		/// </summary>
		public TransferSession(object owner, object config) : base(config) {
			if (owner is IRecordSink3) {
				eventSink = (IRecordSink3)owner;
			}
			firewall = new FirewallSettings();
			proxy = new ProxyCredentials();
			Reset();
		}

		/// <summary>
		/// Returns the action state, transfer options and text settings to their defaults and drops
		/// all provider clients, so the next use rebuilds each client with a fresh handler.
		/// firewall, proxy, progressHandler, secondaryHandler and eventSink are not touched and
		/// keep their values. serviceProvider returns to 0.
		/// </summary>
		private void Reset() {
			allowTransferEventOnly = false;
			currentAction = ActionNone;
			downloadStream = null;
			transferMode = 0;
			ignoreFileMaskCasing = true;
			newVersionOnOverwrite = false;
			overwrite = false;
			recursiveDirList = false;
			remotePathSegments.E();
			serviceProvider = 0;
			startByte = 0L;
			uploadStream = null;
			concurrencyLimit = 0;
			// Nulling the clients forces ApplyOption or PrepareClient to construct new ones with
			// new handlers.
			this.I = null;
			azureBlobClient = null;
			azureFileClient = null;
			provider1Client = null;
			backblazeB2Client = null;
			azd = null;
			provider2Client = null;
			googleDriveClient = null;
			azf = null;
			provider10Client = null;
			azh = null;
			azi = null;
			provider4Client = null;
			azk = null;
			requestContext.ResetAll();
			baseDirectory.o();
			// This default output pattern is what FormatDate applies to listed modified times
			// until the DateFormat option changes it.
			dateFormat.B("yyyy-MM-dd'T'HH:mm:ss");
			listedItems.Clear();
			encryptionPassword.o();
			encryptionIv.o();
			encryptionKey.o();
			localFiles.g();
			localHost.o();
			remoteFile.o();
			remotePath.o();
		}

		/// <summary>
		/// Only stored here. PrepareClient passes it on to providers 1, 2, 3, 4, 9 and 10.
		/// </summary>
		public void SetBaseDirectory(string directory) {
			baseDirectory.B(directory);
		}

		/// <summary>
		/// Not checked here. Every PrepareClient branch passes it to the client through Y.
		/// </summary>
		public void SetTransferMode(int mode) {
			transferMode = mode;
		}

		/// <summary>
		/// ApplyOption also returns this when the EncryptionIV option is read. PrepareClient passes
		/// the stored text to the client through E.
		/// </summary>
		public string GetEncryptionIv() {
			return encryptionIv.P();
		}

		public void SetEncryptionIv(string iv) {
			encryptionIv.B(iv);
		}

		/// <summary>
		/// ApplyOption also returns this when the EncryptionKey option is read. PrepareClient
		/// passes the stored text to the client through B.
		/// </summary>
		public string GetEncryptionKey() {
			return encryptionKey.P();
		}

		public void SetEncryptionKey(string key) {
			encryptionKey.B(key);
		}

		/// <summary>
		/// AddLocalFile and SetLocalFiles both change localFiles only. The clients see the list at
		/// the next PrepareClient, which passes it through P.
		/// </summary>
		public void AddLocalFile(string file) {
			localFiles.H(file);
		}

		public void SetLocalFiles(FileMaskList files) {
			localFiles.g(files);
		}

		/// <summary>
		/// Read by the download existence check (608) and the upload existence checks, and passed
		/// to every client in PrepareClient.
		/// </summary>
		public void SetOverwrite(bool value) {
			overwrite = value;
		}

		/// <summary>
		/// Applies the same F("\\", "/") call that SetRemotePath uses. Whether the name is relative
		/// is decided later in CombineRemotePath, against whatever remotePath holds at that time.
		/// </summary>
		public void SetRemoteFilePath(string path) {
			remoteFile.B(path);
			remoteFile.F("\\", "/");
		}

		/// <summary>
		/// Refuses with 143 while an action is running. When the processed input has a positive N()
		/// and i("/") is false, it is split into segments and merged into the stored ones;
		/// otherwise remotePath gets "" and the stored segments get E().
		/// </summary>
		public void SetRemotePath(string path) {
			ByteBuffer newPath = new ByteBuffer();
			EnsureIdle();
			newPath.B(path);
			newPath.F("\\", "/");
			if (newPath.N() > 0 && !newPath.i("/")) {
				PathSegments segments = new PathSegments();
				// In the branch the code calls absolute, SS("/") holds. The stored segments get
				// E() and are rebuilt from the new ones; otherwise the new segments are applied on
				// top of the stored ones.
				bool absolute = newPath.SS("/");
				SplitPath(newPath.P(), "/", segments);
				if (absolute) {
					remotePathSegments.E();
					for (int i = 0; i < segments.c(); i++) {
						remotePathSegments.B(segments.Y(i));
					}
				} else {
					for (int i = 0; i < segments.c(); i++) {
						// A "." segment is skipped. A ".." segment passes the last index, c() - 1,
						// to a, or throws 604 when c() is 0; any other segment goes to B. For
						// input "../y" with one stored segment, ".." calls a(0) and "y" goes to B.
						// With no stored segments the same input throws before "y" is reached.
						if (E(".", segments.Y(i)) != 0) {
							if (E("..", segments.Y(i)) == 0) {
								if (remotePathSegments.c() > 0) {
									remotePathSegments.a(remotePathSegments.c() - 1);
								} else {
									throw new CryptoException(604, "Cannot change to parent directory. The current directory is the root.");
								}
							} else {
								remotePathSegments.B(segments.Y(i));
							}
						}
					}
				}
				// remotePath is rebuilt from the segments by passing "/" and then the segment to S
				// for each one. With c() at 0, only o() runs.
				remotePath.o();
				for (int i = 0; i < remotePathSegments.c(); i++) {
					remotePath.S("/");
					remotePath.S(remotePathSegments.Y(i));
				}
				return;
			}
			remotePath.B("");
			remotePathSegments.E();
		}

		/// <summary>
		/// Only stored here. PrepareClient passes the handler to the client through RA, right after
		/// the secondary handler goes through Pb.
		/// </summary>
		public void SetProgressHandler(IProgressHandler handler) {
			progressHandler = handler;
		}

		/// <summary>
		/// Not checked here. PrepareClient passes it to the client through Pc on every action.
		/// </summary>
		public void SetConcurrencyLimit(int limit) {
			concurrencyLimit = limit;
		}

		/// <summary>
		/// The session's own option names are tested first, in a fixed order. For each one, a true
		/// setting.P() returns the current value as text; otherwise the value is taken from the
		/// setting and "" is returned. Other names go to the current provider's client, which is
		/// created if needed, so provider options can be set before any action. A provider number
		/// with no case falls to the base class.
		/// </summary>
		protected internal override string ApplyOption(SettingReader setting) {
			if (setting.a("AllowTransferEventOnly")) {
				if (setting.P()) {
					// bool.ToString gives "True" or "False", the same text that the
					// NewVersionOnOverwrite branch returns literally.
					return allowTransferEventOnly.ToString() ?? "";
				}
				allowTransferEventOnly = setting.l();
				return "";
			}
			if (setting.a("DateFormat")) {
				if (setting.P()) {
					return dateFormat.P();
				}
				dateFormat.B(setting.x());
				return "";
			}
			if (setting.a("EncryptionIV")) {
				if (setting.P()) {
					return GetEncryptionIv();
				}
				SetEncryptionIv(setting.x());
				return "";
			}
			if (setting.a("EncryptionKey")) {
				if (setting.P()) {
					return GetEncryptionKey();
				}
				SetEncryptionKey(setting.x());
				return "";
			}
			if (setting.a("IgnoreFileMaskCasing")) {
				if (setting.P()) {
					return ignoreFileMaskCasing.ToString() ?? "";
				}
				ignoreFileMaskCasing = setting.l();
				return "";
			}
			if (setting.a("NewVersionOnOverwrite")) {
				if (setting.P()) {
					if (!newVersionOnOverwrite) {
						return "False";
					}
					return "True";
				}
				newVersionOnOverwrite = setting.l();
				return "";
			}
			// This branch handles only the case where setting.P() is true. With P() false the name
			// falls through and reaches the provider client. The index from r() must lie between 0
			// and Count - 1; after a listing of three items, index 3 returns "" rather than
			// throwing.
			if (setting.a("NormalizedFileName") && setting.P()) {
				if (serviceProvider != 3) {
					// The check comes before the index lookup, so any provider other than 3 throws
					// 601 even when the index is in range.
					throw new CryptoException(601, "NormalizedFileName can only be used with the GoogleDrive provider.");
				}
				int index = setting.r();
				if (index >= 0 && index < listedItems.Count) {
					return ((UploadedItem)listedItems[index]).c();
				}
				return "";
			}
			if (setting.a("RecursiveDirList")) {
				if (setting.P()) {
					return recursiveDirList.ToString() ?? "";
				}
				recursiveDirList = setting.l();
				return "";
			}
			// With P() false, this runs a complete copy action before returning, using the
			// setting's value as the target. With P() true the name falls through to the provider
			// client.
			if (setting.a("CopyFile") && !setting.P()) {
				CopyFile(setting.x());
				return "";
			}
			// Lazy creation builds the handler with this session, then the client with that
			// handler and gwt. Providers 2, 3, 9, 10, 13, 14 and 4 also receive this session. The
			// client is then handed back to the handler, so each holds the other. PrepareClient
			// repeats these blocks, so a new provider needs matching cases there as well as in
			// Close, ProcessChunk and each Internal method.
			switch (serviceProvider) {
			case 0:
				if (this.I == null) {
					hhW handler = new hhW(this);
					this.I = new hyW(handler, gwt);
					handler.S(this.I);
				}
				return this.I.Ls(setting);
			case 6:
				if (azureBlobClient == null) {
					hhj handler = new hhj(this);
					azureBlobClient = new hsh(handler, gwt);
					handler.E(azureBlobClient);
				}
				return azureBlobClient.Ls(setting);
			case 11:
				if (azureFileClient == null) {
					hhT handler = new hhT(this);
					azureFileClient = new hss(handler, gwt);
					handler.V(azureFileClient);
				}
				// Provider 11 answers through ResolveProperty; the other providers use Ls.
				return azureFileClient.ResolveProperty(setting);
			case 12:
				if (backblazeB2Client == null) {
					hhe handler = new hhe(this);
					backblazeB2Client = new hsD(handler, gwt);
					handler.S(backblazeB2Client);
				}
				return backblazeB2Client.Ls(setting);
			case 1:
				if (provider1Client == null) {
					hho handler = new hho(this);
					provider1Client = new hsQ(handler, gwt);
					handler.q(provider1Client);
				}
				return provider1Client.Ls(setting);
			case 8:
				if (azd == null) {
					hhN handler = new hhN(this);
					azd = new hse(handler, gwt);
					handler.S(azd);
				}
				return azd.Ls(setting);
			case 2:
				if (provider2Client == null) {
					hhk handler = new hhk(this);
					provider2Client = new hsX(handler, gwt, this);
					handler.r(provider2Client);
				}
				return provider2Client.Ls(setting);
			case 3:
				if (googleDriveClient == null) {
					hhp handler = new hhp(this);
					googleDriveClient = new hsb(handler, gwt, this);
					handler.t(googleDriveClient);
				}
				return googleDriveClient.Ls(setting);
			case 9:
				if (azf == null) {
					hhC handler = new hhC(this);
					azf = new hsG(handler, gwt, this);
					handler.S(azf);
				}
				return azf.Ls(setting);
			case 10:
				if (provider10Client == null) {
					hhf handler = new hhf(this);
					provider10Client = new hsL(handler, gwt, this);
					handler.E(provider10Client);
				}
				return provider10Client.Ls(setting);
			case 13:
				if (azh == null) {
					hhv handler = new hhv(this);
					azh = new hsu(handler, gwt, this);
					handler.S(azh);
				}
				return azh.Ls(setting);
			case 14:
				if (azi == null) {
					hhr handler = new hhr(this);
					azi = new hsI(handler, gwt, this);
					handler.S(azi);
				}
				return azi.Ls(setting);
			case 4:
				if (provider4Client == null) {
					hhZ handler = new hhZ(this);
					provider4Client = new hsm(handler, gwt, this);
					handler.c(provider4Client);
				}
				return provider4Client.Ls(setting);
			case 7:
				if (azk == null) {
					hsy handler = new hsy(this);
					azk = new hDL(handler, gwt);
					handler.S(azk);
				}
				return azk.Ls(setting);
			default:
				return base.ApplyOption(setting);
			}
		}

		/// <summary>
		/// Acts only on the client of the current serviceProvider, and only if that client exists.
		/// Clients made under other provider numbers are left alone, an unknown number returns
		/// quietly, and the field keeps the client for reuse.
		/// </summary>
		public override void Close() {
			switch (serviceProvider) {
			case 0:
				if (this.I != null) {
					this.I.KX();
				}
				return;
			case 6:
				if (azureBlobClient != null) {
					azureBlobClient.KX();
				}
				return;
			case 11:
				if (azureFileClient != null) {
					azureFileClient.KX();
				}
				return;
			case 12:
				if (backblazeB2Client != null) {
					backblazeB2Client.KX();
				}
				return;
			case 1:
				if (provider1Client != null) {
					provider1Client.KX();
				}
				return;
			case 8:
				if (azd != null) {
					azd.KX();
				}
				return;
			case 2:
				if (provider2Client != null) {
					provider2Client.KX();
				}
				return;
			case 3:
				if (googleDriveClient != null) {
					googleDriveClient.KX();
				}
				return;
			case 9:
				if (azf != null) {
					azf.KX();
				}
				return;
			case 10:
				if (provider10Client != null) {
					provider10Client.KX();
				}
				return;
			case 13:
				if (azh != null) {
					azh.KX();
				}
				return;
			case 14:
				if (azi != null) {
					azi.KX();
				}
				return;
			case 4:
				if (provider4Client != null) {
					provider4Client.KX();
				}
				return;
			case 7:
				if (azk != null) {
					azk.KX();
				}
				return;
			default:
				return;
			}
		}

		/// <summary>
		/// The target is passed on unchanged. The source is remoteFile joined with remotePath
		/// inside CopyFileInternal.
		/// </summary>
		public void CopyFile(string target) {
			RunAction(ActionCopyFile, target);
		}

		/// <summary>
		/// EnsureIdle rejects an action started while another runs, for example from a listing
		/// callback, with 143. currentAction is set before PrepareClient and dispatch so that
		/// OnItemListed sees it during the client calls. The finally block returns the session to
		/// ActionNone whether the operation returns or throws.
		/// </summary>
		private void RunAction(int action, string argument) {
			EnsureIdle();
			currentAction = action;
			PrepareClient();
			try {
				switch (currentAction) {
				case ActionDeleteFile:
					DeleteFileInternal(argument);
					return;
				case ActionDownload:
					DownloadFileInternal();
					return;
				case ActionListDirectory:
					ListDirectoryInternal();
					return;
				case ActionMakeDirectory:
					MakeDirectoryInternal(argument);
					return;
				case ActionRemoveDirectory:
					RemoveDirectoryInternal(argument);
					return;
				case ActionRenameFile:
					RenameFileInternal(argument);
					return;
				case ActionUpload:
					UploadFileInternal();
					return;
				case ActionCopyFile:
					CopyFileInternal(argument);
					return;
				default:
					return;
				}
			} finally {
				currentAction = ActionNone;
			}
		}

		/// <summary>
		/// Creates the selected client if needed and pushes all session settings to it on every
		/// action, so changes made between actions take effect at the next action. Each branch
		/// starts the same way: firewall, proxy, secondary and progress handlers, concurrency
		/// limit, then activeHandler from Cx(). Provider-specific values, transfer mode, encryption
		/// values, overwrite, local host, local files, start byte and vC() follow, in an order that
		/// varies slightly by provider.
		/// </summary>
		private void PrepareClient() {
			switch (serviceProvider) {
			case 0:
				if (this.I == null) {
					hhW handler = new hhW(this);
					this.I = new hyW(handler, gwt);
					handler.S(this.I);
				}
				ApplyFirewall((ClientBase)this.I);
				this.I.lI(proxy);
				this.I.Pb(secondaryHandler);
				this.I.RA(progressHandler);
				this.I.Pc(concurrencyLimit);
				activeHandler = this.I.Cx();
				// Providers 0, 8, 13, 14 and 7 get GetSubTree and GetElement. Provider 6 gets
				// GetSubTree and GetPath, and 11 uses the same two as resource and account name.
				// Provider 12 gets GetName and GetText, 9 gets GetSubTree, baseDirectory,
				// GetElement and GetType, and 10 gets GetState, GetParent, GetChild and
				// GetAttribute.
				this.I.H(requestContext.GetSubTree());
				this.I.yZ(requestContext.GetElement());
				this.I.Y(transferMode);
				this.I.F(encryptionPassword.P());
				((ProviderHelper)this.I).E(encryptionIv.P());
				this.I.B(encryptionKey.P());
				this.I.a(overwrite);
				ApplyLocalHost(this.I);
				this.I.P(localFiles);
				this.I.D(startByte);
				this.I.TR(this.vC());
				return;
			case 6:
				if (azureBlobClient == null) {
					hhj handler = new hhj(this);
					azureBlobClient = new hsh(handler, gwt);
					handler.E(azureBlobClient);
				}
				ApplyFirewall((ClientBase)azureBlobClient);
				azureBlobClient.lI(proxy);
				azureBlobClient.Pb(secondaryHandler);
				azureBlobClient.RA(progressHandler);
				azureBlobClient.Pc(concurrencyLimit);
				activeHandler = azureBlobClient.Cx();
				azureBlobClient.E(requestContext.GetSubTree());
				azureBlobClient.j(requestContext.GetPath());
				azureBlobClient.Y(transferMode);
				azureBlobClient.F(encryptionPassword.P());
				((ProviderHelper)azureBlobClient).E(encryptionIv.P());
				((ProviderHelper)azureBlobClient).B(encryptionKey.P());
				azureBlobClient.a(overwrite);
				ApplyLocalHost(azureBlobClient);
				azureBlobClient.P(localFiles);
				// Only provider 6 also receives II("") on every preparation.
				azureBlobClient.II("");
				azureBlobClient.D(startByte);
				azureBlobClient.TR(this.vC());
				return;
			case 11:
				if (azureFileClient == null) {
					hhT handler = new hhT(this);
					azureFileClient = new hss(handler, gwt);
					handler.V(azureFileClient);
				}
				ApplyFirewall((ClientBase)azureFileClient);
				azureFileClient.lI(proxy);
				azureFileClient.Pb(secondaryHandler);
				azureFileClient.RA(progressHandler);
				azureFileClient.Pc(concurrencyLimit);
				activeHandler = azureFileClient.Cx();
				((FileServiceClient)azureFileClient).SetResourceName(requestContext.GetSubTree());
				azureFileClient.SetAccountName(requestContext.GetPath());
				azureFileClient.Y(transferMode);
				azureFileClient.F(encryptionPassword.P());
				((ProviderHelper)azureFileClient).E(encryptionIv.P());
				azureFileClient.B(encryptionKey.P());
				azureFileClient.a(overwrite);
				ApplyLocalHost(azureFileClient);
				azureFileClient.P(localFiles);
				azureFileClient.D(startByte);
				azureFileClient.TR(this.vC());
				return;
			case 12:
				if (backblazeB2Client == null) {
					hhe handler = new hhe(this);
					backblazeB2Client = new hsD(handler, gwt);
					handler.S(backblazeB2Client);
				}
				ApplyFirewall((ClientBase)backblazeB2Client);
				backblazeB2Client.lI(proxy);
				backblazeB2Client.Pb(secondaryHandler);
				backblazeB2Client.RA(progressHandler);
				backblazeB2Client.Pc(concurrencyLimit);
				activeHandler = backblazeB2Client.Cx();
				backblazeB2Client.j(requestContext.GetName());
				backblazeB2Client.V(requestContext.GetText());
				backblazeB2Client.Y(transferMode);
				backblazeB2Client.F(encryptionPassword.P());
				backblazeB2Client.E(encryptionIv.P());
				backblazeB2Client.B(encryptionKey.P());
				backblazeB2Client.a(overwrite);
				backblazeB2Client.P(localFiles);
				ApplyLocalHost(backblazeB2Client);
				backblazeB2Client.D(startByte);
				backblazeB2Client.TR(this.vC());
				return;
			case 1:
				if (provider1Client == null) {
					hho handler = new hho(this);
					provider1Client = new hsQ(handler, gwt);
					handler.q(provider1Client);
				}
				ApplyFirewall((ClientBase)provider1Client);
				provider1Client.lI(proxy);
				provider1Client.Pb(secondaryHandler);
				provider1Client.RA(progressHandler);
				provider1Client.Pc(concurrencyLimit);
				activeHandler = provider1Client.Cx();
				provider1Client.LC(baseDirectory.P());
				provider1Client.Y(transferMode);
				provider1Client.F(encryptionPassword.P());
				provider1Client.E(encryptionIv.P());
				((ProviderHelper)provider1Client).B(encryptionKey.P());
				provider1Client.a(overwrite);
				provider1Client.P(localFiles);
				ApplyLocalHost(provider1Client);
				provider1Client.D(startByte);
				provider1Client.TR(this.vC());
				return;
			case 8:
				if (azd == null) {
					hhN handler = new hhN(this);
					azd = new hse(handler, gwt);
					handler.S(azd);
				}
				ApplyFirewall((ClientBase)azd);
				azd.lI(proxy);
				azd.Pb(secondaryHandler);
				azd.RA(progressHandler);
				azd.Pc(concurrencyLimit);
				activeHandler = azd.Cx();
				azd.H(requestContext.GetSubTree());
				azd.yZ(requestContext.GetElement());
				azd.Y(transferMode);
				azd.F(encryptionPassword.P());
				((ProviderHelper)azd).E(encryptionIv.P());
				azd.B(encryptionKey.P());
				azd.a(overwrite);
				ApplyLocalHost(azd);
				azd.P(localFiles);
				azd.D(startByte);
				azd.TR(this.vC());
				return;
			case 2:
				if (provider2Client == null) {
					hhk handler = new hhk(this);
					provider2Client = new hsX(handler, gwt, this);
					handler.r(provider2Client);
				}
				ApplyFirewall((ClientBase)provider2Client);
				provider2Client.lI(proxy);
				provider2Client.Pb(secondaryHandler);
				provider2Client.RA(progressHandler);
				provider2Client.Pc(concurrencyLimit);
				activeHandler = provider2Client.Cx();
				provider2Client.LC(baseDirectory.P());
				provider2Client.Y(transferMode);
				((ProviderHelper)provider2Client).F(encryptionPassword.P());
				provider2Client.E(encryptionIv.P());
				((ProviderHelper)provider2Client).B(encryptionKey.P());
				provider2Client.P(localFiles);
				ApplyLocalHost(provider2Client);
				((ProviderHelper)provider2Client).a(overwrite);
				provider2Client.D(startByte);
				provider2Client.TR(this.vC());
				return;
			case 3:
				if (googleDriveClient == null) {
					hhp handler = new hhp(this);
					googleDriveClient = new hsb(handler, gwt, this);
					handler.t(googleDriveClient);
				}
				ApplyFirewall((ClientBase)googleDriveClient);
				googleDriveClient.lI(proxy);
				googleDriveClient.Pb(secondaryHandler);
				googleDriveClient.RA(progressHandler);
				googleDriveClient.Pc(concurrencyLimit);
				activeHandler = googleDriveClient.Cx();
				googleDriveClient.LC(baseDirectory.P());
				googleDriveClient.Y(transferMode);
				((ProviderHelper)googleDriveClient).F(encryptionPassword.P());
				googleDriveClient.E(encryptionIv.P());
				((ProviderHelper)googleDriveClient).B(encryptionKey.P());
				googleDriveClient.P(localFiles);
				ApplyLocalHost(googleDriveClient);
				googleDriveClient.a(overwrite);
				((ProviderHelper)googleDriveClient).D(startByte);
				googleDriveClient.TR(this.vC());
				return;
			case 9:
				if (azf == null) {
					hhC handler = new hhC(this);
					azf = new hsG(handler, gwt, this);
					handler.S(azf);
				}
				ApplyFirewall((ClientBase)azf);
				azf.lI(proxy);
				azf.Pb(secondaryHandler);
				azf.RA(progressHandler);
				azf.Pc(concurrencyLimit);
				activeHandler = azf.Cx();
				azf.H(requestContext.GetSubTree());
				azf.LC(baseDirectory.P());
				azf.yZ(requestContext.GetElement());
				azf.Y(transferMode);
				azf.F(encryptionPassword.P());
				((ProviderHelper)azf).E(encryptionIv.P());
				azf.B(encryptionKey.P());
				azf.a(overwrite);
				ApplyLocalHost(azf);
				azf.P(localFiles);
				azf.ya(requestContext.GetType());
				azf.D(startByte);
				azf.TR(this.vC());
				return;
			case 10:
				if (provider10Client == null) {
					hhf handler = new hhf(this);
					provider10Client = new hsL(handler, gwt, this);
					handler.E(provider10Client);
				}
				ApplyFirewall((ClientBase)provider10Client);
				provider10Client.lI(proxy);
				provider10Client.Pb(secondaryHandler);
				provider10Client.RA(progressHandler);
				provider10Client.Pc(concurrencyLimit);
				activeHandler = provider10Client.Cx();
				// Provider 10 takes the base directory and two request-context values through
				// calls on its hsr view, not through LC.
				provider10Client.u(requestContext.GetState());
				((hsr)provider10Client).q(baseDirectory.P());
				provider10Client.Y(transferMode);
				provider10Client.F(encryptionPassword.P());
				((ProviderHelper)provider10Client).E(encryptionIv.P());
				provider10Client.B(encryptionKey.P());
				provider10Client.a(overwrite);
				ApplyLocalHost(provider10Client);
				provider10Client.P(localFiles);
				((hsr)provider10Client).a(requestContext.GetParent());
				provider10Client.D(startByte);
				provider10Client.N(requestContext.GetChild());
				((hsr)provider10Client).S(requestContext.GetAttribute());
				((SessionBase)provider10Client).TR(this.vC());
				return;
			case 13:
				if (azh == null) {
					hhv handler = new hhv(this);
					azh = new hsu(handler, gwt, this);
					handler.S(azh);
				}
				ApplyFirewall((ClientBase)azh);
				azh.lI(proxy);
				azh.Pb(secondaryHandler);
				azh.RA(progressHandler);
				azh.Pc(concurrencyLimit);
				activeHandler = azh.Cx();
				azh.H(requestContext.GetSubTree());
				azh.yZ(requestContext.GetElement());
				azh.Y(transferMode);
				azh.F(encryptionPassword.P());
				((ProviderHelper)azh).E(encryptionIv.P());
				azh.B(encryptionKey.P());
				azh.a(overwrite);
				ApplyLocalHost(azh);
				azh.P(localFiles);
				azh.D(startByte);
				azh.TR(this.vC());
				return;
			case 14:
				if (azi == null) {
					hhr handler = new hhr(this);
					azi = new hsI(handler, gwt, this);
					handler.S(azi);
				}
				ApplyFirewall((ClientBase)azi);
				azi.lI(proxy);
				azi.Pb(secondaryHandler);
				azi.RA(progressHandler);
				azi.Pc(concurrencyLimit);
				activeHandler = azi.Cx();
				azi.H(requestContext.GetSubTree());
				azi.yZ(requestContext.GetElement());
				azi.Y(transferMode);
				azi.F(encryptionPassword.P());
				((ProviderHelper)azi).E(encryptionIv.P());
				azi.B(encryptionKey.P());
				azi.a(overwrite);
				ApplyLocalHost(azi);
				azi.P(localFiles);
				azi.D(startByte);
				azi.TR(this.vC());
				return;
			case 4:
				if (provider4Client == null) {
					hhZ handler = new hhZ(this);
					provider4Client = new hsm(handler, gwt, this);
					handler.c(provider4Client);
				}
				ApplyFirewall((ClientBase)provider4Client);
				provider4Client.lI(proxy);
				provider4Client.Pb(secondaryHandler);
				provider4Client.RA(progressHandler);
				provider4Client.Pc(concurrencyLimit);
				activeHandler = provider4Client.Cx();
				provider4Client.LC(baseDirectory.P());
				provider4Client.Y(transferMode);
				provider4Client.F(encryptionPassword.P());
				((ProviderHelper)provider4Client).E(encryptionIv.P());
				provider4Client.B(encryptionKey.P());
				provider4Client.P(localFiles);
				ApplyLocalHost(provider4Client);
				provider4Client.a(overwrite);
				provider4Client.D(startByte);
				provider4Client.TR(this.vC());
				return;
			case 7:
				if (azk == null) {
					hsy handler = new hsy(this);
					azk = new hDL(handler, gwt);
					handler.S(azk);
				}
				ApplyFirewall((ClientBase)azk);
				azk.lI(proxy);
				azk.Pb(secondaryHandler);
				azk.RA(progressHandler);
				azk.Pc(concurrencyLimit);
				activeHandler = azk.Cx();
				azk.H(requestContext.GetSubTree());
				azk.yZ(requestContext.GetElement());
				azk.Y(transferMode);
				azk.F(encryptionPassword.P());
				((ProviderHelper)azk).E(encryptionIv.P());
				azk.B(encryptionKey.P());
				azk.a(overwrite);
				ApplyLocalHost(azk);
				azk.P(localFiles);
				azk.D(startByte);
				azk.TR(this.vC());
				return;
			// Any provider number without a case throws here, so the default branches of the
			// Internal switches are not reached through RunAction.
			default:
				throw new CryptoException(601, "The specified ServiceProvider is not supported.");
			}
		}

		/// <summary>
		/// The firewall account is copied onto the client's CN() settings first. When CN() then
		/// Equals the session's firewall, nothing more happens. Otherwise nE applies the settings.
		/// On CryptoException code 211 an info entry is relayed, sU() is called, and nE is retried
		/// once. The retry sits outside the try, so a second failure propagates.
		/// </summary>
		private void ApplyFirewall(ClientBase client) {
			client.CN().SetAccount(firewall.GetAccount());
			if (client.CN().Equals(firewall)) {
				return;
			}
			try {
				client.nE(firewall);
			} catch (CryptoException ex) {
				if (ex.H() == 211) {
					RelayError(1, "Firewall changed, disconnect the current connection", "Info");
					client.sU();
					client.nE(firewall);
				}
			}
		}

		/// <summary>
		/// Same pattern as ApplyFirewall. Nothing is done when the client's cgv already Equals the
		/// local host text. On CryptoException 211, the entry is relayed, sU() is called and RG is
		/// retried once; an exception from the retry propagates.
		/// </summary>
		private void ApplyLocalHost(ClientBase client) {
			if (client.cgv.Equals(localHost.P())) {
				return;
			}
			try {
				client.RG(localHost.P());
			} catch (CryptoException ex) {
				if (ex.H() == 211) {
					RelayError(1, "LocalHost changed, disconnect the current connection", "Info");
					client.sU();
					client.RG(localHost.P());
				}
			}
		}

		/// <summary>
		/// Providers 0, 8 and 7 split the combined path with the flag true into container and item
		/// parts. A container with N() of zero throws 604 before any client call, and the item goes
		/// to gi after the container goes to q. Every other provider receives the whole combined
		/// path.
		/// </summary>
		private void DeleteFileInternal(string fileName) {
			ByteBuffer path = new ByteBuffer();
			CombineRemotePath(fileName, remotePath.P(), path);
			switch (serviceProvider) {
			case 0: {
				ByteBuffer container = new ByteBuffer();
				ByteBuffer itemPath = new ByteBuffer();
				ProviderHelper.t(path.P(), container, itemPath, true);
				RequireRemotePath(container);
				this.I.q(container.P());
				this.I.gi(itemPath.P());
				return;
			}
			case 6:
				azureBlobClient.W(path.P());
				return;
			case 11:
				azureFileClient.DownloadFileContent(path.P());
				return;
			case 12:
				backblazeB2Client.r(path.P());
				return;
			case 1:
				provider1Client.W(path.P());
				return;
			case 8: {
				ByteBuffer container = new ByteBuffer();
				ByteBuffer itemPath = new ByteBuffer();
				ProviderHelper.t(path.P(), container, itemPath, true);
				RequireRemotePath(container);
				azd.q(container.P());
				azd.gi(itemPath.P());
				return;
			}
			case 2:
				provider2Client.H(path.P());
				return;
			case 3:
				googleDriveClient.H(path.P());
				return;
			case 9:
				azf.t(path.P());
				return;
			case 10:
				provider10Client.g(path.P());
				return;
			case 13:
				azh.W(path.P());
				return;
			case 14:
				azi.D(path.P());
				return;
			case 4:
				provider4Client.c(path.P());
				return;
			case 7: {
				ByteBuffer container = new ByteBuffer();
				ByteBuffer itemPath = new ByteBuffer();
				ProviderHelper.t(path.P(), container, itemPath, true);
				RequireRemotePath(container);
				azk.q(container.P());
				azk.gi(itemPath.P());
				return;
			}
			default:
				return;
			}
		}

		/// <summary>
		/// The checks run in order, so a missing remote file is reported before any local-file
		/// problem. Only after all of them pass is the path combined and the client called.
		/// </summary>
		private void DownloadFileInternal() {
			ByteBuffer path = new ByteBuffer();
			if (remoteFile.N() == 0) {
				throw new CryptoException(604, "Please specify a remote file for download.");
			}
			// A download needs at least one destination: a local file, a download stream, or
			// allowTransferEventOnly, under which data can reach the owner only through chunk
			// events.
			if (!allowTransferEventOnly && localFiles.H() == 0 && downloadStream == null) {
				throw new CryptoException(611, "Please specify a local file for download");
			}
			// With startByte 0, a local file that LocalFileExists reports as present and Overwrite
			// false, this throws 608. The same file with Overwrite true passes on to the client.
			if (startByte == 0L && localFiles.H() > 0 && LocalFileExists(localFiles) && !overwrite) {
				throw new CryptoException(608, "LocalFile already exists and Overwrite is False.");
			}
			// A resumed download with startByte 100 and no encryption password, key or IV throws
			// 611 when the local file is missing. Setting any of the three encryption values skips
			// this check.
			if (startByte > 0L && encryptionPassword.N() == 0 && encryptionKey.N() == 0 && encryptionIv.N() == 0 && !LocalFileExists(localFiles)) {
				throw new CryptoException(611, "Local file does not exist and StartByte > 0.");
			}
			CombineRemotePath(remoteFile.P(), remotePath.P(), path);
			switch (serviceProvider) {
			case 0: {
				ByteBuffer container = new ByteBuffer();
				ByteBuffer itemPath = new ByteBuffer();
				// Each branch passes downloadStream to g before the path call, including a null
				// stream when local files are used.
				this.I.g(downloadStream);
				ProviderHelper.t(path.P(), container, itemPath, true);
				RequireRemotePath(container);
				this.I.q(container.P());
				this.I.gv(itemPath.P());
				return;
			}
			case 6:
				azureBlobClient.g(downloadStream);
				azureBlobClient.l(path.P());
				return;
			case 11:
				azureFileClient.g(downloadStream);
				azureFileClient.c(path.P());
				return;
			case 12:
				backblazeB2Client.g(downloadStream);
				backblazeB2Client.M(path.P());
				return;
			case 1:
				provider1Client.g(downloadStream);
				provider1Client.P(path.P());
				return;
			case 8: {
				ByteBuffer container = new ByteBuffer();
				ByteBuffer itemPath = new ByteBuffer();
				azd.g(downloadStream);
				ProviderHelper.t(path.P(), container, itemPath, true);
				RequireRemotePath(container);
				azd.q(container.P());
				azd.gv(itemPath.P());
				return;
			}
			case 2:
				provider2Client.g(downloadStream);
				provider2Client.F(path.P());
				return;
			case 3:
				googleDriveClient.g(downloadStream);
				googleDriveClient.i(path.P());
				return;
			case 9:
				azf.g(downloadStream);
				azf.g(path.P());
				return;
			case 10:
				provider10Client.g(downloadStream);
				provider10Client.S(path.P());
				return;
			case 13:
				azh.g(downloadStream);
				azh.E(path.P());
				return;
			case 14:
				azi.g(downloadStream);
				azi.t(path.P());
				return;
			case 4:
				provider4Client.g(downloadStream);
				provider4Client.E(path.P());
				return;
			case 7: {
				ByteBuffer container = new ByteBuffer();
				ByteBuffer itemPath = new ByteBuffer();
				azk.g(downloadStream);
				ProviderHelper.t(path.P(), container, itemPath, true);
				RequireRemotePath(container);
				azk.q(container.P());
				azk.gv(itemPath.P());
				return;
			}
			default:
				return;
			}
		}

		/// <summary>
		/// listedItems is cleared first so it holds only this listing's results. The listed
		/// location is remotePath alone; remoteFile acts later in OnItemListed as a name filter.
		/// </summary>
		private void ListDirectoryInternal() {
			ByteBuffer path = new ByteBuffer();
			listedItems.Clear();
			path.S(remotePath.P());
			switch (serviceProvider) {
			case 0: {
				ByteBuffer container = new ByteBuffer();
				ByteBuffer prefix = new ByteBuffer();
				ProviderHelper.t(path.P(), container, prefix, true);
				// With no container part, gO() runs with no further setup. None of the settings
				// that the finally block resets below have been made at that point.
				if (container.N() == 0) {
					this.I.gO();
					return;
				}
				this.I.q(container.P());
				// "/" is passed to yH only for non-recursive listings.
				if (!recursiveDirList) {
					this.I.yH("/");
				}
				// A non-empty prefix gets S("/") unless SX("/") already holds. It is then passed
				// to yS, and gy is set to true.
				if (prefix.N() > 0) {
					if (!prefix.SX("/")) {
						prefix.S("/");
					}
					this.I.yS(prefix.P());
					this.I.gy(true);
				}
				// ge() repeats while this session's q returns a positive value for the client's
				// Z(). The finally block passes "" to yS and yH and false to gy even when ge()
				// throws, so later calls on the reused client start without these values.
				try {
					do {
						this.I.ge();
					} while (((ConfigBase)this).q(this.I.Z()) > 0);
				} finally {
					this.I.yS("");
					this.I.gy(false);
					this.I.yH("");
				}
				return;
			}
			case 6:
				azureBlobClient.Y(path.P(), recursiveDirList);
				return;
			case 11:
				azureFileClient.x(path.P());
				return;
			case 12:
				backblazeB2Client.H(path.P(), recursiveDirList);
				return;
			case 1:
				provider1Client.B(path.P());
				return;
			case 8: {
				ByteBuffer container = new ByteBuffer();
				ByteBuffer prefix = new ByteBuffer();
				ProviderHelper.t(path.P(), container, prefix, true);
				if (container.N() == 0) {
					azd.gO();
					return;
				}
				azd.q(container.P());
				if (!recursiveDirList) {
					azd.yH("/");
				}
				if (prefix.N() > 0) {
					if (!prefix.SX("/")) {
						prefix.S("/");
					}
					azd.yS(prefix.P());
					azd.gy(true);
				}
				// Same listing loop as provider 0, with the same cleanup in the finally block.
				try {
					do {
						azd.ge();
					} while (((ConfigBase)this).q(azd.Z()) > 0);
				} finally {
					azd.yS("");
					azd.gy(false);
					azd.yH("");
				}
				return;
			}
			case 2:
				provider2Client.i(path.P());
				return;
			case 3:
				googleDriveClient.B(path.P());
				return;
			case 9:
				azf.V(path.P(), recursiveDirList);
				return;
			case 10:
				provider10Client.q(path.P());
				return;
			case 13:
				azh.S(path.P(), recursiveDirList);
				return;
			case 14:
				azi.q(path.P(), recursiveDirList);
				return;
			case 4:
				provider4Client.t(path.P());
				return;
			case 7: {
				ByteBuffer container = new ByteBuffer();
				ByteBuffer prefix = new ByteBuffer();
				ProviderHelper.t(path.P(), container, prefix, true);
				if (container.N() == 0) {
					azk.gO();
					return;
				}
				azk.q(container.P());
				if (!recursiveDirList) {
					azk.yH("/");
				}
				if (prefix.N() > 0) {
					if (!prefix.SX("/")) {
						prefix.S("/");
					}
					azk.yS(prefix.P());
					azk.gy(true);
				}
				// Same listing loop as provider 0, with the same cleanup in the finally block.
				try {
					do {
						azk.ge();
					} while (((ConfigBase)this).q(azk.Z()) > 0);
				} finally {
					azk.yS("");
					azk.gy(false);
					azk.yH("");
				}
				return;
			}
			default:
				return;
			}
		}

		/// <summary>
		/// The directory name is joined with remotePath like a file name. Providers 0, 8 and 7
		/// split with the flag true. Providers 1, 3 and 4 split with the flag false into parent and
		/// name. The rest take the whole path.
		/// </summary>
		private void MakeDirectoryInternal(string directory) {
			ByteBuffer path = new ByteBuffer();
			CombineRemotePath(directory, remotePath.P(), path);
			switch (serviceProvider) {
			case 0: {
				ByteBuffer container = new ByteBuffer();
				ByteBuffer itemPath = new ByteBuffer();
				ProviderHelper.t(path.P(), container, itemPath, true);
				this.I.q(container.P());
				// An empty item part calls gg() on the container. Otherwise the item gets S("/")
				// unless SX("/") holds, and is then passed to ge.
				if (itemPath.N() == 0) {
					this.I.gg();
				} else {
					if (!itemPath.SX("/")) {
						itemPath.S("/");
					}
					this.I.ge(itemPath.P());
				}
				break;
			}
			case 6:
				azureBlobClient.N(path.P());
				break;
			case 11:
				azureFileClient.H(path.P());
				break;
			case 12:
				backblazeB2Client.S(path.P());
				break;
			// Providers 1, 3 and 4 take parent and name as separate arguments, both produced by
			// the flag-false split.
			case 1: {
				ByteBuffer parent = new ByteBuffer();
				ByteBuffer name = new ByteBuffer();
				ProviderHelper.t(path.P(), parent, name, false);
				provider1Client.B(parent.P(), name.P());
				break;
			}
			case 8: {
				ByteBuffer container = new ByteBuffer();
				ByteBuffer itemPath = new ByteBuffer();
				ProviderHelper.t(path.P(), container, itemPath, true);
				azd.q(container.P());
				if (itemPath.N() == 0) {
					azd.gg();
				} else {
					if (!itemPath.SX("/")) {
						itemPath.S("/");
					}
					azd.ge(itemPath.P());
				}
				break;
			}
			case 2:
				provider2Client.M(path.P());
				break;
			case 3: {
				ByteBuffer parent = new ByteBuffer();
				ByteBuffer name = new ByteBuffer();
				ProviderHelper.t(path.P(), parent, name, false);
				googleDriveClient.bI(parent.P(), name.P());
				break;
			}
			case 9:
				azf.l(path.P());
				break;
			case 10:
				provider10Client.a(path.P());
				break;
			case 13:
				azh.i(path.P());
				break;
			case 14:
				azi.q(path.P());
				break;
			case 4: {
				ByteBuffer parent = new ByteBuffer();
				ByteBuffer name = new ByteBuffer();
				ProviderHelper.t(path.P(), parent, name, false);
				provider4Client.x(parent.P(), name.P());
				break;
			}
			case 7: {
				ByteBuffer container = new ByteBuffer();
				ByteBuffer itemPath = new ByteBuffer();
				ProviderHelper.t(path.P(), container, itemPath, true);
				azk.q(container.P());
				if (itemPath.N() == 0) {
					azk.gg();
				} else {
					if (!itemPath.SX("/")) {
						itemPath.S("/");
					}
					azk.ge(itemPath.P());
				}
				break;
			}
			}
			// This runs for every provider. After a make-directory, remoteFile holds the new
			// directory's combined path, which later downloads, uploads, renames, copies and
			// listing filters use until SetRemoteFilePath is called again.
			remoteFile.B(path.P());
		}

		/// <summary>
		/// The name is joined with remotePath. Providers 0, 8 and 7 split the path into container
		/// and item; the others receive the combined path.
		/// </summary>
		private void RemoveDirectoryInternal(string directory) {
			ByteBuffer path = new ByteBuffer();
			CombineRemotePath(directory, remotePath.P(), path);
			switch (serviceProvider) {
			case 0: {
				ByteBuffer container = new ByteBuffer();
				ByteBuffer itemPath = new ByteBuffer();
				ProviderHelper.t(path.P(), container, itemPath, true);
				this.I.q(container.P());
				// For providers 0 and 8 with an empty item part, ge() runs first. Each entry of
				// u() is then cast to hfk and its H() passed to gi, and gS() is called last.
				// Provider 7 calls gS() directly.
				if (itemPath.N() == 0) {
					this.I.ge();
					for (int i = 0; i < this.I.u().Count; i++) {
						this.I.gi(((hfk)this.I.u()[i]).H());
					}
					this.I.gS();
					return;
				}
				// A non-empty item part gets S("/") unless SX("/") holds, then goes to gi, the
				// same call DeleteFileInternal uses for items of this provider.
				if (!itemPath.SX("/")) {
					itemPath.S("/");
				}
				this.I.gi(itemPath.P());
				return;
			}
			case 6:
				azureBlobClient.k(path.P());
				return;
			case 11:
				azureFileClient.l(path.P());
				return;
			case 12:
				backblazeB2Client.W(path.P());
				return;
			case 1:
				provider1Client.i(path.P());
				return;
			case 8: {
				ByteBuffer container = new ByteBuffer();
				ByteBuffer itemPath = new ByteBuffer();
				ProviderHelper.t(path.P(), container, itemPath, true);
				azd.q(container.P());
				if (itemPath.N() == 0) {
					azd.ge();
					for (int i = 0; i < azd.u().Count; i++) {
						azd.gi(((hfk)azd.u()[i]).H());
					}
					azd.gS();
					return;
				}
				if (!itemPath.SX("/")) {
					itemPath.S("/");
				}
				azd.gi(itemPath.P());
				return;
			}
			case 2:
				provider2Client.o(path.P());
				return;
			case 3:
				googleDriveClient.q(path.P());
				return;
			case 9:
				azf.u(path.P());
				return;
			case 10:
				provider10Client.D(path.P());
				return;
			case 13:
				azh.o(path.P());
				return;
			case 14:
				azi.N(path.P());
				return;
			case 4:
				provider4Client.q(path.P());
				return;
			case 7: {
				ByteBuffer container = new ByteBuffer();
				ByteBuffer itemPath = new ByteBuffer();
				ProviderHelper.t(path.P(), container, itemPath, true);
				azk.q(container.P());
				if (itemPath.N() == 0) {
					azk.gS();
					return;
				}
				if (!itemPath.SX("/")) {
					itemPath.S("/");
				}
				azk.gi(itemPath.P());
				return;
			}
			default:
				return;
			}
		}

		/// <summary>
		/// newName is loaded into the buffer only for the SP("/") test. The buffer is then cleared
		/// and reused for the combined source path, while newName itself goes to the client
		/// unchanged.
		/// </summary>
		private void RenameFileInternal(string newName) {
			ByteBuffer path = new ByteBuffer();
			path.B(newName);
			if (remoteFile.N() == 0) {
				throw new CryptoException(604, "Please specify a remote file for rename.");
			}
			// The remote file check comes before the new-name check, so with both problems present
			// the 604 is reported.
			if (path.SP("/")) {
				throw new CryptoException(601, "Renaming a file to a different path is not supported.");
			}
			path.o();
			CombineRemotePath(remoteFile.P(), remotePath.P(), path);
			// Providers 0, 6, 11, 12 and 8 throw 601 here. This happens after PrepareClient has
			// already run.
			switch (serviceProvider) {
			case 0:
				throw new CryptoException(601, "RenameFile is not supported for AmazonS3.");
			case 6:
				throw new CryptoException(601, "RenameFile is not supported for AzureBlob.");
			case 11:
				throw new CryptoException(601, "RenameFile is not supported for AzureFile.");
			case 12:
				throw new CryptoException(601, "RenameFile is not supported for BackblazeB2.");
			// Providers 1, 2, 3, 10 and 4 call D().g() on the client before the rename call; the
			// same step precedes their copy calls.
			case 1:
				((ProviderHelper)provider1Client).D().g();
				provider1Client.l(path.P(), newName);
				return;
			case 8:
				throw new CryptoException(601, "RenameFile is not supported for DigitalOcean.");
			case 2:
				((ProviderHelper)provider2Client).D().g();
				provider2Client.P(path.P(), newName);
				return;
			case 3:
				((ProviderHelper)googleDriveClient).D().g();
				googleDriveClient.be(path.P(), newName);
				return;
			case 9:
				azf.j(path.P(), newName);
				return;
			case 10:
				((ProviderHelper)provider10Client).D().g();
				provider10Client.H(path.P(), newName);
				return;
			case 13:
				azh.g(path.P(), newName);
				return;
			case 14:
				azi.B(path.P(), newName);
				return;
			case 4:
				((ProviderHelper)provider4Client).D().g();
				provider4Client.P(path.P(), newName);
				return;
			// Provider 7 splits the source into container and item, requires the container, passes
			// it to q, and gives the item part and newName to H.
			case 7: {
				ByteBuffer container = new ByteBuffer();
				ByteBuffer itemPath = new ByteBuffer();
				ProviderHelper.t(path.P(), container, itemPath, true);
				RequireRemotePath(container);
				azk.q(container.P());
				azk.H(itemPath.P(), newName);
				return;
			}
			default:
				return;
			}
		}

		/// <summary>
		/// remoteFile is the remote destination, joined with remotePath. The source is localFiles
		/// or uploadStream, which PrepareClient has already passed to the client.
		/// </summary>
		private void UploadFileInternal() {
			ByteBuffer path = new ByteBuffer();
			if (remoteFile.N() == 0) {
				throw new CryptoException(604, "Please specify a remote file for upload.");
			}
			// An upload needs either a local file or an upload stream. Unlike a download,
			// allowTransferEventOnly does not waive this.
			if (localFiles.H() == 0 && uploadStream == null) {
				throw new CryptoException(611, "Please specify a local file for upload.");
			}
			CombineRemotePath(remoteFile.P(), remotePath.P(), path);
			switch (serviceProvider) {
			case 0: {
				ByteBuffer container = new ByteBuffer();
				ByteBuffer itemPath = new ByteBuffer();
				ProviderHelper.t(path.P(), container, itemPath, true);
				// Providers 0, 8 and 7 require a container part. They call D(0L), which replaces
				// the startByte value that PrepareClient passed through D, before selecting the
				// container.
				RequireRemotePath(container);
				this.I.D(0L);
				this.I.q(container.P());
				// With Overwrite false, the item is probed with gR. A normal return means it
				// exists and gives 608, while any CryptoException from the probe counts as absent
				// and the upload proceeds. With Overwrite true no probe is made.
				if (!overwrite) {
					bool exists = false;
					try {
						this.I.gR(itemPath.P());
						exists = true;
					} catch (CryptoException) {
					}
					if (exists) {
						throw new CryptoException(608, "Item with the same name already exists.");
					}
				}
				this.I.l(uploadStream);
				this.I.ge(itemPath.P());
				return;
			}
			case 6:
				// Providers 6 and 11 make no existence check here. Overwrite reaches them only
				// through the a(overwrite) call in PrepareClient.
				azureBlobClient.l(uploadStream);
				azureBlobClient.D(0L);
				azureBlobClient.r(path.P());
				return;
			case 11:
				azureFileClient.l(uploadStream);
				azureFileClient.D(0L);
				azureFileClient.E(path.P());
				return;
			case 12:
				backblazeB2Client.l(uploadStream);
				backblazeB2Client.D(0L);
				// Providers 12, 9, 13 and 14 receive the overwrite flag as an argument of the
				// upload call instead of being checked here.
				backblazeB2Client.o(path.P(), overwrite);
				return;
			case 1: {
				ByteBuffer parent = new ByteBuffer();
				ByteBuffer name = new ByteBuffer();
				bool newVersion = false;
				// When t(path) reports an existing item, the outcome depends on the flags.
				// Overwrite with NewVersionOnOverwrite sets newVersion, so the upload goes through
				// a(path). Overwrite alone calls W(path), the call DeleteFileInternal uses, and
				// then uploads through D(parent, name). Without Overwrite the result is 608. An
				// absent item goes straight to D(parent, name).
				if (provider1Client.t(path.P())) {
					if (overwrite) {
						if (newVersionOnOverwrite) {
							newVersion = true;
						} else {
							provider1Client.W(path.P());
						}
					} else {
						throw new CryptoException(608, "Item with the same name already exists.");
					}
				}
				provider1Client.l(uploadStream);
				provider1Client.D(0L);
				if (newVersion) {
					provider1Client.a(path.P());
					return;
				}
				ProviderHelper.t(path.P(), parent, name, false);
				provider1Client.D(parent.P(), name.P());
				return;
			}
			case 8: {
				ByteBuffer container = new ByteBuffer();
				ByteBuffer itemPath = new ByteBuffer();
				ProviderHelper.t(path.P(), container, itemPath, true);
				RequireRemotePath(container);
				azd.D(0L);
				azd.q(container.P());
				if (!overwrite) {
					bool exists = false;
					try {
						azd.gR(itemPath.P());
						exists = true;
					} catch (CryptoException) {
					}
					if (exists) {
						throw new CryptoException(608, "Item with the same name already exists.");
					}
				}
				azd.l(uploadStream);
				azd.ge(itemPath.P());
				return;
			}
			case 2:
				// Providers 2, 10 and 4 probe for an existing item only when Overwrite is false,
				// and throw 608 if it is found.
				if (!overwrite && provider2Client.g(path.P())) {
					throw new CryptoException(608, "Item with the same name already exists.");
				}
				provider2Client.l(uploadStream);
				provider2Client.D(0L);
				provider2Client.j(path.P());
				return;
			case 3: {
				ByteBuffer parent = new ByteBuffer();
				ByteBuffer name = new ByteBuffer();
				// An existing item is removed first through H, the call DeleteFileInternal uses
				// for provider 3, when Overwrite is true; otherwise it throws 608.
				if (googleDriveClient.u(path.P())) {
					if (overwrite) {
						googleDriveClient.H(path.P());
					} else {
						throw new CryptoException(608, "Item with the same name already exists.");
					}
				}
				googleDriveClient.l(uploadStream);
				((ProviderHelper)googleDriveClient).D(0L);
				ProviderHelper.t(path.P(), parent, name, false);
				googleDriveClient.bd(parent.P(), name.P());
				return;
			}
			case 9:
				azf.l(uploadStream);
				azf.D(0L);
				azf.i(path.P(), overwrite);
				return;
			case 10:
				if (!overwrite && provider10Client.i(path.P())) {
					throw new CryptoException(608, "Item with the same name already exists.");
				}
				provider10Client.l(uploadStream);
				provider10Client.D(0L);
				provider10Client.t(path.P());
				return;
			case 13:
				azh.l(uploadStream);
				azh.D(0L);
				azh.M(path.P(), overwrite);
				return;
			case 14:
				azi.l(uploadStream);
				azi.D(0L);
				azi.W(path.P(), overwrite);
				return;
			case 4: {
				ByteBuffer parent = new ByteBuffer();
				ByteBuffer name = new ByteBuffer();
				if (!overwrite && provider4Client.D(path.P())) {
					throw new CryptoException(608, "Item with the same name already exists.");
				}
				provider4Client.l(uploadStream);
				provider4Client.D(0L);
				ProviderHelper.t(path.P(), parent, name, false);
				provider4Client.j(parent.P(), name.P());
				return;
			}
			case 7: {
				ByteBuffer container = new ByteBuffer();
				ByteBuffer itemPath = new ByteBuffer();
				ProviderHelper.t(path.P(), container, itemPath, true);
				RequireRemotePath(container);
				azk.D(0L);
				azk.q(container.P());
				if (!overwrite) {
					bool exists = false;
					try {
						azk.gR(itemPath.P());
						exists = true;
					} catch (CryptoException) {
					}
					if (exists) {
						throw new CryptoException(608, "Item with the same name already exists.");
					}
				}
				azk.l(uploadStream);
				azk.ge(itemPath.P());
				return;
			}
			default:
				return;
			}
		}

		/// <summary>
		/// The source is remoteFile joined with remotePath, and the target is used as given, not
		/// joined with remotePath. Providers 0, 8 and 7 split both source and target with the flag
		/// true and require both containers before calling c(sourcePath, targetContainer,
		/// targetPath).
		/// </summary>
		private void CopyFileInternal(string target) {
			ByteBuffer path = new ByteBuffer();
			path.B(target);
			// The source must be set first; an empty remoteFile throws 604 before the client is
			// called.
			if (remoteFile.N() == 0) {
				throw new CryptoException(604, "Please specify a remote file for rename.");
			}
			path.o();
			CombineRemotePath(remoteFile.P(), remotePath.P(), path);
			switch (serviceProvider) {
			case 0: {
				ByteBuffer sourceContainer = new ByteBuffer();
				ByteBuffer sourcePath = new ByteBuffer();
				ByteBuffer targetContainer = new ByteBuffer();
				ByteBuffer targetPath = new ByteBuffer();
				ProviderHelper.t(path.P(), sourceContainer, sourcePath, true);
				ProviderHelper.t(target, targetContainer, targetPath, true);
				RequireRemotePath(targetContainer);
				RequireRemotePath(sourceContainer);
				this.I.q(sourceContainer.P());
				this.I.c(sourcePath.P(), targetContainer.P(), targetPath.P());
				return;
			}
			case 6:
				azureBlobClient.x(path.P(), target);
				return;
			case 11:
				azureFileClient.D(path.P(), target);
				return;
			case 12:
				backblazeB2Client.E(path.P(), target);
				return;
			case 1:
				((ProviderHelper)provider1Client).D().g();
				provider1Client.t(path.P(), target);
				return;
			case 8: {
				ByteBuffer sourceContainer = new ByteBuffer();
				ByteBuffer sourcePath = new ByteBuffer();
				ByteBuffer targetContainer = new ByteBuffer();
				ByteBuffer targetPath = new ByteBuffer();
				ProviderHelper.t(path.P(), sourceContainer, sourcePath, true);
				ProviderHelper.t(target, targetContainer, targetPath, true);
				RequireRemotePath(targetContainer);
				RequireRemotePath(sourceContainer);
				azd.q(sourceContainer.P());
				azd.c(sourcePath.P(), targetContainer.P(), targetPath.P());
				return;
			}
			case 2:
				((ProviderHelper)provider2Client).D().g();
				provider2Client.t(path.P(), target);
				return;
			case 3:
				((ProviderHelper)googleDriveClient).D().g();
				googleDriveClient.bO(path.P(), target);
				return;
			case 9:
				azf.r(path.P(), target);
				return;
			case 10:
				((ProviderHelper)provider10Client).D().g();
				provider10Client.g(path.P(), target);
				return;
			case 13:
				azh.c(path.P(), target);
				return;
			case 14:
				azi.l(path.P(), target);
				return;
			case 4:
				((ProviderHelper)provider4Client).D().g();
				provider4Client.N(path.P(), target);
				return;
			case 7: {
				ByteBuffer sourceContainer = new ByteBuffer();
				ByteBuffer sourcePath = new ByteBuffer();
				ByteBuffer targetContainer = new ByteBuffer();
				ByteBuffer targetPath = new ByteBuffer();
				ProviderHelper.t(path.P(), sourceContainer, sourcePath, true);
				ProviderHelper.t(target, targetContainer, targetPath, true);
				RequireRemotePath(sourceContainer);
				RequireRemotePath(targetContainer);
				azk.q(sourceContainer.P());
				azk.c(sourcePath.P(), targetContainer.P(), targetPath.P());
				return;
			}
			default:
				return;
			}
		}

		/// <summary>
		/// RunAction and SetRemotePath call this, so a remote path change or a new action during a
		/// running action fails with 143.
		/// </summary>
		private void EnsureIdle() {
			if (currentAction != ActionNone) {
				throw new CryptoException(143, "Busy performing current action");
			}
		}

		/// <summary>
		/// Used before any client call for providers 0, 8 and 7, whose operations need a non-empty
		/// container part from the path split. It throws 604 otherwise.
		/// </summary>
		private void RequireRemotePath(ByteBuffer container) {
			if (container.N() == 0) {
				throw new CryptoException(604, "RemotePath must be specified.");
			}
		}

		/// <summary>
		/// The result buffer starts from B(name). With N() at 0 nothing more is done, so an empty
		/// name is never joined with directory. A name for which SS("/") holds is kept without the
		/// directory. Otherwise the directory is loaded, gets "/" put ahead of it when SS("/")
		/// fails, and "/" and name are passed to S.
		/// </summary>
		private void CombineRemotePath(string name, string directory, ByteBuffer result) {
			result.B(name);
			if (result.N() > 0) {
				if (result.SS("/")) {
					return;
				}
				result.B(directory);
				if (result.N() > 0 && !result.SS("/")) {
					result.B("/");
					result.S(directory);
				}
				result.S("/");
				result.S(name);
			}
		}

		/// <summary>
		/// The answer is q() of a FileInfoPath built from files.S().
		/// </summary>
		private bool LocalFileExists(FileMaskList files) {
			bool exists = false;
			if (new FileInfoPath(files.S()).q()) {
				exists = true;
			}
			return exists;
		}

		/// <summary>
		/// Runs only when both the raw date and the configured output pattern give a positive N().
		/// The raw text is read against DateFormats and rewritten with the DateFormat option. An
		/// empty modified value therefore stays empty, and an empty DateFormat leaves every value
		/// as received.
		/// </summary>
		private void FormatDate(ByteBuffer date) {
			ByteBuffer format = new ByteBuffer();
			format.B(dateFormat.P());
			if (date.N() > 0 && format.N() > 0) {
				DateFormatter formatter = new DateFormatter(DateFormatter.S(date.P(), DateFormats, true));
				// For every provider except 1, a value for which SX("Z") holds has formatter.k()
				// passed back to formatter.x before output. Provider 1 values are written without
				// this step.
				if (serviceProvider != 1 && date.SX("Z")) {
					int offset = formatter.k();
					formatter.x(offset);
				}
				date.B(formatter.P(dateFormat.P()));
			}
		}

		/// <summary>
		/// FileComparer.q decides the match; ignoreCase comes from the IgnoreFileMaskCasing option.
		/// </summary>
		private bool MatchesFileMask(ByteBuffer name, ByteBuffer mask, bool ignoreCase) {
			return FileComparer.q(name.P(), mask.P(), ignoreCase);
		}

		/// <summary>
		/// segments gets E() first, so earlier content is not kept. Zero-length pieces returned by
		/// hc are skipped, so repeated separators never create empty segments.
		/// </summary>
		private void SplitPath(string path, string separator, PathSegments segments) {
			segments.E();
			string[] parts = StringUtil.hc(path, separator);
			for (int i = 0; i < parts.Length; i++) {
				if (parts[i].Length > 0) {
					segments.B(parts[i]);
				}
			}
		}

		/// <summary>
		/// The name is copied into a buffer only for mask matching. A null name leaves that buffer
		/// as constructed, while the stored item and the relayed event receive the original name.
		/// </summary>
		public void OnItemListed(string name, bool isDirectory, long size, string modified, string extra) {
			ByteBuffer itemName = new ByteBuffer();
			if (name != null) {
				itemName.B(name);
			}
			// Calls that arrive while no listing action is running are ignored.
			if (currentAction == ActionListDirectory) {
				// With no remote file set, every item is kept. Otherwise only names that match
				// remoteFile as a mask are kept, for example "*.txt" when the comparer accepts
				// that pattern.
				if (remoteFile.N() == 0 || MatchesFileMask(itemName, remoteFile, ignoreFileMaskCasing)) {
					ByteBuffer date = new ByteBuffer();
					date.B(modified);
					FormatDate(date);
					modified = date.P();
					// The stored item and the relayed event both carry the reformatted modified
					// time. Entries are added in arrival order, which is the order
					// NormalizedFileName indexes.
					UploadedItem item = new UploadedItem(name, modified, isDirectory, size, extra);
					listedItems.Add(item);
					RelayItemListed(name, isDirectory, size, modified);
				}
			}
		}

		/// <summary>
		/// This method and the six that follow forward their arguments unchanged to the session's
		/// own Relay methods, which pass them to eventSink.
		/// </summary>
		public void RelayStatusChanged(int status) {
			RelayStatus(status);
		}

		public void RelayLogMessage(int level, string message) {
			this.RelayLog(level, message);
		}

		public void RelayLogEntry(int code, string message, string type) {
			RelayError(code, message, type);
		}

		public void RelayTransferProgress(int direction, long bytesTransferred, long total, int percent) {
			RelayProgress(direction, bytesTransferred, total, percent);
		}

		public void RelayDataReceived(byte[] data, string name, string type, string value, bool[] flags) {
			RelayData(data, name, type, value, flags);
		}

		public void RelayTextMessage(string text) {
			this.RelayText(text);
		}

		public void RelayCode(int code) {
			RelayStatusCode(code);
		}

		/// <summary>
		/// When allowTransferEventOnly is set, gn() is called on the current provider's client
		/// first. The chunk is relayed in every case; an unknown provider number skips only the
		/// gn() step.
		/// </summary>
		public void ProcessChunk(int direction, long bytesTransferred, int percent, byte[] data) {
			if (allowTransferEventOnly) {
				switch (serviceProvider) {
				case 0:
					((ClientBase)this.I).gn();
					break;
				case 6:
					azureBlobClient.gn();
					break;
				case 11:
					azureFileClient.gn();
					break;
				case 12:
					backblazeB2Client.gn();
					break;
				case 1:
					provider1Client.gn();
					break;
				case 8:
					((ClientBase)azd).gn();
					break;
				case 2:
					provider2Client.gn();
					break;
				case 3:
					googleDriveClient.gn();
					break;
				case 9:
					((ClientBase)azf).gn();
					break;
				case 10:
					provider10Client.gn();
					break;
				case 13:
					((ClientBase)azh).gn();
					break;
				case 14:
					((ClientBase)azi).gn();
					break;
				case 4:
					provider4Client.gn();
					break;
				case 7:
					((ClientBase)azk).gn();
					break;
				}
			}
			RelayChunk(direction, bytesTransferred, percent, data);
		}

		/// <summary>
		/// This and the following Relay methods send their arguments to eventSink unchanged when it
		/// is set, and return without effect when it is null.
		/// </summary>
		public void RelayItemListed(string name, bool isDirectory, long size, string modified) {
			if (eventSink != null) {
				eventSink.RelayItemListed(name, isDirectory, size, modified);
			}
		}

		public void RelayStatus(int status) {
			if (eventSink != null) {
				eventSink.RelayStatus(status);
			}
		}

		/// <summary>
		/// Overrides the base class's logging so that log entries reach the owner's sink as well.
		/// </summary>
		public override void RelayLog(int level, string message) {
			if (eventSink != null) {
				eventSink.RelayLog(level, message);
			}
		}

		/// <summary>
		/// ApplyFirewall and ApplyLocalHost also use this to report a reconnect, with code 1 and
		/// type "Info".
		/// </summary>
		public void RelayError(int code, string message, string type) {
			if (eventSink != null) {
				eventSink.RelayError(code, message, type);
			}
		}

		public void RelayProgress(int direction, long bytesTransferred, long total, int percent) {
			if (eventSink != null) {
				eventSink.RelayProgress(direction, bytesTransferred, total, percent);
			}
		}

		public void RelayData(byte[] data, string name, string type, string value, bool[] flags) {
			if (eventSink != null) {
				eventSink.RelayData(data, name, type, value, flags);
			}
		}

		public void RelayText(string text) {
			if (eventSink != null) {
				eventSink.RelayText(text);
			}
		}

		public void RelayStatusCode(int code) {
			if (eventSink != null) {
				eventSink.RelayStatusCode(code);
			}
		}

		/// <summary>
		/// ProcessChunk always ends here, so every chunk reaches the owner when a sink is set.
		/// </summary>
		public void RelayChunk(int direction, long bytesTransferred, int percent, byte[] data) {
			if (eventSink != null) {
				eventSink.RelayChunk(direction, bytesTransferred, percent, data);
			}
		}
	}
}
