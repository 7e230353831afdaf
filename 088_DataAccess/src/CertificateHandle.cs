/*
 * Wraps one certificate together with the key store it came from, and exposes its names, dates,
 * extensions, keys, chain and fingerprints. A loading constructor first applies newline-separated
 * settings. Load then records the store type, bytes, password and subject, builds a store provider
 * through CreateStore, fetches the certificate info from it and, for most store types, also parses
 * the data into a PfxDocument. Most getters read the shared certInfo, store and pfxDocument fields
 * and return empty values when these are null. Once a certificate is loaded the store setters
 * throw, and extension setters need the editable flag, which the parameterless constructor or
 * SetEditable turns on.
 */
using System;
using System.Collections;

namespace DataAccess {

internal sealed partial class CertificateHandle : BaseCommand, IStoreKeys, IDisposable {
    /// <summary>
    /// Numeric store kind that CreateStore maps to a provider class; it also decides how
    /// GetCertificateBytes encodes and whether IsHardwareStore is true.
    /// </summary>
    private int storeType;
    /// <summary>
    /// Certificate info returned by the store and the source for most name, date and key getters;
    /// replaced by Load, LoadFromStore and ReloadCertificate.
    /// </summary>
    private ClientInfo certInfo;
    /// <summary>
    /// Extension cache filled lazily from certInfo by GetExtensions; the extension setters edit
    /// this list in place, and it is not refilled when certInfo changes later.
    /// </summary>
    private ObjectList3 extensions;
    /// <summary>
    /// Provider built by CreateStore; Dispose resets it to null, after which the store-based
    /// getters return their empty defaults.
    /// </summary>
    private IStoreProvider store;
    /// <summary>
    /// Parsed form of the loaded data, set by Load when InitMyCertStore is on and the type is
    /// neither 0 nor 1; when present, GetChain reads the document's certificates instead of asking
    /// the store.
    /// </summary>
    private PfxDocument pfxDocument;
    /// <summary>
    /// Gate for SetExtension and the key-usage setters; true after the parameterless constructor,
    /// false after any loading constructor.
    /// </summary>
    private bool editable;
    /// <summary>
    /// Set once a certificate has been fetched; from then on SetStoreType, SetStoreBytes,
    /// SetPassword and LoadFromStore throw error 290.
    /// </summary>
    private bool loaded;
    /// <summary>
    /// Set from the DNFormat setting; value 1 makes GetIssuerName and GetSubjectName use the
    /// alternate certInfo getters.
    /// </summary>
    private int dnFormat;
    /// <summary>
    /// Set from LoadAnyPFXKey; passed to PfxCertificateStore in CreateStore and, when true, makes
    /// Load call Lr on the parsed document.
    /// </summary>
    private bool loadAnyPfxKey;
    /// <summary>
    /// Answers the interface with four property names.
    /// </summary>
    string[] IStoreKeys.f() {
        return new string[] { "StoreType", "Store", "StorePassword", "Subject" };
    }

    bool IStoreKeys.L() {
        return true;
    }

    /// <summary>
    /// Calls the store's sX before disposing it, then clears the field so a second Dispose does
    /// nothing and later calls see no store.
    /// </summary>
    public void Dispose() {
        if (store != null) {
            store.sX();
            store.Dispose();
            store = null;
        }
    }

    #region Public Properties

    /// <summary>
    /// Cached encoded certificate; starts as ByteConstants.f and is filled on demand by
    /// GetCertificateBytes while it is empty.
    /// </summary>
    private byte[] encodedCert = ByteConstants.f;
    /// <summary>
    /// Default store bytes are the text MY passed through StringUtil2.xu; Load or SetStoreBytes
    /// replaces them.
    /// </summary>
    private byte[] storeBytes = StringUtil2.xu("MY");
    private string lastPassword = "";
    private string alias = "";
    private string password = "";
    private string subject = "";
    /// <summary>
    /// -1 marks the key type as not yet computed; GetKeyType caches its result here on first use.
    /// </summary>
    private int keyType = -1;
    /// <summary>
    /// Starts as the opposite of EmptyBytes.hmo; the UseInternalSecurityAPI setting or the type-99
    /// probe can change it, and IsSupported reads it.
    /// </summary>
    private bool useInternalApi = !EmptyBytes.hmo;
    private bool persistPfxKey = true;
    private string thumbprint = "";
    /// <summary>
    /// Last settings string given to ApplyConfig, kept even when it is empty.
    /// </summary>
    private string config = "";
    /// <summary>
    /// When false, Load skips parsing the data into pfxDocument.
    /// </summary>
    private bool initMyCertStore = true;

    /// <summary>
    /// Editable handle with no store; certInfo starts as an empty ClientInfo so the extension
    /// getters and setters have something to work on.
    /// </summary>
    public CertificateHandle() : base() {
        editable = true;

        certInfo = new ClientInfo();
    }

    public CertificateHandle(int type, byte[] data, string pass, string subjectName, byte[] certData) : this(type, data, pass, subjectName, certData, "") { }

    /// <summary>
    /// Every other loading overload funnels into this one. It clears editable and applies the
    /// settings before Load, so values such as Thumbprint and LoadAnyPFXKey already affect the
    /// first load.
    /// </summary>
    public CertificateHandle(int type, byte[] data, string pass, string subjectName, byte[] certData, string settings) : this() {
        editable = false;

        // Type 99 lets the data identify itself: the bytes are parsed as a PfxDocument whose
        // reported type replaces 99, and a check on the document may turn useInternalApi on. Any
        // exception leaves the type at 99, which CreateStore then treats as one of the types of 6
        // or more.
        if (type == 99) {
            try {
                PfxDocument document = new PfxDocument();
                document.f(data, pass);
                type = document.Y();
                if (document.g()) {
                    if (document.LL().x() || document.LL().i())
                        useInternalApi = true;
                }
            } catch (Exception) {}
        }

        ApplyConfig(settings, false);
        Load(type, data, pass, subjectName, certData);
    }

    public CertificateHandle(int type, byte[] data, string pass, string subjectName) : this(type, data, pass, subjectName, ByteConstants.f) { }

    public CertificateHandle(int type, byte[] data, string pass, string subjectName, string settings) : this(type, data, pass, subjectName, ByteConstants.f, settings) { }

    public CertificateHandle(int type, string data, string pass, string subjectName) : this(type, StringUtil2.xW(data), pass, subjectName, ByteConstants.f) { }

    public CertificateHandle(int type, string data, string pass, string subjectName, string settings) : this(type, StringUtil2.xW(data), pass, subjectName, ByteConstants.f, settings) { }

    /// <summary>
    /// Byte-only input loads as type 9 with an empty password and subject "*".
    /// </summary>
    public CertificateHandle(byte[] data) : this(9, data, "", "*", ByteConstants.f) { }

    /// <summary>
    /// String input is converted with StringUtil2.xW and loaded as type 8.
    /// </summary>
    public CertificateHandle(string data) : this(8, StringUtil2.xW(data), "", "*", ByteConstants.f) { }

    /// <summary>
    /// Each line of settings is one name and value. A name outside the six handled here raises
    /// error 202, so one unknown line rejects the call, though the lines before it have already
    /// been applied.
    /// </summary>
    private void ApplyConfig(string settings, bool reload) {
        this.config = settings;

        // Returns early when StringUtil2.TQ accepts the settings, after the string has already
        // been stored in config.
        if (StringUtil2.TQ(settings))
            return;

        string[] lines = StringUtil2.E(settings, "\n", true, false);
        foreach (string rawLine in lines) {
            string line = rawLine;
            // Strips a trailing carriage return so lines separated by CRLF are handled the same as
            // lines separated by LF.
            if (line.EndsWith("\r", StringComparison.Ordinal))
                line = StringUtil2.o(line, 0, line.Length - 1);
            SettingRequest setting = new SettingRequest(line);
            if (setting.a("PersistPFXKey"))
                persistPfxKey = setting.b();
            else if (setting.a("UseInternalSecurityAPI"))
                useInternalApi = setting.b();
            else if (setting.a("DNFormat"))
                dnFormat = setting.J();
            else if (setting.a("InitMyCertStore"))
                initMyCertStore = setting.b();
            else if (setting.a("Thumbprint"))
                thumbprint = setting.p();
            else if (setting.a("LoadAnyPFXKey"))
                loadAnyPfxKey = setting.b();
            else
                throw new EdiException(202, "Unknown config property name \"" + setting.D() + "\".");
        }

        // If a certificate was already set, load it again with the new settings.
        if (reload)
            Load(storeType, this.storeBytes, this.password, subject, encodedCert);
    }

    /// <summary>
    /// Records all load inputs, builds a fresh store, then looks the certificate up; store bytes
    /// and certificate bytes pass through StringUtil2.n before being kept.
    /// </summary>
    private void Load(int type, byte[] data, string pass, string subjectName, byte[] certData) {
        storeType = type;
        this.storeBytes = StringUtil2.n(data);
        this.password = pass;
        subject = subjectName;
        encodedCert = StringUtil2.n(certData);

        lastPassword = pass;

        // CreateStore reads storeType, storeBytes and password, so these fields must be assigned
        // before this call.
        CreateStore();

        // A configured thumbprint takes priority over the subject name and certificate data for
        // the lookup.
        if (thumbprint != null && thumbprint.Length > 0) {
            certInfo = store.WH(thumbprint);
        } else {
            certInfo = store.tP(subjectName, certData);
        }

        // For types 0 and 1, unless EmptyBytes.x() holds, an empty key algorithm name in the
        // result counts as a missing certificate and raises error 272.
        if (!EmptyBytes.x()) {
            if (type == 0 || type == 1) {
                if (StringUtil2.TQ(certInfo.GetDomainName())) {
                    throw new EdiException(272, "Cannot find specified certificate.");
                }
            }
        }

        // Types 0 and 1 never get a parsed document; other types do unless InitMyCertStore is off,
        // and the subject is passed to the document through V.
        if (initMyCertStore && type != 0 && type != 1) {
            pfxDocument = new PfxDocument();
            pfxDocument.f(data, pass);
            pfxDocument.V(subjectName);
            if (loadAnyPfxKey)
                pfxDocument.Lr();
        }

        alias = subjectName;

        loaded = true;
    }

    /// <summary>
    /// The checks run in this order, so types 11 and 12 get the system store before the broader
    /// test sends the remaining types of 6 or more, such as 20, to the token store. Types 4, 5 and
    /// negative values fall through to error 271. The new store is loaded at once with the current
    /// bytes and password.
    /// </summary>
    private void CreateStore() {
        if (storeType == 11 || storeType == 12) {
            store = new SystemStoreProvider();
        } else if (storeType == 0 || storeType == 1) {
            store = new FileStoreProvider();
        } else if (storeType >= 6) {
            store = new TokenStoreProvider();
        } else if (storeType == 3 || storeType == 2) {
            store = new PfxCertificateStore(loadAnyPfxKey);
        } else {
            throw new EdiException(271, "Store type not supported.");
        }

        store.LoadStore(storeType, this.storeBytes, this.password);
    }

    /// <summary>
    /// Replaces certInfo with a new lookup but keeps the extension cache and key type from the
    /// previous certificate.
    /// </summary>
    public void ReloadCertificate(string subjectName, string certData) {
        certInfo = store.tP(subjectName, certData);
    }

    /// <summary>
    /// Returns a new empty table when there is no store.
    /// </summary>
    public Hashtable GetAttributes() {
        if (store != null)
            return store.sN();
        return new Hashtable();
    }

    #endregion Public Properties

    #region Properties that Occur only in Certificates

    public bool IsEditable() {
        return editable;
    }

    public void SetEditable(bool value) {
        editable = value;
    }

    public byte[] GetStoreBytes() {
        return storeBytes;
    }

    public string GetPassword() {
        return password;
    }

    public int GetStoreType() {
        return storeType;
    }

    /// <summary>
    /// Set the type and the bytes before SetPassword, because SetPassword builds the store from
    /// them at once.
    /// </summary>
    public void SetStoreType(int value) {
        if (loaded)
            throw new EdiException(290, "This field cannot be set if a certificate is already loaded.");
        storeType = value;
    }

    public void SetStoreBytes(byte[] value) {
        if (loaded)
            throw new EdiException(290, "This field cannot be set if a certificate is already loaded.");
        storeBytes = StringUtil2.n(value);
    }

    /// <summary>
    /// Builds the store immediately, so an unsupported storeType makes this setter throw error 271.
    /// </summary>
    public void SetPassword(string value) {
        if (loaded)
            throw new EdiException(290, "This field cannot be set if a certificate is already loaded.");
        password = value;
        lastPassword = value;

        CreateStore();
    }

    /// <summary>
    /// Reuses a store built by SetPassword or builds one from the current fields, then looks up the
    /// subject with the cached certificate bytes and marks the handle as loaded.
    /// </summary>
    public void LoadFromStore(string subjectName) {
        if (loaded)
            throw new EdiException(290, "This field cannot be set if a certificate is already loaded.");
        subject = subjectName;

        if (store == null) {
            CreateStore();
        }

        certInfo = store.tP(subjectName, encodedCert);
        loaded = true;
    }

    /// <summary>
    /// Returns the document built at load time when there is one. Otherwise only a file store can
    /// export, by reading its bytes with the password and parsing them, and any failure along that
    /// path becomes error 288.
    /// </summary>
    public PfxDocument ExportCertificate() {
        if (pfxDocument == null) {
            pfxDocument = new PfxDocument();
            if (store is FileStoreProvider) {
                FileStoreProvider fileStore = (FileStoreProvider) store;
                try {
                    byte[] fileBytes = fileStore.Ws(password);
                    pfxDocument.f(fileBytes, password);
                    pfxDocument.V(subject);
                    return pfxDocument;
                } catch (Exception) { }
            }
            throw new EdiException(288, "Cannot export certificate.");
        }
        else {
            return pfxDocument;
        }
    }

    /// <summary>
    /// With a parsed document, each certificate in it, followed by each one in extraCerts, is
    /// appended as text labelled CERTIFICATE, and the combined text goes to CertificateHelper.J to
    /// fill the result list. Without a document, the store's chain is returned and extraCerts is
    /// ignored. Any failure becomes error 274 carrying the inner message.
    /// </summary>
    public CertificateHandle[] GetChain(string extraCerts) {
        if (pfxDocument == null) {
            return GetStoreChain();
        }

        try {
            string chainText = "";
            ObjectList3 chain = new ObjectList3();

            ObjectList3 certificates = pfxDocument.LV();
            for (int i = 0; i < certificates.Count; i++) {
                chainText += StringUtil2.xR(StringUtil2.S(((CertificateParser)certificates[i]).X.Y.q(), "CERTIFICATE"));
            }

            if (!StringUtil2.TQ(extraCerts)) {
                PfxDocument extra = new PfxDocument();
                extra.Y(extraCerts);
                ObjectList3 extraCertificates = extra.LV();
                for (int i = 0; i < extraCertificates.Count; i++) {
                    chainText += StringUtil2.xR(StringUtil2.S(((CertificateParser)extraCertificates[i]).X.Y.q(), "CERTIFICATE"));
                }
            }
            CertificateHelper.J(this, chainText, chain);

            return (CertificateHandle[]) chain.ToArray(typeof(CertificateHandle));

        } catch (Exception ex) {
            throw new EdiException(274, "Unable to retrieve certificate chain: " + EdiException.J(ex));
        }

    }

    /// <summary>
    /// Returns null when there is no store; otherwise asks the store for the chain of this
    /// certificate's resource.
    /// </summary>
    public CertificateHandle[] GetStoreChain() {
        if (store == null)
            return null;

        try {
            return store.Wc(certInfo.GetResource());
        }catch(Exception ex) {
            throw new EdiException(274, "Unable to retrieve certificate chain: " + EdiException.J(ex));
        }
    }

    /// <summary>
    /// CertificateHelper.bwc equal to 1 selects the PEM form; any other value selects the cached
    /// certificate bytes.
    /// </summary>
    public byte[] GetEncodedData() {
        if (CertificateHelper.bwc == 1)
            return GetPemEncoded();
        else
            return GetCertificateBytes();
    }

    /// <summary>
    /// Fills the cache once. Store types 13 and 10 keep the raw bytes, and other types wrap them
    /// with the CERTIFICATE label. An empty raw certificate leaves the cache empty, so the next
    /// call tries again.
    /// </summary>
    public byte[] GetCertificateBytes() {
        if (encodedCert == null || encodedCert.Length == 0) {
            byte[] raw = GetRawCertificate();
            if (storeType == 13 || storeType == 10) {
                encodedCert = raw;
            }
            else if(raw.Length != 0) {
                encodedCert = StringUtil2.S(raw, "CERTIFICATE");
            }
        }

        return encodedCert;
    }

    /// <summary>
    /// Adds the raw bytes of each certificate in the store chain, in chain order, to a bundle from
    /// SystemStoreProvider and returns the bundle's output.
    /// </summary>
    public byte[] GetPkcs7Bundle() {
        CertificateHandle[] chain = GetStoreChain();
        CertBundleBuilder bundle = SystemStoreProvider.x();

        for (int i = 0; i < chain.Length; i++) {
            byte[] raw = chain[i].GetRawCertificate();
            SystemStoreProvider.a(bundle, raw);
        }

        return bundle.q();
    }

    public byte[] GetPemEncoded() {
        return BuildPem(true);
    }

    /// <summary>
    /// When certInfo.GetIsEnabled is true (the same test IsSelfSigned uses) or the issuer name is
    /// empty, the result is private key text. That text is the exported PEM when includePrivateKey
    /// is true, or the raw key text when the flag is false or the export comes back empty. Other
    /// certificates produce the raw certificate inside X509Data and X509Certificate elements.
    /// </summary>
    public byte[] BuildPem(bool includePrivateKey) {
        if (certInfo == null)
            return ByteConstants.f;

        byte[] raw = GetRawCertificate();
        string text = "";

        if (certInfo.GetIsEnabled() || GetIssuerName() == "") {
            if (includePrivateKey) {
                text = ExportPrivateKeyPem();
            }
            if (StringUtil2.TQ(text)) {
                text = GetPrivateKeyRaw();
            }
        }
        else {
            text = "<X509Data><X509Certificate>";
            text += StringUtil2.xh(StringUtil2.o(raw, 0, raw.Length, true, 72));
            text += "</X509Certificate></X509Data>";
        }

        return StringUtil2.xu(text);
    }

    /// <summary>
    /// GetCertificateBytes, BuildPem and GetPkcs7Bundle all take the certificate bytes from here.
    /// </summary>
    public byte[] GetRawCertificate() {
        if (certInfo == null)
            return ByteConstants.f;

        return certInfo.GetDigest();
    }

    /// <summary>
    /// Decodes the subject alternative name extension and joins each name that has a value with a
    /// comma and space, so names A and B give "A, B"; an absent extension gives an empty string.
    /// </summary>
    public string GetSubjectAltNameList() {
        string result = "";
        byte[] value = GetExtension("2.5.29.17");
        if (value != null && value.Length != 0) {
            GeneralNameList names = new GeneralNameList();
            names.Decode(value);
            for (int i = 0; i < names.ChildCount(); i++) {
                GeneralName name = (GeneralName) names.GetChild(i);
                if (name.NameValue != null) {
                    if (result.Length > 0)
                        result += ", ";
                    result += name.NameValue;
                }
            }
        }
        return result;
    }

    /// <summary>
    /// The subject key identifier extension is decoded as an OCTET STRING and its content returned.
    /// A one-byte value throws, and an absent extension returns GetExtension's empty value.
    /// </summary>
    public byte[] GetSubjectKeyId() {
        byte[] value = GetExtension("2.5.29.14");
        if (value != null && value.Length != 0) {
            if (value.Length > 1) {
                // KeyIdentifier is the OCTET STRING
                Asn1OctetString octets = new Asn1OctetString();
                octets.Decode(value);
                return octets.Content;
            }
            else {
                throw new EdiException("Unrecognized subject key identifier");
            }
        }
        return value;
    }

    public string GetSubjectAltNameDisplay() {
        byte[] value = GetExtension("2.5.29.17");
        if (value != null && value.Length != 0) {
            return CertificateHelper.Ad(value);
        }
        return "";
    }

    /// <summary>
    /// Converts the text with CertificateHelper.AM and stores the encoded name list as the subject
    /// alternative name extension, subject to SetExtension's editable check.
    /// </summary>
    public void SetSubjectAltNames(string value) {
        GeneralNameList names = CertificateHelper.AM(value);
        SetExtension("2.5.29.17", names.GetEncoded());
    }

    /// <summary>
    /// Fills the extension cache on first use and returns the value of the first extension with a
    /// matching OID, or ByteConstants.f when none matches.
    /// </summary>
    public byte[] GetExtension(string oid) {
        byte[] value = ByteConstants.f;
        if (extensions == null)
            GetExtensions();
        if (extensions != null) {
            for (int i = 0; i < extensions.Count; i++) {
                CertificateExtension extension = (CertificateExtension) extensions[i];
                if (oid.Equals(extension.Y())) {
                    value = extension.E();
                    break;
                }
            }
        }
        return value;
    }

    /// <summary>
    /// An extension with the same OID is updated in place; otherwise a new one is appended with a
    /// false flag. If the cache cannot be filled because certInfo is null, the call does nothing.
    /// </summary>
    public void SetExtension(string oid, byte[] value) {
        if (!editable)
            throw new EdiException(202, "This property may not be set when a certificate is loaded.");

        if (extensions == null)
            GetExtensions();
        if (extensions != null) {
            for (int i = 0; i < extensions.Count; i++) {
                CertificateExtension extension = (CertificateExtension) extensions[i];
                if (oid.Equals(extension.Y())) {
                    extension.V(value);
                    return;
                }
            }
            extensions.Add(new CertificateExtension(oid, StringUtil2.n(value), false));
        }
    }

    /// <summary>
    /// Fetches the list from certInfo only the first time; later calls return the same list,
    /// including edits made by the setters.
    /// </summary>
    public ObjectList3 GetExtensions() {
        if (extensions == null && certInfo != null)
            extensions = certInfo.GetCredentials();
        return extensions;
    }

    /// <summary>
    /// Walks the CRL distribution points extension. In each point, a field tagged 0xA0 holds the
    /// distribution point name, and inside it an element tagged 0xA0 is the full name list; the
    /// first content of each general name is converted with StringUtil2.xh and added. Points in any
    /// other form add nothing.
    /// </summary>
    public ObjectList3 GetCrlDistributionPoints() {
        ObjectList3 result = new ObjectList3();
        byte[] value = GetExtension("2.5.29.31");
        if (value.Length == 0)
            return result;

        Asn1Reader reader = new Asn1Reader(value);
        reader.pO();
        for (int i = 0; i < reader.ph(); i++) {
            Asn1Reader point = reader.Gj(i);
            for (int k = 0; k < point.ph(); k++) {
                Asn1Reader field = point.Gj(k);
                if (field.E() == 0xA0) {
                    Asn1Reader name = field.Gj(0);
                    if (name.E() == 0xA0) {
                        Asn1Reader fullName = name;
                        for (int n = 0; n < fullName.ph(); n++) {
                            result.Add(StringUtil2.xh(fullName.Gj(n).h(0)));
                        }
                    }
                }
            }
        }
        return result;
    }

    /// <summary>
    /// The result alternates method and location: two access descriptions give method, GeneralName,
    /// method, GeneralName, so even indexes hold method strings and odd indexes hold decoded
    /// locations.
    /// </summary>
    public ObjectList3 GetAuthorityInfoAccess() {
        ObjectList3 result = new ObjectList3();
        byte[] value = GetExtension("1.3.6.1.5.5.7.1.1");
        if (value != null && value.Length != 0) {
            Asn1Reader reader = new Asn1Reader(value);
            reader.pO();
            for (int i = 0; i < reader.ph(); i++) {
                Asn1Reader description = reader.Gj(i);
                string method = description.Gj(0).pb();
                GeneralName location = new GeneralName();
                location.Decode(description.Gj(1).buk);
                result.Add(method);
                result.Add(location);
            }
        }
        return result;
    }

    public string GetExtendedKeyUsageText() {
        return CertificateHelper.Ao(GetExtension("2.5.29.37"));
    }

    /// <summary>
    /// Encodes the text with CertificateHelper.Aw and stores it as the extended key usage
    /// extension.
    /// </summary>
    public void SetExtendedKeyUsage(string value) {
        if (!editable)
            throw new EdiException(202, "This property may not be set when a certificate is loaded.");
        SetExtension("2.5.29.37", CertificateHelper.Aw(value));
    }

    public string GetPublicKeyText() {
        if (certInfo == null)
            return "";
        return certInfo.GetSignature();
    }

    public string GetNotBefore() {
        if (certInfo == null)
            return "";
        return certInfo.GetHost();
    }

    public string GetNotAfter() {
        if (certInfo == null)
            return "";
        return certInfo.GetRealm();
    }

    /// <summary>
    /// Uses CheckValidityAt with no date, so its default instant applies.
    /// </summary>
    public int CheckValidity() {
        return CheckValidityAt("");
    }

    /// <summary>
    /// Returns -1 if the instant is before NotBefore, 1 if it is after NotAfter and 0 otherwise.
    /// Both bounds count as valid, so an instant equal to NotAfter returns 0. A non-empty date
    /// replaces the default instant.
    /// </summary>
    public int CheckValidityAt(string date) {
        DateTime when = DateFormatter.w(DateFormatter.x("dd-MMM-yyyy HH:mm:ss"));

        if (!StringUtil2.TQ(date)) {
            when = DateFormatter.w(date);
        }

        DateTime notBefore = DateFormatter.w(GetNotBefore());
        DateTime notAfter = DateFormatter.w(GetNotAfter());

        if (when.CompareTo(notBefore) < 0) {
            return -1;
        } else if (when.CompareTo(notAfter) > 0) {
            return 1;
        }

        return 0;
    }

    /// <summary>
    /// Without certInfo the stored subject is returned; DNFormat 1 chooses GetToken over
    /// GetEncoding.
    /// </summary>
    public string GetIssuerName() {
        if (certInfo == null)
            return subject;
        
        if (dnFormat == 1)
            return certInfo.GetToken();

        return certInfo.GetEncoding();
    }

    public string GetAlias() {
        return alias;
    }

    /// <summary>
    /// DNFormat 1 chooses GetNonce and other values GetNickname; returns empty without certInfo.
    /// </summary>
    public string GetSubjectName() {
        if (certInfo == null)
            return "";

        if (dnFormat == 1)
            return certInfo.GetNonce();

        return certInfo.GetNickname();
    }

    /// <summary>
    /// No store means no key; otherwise the store is asked whether it holds an entry for the
    /// certificate's resource.
    /// </summary>
    public bool HasPrivateKey() {
        if (store == null)
            return false;

        return store.ContainsKey(certInfo.GetResource());
    }

    /// <summary>
    /// As in GetEncodedData, CertificateHelper.bwc equal to 1 selects the exported PEM form;
    /// otherwise the store supplies the key text.
    /// </summary>
    public string GetPrivateKeyText() {
        if (CertificateHelper.bwc == 1)
            return ExportPrivateKeyPem();
        else
            return GetPrivateKeyFromStore();
    }

    public string GetPrivateKeyFromStore() {
        if (store == null)
            return "";

        return store.GetPrivateKeyPem(certInfo.GetResource());
    }

    public string GetKeyContainer() {
        if (store == null)
            return "";

        return store.GetCertificateData(subject, encodedCert);
    }

    /// <summary>
    /// Returns empty when HasPrivateKey is false, which makes BuildPem fall back to
    /// GetPrivateKeyRaw. GetPrivateKeyRaw differs only by passing false and skipping the key check.
    /// </summary>
    public string ExportPrivateKeyPem() {
        if (store == null || !HasPrivateKey())
            return "";

        return CertificateHelper.bf(this, true);
    }

    public string GetPrivateKeyRaw() {
        if (store == null)
            return "";

        return CertificateHelper.bf(this, false);
    }

    /// <summary>
    /// Computed once and cached. The store's answer is used unless it is -1; then the key algorithm
    /// name decides: empty gives 0, RSA_RSA 1, X957_DSA 2, IdEcPublicKey 3, EdDSA 4 and any other
    /// name 255. GetFingerprint branches on these values. Without a store it returns 0 and caches
    /// nothing.
    /// </summary>
    public int GetKeyType() {
        if (store == null)
            return 0;

        if (keyType == -1) {
            keyType = store.GetKeyType();
            if (keyType == -1) {
                string algorithm = GetKeyAlgorithm();
                if (algorithm == null || algorithm.Length == 0) {
                    keyType = 0;
                }
                else if (algorithm.Equals("RSA_RSA")) {
                    keyType = 1;
                }
                else if (algorithm.Equals("X957_DSA")) {
                    keyType = 2;
                }
                else if (algorithm.Equals("IdEcPublicKey")) {
                    keyType = 3;
                }
                else if (algorithm.Equals("EdDSA")) {
                    keyType = 4;
                }
                else {
                    keyType = 255;
                }
            }
        }

        return keyType;
    }

    /// <summary>
    /// The key algorithm name comes from certInfo.GetDomainName, the same value Load checks to
    /// detect a missing certificate.
    /// </summary>
    public string GetKeyAlgorithm() {
        if (certInfo == null)
            return "";

        return certInfo.GetDomainName();
    }

    public string GetSignatureAlgorithm() {
        if (certInfo == null)
            return "";

        return certInfo.GetAuthority();
    }

    public string GetKeyOid() {
        if (certInfo == null)
            return "";

        return certInfo.GetLanguage();
    }

    /// <summary>
    /// These three getters read certInfo without a null check.
    /// </summary>
    public string GetProviderName() {
        return certInfo.GetAlgorithm();
    }

    public string GetContainerName() {
        return certInfo.GetSecret();
    }

    public string GetCurveName() {
        return certInfo.GetScope();
    }

    /// <summary>
    /// Converts the flag text with CertificateHelper.Az and forwards the number to SetKeyUsage.
    /// </summary>
    public void SetKeyUsageFlags(string value) {
        if (!editable)
            throw new EdiException(202, "This property may not be set when a certificate is loaded.");
        SetKeyUsage(CertificateHelper.Az(value));
    }

    /// <summary>
    /// A positive value is stored as the key usage extension through an Asn1BitString whose content
    /// comes from StringUtil2.J with argument 2. Zero or a negative value removes the first key
    /// usage extension instead, and does nothing when there is none.
    /// </summary>
    public void SetKeyUsage(int value) {
        if (!editable)
            throw new EdiException(202, "This property may not be set when a certificate is loaded.");
        if (value > 0) {
            Asn1BitString bits = new Asn1BitString();
            bits.Content = StringUtil2.J(value, 2);
            SetExtension("2.5.29.15", bits.GetEncoded());
        }
        else {
            if (extensions == null)
                GetExtensions();
            if (extensions != null) {
                for (int i = 0; i < extensions.Count; i++) {
                    CertificateExtension extension = (CertificateExtension) extensions[i];
                    if ("2.5.29.15".Equals(extension.Y())) {
                        extensions.RemoveAt(i);
                        return;
                    }
                }
            }
        }
    }

    public PublicKeyInfo GetPublicKeyInfo() {
        if (store == null)
            return null;

        return store.GetPrivateKey(certInfo.GetResource());
    }

    public AsymmetricKey GetKeyObject() {
        if (store == null)
            return null;

        return store.FindCertificate(subject, encodedCert);
    }

    /// <summary>
    /// Returns IntPtr.Zero without a store.
    /// </summary>
    public IntPtr GetStoreHandle() {
        if (store == null)
            return IntPtr.Zero;

        return store.st();
    }

    public string GetMd5Fingerprint() {
        return GetFingerprint("MD5");
    }

    /// <summary>
    /// Writes a public key blob in the SSH style chosen by GetKeyType: ssh-rsa with two key values,
    /// ecdsa-sha2- plus the curve name followed by the curve and point blob, or ssh-ed25519 or
    /// ssh-ed448 with the key bytes. The blob is hashed and formatted as colon-separated pairs. Any
    /// EdiException, or a key type that writes nothing, leaves the result empty.
    /// </summary>
    public string GetFingerprint(string hashName) {
        string result = "";
        try {
            PacketBuffer3 buffer = new PacketBuffer3();
            AsymmetricKey key = GetKeyObject();
            // When the store gives no key object but key container text exists, a second handle is
            // built from that text and its key object is used.
            if (key == null && GetKeyContainer().Length > 0) {
                CertificateHandle keyHandle = new CertificateHandle(StringUtil2.xI(GetKeyContainer()));
                key = keyHandle.GetKeyObject();
            }
            if (key != null) {
                if (GetKeyType() == 1) {
                    RsaKey rsaKey = (RsaKey) key;
                    if (rsaKey == null && GetKeyContainer().Length > 0) {
                        CertificateHandle rsaHandle = new CertificateHandle(StringUtil2.xI(GetKeyContainer()));
                        rsaKey = (RsaKey) rsaHandle.GetKeyObject();
                    }
                    if (rsaKey != null) {
                        buffer.WriteString("ssh-rsa");
                        buffer.WriteBlock(rsaKey.eI().k());
                        buffer.WriteBlock(rsaKey.eG().k());
                    }
                }
                else if (GetKeyType() == 2) {
                    DsaKey dsaKey = (DsaKey) key;
                    if (dsaKey != null) {
                        buffer.WriteString("");
                        buffer.WriteBlock(dsaKey.ut().uX().k());
                        buffer.WriteBlock(dsaKey.ut().uN().k());
                        buffer.WriteBlock(dsaKey.ut().uy().k());
                        buffer.WriteBlock(dsaKey.uK().k());
                    }
                }
                else if (GetKeyType() == 3) {
                    EcKey ecKey = (EcKey) key;
                    if (ecKey != null) {
                        SshKeyBlob blob = new SshKeyBlob();
                        blob.bmw = EcCurveHelper.b(ecKey.uQ());
                        blob.f = SshKeyBlob.yj(EcCurveHelper.x(ecKey.uH().f()), blob.x());
                        blob.L = SshKeyBlob.yj(EcCurveHelper.x(ecKey.uH().M()), blob.x());
                        string curve = EcCurveHelper.R(blob.bmw);
                        buffer.WriteString("ecdsa-sha2-" + curve);
                        buffer.WriteString(curve);
                        buffer.WriteBlock(blob.R(false));
                    }
                }
                else if (GetKeyType() == 4) {
                    EdKey edKey = (EdKey) key;
                    if (edKey != null) {
                        SshKeyBlob blob = new SshKeyBlob();
                        blob.bmw = edKey.M().Y();
                        blob.bmu = edKey.i();
                        if (blob.bmw == 3) {
                            buffer.WriteString("ssh-ed25519");
                        } else {
                            buffer.WriteString("ssh-ed448");
                        }
                        buffer.WriteBlock(blob.bmu);
                    }
                }
            }
            if (buffer.GetDataLength() > 0) {
                byte[] keyBytes = buffer.ToArray();
                int hashAlgorithm;
                // Names are matched through StringUtil2.Gd; anything other than SHA1 or SHA256
                // takes code 6, and GetMd5Fingerprint's MD5 reaches that last branch.
                if (StringUtil2.Gd(hashName, "SHA1"))
                    hashAlgorithm = 7;
                else if (StringUtil2.Gd(hashName, "SHA256"))
                    hashAlgorithm = 15;
                else
                    hashAlgorithm = 6;
                byte[] hex = StringUtil2.M(8, StringUtil2.M(hashAlgorithm, keyBytes));
                // Reads the output two characters at a time and puts a colon between pairs but not
                // after the last, so "ab12cd" becomes "ab:12:cd".
                int pos = 0;
                while (pos < hex.Length) {
                    result += ((char) hex[pos++]).ToString();
                    result += ((char) hex[pos++]).ToString();
                    if (pos < hex.Length) {
                        result += ":";
                    }
                }
            }
        } catch (EdiException) { }
        return result;
    }

    /// <summary>
    /// True only when certInfo exists and reports GetIsEnabled.
    /// </summary>
    public bool IsSelfSigned() {
        return certInfo != null && certInfo.GetIsEnabled();
    }

    /// <summary>
    /// Parses storeBytes with the password again on every call instead of using pfxDocument, and
    /// returns an empty string when the document's V yields null.
    /// </summary>
    public string GetCommonName() {
        PfxDocument document = new PfxDocument();
        document.f(storeBytes, password);
        document.V(subject);

        if (document.V() != null) {
            return document.V().X.Y.f.t.Y.B.Y;
        }

        return "";
    }

    public string GetOrganization() {
        PfxDocument document = new PfxDocument();
        document.f(storeBytes, password);
        document.V(subject);

        if (document.V() != null) {
            return document.V().X.Y.f.dvr.B.Y;
        }

        return "";
    }

    /// <summary>
    /// True when the internal API flag is set or EmptyBytes.hmo is false; the flag starts as the
    /// opposite of hmo, so with default settings this is true.
    /// </summary>
    public bool IsSupported() {
        return useInternalApi || !EmptyBytes.hmo;
    }

    /// <summary>
    /// Only store types 20 and 23 count.
    /// </summary>
    public bool IsHardwareStore() {
        return storeType == 20 || storeType == 23;
    }
    #endregion Properties that Occur only in Certificates

    /// <summary>
    /// Shallow copy: the clone shares store, certInfo, pfxDocument and the extension list.
    /// Disposing one handle disposes the store the other still holds, and extension edits show in
    /// both.
    /// </summary>
    public override object Clone() {
        return this.MemberwiseClone();
    }

    // Static lookup tables
    protected static internal int[] keyUsageBits = new int[] { 0x80, 0x40, 0x20, 0x10, 0x08, 0x04, 0x02, 0x01 };
    /// <summary>
    /// Pairs with keyUsageBits by index, so 0x80 at index 0 maps to "Digital Signatures" and 0x01
    /// at index 7 maps to "Encryption Only".
    /// </summary>
    protected static internal string[] keyUsageNames = new string[] { "Digital Signatures", "Key Authentication", "Key Encryption", "Data Encryption", "Key Agreement", "Certificate Signing", "Key Signing", "Encryption Only" };
}
}
