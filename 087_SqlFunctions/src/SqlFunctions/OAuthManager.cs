/*
 * Decides whether a connection needs an OAuth token and, if it does, loads, rates, obtains or
 * refreshes the token and persists it to the connection's token store. Authenticate is the central
 * path: it checks IsOAuthRequired, resolves the auth scheme, reads stored settings under a static
 * lock, rates the token with GetTokenState and calls ObtainToken. ObtainToken runs the
 * GetOAuthAccessToken or RefreshOAuthAccessToken request through ExecuteRequest and applies the
 * returned row. The Settings table maps each "_persist_" key to its plain property name, and that
 * mapping drives serializing, copying back and applying token results. Around store work a number
 * is set under "oauth" and removed in finally, logged as acquireLock and releaseLock.
 */
using System;
using System.IO;
using EvdeFen.Sql;
using EvdeFen.Support;
using EvdeFen.Sql.Expressions;
using EvdeFen.Sql.Lite;
using EvdeFen.Sql.Design;
using EvdeFen.Sql.Connection;
using EvdeFen.Sql.Mapping;
using EvdeFen.Sql.Keys;
using EvdeFen.Sql.Parser;
using EvdeFen.Sql.Serialization;
using EvdeFen.Sql.Metadata;
namespace SqlFunctions
{
	internal class OAuthManager
	{
		/// <summary>
		/// Set from the constructor argument. It stays null when the argument is neither
		/// ProviderConnection2 nor IDataContext.
		/// </summary>
		protected internal ProviderConnection2 Connection;

		/// <summary>
		/// Built lazily by GetMetadataCache and reused afterwards.
		/// </summary>
		private MetadataCacheManager metadataCache;

		/// <summary>
		/// Monitor used only for the 50 ms polling waits while a near-expiry token's lease time
		/// runs out.
		/// </summary>
		private static object waitLock = new object();

		/// <summary>
		/// Pairs of values: each even index is a prefix matched against the stored text, and the
		/// odd index after it names the cipher. "encrypted:AES256:" cannot match
		/// "encrypted:AES256PK:..." because the colon clashes with the "P", so the order of pairs
		/// does not matter.
		/// </summary>
		public static string[] EncryptionPrefixes = new string[]
		{
			"encrypted:AES256:",
			"AES256",
			"encrypted:AES256PK:",
			"AES256PK",
			"encrypted:AES256PKNEW:",
			"AES256PKNEW",
			"encrypted:PASSWORD:",
			"PASSWORD"
		};

		/// <summary>
		/// Static, so every manager in the process serializes reading, rating and rewriting the
		/// stored token with every other.
		/// </summary>
		private static object tokenLock = new object();

		/// <summary>
		/// Re-entrancy guard: while it is set, nested IsOAuthRequired calls return false.
		/// </summary>
		protected internal bool IsChecking;

		/// <summary>
		/// Set by RequestRefresh. It makes GetTokenState answer None, which forces a new token, and
		/// Authenticate clears it afterwards.
		/// </summary>
		protected internal bool RefreshRequested;

		/// <summary>
		/// Set to 1 in the constructor and never changed in this class. Values 2 to 4 would switch
		/// Authenticate to the check that needs only a client id.
		/// </summary>
		private int oauthFlow;

		/// <summary>
		/// Scheme names treated as OAuth. Matching ignores case, so the mixed-case entry also
		/// matches lowercase input.
		/// </summary>
		private static readonly string[] OAuthSchemes = new string[]
		{
			"azuread",
			"awsazuread",
			"azuremsi",
			"azurepassword",
			"oauth",
			"oauth2",
			"oauthclient",
			"oauthimplicit",
			"oauthjwt",
			"oauthpassword",
			"oauthpkce",
			"oauthsaml1",
			"oauthsaml2",
			"pkce",
			"gcpinstanceaccount",
			"azureserviceprincipal",
			"AzureADOpenID",
			"sharepointoauth",
			"genericoauth"
		};

		/// <summary>
		/// Schemes for which GetOAuthMode returns 1, whatever InitiateOAuth says.
		/// </summary>
		private static readonly string[] ClientSchemes = new string[]
		{
			"azuremsi",
			"azurepassword",
			"azureserviceprincipal",
			"gcpinstanceaccount",
			"oauthclient",
			"oauthjwt",
			"oauthpassword",
			"oauthsaml1",
			"oauthsaml2"
		};

		/// <summary>
		/// Maps "_persist_x" to "x". InitPersistedKeys fills it once, and the serialize, copy and
		/// apply methods walk its keys.
		/// </summary>
		protected internal TypedHashtable<string, string> Settings;

		/// <summary>
		/// Together with throwsTokenStoreException, decides whether store read and write failures
		/// throw or are only logged.
		/// </summary>
		private bool storeErrorsEnabled;

		private bool throwsTokenStoreException;

		/// <summary>
		/// Read from EncryptOAuthSettings, default true. When it is on, writes are encrypted even
		/// without an OAuthEncryptKey, and CreateCipher then falls back to PASSWORD.
		/// </summary>
		protected internal bool EncryptSettings;

		/// <summary>
		/// Ratings from GetTokenState. None means there is no token or a refresh was requested.
		/// Unknown means expiry data is missing. ExpiringSoon means the refresh threshold is passed
		/// but the token is not yet 2 s past its end.
		/// </summary>
		public enum TokenState
		{
			Valid,
			Expired,
			ExpiringSoon,
			Unknown,
			None
		}

		/// <summary>
		/// Always registers expiry and timestamp. It then adds every "ado" connection property
		/// whose value at index 13 reads "true", keyed as "_persist_" plus its lowercased name.
		/// </summary>
		private static void InitPersistedKeys(TypedHashtable<string, string> settings)
		{
			settings.Put("_persist_oauthexpiresin", "oauthexpiresin");
			settings.Put("_persist_oauthtokentimestamp", "oauthtokentimestamp");
			RowSegmentReader reader = ConnectionDefaults.GetProperties("ado");
			while (reader.Advance())
			{
				string name = StringUtil2.ToLower(reader.GetValueAt(0));
				bool flag = StringUtil2.EqualsIgnoreCase(reader.GetValueAt(13), "true");
				if (flag)
				{
					settings.Put("_persist_" + name, name);
				}
			}
		}

		public OAuthManager(EvdeFen.Sql.IDataConnection connection)
		{
			bool flag = connection is ProviderConnection2;
			if (flag)
			{
				this.Connection = (ProviderConnection2)connection;
			}
			else
			{
				bool flag2 = connection is IDataContext;
				if (flag2)
				{
					this.Connection = ((IDataContext)connection).GetEngineMode();
				}
			}
			this.storeErrorsEnabled = true;
			this.oauthFlow = 1;
			this.throwsTokenStoreException = true;
			this.EncryptSettings = true;
			this.Settings = new TypedHashtable<string, string>();
			OAuthManager.InitPersistedKeys(this.Settings);
			// Replaces the defaults set just above with connection options. For the throw flag,
			// the DbOptions setting is used only when ThrowsTokenStoreException itself is absent.
			this.EncryptSettings = this.Connection.GetBoolOption("EncryptOAuthSettings", true);
			this.throwsTokenStoreException = this.Connection.GetBoolOption("ThrowsTokenStoreException", this.Connection.IsOptionEnabled(DbOptions.ThrowsTokenStoreException));
		}

		public void RefreshIfNeeded()
		{
			// Authenticate repeats this check itself.
			bool flag = this.IsOAuthRequired();
			if (flag)
			{
				this.EnsureAuthenticated();
			}
		}

		/// <summary>
		/// Rewrites the stored settings under both the static lock and the store lease. It first
		/// stores an empty string for every "_persist_" key on the connection, then writes with
		/// force set so the store entry is replaced even if the text comes out empty.
		/// </summary>
		public void SaveTokenUnderLock()
		{
			object obj = OAuthManager.tokenLock;
			lock (obj)
			{
				IConfigStore store = this.Connection.GetTokenStore();
				// Nothing is saved without a store or without an existing "oauth" entry.
				bool flag = store == null || !store.Contains("oauth");
				if (!flag)
				{
					// Lease value is the connection timeout in milliseconds; a 30 s timeout gives
					// 30000.
					int num = this.Connection.GetTimeoutSeconds() * 1000;
					try
					{
						long num2 = SystemHelpers.NowUnixMillis();
						store.SetNumber("oauth", num);
						long num3 = SystemHelpers.NowUnixMillis();
						this.Connection.LogMessage("acquireLock operation took " + (num3 - num2) + " ms", 4, "AUTH", "Messag");
						ItemEnumerator keys = this.Settings.GetKeyReader();
						while (keys.MoveNext())
						{
							string key = (string)keys.GetCurrent();
							this.Connection.StoreProperty(key, "");
						}
						this.WriteStoredSettings(store, true);
					}
					finally
					{
						long num4 = SystemHelpers.NowUnixMillis();
						store.Remove("oauth");
						long num5 = SystemHelpers.NowUnixMillis();
						this.Connection.LogMessage("releaseLock operation took " + (num5 - num4) + " ms", 4, "AUTH", "Messag");
					}
				}
			}
		}

		protected internal bool IsOAuthRequired()
		{
			bool isChecking = this.IsChecking;
			bool result;
			if (isChecking)
			{
				result = false;
			}
			else
			{
				try
				{
					// Set before any option or cache work and cleared in finally, so calls made
					// while this runs answer false instead of recursing.
					this.IsChecking = true;
					string useOAuth = this.Connection.GetOptionString(DbOptions.UseOAuth);
					// UseOAuth must be "*" or "Always". Under "*", a non-zero mode also needs
					// GetOAuthAccessToken.mirorel to exist in the metadata cache, and "Always"
					// skips that lookup.
					bool flag = !"*".Equals(useOAuth) && !"Always".Equals(useOAuth);
					if (flag)
					{
						result = false;
					}
					else
					{
						int num = this.GetOAuthMode();
						bool flag2 = false;
						bool flag3 = num == 0;
						if (flag3)
						{
							flag2 = false;
						}
						else
						{
							flag2 = true;
						}
						bool flag4 = flag2 && !"Always".Equals(useOAuth);
						if (flag4)
						{
							bool flag5 = this.GetMetadataCache().FindFile("GetOAuthAccessToken.mirorel") == null;
							if (flag5)
							{
								flag2 = false;
							}
						}
						result = flag2;
					}
				}
				finally
				{
					this.IsChecking = false;
				}
			}
			return result;
		}

		/// <summary>
		/// Loads the stored text, decrypts and parses it, and copies each pair into the connection.
		/// cipherType[0] receives the matched cipher name; for plain text it keeps the caller's
		/// value, which is null from Authenticate.
		/// </summary>
		private void ReadStoredSettings(string[] cipherType, IConfigStore store)
		{
			bool flag = store == null || !store.Contains("oauth");
			if (!flag)
			{
				string text = null;
				try
				{
					long num = SystemHelpers.NowUnixMillis();
					text = store.GetValue("oauth");
					long num2 = SystemHelpers.NowUnixMillis();
					this.Connection.LogMessage("readToken operation took " + (num2 - num) + " ms", 4, "AUTH", "Messag");
				}
				catch (Exception ex)
				{
					this.Connection.LogMessage(StringUtil2.Format("Warning: An error was encountered when reading the OAuthSettings: [{0}]. Please try running the application as Administrator or setting 'OAuthSettingsLocation' to an accessible location on disk.", new object[]
					{
						StringUtil2.GetMessage(ex)
					}), 2, "AUTH", "Messag");
					// A failed read is logged at level 2 and thrown only when both flags allow it.
					// Otherwise the text stays null and nothing is loaded.
					bool flag2 = this.storeErrorsEnabled && this.throwsTokenStoreException;
					if (flag2)
					{
						throw ErrorFactory2.CreateWithCause("CredentialsException", "An error was encountered when reading the OAuthSettings: [{0}]. Please try running the application as Administrator or setting 'OAuthSettingsLocation' to an accessible location on disk.", ex, new object[]
						{
							StringUtil2.GetMessage(ex)
						});
					}
				}
				bool flag3 = !StringUtil2.IsNullOrEmpty(text);
				if (flag3)
				{
					string text2 = this.GetSetting("OAuthEncryptKey");
					TypedHashtable<string, string> values = OAuthManager.DecryptAndParse(text, text2, cipherType);
					ItemEnumerator keys = values.GetKeyReader();
					while (keys.MoveNext())
					{
						string text3 = (string)keys.GetCurrent();
						this.Connection.StoreProperty(text3, values.Get(text3));
					}
				}
			}
		}

		private void WriteStoredSettings(IConfigStore store, bool force)
		{
			bool flag = store == null;
			if (!flag)
			{
				// An explicit key selects AES256PKNEW. With no key but EncryptSettings on,
				// CreateCipher substitutes PASSWORD with the default salt.
				string text = this.GetSetting("OAuthEncryptKey");
				EncryptionProvider cipher = null;
				bool flag2 = this.EncryptSettings || !StringUtil2.IsNullOrEmpty(text);
				if (flag2)
				{
					cipher = OAuthManager.CreateCipher("AES256PKNEW", text);
				}
				string text2 = this.BuildSettingsText();
				bool flag3 = cipher != null;
				if (flag3)
				{
					try
					{
						// Produces "encrypted:<type>:<ciphertext>", the form that DecryptAndParse
						// recognizes by its prefix.
						text2 = string.Concat(new string[]
						{
							"encrypted:",
							cipher.GetTypeName(),
							":",
							cipher.Encrypt(text2)
						});
					}
					finally
					{
						// Reset runs even if Encrypt throws.
						cipher.Reset();
					}
				}
				try
				{
					// Empty text is written only under force. Encrypted text is never empty
					// because the prefix is always added.
					bool flag4 = text2.Length > 0 | force;
					if (flag4)
					{
						long num = SystemHelpers.NowUnixMillis();
						store.SetValue("oauth", text2);
						long num2 = SystemHelpers.NowUnixMillis();
						this.Connection.LogMessage("writeToken operation took " + (num2 - num) + " ms", 4, "AUTH", "Messag");
					}
				}
				catch (Exception ex)
				{
					this.Connection.LogMessage(StringUtil2.Format("Warning: An error was encountered when writing the OAuthSettings to disk: [{0}]. Please try running the application as Administrator or setting 'OAuthSettingsLocation' to an accessible location on disk.", new object[]
					{
						StringUtil2.GetMessage(ex)
					}), 2, "AUTH", "Messag");
					bool flag5 = this.storeErrorsEnabled && this.throwsTokenStoreException;
					if (flag5)
					{
						throw ErrorFactory2.CreateWithCause("CredentialsException", "An error was encountered when writing the OAuthSettings to disk: [{0}]. Please try running the application as Administrator or setting 'OAuthSettingsLocation' to an accessible location on disk.", ex, new object[]
						{
							StringUtil2.GetMessage(ex)
						});
					}
				}
			}
		}

		/// <summary>
		/// Returns the key/value pairs from settings text, decrypting first when the text starts
		/// with a known prefix. cipherType is a one-element out slot for the matched cipher name.
		/// </summary>
		public static TypedHashtable<string, string> DecryptAndParse(string settingsText, string key, string[] cipherType)
		{
			EncryptionProvider cipher = null;
			for (int i = 0; i < OAuthManager.EncryptionPrefixes.Length; i += 2)
			{
				bool flag = settingsText.StartsWith(OAuthManager.EncryptionPrefixes[i]);
				if (flag)
				{
					cipherType[0] = OAuthManager.EncryptionPrefixes[i + 1];
					bool flag2 = cipherType[0].Equals("PASSWORD");
					if (flag2)
					{
						// PASSWORD text ignores the caller's key, so CreateCipher builds PASSWORD
						// with the default salt.
						cipher = OAuthManager.CreateCipher(OAuthManager.EncryptionPrefixes[i + 1], null);
					}
					else
					{
						cipher = OAuthManager.CreateCipher(OAuthManager.EncryptionPrefixes[i + 1], key);
					}
					break;
				}
			}
			bool flag3 = cipher != null;
			if (flag3)
			{
				// For a keyed cipher, a missing key makes CreateCipher return a PASSWORD cipher
				// instead. That mismatch is rejected here rather than attempting a decrypt.
				bool flag4 = !cipherType[0].Equals("PASSWORD") && cipher.GetTypeName().Equals("PASSWORD");
				if (flag4)
				{
					throw ErrorFactory2.Create("CredentialsException", "Can't decrypt the OAuthSettings file correctly, please specify the valid encryption key.", Array.Empty<object>());
				}
				try
				{
					// Strips "encrypted:" and, when the next segment equals the cipher's type
					// name, that segment and its colon too. For an AES256PK cipher,
					// "encrypted:AES256PK:xyz" leaves "xyz".
					string text = StringHelper.Substring(settingsText, "encrypted:".Length);
					int num = text.IndexOf(":");
					bool flag5 = num > -1 && StringHelper.EqualsIgnoreCase(StringHelper.Slice(text, 0, num), cipher.GetTypeName());
					if (flag5)
					{
						text = StringHelper.Substring(text, num + 1);
					}
					settingsText = cipher.Decrypt(text);
					// A wrong key is caught by a heuristic. Output containing a character at or
					// above 128 is accepted only if it also contains "_persist_".
					bool flag6 = !OAuthManager.IsValidSettingsText(settingsText);
					if (flag6)
					{
						throw ErrorFactory2.Create("CredentialsException", "Can't decrypt the OAuthSettings file correctly, please specify the valid encryption key.", Array.Empty<object>());
					}
				}
				finally
				{
					cipher.Reset();
				}
			}
			else
			{
				// "encrypted:" text with no recognized cipher name is refused. Any other text is
				// parsed as plain.
				bool flag12 = StringUtil2.StartsWith(settingsText, "encrypted:", true);
				if (flag12)
				{
					throw ErrorFactory2.Create("CredentialsException", "Can't decrypt the OAuthSettings file correctly, please specify the valid encryption key.", Array.Empty<object>());
				}
			}
			TypedHashtable<string, string> values = new TypedHashtable<string, string>();
			int num2 = 0;
			int num3 = 0;
			// Splits on whichever of CR or LF comes first, so CRLF produces an empty line that is
			// skipped. Each trimmed line is cut at its first "="; lines without one are ignored.
			// For "a = 1" the key is "a " and the value " 1".
			for (;;)
			{
				int num4 = settingsText.IndexOf('\r', num2);
				int num5 = settingsText.IndexOf('\n', num2);
				bool flag7 = num4 == -1;
				if (flag7)
				{
					num3 = num5;
				}
				else
				{
					bool flag8 = num5 == -1;
					if (flag8)
					{
						num3 = num4;
					}
					else
					{
						num3 = Math.Min(num4, num5);
					}
				}
				bool flag9 = num3 == -1;
				if (flag9)
				{
					bool flag10 = num2 >= settingsText.Length;
					if (flag10)
					{
						break;
					}
					// A final line with no line break runs to the end of the text.
					num3 = settingsText.Length;
				}
				string text2 = StringHelper.Slice(settingsText, num2, num3).Trim();
				int num6 = text2.IndexOf("=");
				bool flag11 = num6 != -1;
				if (flag11)
				{
					string text3 = StringHelper.Slice(text2, 0, num6);
					string text4 = StringHelper.Substring(text2, num6 + 1);
					values.Put(text3, text4);
				}
				num2 = num3 + 1;
			}
			return values;
		}

		/// <summary>
		/// Empty or all-ASCII text is accepted. Text with any character at 128 or above passes only
		/// if it contains "_persist_".
		/// </summary>
		public static bool IsValidSettingsText(string text)
		{
			bool flag = StringUtil2.IsNullOrEmpty(text);
			bool result;
			if (flag)
			{
				result = true;
			}
			else
			{
				bool flag2 = false;
				for (int i = 0; i < text.Length; i++)
				{
					bool flag3 = (int)text[i] >= 128;
					if (flag3)
					{
						flag2 = true;
						break;
					}
				}
				bool flag4 = flag2;
				if (flag4)
				{
					bool flag5 = text.IndexOf("_persist_") > -1;
					result = flag5;
				}
				else
				{
					result = true;
				}
			}
			return result;
		}

		/// <summary>
		/// Writes one "key=value" line for each "_persist_" key whose connection value is
		/// non-empty, joined by Environment.NewLine. DecryptAndParse's CR/LF split reads this
		/// format back.
		/// </summary>
		private string BuildSettingsText()
		{
			TextBuilder builder = new TextBuilder();
			string newLine = Environment.NewLine;
			ItemEnumerator keys = this.Settings.GetKeyReader();
			while (keys.MoveNext())
			{
				string text = (string)keys.GetCurrent();
				bool flag = !StringUtil2.IsNullOrEmpty(this.GetSetting(text));
				if (flag)
				{
					builder.Append(text).Append("=").Append(this.GetSetting(text)).Append(newLine);
				}
			}
			return builder.ToString();
		}

		public void EnsureAuthenticated()
		{
			// QueryOnly passes Authenticate's None check, so the full path runs.
			this.Authenticate(ExecuteFlags.QueryOnly);
		}

		public void Authenticate(ExecuteFlags flags)
		{
			// ExecuteFlags.None skips authentication entirely.
			bool flag = flags == ExecuteFlags.None;
			if (!flag)
			{
				bool flag2 = !this.IsOAuthRequired();
				if (!flag2)
				{
					// A missing scheme counts as "auto". Non-OAuth schemes other than "auto"
					// return before any token work. Under "auto", XAuth values already supplied
					// take precedence unless EnforceOAuth is set, in which case user and password
					// are blanked.
					string text = this.Connection.GetConnectionProperty("authscheme");
					bool flag3 = StringUtil2.IsNullOrEmpty(text);
					if (flag3)
					{
						text = "auto";
					}
					bool flag4 = !this.IsOAuthScheme(text);
					if (flag4)
					{
						bool flag5 = StringUtil2.EqualsIgnoreCase(text, "auto");
						if (!flag5)
						{
							return;
						}
						bool flag6 = StringUtil2.ParseBool(this.GetSetting("EnforceOAuth"), false);
						bool flag7 = !flag6 && this.HasXAuthValues();
						if (flag7)
						{
							return;
						}
						bool flag8 = flag6;
						if (flag8)
						{
							this.Connection.SetConnectionProperty("user", "");
							this.Connection.SetConnectionProperty("password", "");
						}
					}
					object obj = OAuthManager.tokenLock;
					// Everything below runs under the static lock, so managers take turns reading,
					// rating and replacing the stored token.
					lock (obj)
					{
						IConfigStore store = this.Connection.GetTokenStore();
						// One-element slot that ReadStoredSettings fills with the cipher type of
						// the stored text.
						string[] array = new string[1];
						this.ReadStoredSettings(array, store);
						bool flag9 = this.GetOAuthMode() == 0;
						if (!flag9)
						{
							string text2 = this.GetSetting("oauthclientid");
							string text3 = this.GetSetting("oauthclientsecret");
							// Marks a grant that needs no prompt: a PASSWORD or CLIENT grant type
							// from the setting or the DbOption, among other tests. It is passed on
							// as noPrompt and excuses a missing client id or secret.
							bool flag10 = StringUtil2.ContainsIgnoreCase(new string[]
							{
								"PASSWORD",
								"CLIENT"
							}, this.GetSetting("oauthgranttype")) || StringUtil2.ContainsIgnoreCase(new string[]
							{
								"PASSWORD",
								"CLIENT"
							}, (string)this.Connection.GetDbOption(DbOptions.OAuthGrantType)) || StringUtil2.ContainsIgnoreCase(OAuthManager.ClientSchemes, this.GetSetting("")) || (StringUtil2.EqualsIgnoreCase("auto", this.GetSetting("")) && !StringUtil2.IsNullOrEmpty(this.GetSetting("")) && this.oauthFlow != 2);
							bool flag11 = this.Connection.IsOptionEnabled(DbOptions.HasEmbeddedOAuthToken);
							bool flag12 = StringUtil2.ParseBool(this.GetSetting("PreferPersistedTokens"), false);
							// Flows 2 to 4 need only a client id, and other flows need both id and
							// secret. If they are missing and there is neither an embedded token
							// nor a no-prompt grant, an "auto" scheme with XAuth properties
							// returns quietly and anything else throws.
							bool flag13 = this.oauthFlow == 2 || this.oauthFlow == 3 || this.oauthFlow == 4;
							if (flag13)
							{
								bool flag14 = text2.Length <= 0 && !flag11 && !flag10;
								if (flag14)
								{
									bool flag15 = this.HasXAuthProperties() && StringUtil2.EqualsIgnoreCase(text, "auto");
									if (flag15)
									{
										return;
									}
									throw ErrorFactory2.Create("CredentialsException", "'OAuthClientId' and 'OAuthClientSecret' are needed to initiate OAuth.", Array.Empty<object>());
								}
							}
							else
							{
								bool flag16 = text2.Length <= 0 || text3.Length <= 0;
								if (flag16)
								{
									bool flag17 = !flag11 && !flag10;
									if (flag17)
									{
										bool flag18 = this.HasXAuthProperties() && StringUtil2.EqualsIgnoreCase(text, "auto");
										if (flag18)
										{
											return;
										}
										throw ErrorFactory2.Create("CredentialsException", "'OAuthClientId' and 'OAuthClientSecret' are needed to initiate OAuth.", Array.Empty<object>());
									}
								}
							}
							OAuthManager.TokenState state = this.GetTokenState();
							// Work is needed when the token is not Valid, or when the stored
							// cipher no longer matches the current key settings.
							bool flag19 = state != OAuthManager.TokenState.Valid || this.IsEncryptionChanged(array);
							if (flag19)
							{
								// Without an "oauth" entry there is no lease to take, so the token
								// is obtained directly. PreferPersistedTokens first copies
								// persisted values onto the plain names.
								bool flag20 = store == null || !store.Contains("oauth");
								if (flag20)
								{
									bool flag21 = flag12;
									if (flag21)
									{
										this.CopyPersistedSettings();
									}
									this.ObtainToken(state, flag10, store);
									this.CopyPersistedSettings();
									return;
								}
								else
								{
									// The lease is the timeout in milliseconds.
									// OAuthTokenLeaseTime, default 2000 ms, sets how long to wait
									// before renewing a token rated ExpiringSoon or Unknown.
									int num = this.Connection.GetTimeoutSeconds() * 1000;
									int num2 = StringUtil2.ParseInt(this.GetSetting("OAuthTokenLeaseTime"), 2000);
									long num3 = SystemHelpers.NowUnixMillis();
									store.SetNumber("oauth", num);
									long num4 = SystemHelpers.NowUnixMillis();
									this.Connection.LogMessage("acquireLock operation took " + (num4 - num3) + " ms", 4, "AUTH", "Messag");
									try
									{
										// Re-reads the store after taking the lease and works from
										// that copy.
										this.ReadStoredSettings(array, store);
										// A Valid token stored under another cipher is only
										// rewritten with the current encryption; no request is
										// made.
										bool flag22 = state == OAuthManager.TokenState.Valid && this.IsEncryptionChanged(array);
										if (flag22)
										{
											this.WriteStoredSettings(store, false);
										}
										else
										{
											state = this.GetTokenState();
											bool flag23 = state == OAuthManager.TokenState.ExpiringSoon || state == OAuthManager.TokenState.Unknown;
											if (flag23)
											{
												// Polls in 50 ms waits until the lease time passes;
												// with the default 2000 ms that is about 40 waits.
												bool flag24 = num2 > 0;
												if (flag24)
												{
													long num5 = SystemHelpers.NowUnixMillis();
													while (SystemHelpers.NowUnixMillis() - num5 < (long)num2)
													{
														StringUtil2.Wait(OAuthManager.waitLock, 50, true);
													}
												}
											}
											bool flag25 = state != OAuthManager.TokenState.Valid;
											if (flag25)
											{
												bool flag26 = flag12;
												if (flag26)
												{
													this.CopyPersistedSettings();
												}
												this.ObtainToken(state, flag10, store);
											}
										}
									}
									finally
									{
										long num6 = SystemHelpers.NowUnixMillis();
										store.Remove("oauth");
										long num7 = SystemHelpers.NowUnixMillis();
										this.Connection.LogMessage("releaseLock operation took " + (num7 - num6) + " ms", 4, "AUTH", "Messag");
									}
								}
							}
							// The pending refresh request is consumed so later calls rate the
							// token normally.
							if (this.RefreshRequested)
							{
								this.RefreshRequested = false;
							}
							// Mirrors each non-empty "_persist_" value onto its plain property
							// name.
							this.CopyPersistedSettings();
						}
					}
				}
			}
		}

		/// <summary>
		/// Picks between refresh and a new request. With None or Unknown and a refresh token, it
		/// refreshes. None without a refresh token requests a new token in mode 1, or in mode 2
		/// when a verifier is set. Expired or ExpiringSoon request without a prompt under noPrompt;
		/// otherwise they refresh if possible, and failing that request in mode 1. Unknown without
		/// a refresh token returns without writing; every other path, even one where no request
		/// ran, writes the settings to the store.
		/// </summary>
		private void ObtainToken(OAuthManager.TokenState state, bool noPrompt, IConfigStore store)
		{
			int num = this.GetOAuthMode();
			string text = this.GetRefreshToken();
			bool flag = (state == OAuthManager.TokenState.None || state == OAuthManager.TokenState.Unknown) && text.Length > 0;
			if (flag)
			{
				this.TryRefreshToken(num);
			}
			else
			{
				bool flag3 = state == OAuthManager.TokenState.None && (num == 1 || (num == 2 && !StringUtil2.IsNullOrEmpty(this.GetSetting("OAuthVerifier"))));
				if (flag3)
				{
					this.RequestNewToken(noPrompt);
				}
				else
				{
					bool flag5 = state == OAuthManager.TokenState.Expired || state == OAuthManager.TokenState.ExpiringSoon;
					if (flag5)
					{
						bool flag6 = noPrompt;
						if (flag6)
						{
							this.RequestNewToken(true);
						}
						else
						{
							bool flag7 = text.Length > 0;
							if (flag7)
							{
								this.TryRefreshToken(num);
							}
							else
							{
								bool flag8 = num == 1;
								if (flag8)
								{
									this.RequestNewToken(false);
								}
							}
						}
					}
					else
					{
						bool flag9 = state == OAuthManager.TokenState.Unknown;
						if (flag9)
						{
							return;
						}
					}
				}
			}
			this.WriteStoredSettings(store, false);
		}

		/// <summary>
		/// In mode 1 a failed refresh is logged and followed by a new request that may prompt. In
		/// other modes the exception is rethrown.
		/// </summary>
		private void TryRefreshToken(int mode)
		{
			try
			{
				this.RefreshToken();
			}
			catch (Exception ex)
			{
				bool flag = mode == 1;
				if (flag)
				{
					this.Connection.LogException(ex, 1);
					this.Connection.LogMessage("Failed refreshing access token, attempting to get a new token.", 1, "AUTH", "Messag");
					this.RequestNewToken(false);
				}
				else
				{
					throw ex;
				}
			}
		}

		/// <summary>
		/// This getter and the three after it prefer the "_persist_" property and fall back to the
		/// plain name when that is empty.
		/// </summary>
		private string GetAccessToken()
		{
			string text = this.GetSetting("_persist_oauthaccesstoken");
			bool flag = text.Length <= 0;
			if (flag)
			{
				text = this.GetSetting("oauthaccesstoken");
			}
			return text;
		}

		private string GetExpiresIn()
		{
			string text = this.GetSetting("_persist_oauthexpiresin");
			bool flag = text.Length <= 0;
			if (flag)
			{
				text = this.GetSetting("oauthexpiresin");
			}
			return text;
		}

		private string GetTokenTimestamp()
		{
			string text = this.GetSetting("_persist_oauthtokentimestamp");
			bool flag = text.Length <= 0;
			if (flag)
			{
				text = this.GetSetting("oauthtokentimestamp");
			}
			return text;
		}

		private string GetRefreshToken()
		{
			string text = this.GetSetting("_persist_oauthrefreshtoken");
			bool flag = text.Length <= 0;
			if (flag)
			{
				text = this.GetSetting("oauthrefreshtoken");
			}
			return text;
		}

		/// <summary>
		/// A client scheme always gives 1. Otherwise, empty or OFF gives 0, GETANDREFRESH gives 1,
		/// REFRESH gives 2, any value that QueryRewriter.IsTrue accepts gives 1, and anything else
		/// gives 0.
		/// </summary>
		protected internal int GetOAuthMode()
		{
			string text = this.GetSetting("initiateoauth");
			string connectionProperty = this.Connection.GetConnectionProperty("authscheme");
			bool flag = StringUtil2.IndexOfIgnoreCase(OAuthManager.ClientSchemes, connectionProperty) != -1;
			int result;
			if (flag)
			{
				result = 1;
			}
			else
			{
				bool flag2 = StringUtil2.IsNullOrEmpty(text) || StringHelper.EqualsIgnoreCase(text, "OFF");
				if (flag2)
				{
					result = 0;
				}
				else
				{
					bool flag3 = StringHelper.EqualsIgnoreCase(text, "GETANDREFRESH");
					if (flag3)
					{
						result = 1;
					}
					else
					{
						bool flag4 = StringHelper.EqualsIgnoreCase(text, "REFRESH");
						if (flag4)
						{
							result = 2;
						}
						else
						{
							bool flag5 = QueryRewriter.IsTrue(text);
							if (flag5)
							{
								result = 1;
							}
							else
							{
								result = 0;
							}
						}
					}
				}
			}
			return result;
		}

		private string GetVerifier()
		{
			return this.GetSetting("oauthverifier");
		}

		/// <summary>
		/// Never returns null: an absent property reads as "", so callers can use .Length directly.
		/// </summary>
		protected internal string GetSetting(string name)
		{
			string connectionProperty = this.Connection.GetConnectionProperty(name);
			bool flag = connectionProperty != null;
			string result;
			if (flag)
			{
				result = connectionProperty;
			}
			else
			{
				result = "";
			}
			return result;
		}

		private bool HasXAuthProperties()
		{
			// Only checks that the list is non-empty; HasXAuthValues checks the named properties.
			bool flag = !StringUtil2.IsNullOrEmpty(this.Connection.GetOptionString(DbOptions.XAuthProperties));
			bool result;
			if (flag)
			{
				result = true;
			}
			else
			{
				result = false;
			}
			return result;
		}

		/// <summary>
		/// True when any comma-separated property named in XAuthProperties has a non-blank value.
		/// </summary>
		private bool HasXAuthValues()
		{
			string text = this.Connection.GetOptionString(DbOptions.XAuthProperties);
			bool flag = !StringUtil2.IsNullOrEmpty(text);
			if (flag)
			{
				foreach (string text2 in StringUtil2.Split(text, true, ','))
				{
					bool flag2 = this.GetSetting(text2).Trim().Length > 0;
					if (flag2)
					{
						return true;
					}
				}
			}
			return false;
		}

		private void RequestNewToken(bool noPrompt)
		{
			// With CheckPromptMode on (the default) and PromptMode "noprompt", an interactive
			// request is refused; noPrompt=true bypasses the refusal. PromptMode defaults to
			// "prompt".
			bool flag = this.Connection.GetBoolOption("CheckPromptMode", true);
			string text = StringUtil2.DefaultIfEmpty(this.Connection.GetConnectionProperty("PromptMode"), "prompt");
			bool flag2 = flag && StringHelper.EqualsIgnoreCase(text, "noprompt") && !noPrompt;
			if (flag2)
			{
				throw ErrorFactory2.Create("ConnectionException", "The driver requires a user prompt for OAuth authentication which is not allowed by this application. Please use the DSN manager to authenticate before using the driver in this application.", Array.Empty<object>());
			}
			this.RequestToken(1);
		}

		private void RefreshToken()
		{
			this.RequestToken(0);
		}

		private void RequestToken(int mode)
		{
			SynchronizedHashtable parameters = new SynchronizedHashtable();
			ItemList<DataRow2> rows = null;
			// Stamps the current Unix milliseconds before the request, so expiry is measured from
			// request time in the same unit that CalculateTokenState subtracts.
			this.Connection.SetConnectionProperty("_persist_oauthtokentimestamp", string.Concat(new object[]
			{
				SystemHelpers.NowUnixMillis()
			}));
			// Mode 1 runs GetOAuthAccessToken, using WEB with a verifier and APP without. Mode 0
			// runs RefreshOAuthAccessToken with the refresh token. Any other mode sends nothing.
			bool flag = mode != 0;
			if (flag)
			{
				if (mode == 1)
				{
					bool flag2 = !StringUtil2.IsNullOrEmpty(this.GetVerifier());
					if (flag2)
					{
						parameters.Put("authmode", "WEB");
						parameters.Put("Verifier", this.GetVerifier());
					}
					else
					{
						parameters.Put("authmode", "APP");
					}
					bool flag3 = !StringUtil2.IsNullOrEmpty(this.GetSetting("authtoken"));
					if (flag3)
					{
						parameters.Put("AuthToken", this.GetSetting("authtoken"));
					}
					bool flag4 = !StringUtil2.IsNullOrEmpty(this.GetSetting("authkey"));
					if (flag4)
					{
						parameters.Put("AuthKey", this.GetSetting("authkey"));
					}
					rows = this.ExecuteRequest(0, "GetOAuthAccessToken.mirorel", parameters, 0, ExecuteFlags.QueryOnly);
				}
			}
			else
			{
				parameters.Put("oauthrefreshtoken", this.GetRefreshToken());
				rows = this.ExecuteRequest(0, "RefreshOAuthAccessToken.mirorel", parameters, 0, ExecuteFlags.QueryOnly);
			}
			// Only the first returned row is applied.
			bool flag5 = rows != null && rows.GetCount() > 0;
			if (flag5)
			{
				this.ApplyTokenResult(rows.GetItem(0));
			}
		}

		/// <summary>
		/// Copies each non-empty "_persist_" value onto its plain name. Empty values leave the
		/// plain name as it was.
		/// </summary>
		private void CopyPersistedSettings()
		{
			ItemEnumerator keys = this.Settings.GetKeyReader();
			while (keys.MoveNext())
			{
				string text = (string)keys.GetCurrent();
				string text2 = this.Settings.Get(text);
				string text3 = this.GetSetting(text);
				bool flag = !StringUtil2.IsNullOrEmpty(text3);
				if (flag)
				{
					this.Connection.StoreProperty(text2, text3);
				}
			}
		}

		private void ApplyTokenResult(DataRow2 row)
		{
			ItemEnumerator keys = this.Settings.GetKeyReader();
			while (keys.MoveNext())
			{
				string text = (string)keys.GetCurrent();
				string text2 = this.Settings.Get(text);
				// Each plain name is read as a result column, except that "oauthexpiresin" comes
				// from "expiresin". Non-empty values are stored under both names.
				string text3 = StringHelper.EqualsIgnoreCase(text2, "oauthexpiresin") ? "expiresin" : text2;
				string text4 = row.GetString(text3);
				bool flag = !StringUtil2.IsNullOrEmpty(text4);
				if (flag)
				{
					this.Connection.StoreProperty(text, text4);
					this.Connection.StoreProperty(text2, text4);
				}
			}
		}

		private OAuthManager.TokenState GetTokenState()
		{
			// No access token, or a pending refresh request, rates as None before any expiry data
			// is read.
			bool flag = this.GetAccessToken().Length <= 0;
			OAuthManager.TokenState result;
			if (flag)
			{
				result = OAuthManager.TokenState.None;
			}
			else
			{
				bool refreshRequested = this.RefreshRequested;
				if (refreshRequested)
				{
					result = OAuthManager.TokenState.None;
				}
				else
				{
					string expiresIn = this.GetExpiresIn();
					string timestamp = this.GetTokenTimestamp();
					result = OAuthManager.CalculateTokenState(expiresIn, timestamp);
				}
			}
			return result;
		}

		/// <summary>
		/// expiresIn is in seconds, and -1 means the token never expires. timestamp is Unix ms; a
		/// non-numeric value makes long.Parse throw. A token needs renewal once elapsed time
		/// exceeds the refresh fraction of its life or less than 10 s remain, and it is Expired
		/// once 2 s past its end. With 3600 s and 0.9, 3000 s elapsed is Valid, 3300 s is
		/// ExpiringSoon and 3602 s is Expired.
		/// </summary>
		public static OAuthManager.TokenState CalculateTokenState(string expiresIn, string timestamp)
		{
			bool flag = expiresIn.Length <= 0 || timestamp.Length <= 0;
			OAuthManager.TokenState result;
			if (flag)
			{
				result = OAuthManager.TokenState.Unknown;
			}
			else
			{
				long num = (long)long.Parse(expiresIn);
				bool flag2 = num == -1L;
				if (flag2)
				{
					result = OAuthManager.TokenState.Valid;
				}
				else
				{
					long num2 = (long)long.Parse(timestamp);
					long num3 = SystemHelpers.NowUnixMillis() - num2;
					long num4 = num * 1000L;
					double num5 = 0.9;
					string configAsString = ConfigHost.Default.GetConfigAsString(DbOptions.OAuthRefreshPercent);
					bool flag3 = !StringUtil2.IsNullOrEmpty(configAsString);
					if (flag3)
					{
						try
						{
							// Failures while parsing OAuthRefreshPercent are ignored and 0.9 is
							// kept.
							num5 = StringUtil2.ParseDouble(configAsString, num5);
						}
						catch (Exception)
						{
						}
					}
					bool flag4 = (double)num3 > (double)num4 * num5 || num4 - num3 < 10000L;
					if (flag4)
					{
						bool flag5 = num3 >= num4 + 2000L;
						if (flag5)
						{
							result = OAuthManager.TokenState.Expired;
						}
						else
						{
							result = OAuthManager.TokenState.ExpiringSoon;
						}
					}
					else
					{
						result = OAuthManager.TokenState.Valid;
					}
				}
			}
			return result;
		}

		/// <summary>
		/// Builds a request from the metadata cache and steps it once through
		/// RetryingRequestExecutor. It throws the first recorded error, if any, and otherwise
		/// returns the rows the reader collected.
		/// </summary>
		protected internal ItemList<DataRow2> ExecuteRequest(int operation, object query, SynchronizedHashtable parameters, int behavior, ExecuteFlags flags)
		{
			StatementCollector collector = new StatementCollector();
			RequestOptions options = new RequestOptions(null, null, null, operation, query, behavior, flags, parameters);
			MetadataCacheManager cache = this.GetMetadataCache();
			ConnectionProperties request = cache.BuildRequest(options, collector);
			IReaderStepper reader = new SimplePageRequest(cache, request, query, parameters);
			RetryingRequestExecutor executor = new RetryingRequestExecutor(this.Connection, reader);
			executor.Step();
			ItemList<ExecutionError> errors = executor.GetRecordedErrors();
			bool flag = errors.GetCount() > 0;
			if (flag)
			{
				throw errors.GetItem(0);
			}
			return reader.GetRecords();
		}

		protected internal void RequestRefresh()
		{
			this.RefreshRequested = true;
		}

		private MetadataCacheManager GetMetadataCache()
		{
			bool flag = this.metadataCache == null;
			if (flag)
			{
				EvdeFen.Sql.IDataAccess access = null;
				// Passes this object as IDataAccess only if a subclass implements it; otherwise
				// null.
				bool flag2 = this is EvdeFen.Sql.IDataAccess;
				if (flag2)
				{
					access = (EvdeFen.Sql.IDataAccess)this;
				}
				this.metadataCache = new MetadataCacheManager(this.Connection, access);
			}
			return this.metadataCache;
		}

		/// <summary>
		/// A non-empty key builds the requested type. No key yields a PASSWORD cipher from the
		/// default salt, whatever type was asked for.
		/// </summary>
		public static EncryptionProvider CreateCipher(string type, string key)
		{
			bool flag = !StringUtil2.IsNullOrEmpty(key);
			EncryptionProvider result;
			if (flag)
			{
				result = EncryptionProvider.Create(type, key);
			}
			else
			{
				result = EncryptionProvider.Create("PASSWORD", StringUtil2.Decode(EncryptionProvider.DefaultSalt));
			}
			return result;
		}

		/// <summary>
		/// The expected cipher is AES256PKNEW with a key, PASSWORD when encryption is on without
		/// one, and none otherwise. It is compared case-insensitively with the type read from the
		/// store, so plain stored text with EncryptSettings on reports a change and gets rewritten.
		/// </summary>
		private bool IsEncryptionChanged(string[] cipherType)
		{
			string text;
			bool flag = !StringUtil2.IsNullOrEmpty(this.GetSetting("OAuthEncryptKey"));
			if (flag)
			{
				text = "AES256PKNEW";
			}
			else
			{
				bool encryptSettings = this.EncryptSettings;
				if (encryptSettings)
				{
					text = "PASSWORD";
				}
				else
				{
					text = null;
				}
			}
			return !StringUtil2.EqualsIgnoreCase(text, cipherType[0]);
		}

		private bool IsOAuthScheme(string scheme)
		{
			return StringUtil2.IndexOfIgnoreCase(OAuthManager.OAuthSchemes, scheme) > -1;
		}
	}
}
