/*
 * Holds the settings and state for certificate and certificate-store operations, and runs those
 * operations, reporting results both as tab-separated text and through optional packet events.
 * ProcessSetting is the single text entry point. It reads or writes each named setting, and
 * changes to extensions go to the loaded certificate when one exists, otherwise to a pending
 * custom-extension list. LoadCertificates and ValidateChain each start a fresh output writer, walk
 * a store or chain, and feed every certificate through the Write methods, which forward to the
 * owner's events first. ValidateChain picks one of three trust checks by platform and keeps a
 * static, locked cache of CA bundle stores that is shared by all instances.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using System.Security;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
namespace ODataProvider {
	internal sealed class CertificateConfig: Buffers {
		/// <summary>
		/// Null unless the owner passed to the constructor implements IPacketEvents; every Write
		/// and Log method checks it, so without it results reach only the output writer.
		/// </summary>
		private IPacketEvents events; // CertCommandEventParams
		private Envelope certificate = new Envelope(); // Cert
		private ObjectList2 caCerts = new ObjectList2(); // CACerts
		private ObjectList2 customExtensions = new ObjectList2(); // CustomExtensions
		private string comment = ""; // CertComment
		private int publicExponent; // CertPublicExponent
		private int validityTime = 365; // CertValidityTime
		private int validityOffset; // CertValidityOffset
		private int keyType; // CertKeyType
		private int keyLength = 2048; // CertKeyLength
		private string csp = "Microsoft Base Cryptographic Provider v1.0"; // CSP
		private string friendlyName = ""; // CertFriendlyName
		private int storeType; //CertificateStoreType
		private string storeLocation = ""; //CertificateStoreLocation
		private byte[] storeData = StringHelper.WM("MY"); //CertificateStore
		private string storePassword = ""; //CertificateStorePassword
		private string signatureAlgorithm = "SHA256"; // CertSignatureAlgorithm
		private string publicKeyAlgorithm = ""; // CertPublicKeyAlgorithm
		private bool encodeExportedCert; // EncodeExportedCert
		private bool replaceKey; // ReplaceKey
		private byte[] exportedCert = Buffers.Empty2; // ExportedCert
		private int importCertAction = 3; // ImportCertAction
		private int importCertStoreType = 99; // ImportCertStoreType
		private bool exportEnabled = true; // export flag for command based
		private KeyStoreMap keyStore = new KeyStoreMap(); // stores keys to be used in CSR, CREATEKEY
		private string requestSubjectAltNames = ""; // stores subject alternative names for CSR and GenCert
		/// <summary>
		/// Semicolon-separated bundle paths, tried left to right by ValidateChain on Unix when the
		/// platform trust service is unavailable; a null value skips that search entirely.
		/// </summary>
		private string caCertFilePaths = "/etc/ssl/ca-bundle.pem;/etc/pki/tls/certs/ca-bundle.crt;/etc/ssl/certs/ca-certificates.crt;/etc/pki/tls/cacert.pem"; // CA cert locations
		private int requestUsageFlags; // stores cert usage flags for CSR and GenCert
		private string requestExtendedKeyUsage = ""; // stores extended key usages for both CSR and GencCert
		private int logLevel = 1; // log level
		/// <summary>
		/// Replaced with a new writer at the start of LoadCertificates and ValidateChain, so
		/// WriteLine and the certificate line writers need one of those calls to have run first, or
		/// they throw NullReferenceException.
		/// </summary>
		private StringWriter output; // store return values
		private bool jwkExportX5C; // JWKS
		private string exportFormat = "PFX"; // ExportFormat
		private string outputFormat = "PEM"; // CertificateOutputFormat
		/// <summary>
		/// Set once by the constructor; when true, IsNativeAvailable returns false and no native
		/// callback is attached.
		/// </summary>
		public bool isDetached;
		private bool searchMachineStore = true; // SearchMachineStore
		/// <summary>
		/// Created lazily by the PKCS11DllPath setting and passed to B() by Initialize.
		/// </summary>
		private AgentSigner pkcs11; // PKCS11
		private string validateTimePoint = ""; // CertValidateTimePoint

		/// <summary>
		/// Static, so all instances share it; it maps a CA bundle path to its opened store, and
		/// every access happens under lock on this table.
		/// </summary>
		private static Hashtable storeCache = new Hashtable();
		/// <summary>
		/// Pairs an opened bundle store with the X() value of its file at load time, so
		/// ValidateChain can tell when the cached store no longer matches the file.
		/// </summary>
		private sealed class StoreCacheEntry {
			public And Store;
			public long Identifier;
		}

		/// <summary>
		/// Holds the delegate assigned by AttachNativeCallback, keeping OnNativeMessage reachable
		/// for native code.
		/// </summary>
		private event NativeInterop.NativeCallback nativeMessage;

		/// <summary>
		/// All three conditions must hold; a detached instance never uses the native chain check,
		/// even on a platform where Buffers.N() is true.
		/// </summary>
		internal bool IsNativeAvailable() {
			return Buffers.N() && Buffers.hdq && !this.isDetached;
		}

		private void AttachNativeCallback() {
			nativeMessage = this.OnNativeMessage;
		}

		/// <summary>
		/// Delegates to the three-argument constructor with detached false, so the native callback
		/// is attached whenever Buffers.N() is true.
		/// </summary>
		internal CertificateConfig(object owner, object context) : this(owner, context, false){
		}

		internal CertificateConfig(object owner, object context, bool detached): base(context) {
			if (owner is IPacketEvents) {
				this.events = (IPacketEvents)owner;
			}
			this.isDetached = detached;
			// The callback is wired before Initialize, so the fields it resets are in place for
			// any later native message.
			if (!detached && Buffers.N()) {
				this.AttachNativeCallback();
			}
			// Initialize overwrites several field initializers, for example keyType becomes 1 and
			// publicExponent 65537.
			this.Initialize();
		}

		internal Envelope GetCertificate() {
			return this.certificate;
		}

		/// <summary>
		/// A null value clears the certificate but leaves caCerts as it was; only a non-null value
		/// replaces caCerts with value.Ic().
		/// </summary>
		internal void SetCertificate(Envelope value) {
			this.certificate = value;
			if (value != null) {
				this.caCerts = value.Ic();
			}
		}

		internal void SetStoreType(int value) {
			this.storeType = value;
		}

		internal void SetStoreData(byte[] value) {
			// Copies the whole array through SetStoreDataRange; a null array throws
			// NullReferenceException on value.Length.
			SetStoreDataRange(value, 0, value.Length);
		}

		internal void SetStoreDataRange(byte[] value, int offset, int length) {
			this.storeData = StringHelper.FD(value, offset, length);
		}

		internal void SetStorePassword(string value) {
			this.storePassword = value;
		}

		internal int GetCertValidityTime() {
			return validityTime;
		}

		internal void SetCertValidityTime(int value) {
			this.validityTime = value;
		}

		internal int GetKeyLength() {
            return keyLength;
		}

		internal void SetKeyLength(int value) {
			this.keyLength = value;
		}

		internal int GetKeyType() {
			return keyType;
		}

		internal void SetKeyType(int value) {
			// Only 1 and 2 are accepted; 0, the field's default before Initialize, is rejected
			// here with code 202.
			if (value != 2 && value != 1) {
				throw new ProtocolException(202, "KeyType must be either 1 or 2.");
			}
			this.keyType = value;
		}

		internal string GetCsp() {
			return csp;
		}

		internal void SetCsp(string value) {
			this.csp = value;
		}

		internal void SetSubject(string value) {
			// Null is turned into an empty string so that Q always receives a non-null value.
			if (value == null) {
				value = "";
			}
			this.friendlyName = StringHelper.Q(8, value);
		}

		internal void SetSignatureAlgorithm(string value) {
			// Null is stored as an empty string, so the getter never returns null; the public-key
			// setter does the same.
			this.signatureAlgorithm = value == null ? "" : value;
		}

		internal string GetSignatureAlgorithm() {
			return signatureAlgorithm;
		}

		internal void SetPublicKeyAlgorithm(string value) {
			this.publicKeyAlgorithm = value == null ? "" : value;
		}

		internal string GetPublicKeyAlgorithm() {
			return publicKeyAlgorithm;
		}

		internal void SetCaCertFilePaths(string value) {
			this.caCertFilePaths = value;
		}

		internal void SetExportFormat(string value) {
			this.exportFormat = value;
		}

		internal void SetExportEnabled(bool value) {
			this.exportEnabled = value;
		}

		/// <summary>
		/// Each branch matches one setting name; the pM() path returns the current value as text,
		/// while the other path stores the new value and falls through to return "". Names with no
		/// branch go to the base class. Example: for CertKeyLength with ph() equal to 4096,
		/// SetKeyLength(4096) runs and "" is returned.
		/// </summary>
		protected internal override string ProcessSetting(ArgumentReader setting) {
			if (setting.pa("CertValidityTime")) {
				if (setting.pM()) {
					return GetCertValidityTime().ToString();
				}
				SetCertValidityTime(setting.ph());
			}
			else if (setting.pa("CertValidityOffset")) {
				if (setting.pM()) {
					return validityOffset.ToString();
				}
				validityOffset = setting.ph();
			}
			else if (setting.pa("CertKeyLength")) {
				if (setting.pM()) {
					return GetKeyLength().ToString();
				}
				SetKeyLength(setting.ph());
			}
			else if (setting.pa("CSP")) {
				if (setting.pM()) {
					return GetCsp();
				}
				this.SetCsp(setting.pq());
			}
			else if (setting.pa("CertKeyType")) {
				if (setting.pM()) {
					return GetKeyType().ToString();
				}
				this.SetKeyType(setting.ph());
			}
			else if (setting.pa("CertFriendlyName")) {
				if (setting.pM()) {
					var cert1 = GetCertificate();
					if (cert1 != null)
					{
						return cert1.It();
					}
				}
			}
			else if (setting.pa("CertificateOutputFormat")) {
				if (setting.pM()) {
					return outputFormat;
				}
				else outputFormat = setting.pc();
			}
			else if (setting.pa("ExportFormat")) {
				if (setting.pM()) {
					// Setting ExportFormat also sets exportEnabled back to true, undoing an
					// earlier SetExportEnabled(false).
					return exportFormat;
				}
				exportFormat = setting.pc();
				exportEnabled = true;
			}
			else if (setting.pa("CertComment")) {
				if (setting.pM()) {
					return comment;
				}
				this.comment = setting.pq();
			}
			else if (setting.pa("ImportCertAction")) {
				if (setting.pM()) {
					return importCertAction.ToString();
				}
				this.importCertAction = setting.ph();
			}
			else if (setting.pa("CertSignatureAlgorithm")) {
				if (setting.pM()) {
					return GetSignatureAlgorithm();
				}
				this.SetSignatureAlgorithm(setting.pq());
			}
			else if (setting.pa("CertPublicKeyAlgorithm")) {
				if (setting.pM()) {
					return GetPublicKeyAlgorithm();
				}
				this.SetPublicKeyAlgorithm(setting.pq());
			}
			else if (setting.pa("ReplaceKey")) {
				if (setting.pM()) {
					return replaceKey.ToString();
				}
				this.replaceKey = setting.pe();
			}
			else if (setting.pa("KeyFormat")) {
				if (setting.pM()) {
					// bsg is static on CertificateHelper, so a KeyFormat value set here applies to
					// every instance, not only to this one.
					return CertificateHelper.bsg.ToString();
				}
				CertificateHelper.bsg = setting.ph();
			}
			else if (setting.pa("RequestSubjectAltNames")) {
				if (setting.pM()) {
					return requestSubjectAltNames;
				}
				this.requestSubjectAltNames = setting.pc();
			}
			else if (setting.pa("RequestUsageFlags")) {
				if (setting.pM()) {
					return requestUsageFlags.ToString();
				}
				this.requestUsageFlags = setting.ph();
			}
			else if (setting.pa("RequestExtendedKeyUsage")) {
				if (setting.pM()) {
					return requestExtendedKeyUsage;
				}
				this.requestExtendedKeyUsage = setting.pc();
			}
			else if (setting.pa("CertUsageFlags")) {
				if (setting.pM()) {
					return CertificateHelper.xZ(certificate != null ? certificate.W("2.5.29.15") : this.GetExtensionValue("2.5.29.15")).ToString();
				}
				if (certificate != null)
				{
					// The value of f() is saved and u(true) is called before the change; the
					// finally block restores the saved value even if R throws.
					Boolean tmpLock = certificate.f();
					try
					{
						certificate.u(true);
						certificate.R(setting.ph());
					}
					finally
					{
						certificate.u(tmpLock);
					}
				}
				else
				{
					byte[] keyUsageBytes = null;
					// A value of 0 leaves keyUsageBytes null, and SetExtensionValue then removes
					// any pending key usage entry instead of storing an empty one.
					if (setting.ph() != 0) {
						// The flags go through m(value, 2) before being wrapped by
						// ExtensionBuilder; ph() is read again here rather than reused.
						keyUsageBytes = new ExtensionBuilder {bqk = StringHelper.m(setting.ph(), 2)}.u();
					}
					this.SetExtensionValue("2.5.29.15", keyUsageBytes);
				}
			}
			else if (setting.pa("CertUsage")) {
				if (setting.pM()) {
					return CertificateHelper.qx(CertificateHelper.xZ(certificate != null ? certificate.W("2.5.29.15") : this.GetExtensionValue("2.5.29.15")));
				}
				if (certificate != null)
				{
					Boolean tmpLock = certificate.f();
					try
					{
						certificate.u(true);
						certificate.K(setting.pq());
					}
					finally
					{
						certificate.u(tmpLock);
					}
				}
				else
				{
					// Without a certificate, the value is read with ph() and encoded exactly as in
					// the CertUsageFlags branch.
					byte[] keyUsageBytes = null;
					if (setting.ph() != 0)
					{
						keyUsageBytes = new ExtensionBuilder{ bqk = StringHelper.m(setting.ph(), 2) }.u();
					}
					this.SetExtensionValue("2.5.29.15", keyUsageBytes);
				}
			}
			else if (setting.pa("SubjectAltNames") || setting.pa("CertSubjectAltNames")) {
				if (setting.pM()) {
					byte[] altNamesBytes = certificate != null ? certificate.W("2.5.29.17") : this.GetExtensionValue("2.5.29.17");
					return altNamesBytes != null ? CertificateHelper.xR(altNamesBytes) : "";
				}
				if (certificate != null)
				{
					Boolean tmpLock = certificate.f();
					try
					{
						certificate.u(true);
						certificate.y(setting.pq());
					}
					finally
					{
						certificate.u(tmpLock);
					}
				}
				else
				{
					// An input that ia() accepts gives null, which removes the pending entry; any
					// other input is encoded through xS(...).u().
					byte[] altNamesBytes = StringHelper.ia(setting.pq()) ? null : CertificateHelper.xS(setting.pq()).u();
					this.SetExtensionValue("2.5.29.17", altNamesBytes);
				}
			}
			else if (setting.pa("CertExtendedKeyUsage")) {
				if (setting.pM()) {
					return CertificateHelper.xa(certificate != null ? certificate.W("2.5.29.37") : this.GetExtensionValue("2.5.29.37"));
				}
				if (certificate != null)
				{
					Boolean tmpLock = certificate.f();
					try
					{
						certificate.u(true);
						certificate.d(setting.pq());
					}
					finally
					{
						certificate.u(tmpLock);
					}
				}
				else
				{
					byte[] extKeyUsageBytes = StringHelper.ia(setting.pq()) ? null : CertificateHelper.xC(setting.pq());
					this.SetExtensionValue("2.5.29.37", extKeyUsageBytes);
				}
			}
			else if (setting.pa("BasicConstraints"))
			{
				if (setting.pM())
				{
					byte[] valBytes = certificate != null ? certificate.W("2.5.29.19") : this.GetExtensionValue("2.5.29.19");
					// Returns "" both when the extension is missing and when WF gives null.
					return valBytes != null ? (StringHelper.WF(valBytes) ?? "") : "";
				}
				if (certificate != null)
				{
					Boolean tmpLock = certificate.f();
					try
					{
						certificate.u(true);
						certificate.W("2.5.29.19", StringHelper.Wl(setting.pc()));
					}
					finally
					{
						certificate.u(tmpLock);
					}
				}
				else
				{
					byte[] valBytes = StringHelper.Wl(setting.pc());
					this.SetExtensionValue("2.5.29.19", valBytes);
				}
			}
			else if (setting.pa("CertIsGenerated") && setting.pM()) {
				return (certificate != null && certificate.xm()).ToString();
			}
			else if (setting.pa("ExportedCert")) {
				// There is no pM() check, so this branch returns the exported certificate for
				// reads and writes alike; when WB accepts the bytes, they are first passed through
				// d(8, ...).
				return StringHelper.Wj(StringHelper.WB(this.exportedCert) ? StringHelper.d(8, this.exportedCert) : this.exportedCert);
			}
			else if (setting.pa("SavedCert") && setting.pM()) {
				return StringHelper.Wj(StringHelper.WB(this.exportedCert) ? StringHelper.d(8, this.exportedCert) : this.exportedCert);
			}
			else if (setting.pa("JWKAlgorithm")) {
				if (setting.pM()) {
					// JWK values live in the certificate's t() map under fixed keys; reads give ""
					// when there is no certificate.
					return certificate != null ? (String) (CollectionHelper.i(certificate.t(), "JWK_2_alg")) : "";
				}
				// Writing needs a loaded certificate because the map belongs to it; without one,
				// code 202 is thrown.
				if (certificate == null) {
					throw new ProtocolException(202, "Cert must be set before attempting to set this configuration setting.");
				}
				CollectionHelper.d(certificate.t(), "JWK_2_alg", setting.pc());
			}
			else if (setting.pa("JWKKeyId")) {
				if (setting.pM()) {
					return certificate != null ? (String) (CollectionHelper.i(certificate.t(), "JWK_2_kid")) : "";
				}
				if (certificate == null) {
					throw new ProtocolException(202, "Cert must be set before attempting to set this configuration setting.");
				}
				CollectionHelper.d(certificate.t(), "JWK_2_kid", setting.pc());
			}
			else if (setting.pa("JWKKeyOps")) {
				if (setting.pM()) {
					return certificate != null ? (String) (CollectionHelper.i(certificate.t(), "JWK_1_key_ops")) : "";
				}
				if (certificate == null) {
					throw new ProtocolException(202, "Cert must be set before attempting to set this configuration setting.");
				}
				CollectionHelper.d(certificate.t(), "JWK_1_key_ops", setting.pc());
			}
			else if (setting.pa("JWKUse")) {
				if (setting.pM()) {
					return certificate != null ? (String) (CollectionHelper.i(certificate.t(), "JWK_2_use")) : "";
				}
				if (certificate == null) {
					throw new ProtocolException(202, "Cert must be set before attempting to set this configuration setting.");
				}
				CollectionHelper.d(certificate.t(), "JWK_2_use", setting.pc());
			}
			else if (setting.pa("JWKExportX5C")) {
				if (setting.pM()) {
					return jwkExportX5C.ToString();
				}
				this.jwkExportX5C = setting.pe();
			}
			else if (setting.pa("CACertFilePaths")) {
				if (setting.pM()) {
					return caCertFilePaths;
				}
				this.caCertFilePaths = setting.pc();
			}
			else if (setting.pa("ImportCertFormat") && setting.pM()) {
				return "";
			}
			else if (setting.pa("CSRKey"))
			{
				if (setting.pM())
				{
					PrivateKey key;
					// Returns "" when no key is stored under the CSRKey label.
					key = keyStore.m("CSRKey");
					return key != null ? CertificateHelper.qY(key) : "";
				}
				else
				{
					PrivateKey key = new PrivateKey();
					try
					{
						// Any parse failure becomes a ProtocolException 202 that carries the inner
						// message, so callers see a single error type.
						CertificateHelper.yr(key, setting.pc());
					}
					catch (Exception e)
					{
						throw new ProtocolException(202, "Invalid key: " + ProtocolException.K(e));
					}
					// Per the error text, a key for which o() is false is rejected before the
					// store is changed, so a bad value leaves the earlier CSRKey entry in place.
					if (!key.o()) {
						throw new ProtocolException(202, "Invalid key. Private key is required.");
					}
					// The earlier entry under the label is passed to A before the new key is
					// labelled and added with P, so only one CSRKey entry results from each write.
					keyStore.A("CSRKey");
					key.y("CSRKey");
					keyStore.P(key);
				}
			}
			else if (setting.pa("CreatedKey") && setting.pM()) {
				// Returns "" when keyStore.Z() is false; otherwise the two renderings of TJ() are
				// joined by CRLF.
				if (!keyStore.Z()) {
					return "";
				}
				return CertificateHelper.yB(keyStore.TJ(), "") + "\r\n" + CertificateHelper.qD(keyStore.TJ());
			}
			else if (setting.pa("LogLevel"))
			{
				if (setting.pM()) {
					return logLevel.ToString();
				}
				this.logLevel = setting.ph();
			}
			else if (setting.pa("EncodeExportedCert")) {
				if (setting.pM()) {
					return encodeExportedCert.ToString();
				}
				this.encodeExportedCert = setting.pe();
			}
			else if (setting.pa("ImportCertStoreType")) {
				if (setting.pM()) {
					return importCertStoreType.ToString();
				}
				this.importCertStoreType = setting.ph();
			}
			else if (setting.pa("CertCustomExtensionCount")) {
				if (setting.pM()) {
					return customExtensions.i().ToString();
				}
				customExtensions.Clear();
				// ph() is evaluated on every loop test; the list is rebuilt with that many blank
				// extensions, so any earlier OIDs and values are dropped.
				for (int index = 0; index < setting.ph(); index++) {
					customExtensions.Add(new CustomExtension());
				}
			}
			else if (setting.pa("CertCustomExtensionCritical")) {
				// The index from pb() must be below the current count, so CertCustomExtensionCount
				// has to be set before the per-index settings; for example, with a count of 2,
				// index 2 throws 202.
				if (setting.pb() >= customExtensions.i()) {
					throw new ProtocolException(202, "Index out of Extensions boundary");
				}
				CustomExtension ext = (CustomExtension)(customExtensions.P(setting.pb()));
				if (setting.pM()) {
					return ext.C().ToString();
				}
				ext.X(setting.pe());
			}
			else if (setting.pa("CertCustomExtensionOID")) {
				if (setting.pb() >= customExtensions.i()) {
					throw new ProtocolException(202, "Index out of Extensions boundary");
				}
				CustomExtension ext = (CustomExtension)(customExtensions.P(setting.pb()));
				if (setting.pM()) {
					return ext.H();
				}
				ext.d(setting.pc());
			}
			else if (setting.pa("CertCustomExtensionValue")) {
				if (setting.pb() >= customExtensions.i()) {
					throw new ProtocolException(202, "Index out of Extensions boundary");
				}
				CustomExtension ext = (CustomExtension)(customExtensions.P(setting.pb()));
				if (setting.pM()) {
					// The stored value goes back through WF, the counterpart of the Wl used by the
					// setter below.
					return StringHelper.WF(ext.W());
				}
				ext.o(StringHelper.Wl(setting.pc()));
			}
			else if (setting.pa("X509Algorithm") && setting.pM()) {
				Envelope cert = certificate;
				if (cert != null) return cert.xr();
			}
			else if (setting.pa("X509SignatureAlgorithm") && setting.pM()) {
				Envelope cert = certificate;
				if (cert != null) return cert.xt();
			}
			else if (setting.pa("SearchMachineStore")) {
				if (setting.pM()) {
					return searchMachineStore.ToString();
				}
				searchMachineStore = setting.pe();
			}
			else if (Buffers.N() && setting.pa("PKCS11DllPath")) {
				// The signer is created on first use, whether the call reads or writes the DLL
				// path.
				if (pkcs11 == null) {
					pkcs11 = new AgentSigner(null, this.s);
				}
				if (setting.pM()) {
					return pkcs11.N();
				}
				pkcs11.l(setting.pc());
			}
			else if (Buffers.N() && setting.pa("PKCS11CheckSlotEvent")) {
				if (pkcs11 == null) {
					return "";
				}
				return pkcs11.Np().ToString();
			}
			else if (Buffers.N() && setting.pa("PKCS11ListSlots")) {
				if (pkcs11 == null) {
					return "";
				}
				// Z() is called before the slots are read with K(); with no signer, "" is
				// returned.
				pkcs11.Z();
				string sb = "";
				List<ResolvedRecord> slots = pkcs11.K();
				for (int index = 0; index < slots.Count; index++) {
					ResolvedRecord info = slots[index];
					// Each slot becomes one CRLF-terminated line of seven semicolon-separated
					// fields in the order Index;Source;Host;IsFinal;Name;Kind;Address.
					sb = sb + info.Index + ";" + info.Source + ";" + info.Host + ";" + info.IsFinal.ToString() + ";" + info.Name + ";" + info.Kind + ";" + info.Address + "\r\n";
				}
				return sb;
			}
			else if (Buffers.N() && setting.pa("PKCS11ParseStore")) {
				// The value must hold at least two semicolon-separated parts, or parts[1] throws
				// IndexOutOfRangeException.
				string[] parts = StringHelper.SS(setting.pc(), ";");
				Envelope storeCert = new Envelope(20, StringHelper.Wl(parts[0]), parts[1], "*");
				string dllPath = (string)CollectionHelper.i(storeCert.t(), "PKCS11_DLL_PATH");
				int slotId = (int)CollectionHelper.i(storeCert.t(), "PKCS11_SLOT_ID");
				// The result is formatted as "<dll path>;<slot id>", for example a path followed
				// by ";0" for slot 0.
				return dllPath + ";" + slotId;
			}
			else if (setting.pa("HasOCSP") && setting.pM())
			{
				Envelope cert = certificate;
				// The authority information access extension (OID 1.3.6.1.5.5.7.1.1) must be
				// present and non-empty for a loaded certificate to report True.
				bool hasOcsp = (cert == null ||
								cert.W("1.3.6.1.5.5.7.1.1") != null &&
								cert.W("1.3.6.1.5.5.7.1.1").Length != 0);
				return hasOcsp.ToString();
			}
			else if (setting.pa("HasCRL") && setting.pM())
			{
				Envelope cert = certificate;
				bool hasCrl = (cert == null ||
							   cert.W("2.5.29.31") != null &&
							   cert.W("2.5.29.31").Length != 0);
				return hasCrl.ToString();
			}
			else if (setting.pa("CheckOCSP")) {
				ObjectList2 ocspCerts = new ObjectList2();
				try
				{
					// Any exception from II() is swallowed, so the check still runs, with an empty
					// list of chain certificates.
					Envelope[] certObjs = certificate.II();
					for (int i = 0; certObjs != null && i < certObjs.Length; i++)
					{
						ocspCerts.Add(certObjs[i]);
					}
				}
				catch (Exception)
				{
				}
				// The loaded certificate is passed both as the target and as the second argument,
				// together with the collected chain and the configured time point.
				CertificateHelper.N(certificate, certificate, ocspCerts, "", true, this.validateTimePoint);
			}
			else if (setting.pa("CheckCRL"))
			{
				ObjectList2 CRLCerts = new ObjectList2();
				try
				{
					Envelope[] certObjs = certificate.II();
					for (int i = 0; certObjs != null && i < certObjs.Length; i++)
					{
						CRLCerts.Add(certObjs[i]);
					}
				}
				catch (Exception)
				{
				}
				// Mirrors CheckOCSP, collecting the chain the same way before calling T with 0 and
				// the configured time point.
				CertificateHelper.T(certificate, 0, certificate, CRLCerts, "", true, this.validateTimePoint);
			}
			else if (setting.pa("CertValidateTimePoint")) {
				if (setting.pM()) {
					return this.validateTimePoint;
				}
				this.validateTimePoint = setting.pc();
			}
			else {
				return base.ProcessSetting(setting);
			}
			return "";
		}

		/// <summary>
		/// Only the fields set in Initialize are reset; settings such as validityTime, keyLength,
		/// logLevel and the custom extensions keep their values.
		/// </summary>
		internal void Reset() {
			this.Initialize();
		}

		private void Initialize() {
			this.publicExponent = 65537;
			this.keyType = 1;
			// Clears the certificate but keeps caCerts, because SetCertificate replaces that list
			// only for a non-null certificate.
			this.SetCertificate((Envelope)null);
			this.storeType = 0;
			this.storeData = StringHelper.WM("MY");
			this.storePassword = "";
			this.storeLocation = "";
			// The subject is seeded with the current tick count, so each reset gives a different
			// default value.
			SetSubject(System.DateTime.Now.Ticks + "");
			if (pkcs11 != null) {
				pkcs11.B();
			}
		}

		internal string GetSlotInfo() {
			if (!Buffers.N()) {
				throw new ProtocolException(702, "Functionality not available on " + EmptyBytes.S() + ".");
			}
			return "";
		}

		internal string GetSlotEventInfo() {
			if (!Buffers.N()) {
				throw new ProtocolException(702, "Functionality not available on " + EmptyBytes.S() + ".");
			}
			return "";
		}

		/// <summary>
		/// Store types 20 and 23 are read through a temporary AgentSigner; all other types go
		/// through OpenStore. Each certificate found is written to output, and the collected text
		/// is returned.
		/// </summary>
		internal string LoadCertificates() {
			output = new StringWriter();
			if (storeType == 20 || storeType == 23) {
				if (Buffers.N()) {
					AgentSigner signer = new AgentSigner(null, new Object());
					try
					{
						// The store data is decoded as UTF-8 text and passed to Q together with
						// the password.
						signer.Q(StringHelper.DecodeUtf8(storeData), storePassword);
						ObjectList2 chain = signer.y();
						for (int i = 0; i < chain.i(); i++)
						{
							Envelope cert = (Envelope)chain.P(i);
							WriteCertificateFlagLine(cert.S(), cert.If(), cert.IU(), cert.xD(), cert.Ie());
						}
					} finally  {
						// B() runs in finally, so the signer is released even when Q or the
						// listing throws.
						signer.B();
					}
					return output.ToString();
				}
				else {
					throw new ProtocolException(702, "PKCS11 is not supported in no-Windows platform.");
				}
			}
			else {
				StoreReader reader = this.OpenStore();
				try {
					// The reader receives this instance; YG() runs in finally whether or not he()
					// succeeds.
					reader.he(this);
				} finally {
					reader.YG();
				}
				return output.ToString();
			}
		}

		private StoreReader OpenStore() {
			// A non-empty password is logged only as eight asterisks, and an empty one as nothing.
			LogInfo("Opening certificate store: \nStore Type: "+ CertificateHelper.qG(storeType) + "\nPassword: " + (string.IsNullOrEmpty(storePassword) ? "" : "********"));
			LogStoreContent(storeData, "Store content");
            StoreReader reader = null;
			// The order of the checks matters: types 11 and 12 are matched before the >= 6 test,
			// so they open a PersistentStore rather than an And store. Types 4 and 5, and negative
			// values, fall through to error 271.
			if (storeType == 11 || storeType == 12)
			{
				reader = new PersistentStore();
			}
			else if (storeType == 0 || storeType == 1)
			{
				reader = new FileStore();
			}
			else if (storeType >= 6)
			{
				reader = new And();
			}
			else if (storeType == 3 || storeType == 2)
			{
				reader = new LegacyStore();
			}
			else
			{
				throw new ProtocolException(271, "Store type not supported.");
			}
			reader.VG(storeType, storeData, storePassword);
			LogInfo("Successfully opened certificate store.");
			return reader;
		}

		/// <summary>
		/// Builds a native chain from the certificate context and copies its two status values into
		/// the ref arguments. When the context is IntPtr.Zero, both arguments are left untouched.
		/// </summary>
		internal void GetCertificateInfo(ref int status, ref int info) {
			IntPtr chainRef = IntPtr.Zero;
			IntPtr certContext = this.certificate.xc();
			if (certContext != IntPtr.Zero)
			{
				try
				{
					chainRef = NativeInterop.C(certContext);
					NativeInterop.pt chainStatus = NativeInterop.A(chainRef);
                    status = chainStatus.r;
                    info = chainStatus.S;
				} finally
				{
					// The chain handle is released in finally so it is not leaked when reading the
					// status throws.
					if (chainRef != IntPtr.Zero)
					{
						NativeInterop.E(chainRef);
					}
				}
			}
		}

		internal int EvaluateClientTrust(byte[][] array)
		{
			return nsoftware.Sys.Internal.Public.CFLib.ClientTrustEvaluate(array);
		}

		internal bool IsCFAvailable()
        {
            return nsoftware.Sys.Internal.Public.CFLib.IsCFAvailable();
        }

        /// <summary>
        /// Produces one output line per chain certificate, all with the same status and info
        /// values. With the native check available, both values come from GetCertificateInfo.
        /// Otherwise info stays 0, and status starts at 32 and is lowered by one of the fallback
        /// checks.
        /// </summary>
        internal string ValidateChain()
		{
            int chainStatus;
            int chainInfo;
            if (certificate == null)
            {
                string text = "A certificate must be specified prior to this operation.";
                throw new ProtocolException(272, text);
            }

            output = new StringWriter();
            chainStatus = 0;
            chainInfo = 0;
            var chain = certificate.II();
            if (this.IsNativeAvailable()) {
                this.GetCertificateInfo(ref chainStatus, ref chainInfo);
            }
            else {
                // The value 32 is kept unless a fallback check finds a trust anchor; for example,
                // a chain that no store matches reports 20 in the hexadecimal output.
                chainStatus = 32;
                if (!Buffers.N())
                {
                    if (this.IsCFAvailable())
                    {
                        byte[][] arg = new byte[chain.Length][];
                        for (int i = 0; i < chain.Length; i++)
                        {
                            arg[i] = chain[i].Ig();
                        }
                        int status = this.EvaluateClientTrust(arg);
                        // Platform results 1 and 4 both become 0, and any other code passes
                        // through unchanged; for example, 4 gives 0 and 7 stays 7.
                        chainStatus = ((status != 1 && status != 4) ? status : 0);
                    }
                    else if (Environment.OSVersion.Platform == PlatformID.Unix && caCertFilePaths != null) {
						string[] paths = caCertFilePaths.Split(';');
						foreach (string path in paths) {
							SchemaPath fileInfo = new SchemaPath(path);
							if (fileInfo.N()) {
								And store;
								// The lock spans both the lookup and the insert, so two threads
								// asking for the same path do not both build and store a new
								// entry.
								lock (storeCache) {
									store = null;
									if (storeCache.ContainsKey(path)) {
										StoreCacheEntry entry = (StoreCacheEntry)storeCache[path];
										// A cached store is reused only when the file's current
										// X() value equals the one recorded at load time;
										// otherwise it is reloaded and the entry is replaced.
										if (entry.Identifier == fileInfo.X()) {
											store = entry.Store;
										}
									}
                                    if (store == null) {
										store = new And();
										// Type 6 with the UTF-8 path opens the bundle file as an
										// And store; the password is null.
										store.VG(6, StringHelper.EncodeUtf8(path), null);
										StoreCacheEntry entry = new StoreCacheEntry();
										entry.Store = store;
										entry.Identifier = fileInfo.X();
										if (storeCache.ContainsKey(path)) {
											storeCache[path] = entry;
										}
										else
										{
											storeCache.Add(path, entry);
										}
									}
								}
                                // The chain is walked from its last element back to the first. A
                                // certificate whose subject (If) finds an entry with identical
                                // encoded bytes, or whose issuer (IU) finds an entry accepted by
                                // yt, counts as trusted.
                                for (int j = chain.Length - 1; j >= 0; j--) {
                                    Envelope cert = chain[j];
									ChainResult subjectMatch = null;
									try {
										// Lookup failures are swallowed so that one bad entry does
										// not stop the search of the remaining certificates and
										// paths.
										subjectMatch = store.GO(cert.If(), Buffers.Empty2);
									}
									catch {
									}
									if (subjectMatch != null && !string.IsNullOrEmpty(subjectMatch.u()) && ByteBuffer.Q(cert.Ig(), subjectMatch.C())) {
										chainStatus = 0;
										break;
									}
									ChainResult issuerMatch = null;
									try {
										issuerMatch = store.GO(cert.IU(), Buffers.Empty2);
									}
									catch {
									}
									if (issuerMatch != null && !string.IsNullOrEmpty(issuerMatch.u()) && CertificateHelper.yt(cert.Ig(), issuerMatch.C())) {
										chainStatus = 0;
										break;
									}
								}
								// Stops trying further bundle paths as soon as one of them
								// establishes trust.
								if (chainStatus == 0) {
									break;
								}
                            }
						}
					}
                }
                else
                {
                    Envelope root = chain[chain.Length - 1];
					FileStore fileStore = new FileStore();
                    string[] storeNames = null;
                    if (Buffers.W())
                    {
                        // When Buffers.W() is true, only the Root store is searched; otherwise CA
                        // is searched as well.
                        storeNames = new string[1] { "Root" };
                    }
                    else
                    {
                        storeNames = new string[2] { "Root", "CA" };
                    }
                    for (int j2 = 0; j2 < chain.Length; j2++)
                    {
                        // Any chain certificate for which H returns nonzero at the configured time
                        // point sets bit 1, on top of the initial 32.
                        if (chain[j2].H(validateTimePoint) != 0)
                        {
                            chainStatus |= 1;
                        }
                    }

                    int[] locations = new int[2] { 0, 1 };
                    if (!searchMachineStore)
                    {
                        // new int[1] holds a single 0, so only location 0 is searched when
                        // SearchMachineStore is false.
                        locations = new int[1];
                    }

                    foreach (int location in locations)
                    {
                        bool found = false;
                        for (int k2 = 0; k2 < storeNames.Length; k2++)
                        {
							// The same FileStore object is reopened for each store name and closed
							// by YG() in finally after each attempt.
							fileStore.VG(location, StringHelper.EncodeUtf8(storeNames[k2]), string.Empty);
                            try
                            {
                                // Only the last chain element is checked: first by its subject
                                // against an exact byte match, then by its issuer through yt.
                                ChainResult cert = fileStore.GO(root.If(), Buffers.Empty2);
                                if (cert != null && !string.IsNullOrEmpty(cert.u()) && ByteBuffer.Q(root.Ig(), cert.C()))
                                {
                                    // -33 is ~32, so this clears only bit 32; for example, a
                                    // status of 33 (expired and untrusted) becomes 1.
                                    chainStatus &= -33;
                                    found = true;
                                    break;
                                }

                                ChainResult cert2 = fileStore.GO(root.IU(), Buffers.Empty2);
                                if (cert2 != null && !string.IsNullOrEmpty(cert2.u()) && CertificateHelper.yt(root.Ig(), cert2.C()))
                                {
                                    chainStatus &= -33;
                                    found = true;
                                    break;
                                }

                                continue;
                            }
                            catch
                            {
                                // An exception while searching one store moves on to the next name
                                // instead of failing the validation.
                                continue;
                            }
                            finally { 
								fileStore.YG();
							}
                        }

                        if (found)
                        {
                            break;
                        }
                    }
                }
            }

            // Every certificate in the chain is written with the same status and info, so the
            // output can have several lines with identical codes.
            foreach (var c in chain)
            {
                WriteCertificateLine(c.ID(), c.If(), c.IU(), c.xD(), chainStatus, chainInfo);
            }

			return output.ToString();
		}

		private bool OnNativeMessage(IntPtr message, uint code, IntPtr arg1, IntPtr arg2, IntPtr arg3)
		{
			// The native message pointer is read as a UTF-16 string and goes through WriteLine,
			// which needs an output writer to exist.
			WriteLine(Marshal.PtrToStringUni(message));
			return hdw == null;
		}
		
		internal void WriteCertificateLine(byte[] encoded, string subject, string issuer, string serialNumber, int status, int info) {
			if (this.events != null) {
				events.PacketWriteFull(encoded, subject, issuer, serialNumber, status, info);
			}
			// Fields are tab-separated; status and info use the x format, so a status of 32 is
			// written as 20.
			string str = "{0}\t{1}\t{2}\t{3:x}\t{4:x}";
			output.WriteLine(str, new object[] {
				subject, issuer, serialNumber, status, info
			});
		}

		internal void WriteCertificateFlagLine(byte[] encoded, string subject, string issuer, string serialNumber, bool flag) {
			if (this.events != null) {
				events.PacketWriteFlags(encoded, subject, issuer, serialNumber, flag);
			}
			string str = "{0}\t{1}\t{2}\t{3}";
			output.WriteLine(str, new object[]{
				subject, issuer, serialNumber, flag
			});
		}

		internal void WriteStoreLine(string text, int number, string detail, int code) {
			if (this.events != null) {
				events.PacketHeader(text, number, detail, code);
			}
			string str = "{0}\t{1}\t{2}\t{3}";
			output.WriteLine(str, new object[]{
				text, number, detail, code
			});
		}

		public override void OnLog(int code, string message) {
			if (this.events != null) {
				events.PacketText(code, message);
			}
		}

		internal void WriteLine(string text) {
			if (this.events != null) {
				events.PacketLabel(text);
			}
			this.output.WriteLine(text);
		}

		internal void WriteStatus(int level, string message, string category) {
			if (this.events != null) {
				events.PacketPair(level, message, category);
			}
		}

		public void LogStoreContent(byte[] data, string title) {
			// Store content is logged only when logLevel is 3 or higher, and the check comes
			// before any file is read.
			if (logLevel < 3) {
				return;
			}
			// When the store data decodes to the path of an existing file, the logged content
			// becomes the result of qq for that path rather than the path text.
			if (File.Exists(StringHelper.DecodeUtf8(data))) {
				data = CertificateHelper.qq(StringHelper.DecodeUtf8(data));
			}
			if (StringHelper.WB(data)) {
				data = StringHelper.d(1, data);
			}
			LogMessage(3, title + ": \n" + StringHelper.Wj(data), "Certificate Store");
		}
		
		public void LogInfo(string message) {
			LogMessage(1, message, "Info");
		}

		public void LogMessage(int level, string message, string category) {
			// A message is dropped when its level is above logLevel; with the default of 1, only
			// level-1 messages such as LogInfo pass.
			if (level > logLevel) {
				return;
			}
			// Only one trailing CRLF is removed; for example, "done\r\n" is sent as "done".
			if (message.EndsWith("\r\n", System.StringComparison.Ordinal)) {
				message = message.Substring(0, message.Length - 2);
			}
			WriteStatus(level, message, category);
		}

		/// <summary>
		/// Keeps at most one pending entry per OID and changes the first match only. A null or
		/// empty value removes that entry; any other value overwrites it in place, or adds a new
		/// non-critical entry when none matches. Removing an OID that is not present does nothing.
		/// </summary>
		private void SetExtensionValue(string oid, byte[] value) {
			for (int index = 0; index < customExtensions.i(); index++) {
				CustomExtension ext = (CustomExtension)(customExtensions.f(index));
				if(oid.Equals(ext.H())) {
					if (value == null || value.Length == 0) {
						customExtensions.JJ(index);
						return;
					}
					((CustomExtension)(customExtensions.P(index))).o(value);
					return;
				}
			}
			if (value != null && value.Length != 0) {
				customExtensions.Add(new CustomExtension(oid, value, false));
			}
		}

		/// <summary>
		/// Returns the value of the first entry whose OID matches, or null when none does, which
		/// the getters in ProcessSetting treat as absent.
		/// </summary>
		private byte[] GetExtensionValue(string oid) {
			for (int index = 0; index < customExtensions.i(); index++) {
				CustomExtension ext = (CustomExtension)(customExtensions.P(index));
				if (oid.Equals(ext.H())) {
					return ext.W();
				}
			}
			return null;
		}
	}
}
