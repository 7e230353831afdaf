/*
 * Loads trading-partner profile settings from XML configuration files kept under a data directory,
 * and builds certificate descriptors from those settings. LoadPartner goes through LoadProfile,
 * which clears the settings table and then calls either LoadSelfProfile ("me.cfg") or
 * LoadPartnerProfile ("partner.cfg" in an encoded sub-directory). Both reach LoadProfileXml, which
 * fills the shared settings table that the getters read. The data directory must be set before any
 * load, either directly or from a "DataDir" entry in a file already read. Errors are raised as
 * ProtocolException with numeric codes, and errors passed to ReportError are forwarded to the
 * optional listener.
 */
using System;
using System.Collections;

namespace ODataProvider
{
	internal  sealed partial class ProfileManager : Buffers, IAuthEvents
		{
		/// <summary>
		/// A listener object that does not implement IProfileListener is ignored, which leaves
		/// listener null so partner-directory notices and ReportError forwarding are skipped.
		/// </summary>
		public ProfileManager(System.Object listenerObject, System.Object context):base(context)
			{
			if (listenerObject is IProfileListener)
				{
				listener = (IProfileListener) listenerObject;
				}
			// xmlReader must be created before Reset runs, because Reset calls into the reader.
			xmlReader = new XmlDocumentReader(this, context);
			Reset();
			}

		/// <summary>
		/// Produces the partner's directory name from a partner name, used both to build the path
		/// and in the "No such partner" message.
		/// </summary>
		public static string EncodeDirectoryName(string expr)
		{
			TemplateWriter uri = new TemplateWriter(null, new System.Object());
			uri.l(StringHelper.WM(expr));
			uri.u(3);
			uri.Qx(2);
			string encodedPath = StringHelper.WN(uri.A());
			// Post-processes the encoded text one character at a time, e.g. "A%20B*." becomes "A
			// B%2a%2E".
			EdiValueSink sb = new EdiValueSink();
			for(int i=0; i<encodedPath.Length;i++)
			{
				char c = encodedPath[i];
				if (c == '*')
					sb.pa("%2a");
				else if(i<encodedPath.Length-3 && c=='%' && encodedPath[i+1]=='2' && encodedPath[i+2]=='0')
				{
					sb.pa(' ');
					i=i+2;
				}
				else if(i==encodedPath.Length-1 && c=='.')
					sb.pa("%2E");
				else
					sb.pa(c);
			}
			return sb.pq();
		}
	
		/// <summary>
		/// Returns null when there is no certificate file; otherwise storeType, when given, must be
		/// numeric text, since Int32.Parse throws on anything else.
		/// </summary>
		private Envelope CreateCertificate(string storeType, string certFile, string password, string subject)
			{
			if (certFile == null)
				{
				return null;
				}
			int storeTypeId = 0;
			if (storeType == null)
				{
				SchemaPath file = new SchemaPath(certFile);
				// When neither check on the given path passes, the name is retried under
				// dataDirectory, and certFile is replaced only if that combined path passes the N
				// check.
				if (!file.N() && !file.uO())
					{
					string resolvedFile = dataDirectory + SchemaPath.uw().ToString() + certFile;
					file = new SchemaPath(resolvedFile);
					if (file.N())
						{
						certFile = resolvedFile;
						}
					}
				// With no explicit store type the id is chosen from two facts: whether a password
				// is present (2 or 3) or absent (8 or 9), and whether the final path passes the N
				// check (the lower value of each pair).
				if (password != null)
					{
					if (file.N())
						{
						storeTypeId = 2;
						}
					else
						{
						storeTypeId = 3;
						}
					}
				else
					{
					if (file.N())
						{
						storeTypeId = 8;
						}
					else
						{
						storeTypeId = 9;
						}
					}
				}
			else
				{
				storeTypeId = System.Int32.Parse(storeType);
				}
			if (subject == null)
				{
				// A missing subject defaults to "*".
				subject = "*";
				}

			return new Envelope(storeTypeId, certFile, password, subject);
			}
	
		/// <summary>
		/// rootName null means the root is detected: "MyInfo" sets partnerName to "self",
		/// "PartnerInfo" takes partnerName from its Organization element, and any other root throws
		/// 607.
		/// </summary>
		private void LoadProfileXml(string source, string rootName, bool fromFile)
			{
			xmlReader.Ye();
			xmlReader.mm(true);
			int count = 0;
			if (fromFile == true)
				{
				xmlReader.JK(source);
				}
			else
				{
				xmlReader.hw(source);
				}
			ArrayList nodes;
			if (rootName == null)
				{
				xmlReader.mY("/[1]");
				string rootTag = xmlReader.TW();
				if (rootTag.Equals("MyInfo"))
					{
					rootName = "MyInfo";
					partnerName = "self";
					}
				else
					{
					if (rootTag.Equals("PartnerInfo"))
						{
						rootName = "PartnerInfo";
						xmlReader.mY("/PartnerInfo/Organization");
						partnerName = xmlReader.TF();
						}
					else
						{
						string message = "Invalid aggregate, the root element should either be MyInfo or PartnerInfo.";
						throw new ProtocolException(607, message);
						}
					}
				}
			xmlReader.mY("/" + rootName);
			nodes = xmlReader.TC();
			count = nodes.Count;
			// Every child of the root becomes a setting, except "DataDir", which goes through
			// SetDataDirectory and so is validated and can throw 601.
			for (int i = 0; i < count; ++i)
				{
				XmlNode node = (XmlNode) nodes[i];
				string key = node.K();
				string value = node.Sr();
				if (key.Equals("DataDir"))
					{
					SetDataDirectory(value);
					}
				else
					{
					CollectionHelper.d(settings, key, value);
					}
				}
			}
	
		/// <summary>
		/// A missing me.cfg is not an error and leaves the settings empty; every exception raised
		/// while loading, including 607 or 601, is rethrown as 604.
		/// </summary>
		private void LoadSelfProfile()
			{
			try
				{
				SchemaPath file = new SchemaPath(dataDirectory + SchemaPath.A() + "me.cfg");
				if (file.N())
					{
					LoadProfileXml(file.Z(), "MyInfo", true);
					}
				}
			catch (System.Exception ex)
				{
				string message = "Cannot load self profile: " + ProtocolException.K(ex);
				throw new ProtocolException(604, message);
				}
			}
	
		/// <summary>
		/// Replaces the settings table before loading, so values from a previously loaded partner
		/// do not survive a later load.
		/// </summary>
		private void LoadProfile(string name, bool notify)
			{
			if (dataDirectory == null || dataDirectory.Length == 0)
				{
				throw new ProtocolException(602, "This operation requires data directory to be set.");
				}
			if (name == null || name.Equals(""))
				{
				throw new ProtocolException(606, "Partner name not specified.");
				}
			settings = new System.Collections.Hashtable();
			partnerName = name;
			if (StringHelper.SQ(name, "self"))
				{
				LoadSelfProfile();
				}
			else
				{
				LoadPartnerProfile(name, notify);
				}
			}
	
		/// <summary>
		/// The listener is notified with the partner directory before partner.cfg is looked for.
		/// The "No such partner" 606, and any listener exception, is caught below and rethrown as a
		/// new 606 with the "Cannot load partner profile." prefix.
		/// </summary>
		private void LoadPartnerProfile(string name, bool notify)
			{
			try
				{
				string[] directories = new string[1];
				directories[0] = dataDirectory + SchemaPath.A() + EncodeDirectoryName(name);
	
				if (notify && listener != null)
					{
					listener.V(name, directories);
					}
				SchemaPath file = new SchemaPath(directories[0] + SchemaPath.A() + "partner.cfg");
				if (file.N())
					{
					LoadProfileXml(file.Z(), "PartnerInfo", true);
					}
				else
					{
					string message = "No such partner. [" + name + "] Directory expected [" + EncodeDirectoryName(name) + "]";
					throw new ProtocolException(606, message);
					}
				}
			catch (System.Exception ex)
				{
				string message = "Cannot load partner profile. " + ProtocolException.K(ex);
				throw new ProtocolException(606, message);
				}
			}
	
		/// <summary>
		/// Null or empty clears the directory without checks; otherwise the path must pass the uy
		/// check, and on failure 601 is thrown with dataDirectory left unchanged.
		/// </summary>
		public void SetDataDirectory(string path)
			{
			if (path == null || path.Equals(""))
				{
				dataDirectory = path;
				}
			else
				{
				try
					{
					SchemaPath directory = new SchemaPath(path);
					if (!directory.uy())
						{
						throw new ProtocolException(601, "Cannot access data directory.");
						}

					dataDirectory = path;
					}
				catch (System.Exception)
					{
					throw new ProtocolException(601, "Cannot access data directory.");
					}
				}
			}

		private XmlDocumentReader xmlReader;
		private IProfileListener listener;
		internal static byte[] sharedBuffer;
		private string dataDirectory = "";
		private string partnerName = "";
		private bool defaultState = true;
		/// <summary>
		/// Filled by LoadProfileXml, and read by the getters below through CollectionHelper.i.
		/// </summary>
		private System.Collections.Hashtable settings = new System.Collections.Hashtable();
		public string GetAsyncMdnUrl()
			{
			return (string) CollectionHelper.i(settings, "AsyncMDNUrl");
			}
		public string GetOrganization()
			{
			return (string) CollectionHelper.i(settings, "Organization");
			}
		/// <summary>
		/// Returns null when no "EncryptionCert" setting exists, before the password is read.
		/// </summary>
		public Envelope GetEncryptionCertificate()
			{
			string storeType = (string) CollectionHelper.i(settings, "EncryptionCertStoreType");
			string subject = (string) CollectionHelper.i(settings, "EncryptionCertSubject");
			string certFile = (string) CollectionHelper.i(settings, "EncryptionCert");
			if (certFile == null)
				{
				return null;
				}
			string password = (string) CollectionHelper.i(settings, "EncryptionCertPassword");
			return CreateCertificate(storeType, certFile, password, subject);
			}
		public void LoadPartner(string name)
			{
			LoadProfile(name, true);
			}
		public string GetSetting(string name)
			{
			return (string) CollectionHelper.i(settings, name);
			}
		/// <summary>
		/// Clears the directory, partner name and settings; called from the constructor.
		/// </summary>
		public void Reset()
			{
			xmlReader.Ye();
			xmlReader.mm(true);
			dataDirectory = "";
			partnerName = "";
			defaultState = true;
			settings.Clear();
			}
		public void OnMessageStart(string name)
			{
			// Ignored
			}
		public void OnMessageEnd(string name)
			{
			// Ignored
			}
		public void OnSegmentStart(string name, string tag, string value, bool flag)
			{
			// Ignored
			}
		public void OnGroupStart(string name)
			{
			// Ignored
			}
		/// <summary>
		/// Errors are dropped when no listener was supplied.
		/// </summary>
		public override void ReportError(int code, string message)
			{
			if (listener != null)
				{
				listener.a(code, message);
				}
			}
		public void OnFilesReceived(string name, string[] files)
			{
			// Ignored
			}
		public void OnGroupEnd(string name)
			{
			// Ignored
			}
		public void OnSegmentEnd(string name)
			{
			// Ignored
			}
		public void OnElementStart(string name)
			{
			// Ignored
			}
		public void OnElementValue(string name, string value)
			{
			// Ignored
			}
		public void OnElementEnd(string name, string tag, string value, bool flag)
			{
			// Ignored
			}
		public void OnAttributeValue(string name, string value)
			{
			// Ignored
			}
		}
	}
