/*
 * Holds one trading-partner profile and turns some of its settings into certificate handles. The
 * profile is read from an XML configuration file under a data directory. LoadPartner clears the
 * settings, then reads one of two files: me.cfg in the data directory for the name "self", or
 * partner.cfg in an encoded per-partner subdirectory for any other name. Each node under the
 * profile root becomes a setting, except DataDir, which changes the data directory. Of the event
 * callbacks, only OnError reaches the listener.
 */
using DataAccess;
using System;
using System.Collections;
using System.IO;

namespace DataAccess
{
	internal sealed partial class ProfileManager : EmptyBytes, IEdiWriter
	{
		/// <summary>
		/// Reused for every load: it is finished and set back to DOM building before each parse,
		/// because settings are read from its DOM.
		/// </summary>
		private XmlTextParser parser;

		/// <summary>
		/// Set only when the constructor's owner is a ProfileListener; otherwise partner-directory
		/// resolution and error forwarding are skipped.
		/// </summary>
		private ProfileListener listener;

		/// <summary>
		/// Empty means unset, which makes SelectPartner throw error 602; relative certificate store
		/// paths are also retried against it.
		/// </summary>
		private string dataDirectory = "";

		private string partnerName = "";

		private bool profileReset = true;

		private Hashtable settings = new Hashtable();

		public ProfileManager(object owner, object context)
			: base(context)
		{
			if (owner is ProfileListener)
			{
				listener = (ProfileListener)owner;
			}
			parser = new XmlTextParser(this, context);
			// ResetProfile uses the parser, so it must run after the parser is created.
			ResetProfile();
		}

		/// <summary>
		/// Rewrites the codec output in three ways: '*' becomes "%2a", "%20" becomes a space only
		/// when at least one character follows it, and a trailing '.' becomes "%2E". For an output
		/// of "A%20B", the '%' at index 1 is below 5 - 3, so the result is "A B"; for "A%20" the
		/// text stays unchanged.
		/// </summary>
		public static string EncodePartnerDirectory(string partner)
		{
			HexCodec codec = new HexCodec(null, new object());
			codec.SetInput(StringUtil2.GetBytes(partner));
			codec.SetMode(3);
			codec.SetFormat(2);
			string encoded = StringUtil2.GetString(codec.Encode());
			TextBuffer2 builder = new TextBuffer2();
			for (int index = 0; index < encoded.Length; index++)
			{
				char ch = encoded[index];
				if (ch == '*')
				{
					builder.Append("%2a");
				}
				else if (index < encoded.Length - 3 && ch == '%' && encoded[index + 1] == '2' && encoded[index + 2] == '0')
				{
					builder.Append(' ');
					// Together with the loop increment, this moves past all three characters of
					// "%20".
					index += 2;
				}
				else if (index == encoded.Length - 1 && ch == '.')
				{
					builder.Append("%2E");
				}
				else
				{
					builder.Append(ch);
				}
			}
			return builder.ToText();
		}

		/// <summary>
		/// Without a store the result is null. With no store type given, the type depends on the
		/// password and the store file: 2 or 3 with a password, 8 or 9 without, and the first of
		/// each pair when the file exists. A missing subject becomes "*".
		/// </summary>
		private CertificateHandle CreateCertificate(string storeTypeText, string store, string password, string subject)
		{
			if (store == null)
			{
				return null;
			}
			int storeType = 0;
			if (storeTypeText == null)
			{
				TempFile file = new TempFile(store);
				if (!file.Exists() && !file.IsAbsolute())
				{
					file = new TempFile(dataDirectory + TempFile.GetSeparatorChar() + store);
				}
				if (password != null)
				{
					if (file.Exists())
					{
						storeType = 2;
					}
					else
					{
						storeType = 3;
					}
				}
				else if (file.Exists())
				{
					storeType = 8;
				}
				else
				{
					storeType = 9;
				}
			}
			else
			{
				storeType = int.Parse(storeTypeText);
			}
			if (subject == null)
			{
				subject = "*";
			}
			return new CertificateHandle(storeType, store, password, subject);
		}

		/// <summary>
		/// Feeds a file path or XML text to the parser and adds each node selected under the root
		/// to settings, without clearing them first. With no root name, the root element decides:
		/// MyInfo sets the partner to "self", PartnerInfo takes the partner from its Organization
		/// text, and anything else throws error 607.
		/// </summary>
		private void LoadProfile(string source, string rootName, bool isFile)
		{
			parser.Finish();
			parser.SetBuildDom(true);
			int count = 0;
			if (isFile)
			{
				parser.ParseFile(source);
			}
			else
			{
				parser.FeedString(source);
			}
			if (rootName == null)
			{
				parser.ValidatePath("/[1]");
				string name = parser.GetDomName();
				if (name.Equals("MyInfo"))
				{
					rootName = "MyInfo";
					partnerName = "self";
				}
				else if (name.Equals("PartnerInfo"))
				{
					rootName = "PartnerInfo";
					parser.ValidatePath("/PartnerInfo/Organization");
					partnerName = parser.GetDomText();
				}
				else
				{
					string message = "Invalid aggregate, the root element should either be MyInfo or PartnerInfo.";
					throw new EdiException(607, message);
				}
			}
			parser.ValidatePath("/" + rootName);
			ObjectList3 nodes = parser.GetSelectedNodes();
			count = nodes.Count;
			for (int index = 0; index < count; index++)
			{
				EdiDocumentNode node = (EdiDocumentNode)nodes[index];
				string key = node.GetName();
				string value = node.GetText();
				// Goes through SetDataDirectory, so a bad DataDir throws error 601 partway through
				// a load.
				if (key.Equals("DataDir"))
				{
					SetDataDirectory(value);
				}
				else
				{
					DictionaryUtil.Put(settings, key, value);
				}
			}
		}

		private void LoadSelfProfile()
		{
			try
			{
				// A missing me.cfg leaves the self profile empty without error; any load failure
				// is rethrown as error 604.
				TempFile file = new TempFile(dataDirectory + TempFile.GetSeparator() + "me.cfg");
				if (file.Exists())
				{
					LoadProfile(file.GetPath(), "MyInfo", isFile: true);
				}
			}
			catch (Exception ex)
			{
				string message = "Cannot load self profile: " + EdiException.Describe(ex);
				throw new EdiException(604, message);
			}
		}

		private void SelectPartner(string partner, bool notify)
		{
			// Both checks run before settings is replaced, so a rejected call keeps the current
			// profile.
			if (dataDirectory == null || dataDirectory.Length == 0)
			{
				throw new EdiException(602, "This operation requires data directory to be set.");
			}
			if (partner == null || partner.Equals(""))
			{
				throw new EdiException(606, "Partner name not specified.");
			}
			// Settings are dropped before loading, so a failed load leaves an empty profile under
			// the new partner name.
			settings = new Hashtable();
			partnerName = partner;
			if (StringUtil2.AreEqual(partner, "self"))
			{
				LoadSelfProfile();
			}
			else
			{
				LoadPartnerProfile(partner, notify);
			}
		}

		private void LoadPartnerProfile(string partner, bool notify)
		{
			try
			{
				// A one-element array lets the listener replace the directory path in place before
				// it is used.
				string[] directories = new string[1]
				{
					dataDirectory + TempFile.GetSeparator() + EncodePartnerDirectory(partner)
				};
				if (notify && listener != null)
				{
					listener.OnResolvePartnerDirectory(partner, directories);
				}
				TempFile file = new TempFile(directories[0] + TempFile.GetSeparator() + "partner.cfg");
				if (file.Exists())
				{
					LoadProfile(file.GetPath(), "PartnerInfo", isFile: true);
					return;
				}
				// Caught just below and rethrown as a second 606 whose message adds the "Cannot
				// load partner profile." prefix.
				string message = "No such partner. [" + partner + "] Directory expected [" + EncodePartnerDirectory(partner) + "]";
				throw new EdiException(606, message);
			}
			catch (Exception ex)
			{
				string message = "Cannot load partner profile. " + EdiException.Describe(ex);
				throw new EdiException(606, message);
			}
		}

		public void SetDataDirectory(string directory)
		{
			// Null or empty is stored as given and unsets the directory; anything else must be an
			// existing directory.
			if (directory == null || directory.Equals(""))
			{
				dataDirectory = directory;
				return;
			}
			try
			{
				TempFile file = new TempFile(directory);
				if (!file.IsDirectory())
				{
					throw new EdiException(601, "Cannot access data directory.");
				}
				dataDirectory = directory;
			}
			catch (Exception)
			{
				// Every failure, including the 601 thrown above, becomes the same 601.
				throw new EdiException(601, "Cannot access data directory.");
			}
		}

		public string GetAsyncMdnUrl()
		{
			return (string)DictionaryUtil.Get(settings, "AsyncMDNUrl");
		}

		public string GetOrganization()
		{
			return (string)DictionaryUtil.Get(settings, "Organization");
		}

		/// <summary>
		/// No EncryptionCert setting gives null; an absent store type, password or subject falls to
		/// the defaults in CreateCertificate.
		/// </summary>
		public CertificateHandle GetEncryptionKey()
		{
			string storeType = (string)DictionaryUtil.Get(settings, "EncryptionCertStoreType");
			string subject = (string)DictionaryUtil.Get(settings, "EncryptionCertSubject");
			string store = (string)DictionaryUtil.Get(settings, "EncryptionCert");
			if (store == null)
			{
				return null;
			}
			string password = (string)DictionaryUtil.Get(settings, "EncryptionCertPassword");
			return CreateCertificate(storeType, store, password, subject);
		}

		public void LoadPartner(string partner)
		{
			SelectPartner(partner, notify: true);
		}

		public string GetSetting(string key)
		{
			return (string)DictionaryUtil.Get(settings, key);
		}

		/// <summary>
		/// Also clears the data directory, so LoadPartner fails until one is set again.
		/// </summary>
		public void ResetProfile()
		{
			parser.Finish();
			parser.SetBuildDom(true);
			dataDirectory = "";
			partnerName = "";
			profileReset = true;
			settings.Clear();
		}

		public void OnStatusChanged(string status)
		{
		}

		public void OnWarning(string message)
		{
		}

		public void OnMessageReceived(string messageId, string source, string details, bool flag)
		{
		}

		public void OnMessageSent(string messageId)
		{
		}

		public void OnError(int code, string message)
		{
			if (listener != null)
			{
				listener.OnError(code, message);
			}
		}

		public void OnAttachmentsReceived(string messageId, string[] files)
		{
		}

		public void OnAcknowledgmentReceived(string messageId)
		{
		}

		public void OnAcknowledgmentSent(string messageId)
		{
		}

		public void OnRetryScheduled(string messageId)
		{
		}

		public void OnTransmissionCompleted(string messageId, string details)
		{
		}

		public void OnMessageStored(string messageId, string source, string details, bool flag)
		{
		}

		public void OnMessageFailed(string messageId, string reason)
		{
		}
	}
}
