/*
 * Holds the settings and state for certificate creation, store access and chain validation, and
 * answers named configuration requests through ProcessSetting. ProcessSetting reads or writes
 * these fields and passes names it does not know to the base class. ListCertificates and
 * ValidateCertificate each start a fresh StringWriter and report every certificate through the
 * Write helpers, which raise events on the optional CertificateVerifierBase owner and also append
 * a tab-separated line. OpenStore opens a store from storeType, storeContent and storePassword, so
 * those must be set first. Validation reads native chain data when IsAvailable is true; otherwise
 * it falls back to CFLib, CA bundle files or the Root and CA system stores.
 */
using System.Runtime.InteropServices;
#pragma warning disable 219, 168
namespace DataAccess
{
	internal sealed partial class CertificateManager: EmptyBytes

	{
		/// <summary>
		/// Delegate handed to native code. It is created only for unmanaged instances on Windows,
		/// and it routes each native message to OnNativeMessage.
		/// </summary>
		NativeInterop.NativeCallback nativeCallback;
		int keyType;
		int publicExponent;
		int storeType;

 
		/// <summary>
		/// True only on Windows, with native validation enabled, for an instance that is not
		/// managed. ValidateCertificate uses this to choose the native chain path over its
		/// fallbacks.
		/// </summary>
		internal bool IsAvailable()
				{
					return EmptyBytes.IsWindows() && EmptyBytes.NativeValidationEnabled && !this.IsManaged;
				}
 
		void InitializeCallback()
				{
					nativeCallback = new NativeInterop.NativeCallback( this.OnNativeMessage );
				}
 
		/// <summary>
		/// Builds an unmanaged instance, so on Windows the native callback is set up.
		/// </summary>
		internal CertificateManager(object owner, object parent): this( owner, parent, false)
				{
				}
		/// <summary>
		/// Current certificate. SetCertificate also refreshes extensions from it. Most extension
		/// settings fall back to customExtensions while this is null.
		/// </summary>
		CertificateHandle certificate = new CertificateHandle();
		ObjectList3 extensions = new ObjectList3();
		/// <summary>
		/// Extensions staged while no certificate is set. SetCustomExtension and GetCustomExtension
		/// act on the first entry with a given OID, while the CertCustomExtension settings address
		/// entries by index.
		/// </summary>
		ObjectList3 customExtensions = new ObjectList3();
		int keyLength = 2048;
		int importCertAction = 3;
		int importCertStoreType = 99;
		int validityDays = 365;
		int validityOffset = 0;
		string certComment = "";
		string subjectName = "";
		string passwordHash = "";
		string signatureAlgorithm = "SHA256";
		string publicKeyAlgorithm = "";
		string storePassword = "";
		string cspName = "Microsoft Base Cryptographic Provider v1.0";
		bool replaceKey = false;
		/// <summary>
		/// Default store content is the UTF-8 bytes of "MY", and ResetState restores the same
		/// value.
		/// </summary>
		byte[] storeContent = StringUtil2.ToUtf8Bytes("MY");
		bool encodeExportedCert = false;
		/// <summary>
		/// Created anew by ListCertificates and ValidateCertificate. The Write helpers append to
		/// it, so they rely on one of those having run first.
		/// </summary>
		System.IO.StringWriter output;
		byte[] exportedCert = EmptyBytes.Empty;
		/// <summary>
		/// Semicolon-separated CA bundle paths, tried in order on Unix when CFLib is unavailable.
		/// The first bundle that yields a match ends the search.
		/// </summary>
		string caBundlePaths = "/etc/ssl/ca-bundle.pem;/etc/pki/tls/certs/ca-bundle.crt;/etc/ssl/certs/ca-certificates.crt;/etc/pki/tls/cacert.pem";
		string requestSubjectAltNames = "";
		string requestExtendedKeyUsage = "";
		string exportFormat = "PFX";
		string certificateOutputFormat = "PEM";
		bool exportChanged = true;
		/// <summary>
		/// Event target. It stays null when the owner is not a CertificateVerifierBase, and then
		/// the Write helpers only write to output.
		/// </summary>
		CertificateVerifierBase verifier;
		/// <summary>
		/// Holds the key stored under the alias "CSRKey" and any created key reported by the
		/// CreatedKey setting.
		/// </summary>
		PfxDocument csrKeys = new PfxDocument();
		/// <summary>
		/// LogWithLevel drops any message whose level is above this value. The default of 1 lets
		/// LogInfo through but suppresses LogStoreContent, which needs 3.
		/// </summary>
		int logLevel = 1;
		int requestUsageFlags = 0;
		/// <summary>
		/// Shared by all instances and guarded by locking on itself. It maps a bundle path to a
		/// StoreCacheEntry, so a bundle file is parsed again only when its timestamp changes.
		/// </summary>
		private static System.Collections.Hashtable storeCache = new System.Collections.Hashtable();

		private sealed class StoreCacheEntry
		{
			public TokenStoreProvider Store;
			/// <summary>
			/// The file timestamp taken when Store was loaded. It is compared with the file's
			/// current timestamp before the cached store is reused.
			/// </summary>
			public long Fingerprint;
		} 

		/// <summary>
		/// When true, no native callback is created and IsAvailable returns false, so validation
		/// always takes a fallback path.
		/// </summary>
		public bool IsManaged = false;
		bool jwkExportX5C = true;
		/// <summary>
		/// When false, ValidateCertificate searches only store location 0.
		/// </summary>
		bool searchMachineStore = true;
		/// <summary>
		/// Time passed to CheckValidityAt and to the OCSP and CRL checks. It is empty by default.
		/// </summary>
		string validateTimePoint = "";
		/// <summary>
		/// Created lazily by the PKCS11DllPath setting and reused by the other PKCS11 settings.
		/// </summary>
		Pkcs11Session pkcs11Session;
 
		/// <summary>
		/// Lock-free add: the loop reads the current delegate, combines it with the handler, and
		/// installs the result only if the field still holds the value it read. If another thread
		/// changed the field in between, CompareExchange returns that newer value and the loop
		/// retries from it, so no concurrent change is lost.
		/// </summary>
		[System.Runtime.CompilerServices.SpecialName]
		private void AddNativeCallback( NativeInterop.NativeCallback handler )
				{
					NativeInterop.NativeCallback current, previous, combined;
					current = nativeCallback;
					do
						{
							previous = current;
							combined = (NativeInterop.NativeCallback)(System.Delegate.Combine( previous, handler ));
							current = System.Threading.Interlocked.CompareExchange( ref nativeCallback, combined, previous );
						}
					while( current != previous );
				}
 
		/// <summary>
		/// Same retry loop as AddNativeCallback, but Delegate.Remove drops the last occurrence of
		/// handler from the invocation list.
		/// </summary>
		[System.Runtime.CompilerServices.SpecialName]
		private void RemoveNativeCallback( NativeInterop.NativeCallback handler )
				{
					NativeInterop.NativeCallback current, previous, remaining;
					current = nativeCallback;
					do
						{
							previous = current;
							remaining = (NativeInterop.NativeCallback)(System.Delegate.Remove( previous, handler ));
							current = System.Threading.Interlocked.CompareExchange( ref nativeCallback, remaining, previous );
						}
					while( current != previous );
				}
 
		/// <summary>
		/// The owner becomes the event target only when it is a CertificateVerifierBase. ResetState
		/// runs last, so keyType, the store settings and the password hash start from their reset
		/// values.
		/// </summary>
		internal CertificateManager( object owner, object parent, bool managed ): base( parent )
				{
					if( owner is CertificateVerifierBase )
						{
							verifier = (CertificateVerifierBase)owner;
						}
 
					this.IsManaged = managed;
 
					if( !managed && EmptyBytes.IsWindows() )
						{
							InitializeCallback();
						}
 
					ResetState();
				}

        internal CertificateHandle GetCertificate()
				{
					return this.certificate;
				}

        /// <summary>
        /// A non-null certificate replaces extensions with its own list. Null, as passed by
        /// ResetState, leaves extensions as they were.
        /// </summary>
        internal void SetCertificate( CertificateHandle value )
				{
					this.certificate = value;
					if( value != null )
						{
							extensions = value.GetExtensions();
						}
				}
 
        internal void SetStoreType( int value )
				{
					storeType = value;
				}
 
        /// <summary>
        /// content must be non-null, since its Length is read to cover the whole array.
        /// </summary>
        internal void SetStoreContent( byte[]content )
				{
					this.SetStoreContentRange( content, 0, content.Length );
				}
 
        internal void SetStoreContentRange( byte[]content, int offset, int length )
				{
					// Stores whatever StringUtil2.CopyRange returns for the requested range.
					storeContent = StringUtil2.CopyRange( content, offset, length );
				}
 
        internal void SetPassword( string value )
				{
					storePassword = value;
				}
 
        internal int GetValidityDays()
				{
					return validityDays;
				}
 
        internal void SetValidityDays( int value )
				{
					validityDays = value;
				}
 
        internal int GetKeyLength()
				{
					return keyLength;
				}
 
        internal void SetKeyLength( int value )
				{
					keyLength = value;
				}
 
        internal int GetKeyType()
				{
					return keyType;
				}
 
        /// <summary>
        /// Only 1 and 2 are accepted. For example, 3 throws EdiException 202 and keeps the previous
        /// key type.
        /// </summary>
        internal void SetKeyType( int value )
				{
					if( value != 2 && value != 1 )
						{
							throw new EdiException( 202, "KeyType must be either 1 or 2." );
						}
					keyType = value;
				}
 
        internal string GetCspName()
				{
					return cspName;
				}
 
        internal void SetCspName( string value )
				{
					cspName = value;
				}
 
        /// <summary>
        /// Null is treated as an empty string before StringUtil2.Encode is applied with mode 8.
        /// </summary>
        internal void SetPasswordHash( string value )
				{
					if( value == null )
						{
							value = "";
						}
					passwordHash = StringUtil2.Encode( 8, value );
				}
 
        internal void SetSignatureAlgorithm( string value )
				{
					// Null is stored as an empty string, so GetSignatureAlgorithm never returns
					// null; SetPublicKeyAlgorithm follows the same rule.
					signatureAlgorithm = ( value != null ) ? value : "";
				}
 
        internal string GetSignatureAlgorithm()
				{
					return signatureAlgorithm;
				}
 
        internal void SetPublicKeyAlgorithm( string value )
				{
					publicKeyAlgorithm = ( value != null ) ? value : "";
				}
 
        internal string GetPublicKeyAlgorithm()
				{
					return publicKeyAlgorithm;
				}
 
        internal void SetCaBundlePaths( string value )
				{
					caBundlePaths = value;
				}
 
        internal void SetExportFormat( string value )
				{
					exportFormat = value;
				}
 
        internal void SetExportChanged( bool value )
				{
					exportChanged = value;
				}
 
        /// <summary>
        /// Tests the request name against each branch in turn. A get returns the current value as
        /// text; a set stores it and falls through to the final empty-string return. Read-only
        /// names test IsGet in the same condition, so a set on such a name matches no branch and
        /// reaches base.Qj. Numbers and bools become text by concatenation: validityDays 365 gives
        /// "365", and replaceKey false gives "False".
        /// </summary>
        protected internal string ProcessSetting( SettingRequest request )
				{
					if( request.Is( "CertValidityTime" ) )
						{
							if( request.IsGet() )
								{
									return GetValidityDays() + "";
								}
							SetValidityDays( request.GetInt() );
						}
					else
					if( request.Is( "CertValidityOffset" ) )
						{
							if( request.IsGet() )
								{
									return validityOffset + "";
								}
							validityOffset = request.GetInt();
						}
					else
					if( request.Is( "CertKeyLength" ) )
						{
							if( request.IsGet() )
								{
									return this.GetKeyLength() + "";
								}
							this.SetKeyLength( request.GetInt() );
						}
					else
					if( request.Is( "CSP" ) )
						{
							if( request.IsGet() )
								{
									return this.GetCspName();
								}
							SetCspName( request.GetText() );
						}
					else
					if( request.Is( "CertKeyType" ) )
						{
							if( request.IsGet() )
								{
									return GetKeyType() + "";
								}
							SetKeyType( request.GetInt() );
						}
					else
					if( request.Is( "CertFriendlyName" ) )
						{
							if( request.IsGet() )
								{
									// With no certificate, and for any set, this branch returns an
									// empty string and changes nothing.
									if( certificate != null )
										{
											return certificate.GetPublicKeyText();
										}
								}
						}
					else
					if( request.Is( "CertificateOutputFormat" ) )
						{
							if( request.IsGet() )
								{
									return certificateOutputFormat;
								}
							certificateOutputFormat = request.GetValue();
						}
					else
					if( request.Is( "ExportFormat" ) )
						{
							if( request.IsGet() )
								{
									return exportFormat;
								}
							exportFormat = request.GetValue();
							// Changing the export format also marks exportChanged.
							exportChanged = true;
						}
					else
					if( request.Is( "CertComment" ) )
						{
							if( request.IsGet() )
								{
									return certComment;
								}
							certComment = request.GetText();
						}
					else
					if( request.Is( "ImportCertAction" ) )
						{
							if( request.IsGet() )
								{
									return importCertAction + "";
								}
							importCertAction = request.GetInt();
						}
					else
					if( request.Is( "CertSignatureAlgorithm" ) )
						{
							if( request.IsGet() )
								{
									return GetSignatureAlgorithm();
								}
							SetSignatureAlgorithm( request.GetText() );
						}
					else
					if( request.Is( "CertPublicKeyAlgorithm" ) )
						{
							if( request.IsGet() )
								{
									return GetPublicKeyAlgorithm();
								}
							SetPublicKeyAlgorithm( request.GetText() );
						}
					else
					if( request.Is( "ReplaceKey" ) )
						{
							if( request.IsGet() )
								{
									return replaceKey + "";
								}
							replaceKey = request.GetBool();
						}
					else
					if( request.Is( "KeyFormat" ) )
						{
							if( request.IsGet() )
								{
									return CertificateHelper.KeyFormat + "";
								}
							// KeyFormat is static on CertificateHelper, so a set applies to every
							// instance.
							CertificateHelper.KeyFormat = request.GetInt();
						}
					else
					if( request.Is( "RequestSubjectAltNames" ) )
						{
							if( request.IsGet() )
								{
									return requestSubjectAltNames;
								}
							requestSubjectAltNames = request.GetValue();
						}
					else
					if( request.Is( "RequestUsageFlags" ) )
						{
							if( request.IsGet() )
								{
									return requestUsageFlags + "";
								}
							requestUsageFlags = request.GetInt();
						}
					else
					if( request.Is( "RequestExtendedKeyUsage" ) )
						{
							if( request.IsGet() )
								{
									return requestExtendedKeyUsage;
								}
							requestExtendedKeyUsage = request.GetValue();
						}
					else
					if( request.Is( "CertUsageFlags" ) )
						{
							if( request.IsGet() )
								{
									// Reads the key-usage extension from the certificate when one
									// is set, otherwise from the staged custom extensions, and
									// returns the parsed flags as a number.
									return CertificateHelper.ParseKeyUsage( certificate != null ? certificate.GetExtension( "2.5.29.15" ) : GetCustomExtension( "2.5.29.15" ) ) + "";
								}
							if( certificate != null )
								{
									// The certificate is made editable only for this write. The
									// finally block restores the earlier state even if SetKeyUsage
									// throws, and the other extension settings below follow the
									// same pattern.
									bool wasEditable = certificate.IsEditable();
									try
										{
											certificate.SetEditable( true );
											certificate.SetKeyUsage( request.GetInt() );
										}
									finally
										{
											certificate.SetEditable( wasEditable);
										}
								}
							else
								{
									// Without a certificate the flags are staged instead. A
									// nonzero value becomes a bit string whose content is
									// IntToBytes(value, 2); for example, 128 gives two content
									// bytes. Zero leaves usageValue null, so SetCustomExtension
									// removes any staged entry.
									byte[]usageValue = null;
									if( request.GetInt() != 0 )
										{
											usageValue = new Asn1BitString{ Content = StringUtil2.IntToBytes( request.GetInt(), 2 ) }.GetEncoded();
										}
									SetCustomExtension( "2.5.29.15", usageValue );
								}
						}
					else
					if( request.Is( "CertUsage" ) )
						{
							if( request.IsGet() )
								{
									return CertificateHelper.KeyUsageToString( CertificateHelper.ParseKeyUsage( certificate != null ? certificate.GetExtension( "2.5.29.15" ) : GetCustomExtension( "2.5.29.15" ) ) );
								}
							if( certificate != null )
								{
									bool wasEditable = certificate.IsEditable();
									try
										{
											certificate.SetEditable( true );
											certificate.SetKeyUsageFlags( request.GetText() );
										}
									finally
										{
											certificate.SetEditable( wasEditable);
										}
								}
							else
								{
									byte[]usageValue = null;
									// Text flags are converted to a number by
									// CertificateHelper.Az, and a result of zero removes the
									// staged entry.
									int usage = CertificateHelper.Az( request.GetText() );
									if( usage != 0 )
										{
											usageValue = new Asn1BitString{ Content = StringUtil2.IntToBytes( usage, 2 ) }.GetEncoded();
										}
									SetCustomExtension( "2.5.29.15", usageValue );
								}
						}
					else
					if( request.Is( "SubjectAltNames" ) || request.Is( "CertSubjectAltNames" ) )
						{
							if( request.IsGet() )
								{
									byte[]extensionValue = ( certificate != null ) ? certificate.GetExtension( "2.5.29.17" ) : GetCustomExtension( "2.5.29.17" );
									return ( extensionValue != null ) ? CertificateHelper.SubjectAltNamesToString( extensionValue ) : "";
								}
							if( certificate != null )
								{
									bool wasEditable = certificate.IsEditable();
									try
										{
											certificate.SetEditable( true );
											certificate.SetSubjectAltNames( request.GetText() );
										}
									finally
										{
											certificate.SetEditable( wasEditable);
										}
								}
							else
								{
									// Empty text maps to null, which removes the staged entry;
									// other text is encoded by
									// CertificateHelper.EncodeSubjectAltNames.
									byte[]newValue = ( StringUtil2.IsEmpty( request.GetText() ) ) ? null : CertificateHelper.EncodeSubjectAltNames( request.GetText() ).GetEncoded();
									SetCustomExtension( "2.5.29.17", newValue );
								}
						}
					else
					if( request.Is( "CertExtendedKeyUsage" ) )
						{
							if( request.IsGet() )
								{
									return CertificateHelper.ExtendedKeyUsageToString( certificate != null ? certificate.GetExtension( "2.5.29.37" ) : GetCustomExtension( "2.5.29.37" ) );
								}
							if( certificate != null )
								{
									bool wasEditable = certificate.IsEditable();
									try
										{
											certificate.SetEditable( true );
											certificate.SetExtendedKeyUsage( request.GetText() );
										}
									finally
										{
											certificate.SetEditable( wasEditable);
										}
								}
							else
								{
									byte[]newValue = ( StringUtil2.IsEmpty( request.GetText() ) ) ? null : CertificateHelper.EncodeExtendedKeyUsage( request.GetText() );
									SetCustomExtension( "2.5.29.37", newValue );
								}
						}
					else
					if( request.Is( "BasicConstraints" ) )
						{
							if( request.IsGet() )
								{
									byte[]extensionValue = ( certificate != null ) ? certificate.GetExtension( "2.5.29.19" ) : GetCustomExtension( "2.5.29.19" );
									// The extension is returned as hex. The ?? "" turns a null
									// from ToHex into an empty string.
									return ( extensionValue != null ) ? StringUtil2.ToHex( extensionValue ) ?? "" : "";
								}
							if( certificate != null )
								{
									bool wasEditable = certificate.IsEditable();
									try
										{
											certificate.SetEditable( true );
											certificate.SetExtension( "2.5.29.19", StringUtil2.FromHex( request.GetValue() ) );
										}
									finally
										{
											certificate.SetEditable( wasEditable);
										}
								}
							else
								{
									byte[]newValue = StringUtil2.FromHex( request.GetValue() );
									SetCustomExtension( "2.5.29.19", newValue );
								}
						}
					else
					if( request.Is( "CertIsGenerated" ) && request.IsGet() )
						{
							// True only when a certificate is set and reports itself as
							// self-signed.
							return ( certificate != null && certificate.IsSelfSigned() ) + "";
						}
					else
					if( request.Is( "ExportedCert" ) )
						{
							// Answered for both get and set. Bytes that NeedsEncoding reports are
							// passed through EncodeBytes with mode 8 before conversion to text.
							return StringUtil2.ToText( ( StringUtil2.NeedsEncoding( exportedCert ) ) ? StringUtil2.EncodeBytes( 8, exportedCert ) : exportedCert );
						}
					else
					if( request.Is( "SavedCert" ) && request.IsGet() )
						{
							return StringUtil2.ToText( ( StringUtil2.NeedsEncoding( exportedCert ) ) ? StringUtil2.EncodeBytes( 8, exportedCert ) : exportedCert );
						}
					else
					if( request.Is( "JWKAlgorithm" ) )
						{
							if( request.IsGet() )
								{
									// A get without a certificate returns an empty string, but a
									// set requires a certificate and otherwise throws 202. The
									// other JWK settings behave the same way with their own
									// attribute keys.
									return (certificate != null) ? (string)DictionaryUtil.Get( certificate.GetAttributes(), "JWK_2_alg" ) : "";
								}
							if( certificate == null )
								{
									throw new EdiException( 202, "Cert must be set before attempting to set this configuration setting." );
								}
							DictionaryUtil.Set( certificate.GetAttributes(), "JWK_2_alg", request.GetValue() );
						}
					else
					if( request.Is( "JWKKeyId" ) )
						{
							if( request.IsGet() )
								{
									return (certificate != null) ? (string)DictionaryUtil.Get( certificate.GetAttributes(), "JWK_2_kid" ) : "";
								}
							if( certificate == null )
								{
									throw new EdiException( 202, "Cert must be set before attempting to set this configuration setting." );
								}
							DictionaryUtil.Set( certificate.GetAttributes(), "JWK_2_kid", request.GetValue() );
						}
					else
					if( request.Is( "JWKKeyOps" ) )
						{
							if( request.IsGet() )
								{
									return (certificate != null) ? (string)DictionaryUtil.Get( certificate.GetAttributes(), "JWK_1_key_ops" ) : "";
								}
							if( certificate == null )
								{
									throw new EdiException( 202, "Cert must be set before attempting to set this configuration setting." );
								}
							DictionaryUtil.Set( certificate.GetAttributes(), "JWK_1_key_ops", request.GetValue() );
						}
					else
					if( request.Is( "JWKUse" ) )
						{
							if( request.IsGet() )
								{
									return (certificate != null) ? (string)DictionaryUtil.Get( certificate.GetAttributes(), "JWK_2_use" ) : "";
								}
							if( certificate == null )
								{
									throw new EdiException( 202, "Cert must be set before attempting to set this configuration setting." );
								}
							DictionaryUtil.Set( certificate.GetAttributes(), "JWK_2_use", request.GetValue() );
						}
					else
					if( request.Is( "JWKExportX5C" ) )
						{
							if( request.IsGet() )
								{
									return jwkExportX5C + "";
								}
							jwkExportX5C = request.GetBool();
						}
					else
					if( request.Is( "CACertFilePaths" ) )
						{
							if( request.IsGet() )
								{
									return caBundlePaths;
								}
							caBundlePaths = request.GetValue();
						}
					else
					if( request.Is( "ImportCertFormat" ) && request.IsGet() )
						{
							return "";
						}
					else
					if( request.Is( "CSRKey" ) )
						{
							if( request.IsGet() )
								{
									// Exports the key stored under the alias "CSRKey", or returns
									// an empty string when there is none.
									PublicKeyInfo2 existingKey = csrKeys.FindKey( "CSRKey" );
									return ( existingKey != null ) ? CertificateHelper.ExportKey( existingKey ) : "";
								}
							// Any import error is rethrown as 202 with its message, and a key
							// without a private part is rejected. The old "CSRKey" entry is
							// removed before the new one is added, so only one stays.
							PublicKeyInfo2 key = new PublicKeyInfo2();
							try
								{
									CertificateHelper.ImportKey( key, request.GetValue() );
								}
							catch( System.Exception ex )
								{
									throw new EdiException( 202, "Invalid key: " + EdiException.GetMessage( ex ) );
								}
							if( !key.HasPrivateKey() )
								{
									throw new EdiException( 202, "Invalid key. Private key is required." );
								}
							csrKeys.RemoveKey( "CSRKey" );
							key.SetAlias( "CSRKey" );
							csrKeys.AddKey( key );
						}
					else
					if( request.Is( "CreatedKey" ) && request.IsGet() )
						{
							// Returns the private key text, CRLF, then the public key text. It
							// returns an empty string when no key was created.
							return ( csrKeys.HasCreatedKey() ) ? CertificateHelper.ExportPrivateKey( csrKeys.GetCreatedKey(), "" ) + "\r\n" + CertificateHelper.ExportPublicKey( csrKeys.GetCreatedKey() ) : "";
						}
					else
					if( request.Is( "LogLevel" ) )
						{
							if( request.IsGet() )
								{
									return logLevel + "";
								}
							logLevel = request.GetInt();
						}
					else
					if( request.Is( "EncodeExportedCert" ) )
						{
							if( request.IsGet() )
								{
									return encodeExportedCert + "";
								}
							encodeExportedCert = request.GetBool();
						}
					else
					if( request.Is( "ImportCertStoreType" ) )
						{
							if( request.IsGet() )
								{
									return importCertStoreType + "";
								}
							importCertStoreType = request.GetInt();
						}
					else
					if( request.Is( "CertCustomExtensionCount" ) )
						{
							if( request.IsGet() )
								{
									return customExtensions.GetCount() + "";
								}
							// Clears the list, then adds that many empty extensions; for example,
							// 2 creates indices 0 and 1, ready for the OID, Value and Critical
							// settings. Zero or a negative count leaves the list empty.
							customExtensions.Clear();
							for( int index = 0; index < request.GetInt(); index++ )
								{
									customExtensions.Add( new CertificateExtension() );
								}
						}
					else
					if( request.Is( "CertCustomExtensionCritical" ) )
						{
							// An index at or beyond the count throws 202. For example, with 2
							// entries, index 2 is rejected.
							if( request.GetIndex() >= customExtensions.GetCount() )
								{
									throw new EdiException( 202, "Index out of Extensions boundary" );
								}
							CertificateExtension extension = (CertificateExtension)customExtensions.Get( request.GetIndex() );
							if( request.IsGet() )
								{
									return extension.IsCritical() + "";
								}
							extension.SetCritical( request.GetBool() );
						}
					else
					if( request.Is( "CertCustomExtensionOID" ) )
						{
							if( request.GetIndex() >= customExtensions.GetCount() )
								{
									throw new EdiException( 202, "Index out of Extensions boundary" );
								}
							CertificateExtension extension = (CertificateExtension)customExtensions.Get( request.GetIndex() );
							if( request.IsGet() )
								{
									return extension.GetOid();
								}
							extension.SetOid( request.GetValue() );
						}
					else
					if( request.Is( "CertCustomExtensionValue" ) )
						{
							if( request.GetIndex() >= customExtensions.GetCount() )
								{
									throw new EdiException( 202, "Index out of Extensions boundary" );
								}
							CertificateExtension extension = (CertificateExtension)customExtensions.Get( request.GetIndex() );
							if( request.IsGet() )
								{
									return StringUtil2.ToHex( extension.GetValue() );
								}
							// The value is given as hex and stored as bytes, and the get above
							// returns it as hex again.
							extension.SetValue( StringUtil2.FromHex( request.GetValue() ) );
						}
					else
					if( request.Is( "X509Algorithm" ) && request.IsGet() )
						{
							return ( certificate != null ) ? certificate.GetCommonName() : "";
						}
					else
					if( request.Is( "X509SignatureAlgorithm" ) && request.IsGet() )
						{
							return ( certificate != null ) ? certificate.GetOrganization() : "";
						}
					else
					if( request.Is( "SearchMachineStore" ) )
						{
							if( request.IsGet() )
								{
									return searchMachineStore + "";
								}
							searchMachineStore = request.GetBool();
						}
					else
					if( EmptyBytes.IsWindows() && request.Is( "PKCS11DllPath" ) )
						{
							// PKCS11 names match only on Windows; on other platforms they reach
							// base.Qj. The first use of this setting creates the session that
							// later PKCS11 requests use.
							if( pkcs11Session == null )
								{
									pkcs11Session = new Pkcs11Session( null, syncRoot);
								}
							if( request.IsGet() )
								{
									return pkcs11Session.GetLibraryPath();
								}
							pkcs11Session.SetLibraryPath( request.GetValue() );
						}
					else
					if( EmptyBytes.IsWindows() && request.Is( "PKCS11CheckSlotEvent" ) )
						{
							if( pkcs11Session == null )
								{
									// Returns an empty string until PKCS11DllPath has created a
									// session; PKCS11ListSlots does the same.
									return "";
								}
							return pkcs11Session.CheckSlotEvent() + "";
						}
					else
					if( EmptyBytes.IsWindows() && request.Is( "PKCS11ListSlots" ) )
						{
							if( pkcs11Session == null )
								{
									return "";
								}
							pkcs11Session.RefreshSlots();
							string slotList = "";
							System.Collections.Generic.List<SignerRecord> slots = pkcs11Session.GetSlots();
							for( int index = 0; index < slots.Count; index++ )
								{
									SignerRecord slot = slots [index];
									// Each slot becomes one line of seven semicolon-separated
									// fields, ending in CRLF.
									slotList += slot.Index + ";" + slot.Alias + ";" + slot.Thumbprint + ";" + slot.IsValid + ";" + slot.Subject + ";" + slot.Issuer + ";" + slot.SerialNumber + "\r\n";
								}
							return slotList;
						}
					else
					if( EmptyBytes.IsWindows() && request.Is( "PKCS11ParseStore" ) )
						{
							// The value is split on ";": the first part is hex bytes and the
							// second a name. Both go into a handle with store type 20, and the DLL
							// path and slot id are read back from its attributes and joined by
							// ";".
							string[] parts = StringUtil2.Split( request.GetValue(), ";" );
							CertificateHandle storeHandle = new CertificateHandle( 20, StringUtil2.FromHex( parts [0]), parts [1], "*");
							string dllPath = (string)DictionaryUtil.Get( storeHandle.GetAttributes(), "PKCS11_DLL_PATH" );
							int slotId = (int)DictionaryUtil.Get( storeHandle.GetAttributes(), "PKCS11_SLOT_ID" );
							return dllPath + ";" + slotId;
						}
					else
					if( request.Is( "HasOCSP" ) && request.IsGet() )
						{
							// True when no certificate is set; otherwise true only when the
							// extension is present and non-empty. HasCRL applies the same rule to
							// its extension.
							bool hasOcsp = ( certificate == null );
							if( certificate != null )
								{
									byte[] accessInfo = certificate.GetExtension( "1.3.6.1.5.5.7.1.1" );
									hasOcsp = accessInfo != null && accessInfo.Length != 0;
								}
							return hasOcsp + "";
						}
					else
					if( request.Is( "HasCRL" ) && request.IsGet() )
						{
							bool hasCrl = ( certificate == null );
							if( certificate != null )
								{
									byte[] distributionPoints = certificate.GetExtension( "2.5.29.31" );
									hasCrl = distributionPoints != null && distributionPoints.Length != 0;
								}
							return hasCrl + "";
						}
					else
					if( request.Is( "CheckOCSP" ) )
						{
							// Runs for both get and set. An exception while collecting the store
							// chain is swallowed, which keeps whatever entries were added before
							// it. The current certificate is passed in both certificate positions,
							// and the branch then returns an empty string.
							ObjectList3 chainList = new ObjectList3();
							try
								{
									CertificateHandle[] chainCerts = this.certificate.GetStoreChain();
									for( int index=0;
									        chainCerts != null && index < chainCerts.Length; index++ )
										{
											chainList.Add( chainCerts [index]);
										}
								}
							catch( System.Exception ex )
								{
								}
							CertificateHelper.CheckOcsp( this.certificate, this.certificate, chainList, "", true, validateTimePoint);
						}
					else
					if( request.Is( "CheckCRL" ) )
						{
							// Same chain collection as CheckOCSP, followed by a CRL check with the
							// same certificate in both positions.
							ObjectList3 chainList = new ObjectList3();
							try
								{
									CertificateHandle[] chainCerts = this.certificate.GetStoreChain();
									for( int index=0;
									        chainCerts != null && index < chainCerts.Length; index++ )
										{
											chainList.Add( chainCerts [index]);
										}
								}
							catch( System.Exception ex )
								{
								}
							CertificateHelper.CheckCrl( this.certificate, 0, this.certificate, chainList , "", true, validateTimePoint);
						}
					else
					if( request.Is( "CertValidateTimePoint" ) )
						{
							if( request.IsGet() )
								{
									return validateTimePoint;
								}
							validateTimePoint = request.GetValue();
						}
					else
						{
							// Names not handled here are passed to the base class.
							return base.Qj( request );
						}
					return "";
				}
 
        internal void Reset()
				{
					// Public entry point to ResetState.
					ResetState();
				}
 
 // reset object state (clear properties)
 
        void ResetState()
				{
					// Resets only the key type, the exponent, the certificate, the store settings,
					// the subject name and the password hash. keyLength, validityDays, custom
					// extensions, logLevel and the format settings keep their values. The password
					// hash is reseeded from the current tick count, and an existing PKCS11 session
					// is closed but stays referenced.
					publicExponent = 65537;
					keyType = 1;
 
					SetCertificate( null );
					storeType = 0;
					storeContent = StringUtil2.ToUtf8Bytes( "MY" );
					storePassword = "";
					subjectName = "";
					SetPasswordHash( System.DateTime.Now.Ticks + "" );
					if( pkcs11Session != null )
						{
							pkcs11Session.Close();
						}
				}
 
        internal string RequireCryptoSupport()
				{
					// Throws 702 with the platform name on any platform other than Windows;
					// otherwise returns an empty string.
					if( !EmptyBytes.IsWindows() )
						{
							throw new EdiException( 702, "Functionality not available on " + ByteConstants.GetPlatformName() + "." );
						}
					return "";
				}
 
        internal string RequireCryptoSupportCheck()
				{
					// Same platform check as RequireCryptoSupport.
					if( !EmptyBytes.IsWindows() )
						{
							throw new EdiException( 702, "Functionality not available on " + ByteConstants.GetPlatformName() + "." );
						}
					return "";
				}
 
        internal string ListCertificates()
				{
					// Each listing starts a new writer, so the returned text covers only this
					// call.
					output = new System.IO.StringWriter();

					// Store types 20 and 23 bypass OpenStore. The decoded storeContent and the
					// password open a PKCS11 session, each certificate goes through
					// WriteCertificateBoolLine, and the finally block closes the session even on
					// failure. On platforms other than Windows this throws 702.
					if( storeType == 20 || storeType == 23 )
						{

							if( EmptyBytes.IsWindows() )
								{
									Pkcs11Session session = new Pkcs11Session( null, new object());
									try
										{
											session.Open( StringUtil2.DecodeString( storeContent ), storePassword );
											ObjectList3 certificates = session.GetCertificates();
											for( int index = 0; index < certificates.GetCount(); index++ )
												{
													CertificateHandle handle = (CertificateHandle)certificates.Get( index );
													WriteCertificateBoolLine(handle.GetStoreBytes(), handle.GetIssuerName(), handle.GetSubjectName(), handle.GetSignatureAlgorithm(), handle.HasPrivateKey() );
												}
										}
									finally
										{
											session.Close();
										}
									return output.ToString();
								}
							else
								{
									throw new EdiException( 702, "PKCS11 is not supported in no-Windows platform." );
								}
						}
					else
						{
							// All other types go through OpenStore and receive this manager for
							// reporting, and the store is closed even if listing throws.
							IStoreProvider store = OpenStore();
							try
								{
									store.ListCertificates( this );
								}
							finally
								{
									store.Close();
								}
						}
					return output.ToString();
				}
 
        /// <summary>
        /// Logs the store type with the password masked; store content is logged only at logLevel 3
        /// or higher. The checks run in order, so 11 and 12 get SystemStoreProvider before the
        /// catch-all for 6 and above. 0 and 1 map to a file store, 2 and 3 to a PFX store, and 4, 5
        /// and negative values throw 271. A LoadStore failure propagates before the success message
        /// is logged.
        /// </summary>
        IStoreProvider OpenStore()
				{
					LogInfo( "Opening certificate store: \nStore Type: " + CertificateHelper.StoreTypeToString( storeType ) + "\nPassword: " + ( string.IsNullOrEmpty( storePassword ) ? "" : "********" ) );
					LogStoreContent( storeContent, "Store content" );
					IStoreProvider store = null;
					if( storeType == 11 || storeType == 12 )
						{
							store = new SystemStoreProvider();
						}
					else
					if( storeType == 0 || storeType == 1 )
						{
							store = new FileStoreProvider();
						}
					else
					if( storeType >= 6 )
						{
							store = new TokenStoreProvider();
						}
					else
					if( storeType == 3 || storeType == 2 )
						{
							store = new PfxCertificateStore();
						}
					else
						{
							throw new EdiException( 271, "Store type not supported." );
						}
 
 
					store.LoadStore( storeType, storeContent, storePassword );
					LogInfo( "Successfully opened certificate store." );
					return store;
				}
 
		/// <summary>
		/// A zero store handle leaves both values untouched. The chain context is freed in finally
		/// whenever one was obtained.
		/// </summary>
		internal void ReadCertHandleInfo( ref int errorStatus, ref int infoStatus )
				{
					System.IntPtr chainContext = System.IntPtr.Zero;
					System.IntPtr handle = this.certificate.GetStoreHandle();
					if( handle != System.IntPtr.Zero )
						{
							try
								{
									chainContext = NativeInterop.GetChainContext( handle );
									NativeInterop.NativeCertInfo info = NativeInterop.ReadChainInfo( chainContext );
									errorStatus = info.ErrorStatus;
									infoStatus = info.InfoStatus;
								}
							finally
								{
									if( chainContext != System.IntPtr.Zero )
										{
											NativeInterop.FreeChainContext( chainContext );
										}
								}
						}
				}


        /// <summary>
        /// Passes the raw certificates to CFLib; ValidateCertificate interprets the returned code.
        /// </summary>
        internal int EvaluateTrust( byte[][]chain )
				{
					return nsoftware.Sys.Internal.Public.CFLib.ClientTrustEvaluate( chain );
				}

        internal bool IsCfAvailable()
				{
					return nsoftware.Sys.Internal.Public.CFLib.IsCFAvailable();
				}

        internal string ValidateCertificate()
				{
					// Throws 272 when no certificate is set.
					if( this.certificate == null )
						{
							string message = "A certificate must be specified prior to this operation.";
							throw new EdiException( 272, message );
						}
					output = new System.IO.StringWriter();
					int errorStatus = 0;
					int infoStatus = 0;
					CertificateHandle[] chain = this.certificate.GetStoreChain();
					if( this.IsAvailable() )
						{
							ReadCertHandleInfo( ref errorStatus, ref infoStatus );
						}
					else
						{
							// The fallbacks start with status 0x20 and clear it once a match is
							// found. The CFLib path instead replaces the status with its own
							// result.
							errorStatus = 32;
							if( !EmptyBytes.IsWindows() )
								{
									if( IsCfAvailable() )
										{
											// Raw certificates are collected in chain order.
											// Result 1 or 4 becomes status 0, and any other result
											// is kept as the status.
											byte[][]rawChain = new byte[chain.Length][];
											for( int index = 0; index < chain.Length; index++ )
												{
													rawChain [index] = chain [index].GetRawCertificate();
												}
											int trustResult = EvaluateTrust( rawChain );
											errorStatus = ( trustResult == 1 || trustResult == 4 ) ? 0 : trustResult;
										}
									else
									if( System.Environment.OSVersion.Platform == System.PlatformID.Unix && caBundlePaths != null )
										{
											// Each path is tried in the order given, and files
											// that do not exist are skipped.
											foreach( string path in caBundlePaths.Split( new char[]{ ';' } ) )
												{
													TempFile bundleFile = new TempFile( path );
													if( bundleFile.Exists() )
														{
															TokenStoreProvider bundleStore = null;
															// A cached store is reused only when its stored
															// timestamp equals the file's current one. Otherwise
															// the bundle is loaded as a type 6
															// TokenStoreProvider and the cache entry is replaced
															// or added.
															lock( storeCache )
																{
																	if( storeCache.ContainsKey( path ) )
																		{
																			StoreCacheEntry cached = ( StoreCacheEntry)storeCache [ path];
																			if( cached.Fingerprint == bundleFile.GetTimestamp() )
																				{
																					bundleStore = cached.Store;
																				}
																		}
																	if( bundleStore == null )
																		{
																			bundleStore = new TokenStoreProvider();
																			bundleStore.LoadStore( 6, StringUtil2.ToBytes( path ), null );
																			StoreCacheEntry entry = new StoreCacheEntry();
																			entry.Store = bundleStore;
																			entry.Fingerprint = bundleFile.GetTimestamp();
																			if( storeCache.ContainsKey( path ) )
																				{
																					storeCache [ path] = entry;
																				}
																			else
																				{
																					storeCache.Add( path, entry );
																				}
																		}
																}
															// Walks the chain from last to first. A certificate
															// matches if a lookup by its issuer name returns an
															// entry whose bytes equal it, or if a lookup by its
															// subject name returns an entry that IsIssuedBy
															// accepts. Lookup exceptions count as no match. The
															// first match sets status 0 and ends both this loop
															// and the loop over bundles.
															for( int index = chain.Length - 1; index >= 0; index-- )
																{
																	CertificateHandle chainCert = chain [ index];
																	ClientInfo issuerMatch = null;
																	try
																		{
																			issuerMatch = bundleStore.tP( chainCert.GetIssuerName(), EmptyBytes.Empty );
																		}
																	catch
																		{
																		}
																	if( issuerMatch != null && !string.IsNullOrEmpty( issuerMatch.GetEncoding() ) && ByteBuilder.AreEqual( chainCert.GetRawCertificate(), issuerMatch.GetDigest() ) )
																		{
																			errorStatus = 0;
																			break;
																		}
																	ClientInfo subjectMatch = null;
																	try
																		{
																			subjectMatch = bundleStore.tP( chainCert.GetSubjectName(), EmptyBytes.Empty );
																		}
																	catch
																		{
																		}
																	if( subjectMatch != null && !string.IsNullOrEmpty( subjectMatch.GetEncoding() ) && CertificateHelper.IsIssuedBy( chainCert.GetRawCertificate(), subjectMatch.GetDigest() ) )
																		{
																			errorStatus = 0;
																			break;
																		}
																}
															if( errorStatus == 0 )
																{
																	break;
																}
														}
												}
										}
								}
							else
								{
									// Windows without native validation checks only the last chain
									// element against the system stores. Restricted platforms
									// search only the Root store.
									CertificateHandle anchor = chain [ chain.Length - 1];
									FileStoreProvider systemStore = new FileStoreProvider();
									string[] storeNames = null;
									if( EmptyBytes.IsRestrictedPlatform() )
										{
											storeNames = new string[]{"Root"};
										}
									else
										{
											storeNames = new string[]{"Root","CA"};
										}
									for( int index = 0; index < chain.Length; index++ )
										{
											// Each chain certificate that CheckValidityAt rejects
											// at validateTimePoint sets bit 0x1.
											if( chain [ index].CheckValidityAt( validateTimePoint ) != 0 )
												{
													errorStatus |= 0x00000001;
												}
										}
									// Locations 0 and 1 are searched in that order. With
									// searchMachineStore false, the array becomes a single 0.
									int[] storeLocations = new int[]{0,1};
									if( !searchMachineStore )
										{
											storeLocations = new int[1];
										}
									foreach( int location in storeLocations )
										{
											bool found = false;
											for( int nameIndex = 0; nameIndex < storeNames.Length; nameIndex++ )
												{
													// Each store name is loaded into the same
													// FileStoreProvider and closed in finally, and
													// lookup errors are swallowed. For example, status
													// starts at 0x20, one expired certificate makes it
													// 0x21, and an anchor match then clears 0x20 to
													// leave 0x1 and stops both loops.
													systemStore.LoadStore( location, StringUtil2.ToBytes(storeNames[nameIndex]), string.Empty );
													try
														{
															ClientInfo issuerMatch = systemStore.tP( anchor.GetIssuerName(), EmptyBytes.Empty );
															if( issuerMatch != null && !string.IsNullOrEmpty( issuerMatch.GetEncoding() ) && ByteBuilder.AreEqual( anchor.GetRawCertificate(), issuerMatch.GetDigest() ) )
																{
																	errorStatus &= ~0x00000020;
																	found = true;
																	break;
																}
															ClientInfo subjectMatch = systemStore.tP( anchor.GetSubjectName(), EmptyBytes.Empty );
															if( subjectMatch != null && !string.IsNullOrEmpty( subjectMatch.GetEncoding() ) && CertificateHelper.IsIssuedBy( anchor.GetRawCertificate(), subjectMatch.GetDigest() ) )
																{
																	errorStatus &= ~0x00000020;
																	found = true;
																	break;
																}
														}
													catch
														{
														}
													finally
														{
															systemStore.Close();
														}
												}
											if( found )
												{
													break;
												}
										}
								}
						}
					// Every chain certificate is written with the same final pair of status
					// values.
					foreach( CertificateHandle chainEntry in chain )
						{
							this.WriteCertificateLine( chainEntry.GetCertificateBytes(), chainEntry.GetIssuerName(), chainEntry.GetSubjectName(), chainEntry.GetSignatureAlgorithm(), errorStatus, infoStatus );
						}
					return output.ToString();
				}
 
		/// <summary>
		/// Reads the native message as a UTF-16 string, forwards it as status output, and returns
		/// true only while base.lastError is null.
		/// </summary>
		private bool OnNativeMessage( System.IntPtr message, uint flags, System.IntPtr reserved1, System.IntPtr reserved2, System.IntPtr reserved3 )
				{
					WriteOutputLine( System.Runtime.InteropServices.Marshal.PtrToStringUni( message ) );
					return base.lastError == null;
				}

        /// <summary>
        /// Raises the chain event first, then writes issuer, subject and algorithm followed by both
        /// status values in lowercase hex; for example, 33 is written as 21.
        /// </summary>
        internal void WriteCertificateLine( byte[]certBytes, string issuer, string subject, string algorithm, int errorStatus, int infoStatus )
				{
					if( verifier != null )
						{
							verifier.FireCertChain( certBytes, issuer, subject, algorithm, errorStatus, infoStatus );
						}
					output.WriteLine( "{0}\t{1}\t{2}\t{3:x}\t{4:x}", issuer, subject, algorithm, errorStatus, infoStatus );
				}

        /// <summary>
        /// Same pattern as WriteCertificateLine, but writes the private-key flag as True or False.
        /// </summary>
        internal void WriteCertificateBoolLine( byte[]certBytes, string issuer, string subject, string algorithm, bool hasPrivateKey )
				{
					if( verifier != null )
						{
							verifier.FireCertList( certBytes, issuer, subject, algorithm, hasPrivateKey );
						}
					output.WriteLine( "{0}\t{1}\t{2}\t{3}", issuer, subject, algorithm, hasPrivateKey );
				}

        /// <summary>
        /// Raises the store-list event, then writes one tab-separated line for the store.
        /// </summary>
        internal void WriteStoreEntry( string name, int type, string description, int flags )
				{
					if( verifier != null )
						{
							verifier.FireStoreList( name, type, description, flags );
						}
					output.WriteLine( "{0}\t{1}\t{2}\t{3}", name, type, description, flags );
				}

        /// <summary>
        /// Progress only raises an event and writes nothing to output.
        /// </summary>
        public void OnProgress( int percent, string message )
				{
					if( verifier != null )
						{
							verifier.FireProgress( percent, message );
						}
					return;
				}
 
        /// <summary>
        /// Raises a status event, then appends the line to output.
        /// </summary>
        internal void WriteOutputLine( string line )
				{
					if( verifier != null )
						{
							verifier.FireStatus( line );
						}
					output.WriteLine( line );
				}
 
        /// <summary>
        /// Without a verifier, log messages are discarded.
        /// </summary>
        internal void LogMessage( int level, string message, string category )
				{
					if( verifier != null )
						{
							verifier.FireLog( level, message, category );
						}
				}
 
		/// <summary>
		/// Runs only at logLevel 3 or higher. If the content decodes to an existing file path, the
		/// file's bytes are logged instead. Bytes that NeedsEncoding reports pass through
		/// EncodeBytes with mode 1.
		/// </summary>
		public void LogStoreContent( byte[]content, string label )
				{
					if( logLevel < 3 )
						{
							return;
						}
					if( System.IO.File.Exists( StringUtil2.DecodeString( content ) ) )
						{
							content = CertificateHelper.ReadFile( StringUtil2.DecodeString( content ) );
						}
					if( StringUtil2.NeedsEncoding( content ) )
						{
							content = StringUtil2.EncodeBytes( 1, content );
						}
					this.LogWithLevel( 3, label + ": \n" + StringUtil2.ToText( content ), "Certificate Store" );
				}
 
		public void LogInfo( string message )
				{
					this.LogWithLevel( 1, message, "Info" );
				}
 
		/// <summary>
		/// Drops messages above logLevel and strips a single trailing CRLF, so "done\r\n" is logged
		/// as "done".
		/// </summary>
		public void LogWithLevel( int level, string message, string category )
				{
					if( level > logLevel )
						{
							return;
						}
					if( message.EndsWith( "\r\n", System.StringComparison.Ordinal ) )
						{
							message = message.Substring( 0, message.Length - 2 );
						}
					LogMessage( level, message, category );
				}
 
		/// <summary>
		/// Updates the first entry with this OID, or removes it when value is null or empty. If
		/// there is no such entry, a new non-critical entry is appended with the given value.
		/// </summary>
		private void SetCustomExtension( string oid, byte[]value )
				{
					for( int index = 0; index < customExtensions.GetCount(); index++ )
						{
							CertificateExtension extension = (CertificateExtension)customExtensions.GetItem( index );
							if( oid.Equals( extension.GetOid() ) )
								{
									if( value == null || value.Length == 0 )
										{
											customExtensions.RemoveItem( index );
										}
									else
										{
											( (CertificateExtension)customExtensions.Get( index ) ).SetValue( value );
										}
									return;
								}
						}
 // if we get here then no extension with this OID currently exists
					customExtensions.Add( new CertificateExtension( oid, value, false ) );
				}
 
		/// <summary>
		/// Returns the value of the first entry with this OID, or null when none matches.
		/// </summary>
		private byte[]GetCustomExtension( string oid )
				{
					for( int index = 0; index < customExtensions.GetCount(); index++ )
						{
							CertificateExtension extension = (CertificateExtension)customExtensions.Get( index );
							if( oid.Equals( extension.GetOid() ) )
								{
									return extension.GetValue();
								}
						}
					return null;
				}
		}
}
#pragma warning restore 219, 168
