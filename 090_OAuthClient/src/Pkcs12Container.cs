/*
 * Reads a PKCS#12 store given as bytes or as an encoded file path, decrypts its encrypted sections
 * with the stored password, and collects certificate entries in j and key bags in keyEntries. Open
 * records the password in U, the original store argument in x and the store type in N, then
 * ParsePfx walks each content section and passes its bag list to ParseSafeContents. Keys are not
 * decrypted while opening; each call that needs a key finds its entry through FindBagEntry and
 * decrypts it again through Decrypt, using U. Each key decode overwrites keyAlgorithm, so it
 * reflects only the key decoded last.
 */
namespace OAuthClient
{
/// <summary>A class for storing certificate stores of the PKCS#12 type.</summary>
 internal sealed class Pkcs12Container : TokenStoreProvider
 {
 /// <summary>Indicates whether the first key entry is used when no entry matches the requested local key id.</summary>
 public bool AllowFirstEntryFallback;

 /// <summary>
 /// Algorithm OID of the most recently decoded private key, written by GetPrivateKeyInfo,
 /// GetKeyAlgorithm and GetAsymmetricKey.
 /// </summary>
 private string keyAlgorithm = "";
 /// <summary>
 /// BagEntry items in the order their bags appear in the store; index 0 is the entry used by
 /// GetKeyAlgorithm and by the fallback in FindBagEntry.
 /// </summary>
 private DirEntryList keyEntries = new DirEntryList();

 protected internal Pkcs12Container()
 {
 }

 protected internal Pkcs12Container(bool allowFallback)
 {
 AllowFirstEntryFallback = allowFallback;
 }

 /// <summary>Opens the PKCS#12 store from the specified bytes or file.</summary>
 public override void Open(int storeType, byte[] store, string password)
 {
 // The password is kept because key bags are decrypted later, each time a key is requested, not
 // while opening.
 U = password;
 // For store type 2, SaveEncrypted later turns x back into the file path it writes to.
 base.x = StringUtil.o(store);
 N = storeType;
 // With store type 2 the argument is an encoded file path; the file contents replace it, and a
 // null or empty result returns without parsing, leaving the container empty.
 if (storeType == 2)
 {
 byte[] fileBytes = JwtSigner.pC(StringUtil.bu(store));
 if (fileBytes == null || fileBytes.Length == 0)
 return;
 store = fileBytes;
 }
 else if (store.Length == 0)
 {
 // Empty input for the other store types also leaves the container empty without error.
 return;
 }
 if (!StringUtil.bD(store))
 store = StringUtil.r(1, store);
 try
 {
 ParsePfx(store);
 }
 catch (CryptoException ex)
 {
 // Code 4001 is what the FIPS-mode RC4 and RC2 rejections use, so that reason reaches the caller
 // unchanged; every other parse or decryption failure becomes one generic format-or-password
 // error.
 if (ex.H() == 4001)
 throw ex;
 throw new CryptoException((System.Exception) ex, "Cannot open certificate store: Invalid format or the specified password is not correct.");
 }
 }

 /// <summary>
 /// Parses the outer PDU, takes the content list from its data wrapper and visits each content:
 /// plain data goes straight to ParseSafeContents, while encrypted data is first decrypted with the
 /// stored password. Content of any other type is skipped, and if the outer content is not an ssI
 /// the list stays empty and nothing is read.
 /// </summary>
 private void ParsePfx(byte[] data)
 {
 PfxPdu pfx = new PfxPdu();
 pfx.j(data);
 ContentInfoList safes = new ContentInfoList();
 if(pfx.u.Y.t is ssI)
 safes.j(((ssI) pfx.u.Y.t).n);
 for (int index = 0; index < safes.B(); index++)
 {
 Inflater contentInfo = (Inflater) safes.E(index);
 if (contentInfo.Y.t is ssI)
 {
 ParseSafeContents(((ssI) contentInfo.Y.t).n);
 continue;
 }
 if(contentInfo.Y.t is EncryptedData)
 {
 EncryptedData encrypted = (EncryptedData) contentInfo.Y.t;
 string algorithm = encrypted.w.q.d.y;
 EncryptionParameters parameters = encrypted.w.q.dqq;
 byte[] decrypted = Decrypt(encrypted.w.w.n, algorithm, parameters);
 ParseSafeContents(decrypted);
 }
 }
 }

 /// <summary>
 /// Sorts each bag by type: certificate bags whose type OID matches become CertificateEntry items
 /// in j, and shrouded or plain key bags become BagEntry items in keyEntries. Each item is tagged
 /// with its local key id and friendly name. Other bag types and certificate types are ignored.
 /// </summary>
 private void ParseSafeContents(byte[] data)
 {
 SafeContentsList contents = new SafeContentsList();
 contents.j(data);
 for (int index = 0; index < contents.B(); index++)
 {
 SafeBag bag = (SafeBag) contents.E(index);
 if (bag.H.t is CertBag)
 {
 CertBag certBag = (CertBag) bag.H.t;
 if (certBag.H.y.Equals("1.2.840.113549.1.9.22.1"))
 {
 sDy certificate = new sDy();
 certificate.j(((shG) certBag.dqn.t).n);
 CertificateEntry entry = new CertificateEntry();
 // The certificate gets the same local key id as its key bag, which is how AddCertificatesTo links
 // a certificate to its key through HasPrivateKey.
 entry.n = GetAttribute(bag.dql.R, "1.2.840.113549.1.9.21");
 entry.A = GetAttribute(bag.dql.R, "1.2.840.113549.1.9.20");
 entry.W = certificate;
 j.Add(entry);
 }
 }
 else if (bag.H.t is ShroudedKeyBag)
 {
 BagEntry shrouded = new BagEntry();
 shrouded.LocalKeyId = GetAttribute(bag.dql.R, "1.2.840.113549.1.9.21");
 shrouded.FriendlyName = GetAttribute(bag.dql.R, "1.2.840.113549.1.9.20");
 shrouded.CertificateBag = (ShroudedKeyBag) bag.H.t;
 keyEntries.Add(shrouded);
 }
 else if (bag.H.t is PlainKeyBag)
 {
 BagEntry plain = new BagEntry();
 plain.LocalKeyId = GetAttribute(bag.dql.R, "1.2.840.113549.1.9.21");
 plain.FriendlyName = GetAttribute(bag.dql.R, "1.2.840.113549.1.9.20");
 plain.KeyBag = (PlainKeyBag) bag.H.t;
 keyEntries.Add(plain);
 }
 }
 }

 /// <summary>
 /// Returns the first value of the first usable attribute with the given OID. The local key id is
 /// read only when the value tag is 4. The friendly name is read only when the tag is 30; it is
 /// decoded as UTF-16BE and trailing NULs are stripped, so "Key\0\0" becomes "Key". A matching
 /// attribute with another tag is passed over and the search continues. No match gives "".
 /// </summary>
 private string GetAttribute(DirEntryList attributes, string oid)
 {
 for (int index = 0; index < attributes.Count; index++)
 {
 BagAttribute attribute = (BagAttribute) attributes[index];
 if (attribute.H.y.Equals(oid))
 {
 EncryptionParameters value = attribute.d.E(0);
 byte[] bytes = value.n;
 if (oid.Equals("1.2.840.113549.1.9.21") && value.bqm == 4)
 return StringUtil.k(bytes, 0, bytes.Length) + "";
 if (oid.Equals("1.2.840.113549.1.9.20") && value.bqm == 30)
 {
 string name = StringUtil.hN(bytes, "UTF-16BE");
 while (name.Length > 0 && name[name.Length - 1] == '\0')
 name = StringUtil.c(name, 0, name.Length - 1);
 return name;
 }
 }
 }
 return "";
 }

 /// <summary>This method returns the name of the certificate in the store which matches the specified subject or encoded certificate.</summary>
 public override string FindCertificateName(string subject, byte[] match)
 {
 // The loop never stops early, so the last entry that matches wins. A subject of "*" matches every
 // entry and therefore selects the last certificate. Subject matching is an ordinal substring test
 // after both sides go through JwtSigner.UD.
 CertificateEntry found = null;
 for (int index = 0; index < j.Count; index++)
 {
 CertificateEntry entry = (CertificateEntry) j[index];
 if (subject.Equals("*"))
 found = entry;
 else
 {
 if (JwtSigner.UD(TokenStoreProvider.yg(entry.W)).IndexOf(JwtSigner.UD(subject), System.StringComparison.Ordinal) > -1)
 found = entry;
 }
 // This byte comparison runs for every entry regardless of the subject test, so a byte match on a
 // later entry overrides an earlier subject match.
 if (StringUtil.hG(match, g(entry.W)))
 found = entry;
 }
 return TokenStoreProvider.t(found.W);
 }

 /// <summary>
 /// Decrypts with the stored password. Only when that password is "" or a single NUL, and the
 /// result fails the AsnWriter.yZ check, it retries once with the other of those two forms. The
 /// retry result is kept only if it passes the check; if it throws, the first result stands. U is
 /// restored in finally, so the stored password is unchanged afterwards.
 /// </summary>
 private byte[] Decrypt(byte[] data, string algorithm, EncryptionParameters parameters)
 {
 byte[] result = DecryptWithPassword(data, algorithm, parameters);
 if (U.Equals("") || U.Equals("\0"))
 {
 if (!AsnWriter.yZ(result))
 {
 string password = U;
 try
 {
 U = U.Equals("") ? "\0" : "";
 byte[] retry = DecryptWithPassword(data, algorithm, parameters);
 if (AsnWriter.yZ(retry))
 result = retry;
 }
 catch (System.Exception)
 {
 // ignore, keep the first result
 }
 finally
 {
 U = password;
 }
 }
 }
 return result;
 }

 /// <summary>
 /// Picks the scheme from the algorithm OID. PBES2 reads its key-derivation and cipher settings
 /// from the encoded parameters. The listed PKCS#12 OIDs derive key and IV with the SHA1-based
 /// PbeKeyDeriver. An OID in neither set returns ConfigBase.Q instead of throwing.
 /// </summary>
 private byte[] DecryptWithPassword(byte[] data, string algorithm, EncryptionParameters parameters)
 {
 // PBES2
 if (algorithm.Equals("1.2.840.113549.1.5.13"))
 {
 AsnWriter pbes2 = new AsnWriter(parameters.n);
 // The derivation parameters are read in order: salt, iteration count, an optional key-length
 // field, then the PRF identifier.
 AsnWriter kdf = pbes2.S(0).S(1);
 byte[] salt = kdf.yq();
 int iterations = kdf.yg();
 // When the optional key-length field is present, it is read only to move past it to the PRF.
 if (kdf.yZ() == 2)
 {
 // key length is optional
 kdf.yg();
 }
 string prf = kdf.yH().yD();
 AsnWriter scheme = pbes2.S(1);
 string cipher = scheme.yD();
 byte[] cipherIv = scheme.yq();
 // prf
 if (prf.Equals("1.2.840.113549.2.9"))
 {
 prf = "hmacsha256";
 }
 else
 {
 // Only one PRF OID is accepted; any other aborts with code 271 before any decryption is
 // attempted.
 throw new CryptoException(271, "Cannot open certificate store: The specified hash algorithm is not supported for PBES2" + (", oid=" + prf));
 }
 // cipher
 if (cipher.Equals("2.16.840.1.101.3.4.1.42"))
 {
 cipher = "AES-256-CBC";
 }
 else if (cipher.Equals("2.16.840.1.101.3.4.1.2"))
 {
 cipher = "AES-128-CBC";
 }
 else if (cipher.Equals("1.2.840.113549.3.7"))
 {
 cipher = "DES-EDE3-CBC";
 }
 else
 {
 throw new CryptoException(271, "Cannot open certificate store: The specified encryption algorithm is not supported for PBES2" + (", oid=" + cipher));
 }
 byte[] decrypted = JwtSigner.y(data, U, cipher, salt, false, prf, iterations, cipherIv);
 return decrypted;
 }

 // keyBits stays 0 for OIDs not listed here, and that path ends at the ConfigBase.Q return below.
 int keyBits = 0;
 if (algorithm.Equals("1.2.840.113549.1.12.1.1"))
 keyBits = 128;
 else if (algorithm.Equals("1.2.840.113549.1.12.1.2"))
 keyBits = 40;
 else if (algorithm.Equals("1.2.840.113549.1.12.1.3"))
 keyBits = 192;
 else if (algorithm.Equals("1.2.840.113549.1.12.1.4"))
 keyBits = 128;
 else if (algorithm.Equals("1.2.840.113549.1.12.1.5"))
 keyBits = 128;
 else if (algorithm.Equals("1.2.840.113549.1.12.1.6"))
 keyBits = 40;
 byte[] encodedParameters = parameters.N();
 Pkcs12PbeParams pbeParameters = new Pkcs12PbeParams();
 pbeParameters.j(encodedParameters);
 PbeKeyDeriver keyDerivation = new PbeKeyDeriver();
 // The key is keyBits / 8 bytes long (128 bits give 16, 40 give 5, 192 give 24) and the IV is 8
 // bytes; pbeParameters.O.y is passed to both derivations.
 keyDerivation.S(pbeParameters.H.n);
 keyDerivation.H("SHA1");
 keyDerivation.g(U);
 try
 {
 byte[] key = keyDerivation.H(pbeParameters.O.y, keyBits / 8);
 byte[] iv = keyDerivation.g(pbeParameters.O.y, 8);
 // RC4 uses only the key, not the IV. When ConfigBase.gwl is set, both RC4 and RC2 are refused
 // with code 4001, which the catch below and Open let through unchanged.
 if (algorithm.Equals("1.2.840.113549.1.12.1.1") || algorithm.Equals("1.2.840.113549.1.12.1.2"))
 {
 if (ConfigBase.gwl)
 throw new CryptoException(4001, "Cannot open certificate store: RC4 is not supported in FIPS compliance mode.");
 return Rc4Cipher.r(data, key);
 }
 if (algorithm.Equals("1.2.840.113549.1.12.1.3") || algorithm.Equals("1.2.840.113549.1.12.1.4"))
 {
 System.Security.Cryptography.SymmetricAlgorithm tripleDes = CryptoUtil.i("3des");
 CryptoUtil.c(tripleDes, System.Security.Cryptography.PaddingMode.PKCS7);
 CryptoUtil.P(tripleDes, System.Security.Cryptography.CipherMode.CBC);
 return tripleDes.CreateDecryptor(key, iv).TransformFinalBlock(data, 0, data.Length);
 }
 if (algorithm.Equals("1.2.840.113549.1.12.1.5") || algorithm.Equals("1.2.840.113549.1.12.1.6"))
 {
 if (ConfigBase.gwl)
 throw new CryptoException(4001, "Cannot open certificate store: RC2 is not supported in FIPS compliance mode.");
 System.Security.Cryptography.SymmetricAlgorithm rc2 = CryptoUtil.i("rc2");
 CryptoUtil.c(rc2, System.Security.Cryptography.PaddingMode.PKCS7);
 CryptoUtil.P(rc2, System.Security.Cryptography.CipherMode.CBC);
 CryptoUtil.l(rc2, keyBits);
 return rc2.CreateDecryptor(key, iv).TransformFinalBlock(data, 0, data.Length);
 }
 // unrecognized encryption provider; ignore.
 return ConfigBase.Q;
 }
 catch (System.Exception ex)
 {
 // Any other failure in derivation or decryption, such as a padding error from a wrong password,
 // is reported as code 271 with a password message.
 if (ex is CryptoException && ((CryptoException) ex).H() == 4001)
 throw (CryptoException) ex;
 throw new CryptoException(ex, 271, "Cannot open certificate store: The specified password is not correct.");
 }
 }

 /// <summary>Removing entries is not supported by this store.</summary>
 public override void RemoveEntry(string localKeyId)
 {
 throw new CryptoException(702, "Not implemented.");
 }

 /// <summary>
 /// Returns the first entry whose LocalKeyId matches exactly, using ordinal case-sensitive
 /// comparison. On a miss it returns the first key entry when AllowFirstEntryFallback is set and
 /// any entries exist, and null otherwise.
 /// </summary>
 private BagEntry FindBagEntry(string localKeyId)
 {
 for (int index = 0; index < keyEntries.Count; index++)
 {
 BagEntry entry = (BagEntry) keyEntries[index];
 if (entry.LocalKeyId.Equals(localKeyId))
 return entry;
 }
 if (AllowFirstEntryFallback && keyEntries.Count > 0)
 return (BagEntry) keyEntries[0];
 return null;
 }

 /// <summary>This method extracts the private key associated with the specified local key id and encodes it as a PEM string.</summary>
 public override string GetPrivateKeyPem(string localKeyId)
 {
 // A missing entry and any failure while decrypting or re-encoding both surface as code 289.
 BagEntry entry = FindBagEntry(localKeyId);
 if (entry == null)
 throw new CryptoException(289, "Unable to parse private key");
 try
 {
 byte[] keyInfo = GetPrivateKeyInfo(entry.CertificateBag);
 // keyAlgorithm is read after GetPrivateKeyInfo because that call has just set it for this key.
 // Only the five handled OIDs yield PEM text labelled PRIVATE KEY; any other algorithm returns "".
 if (keyAlgorithm.Equals("1.2.840.113549.1.1.1") || keyAlgorithm.Equals("1.2.840.10040.4.1") || keyAlgorithm.Equals("1.2.840.10045.2.1") || keyAlgorithm.Equals("1.3.101.112") || keyAlgorithm.Equals("1.3.101.113"))
 return StringUtil.bY(StringUtil.hh(keyInfo, "PRIVATE KEY"));
 return "";
 }
 catch (System.Exception)
 {
 throw new CryptoException(289, "Unable to parse private key");
 }
 }

 /// <summary>
 /// Decrypts the bag and re-encodes the key as a fresh PrivateKeyInfo. The rsaKey, dsaKey and ecKey
 /// branches use version 0. The edKey branch uses version 1 and also carries a public key; if the
 /// decoded key has none, it is derived from the private bytes and written with tag 129. Unhandled
 /// algorithms return null.
 /// </summary>
 private byte[] GetPrivateKeyInfo(ShroudedKeyBag bag)
 {
 byte[] decrypted = null;
 PrivateKeyInfo keyInfo;
 if(bag != null)
 {
 string algorithm = bag.Q.d.y;
 EncryptionParameters parameters = bag.Q.dqq;
 decrypted = Decrypt(bag.S.n, algorithm, parameters);
 }
 keyInfo = new PrivateKeyInfo();
 keyInfo.j(decrypted);
 keyAlgorithm = keyInfo.H.d.y;
 if (keyAlgorithm.Equals("1.2.840.113549.1.1.1"))
 {
 byte[] rsaKey = StringUtil.o(keyInfo.drg.n);
 keyInfo = new PrivateKeyInfo();
 keyInfo.F.y = 0;
 // Only the algorithm OID is carried over here, whereas the DSA and EC branches copy the whole
 // decoded identifier, parameters included.
 keyInfo.H.d.y = keyAlgorithm;
 keyInfo.drg.n = rsaKey;
 return StringUtil.o(keyInfo.N());
 }
 if (keyAlgorithm.Equals("1.2.840.10040.4.1"))
 {
 byte[] dsaKey = StringUtil.o(keyInfo.drg.n);
 PrivateKeyInfo dsaInfo = new PrivateKeyInfo();
 dsaInfo.F.y = 0;
 dsaInfo.H = keyInfo.H;
 dsaInfo.drg.n = dsaKey;
 return StringUtil.o(dsaInfo.N());
 }
 if (keyAlgorithm.Equals("1.2.840.10045.2.1"))
 {
 byte[] ecKey = StringUtil.o(keyInfo.drg.n);
 PrivateKeyInfo ecInfo = new PrivateKeyInfo();
 ecInfo.F.y = 0;
 ecInfo.H = keyInfo.H;
 ecInfo.drg.n = ecKey;
 return StringUtil.o(ecInfo.N());
 }
 if (keyAlgorithm.Equals("1.3.101.112") || keyAlgorithm.Equals("1.3.101.113"))
 {
 byte[] edKey = StringUtil.o(keyInfo.drg.n);
 PrivateKeyInfo edInfo = new PrivateKeyInfo();
 edInfo.F.y = 1;
 edInfo.H = keyInfo.H;
 edInfo.drg.n = edKey;
 if (keyInfo.dri == null || keyInfo.dri.Length == 0)
 {
 EcKeyParameters keyParameters = new EcKeyParameters();
 keyParameters.W(keyInfo.H.d.y);
 AsnWriter keyReader = new AsnWriter(edKey);
 keyParameters.T = keyReader.yq();
 keyParameters.o();
 AsnWriter publicKeyWriter = new AsnWriter();
 publicKeyWriter.q(keyParameters.d, 129);
 keyInfo.dri = publicKeyWriter.gO();
 }
 edInfo.dri = keyInfo.dri;
 return StringUtil.o(edInfo.N());
 }
 return null;
 }

 /// <summary>This method determines if a private key is stored for the specified local key id.</summary>
 public override bool HasPrivateKey(string localKeyId)
 {
 // This follows FindBagEntry, so with AllowFirstEntryFallback set it returns true for any id once
 // at least one key entry exists.
 return FindBagEntry(localKeyId) != null;
 }

 public override string GetFriendlyName(string localKeyId)
 {
 BagEntry entry = FindBagEntry(localKeyId);
 if (entry != null)
 return entry.FriendlyName;
 return "";
 }

 /// <summary>This method returns the type of the key associated with the first key entry in the Certificate Store.</summary>
 public override int GetKeyAlgorithm()
 {
 // Decrypts the first key entry on every call and maps its OID to 1, 2, 3 or 4, in the same order
 // as the branches of GetAsymmetricKey. No entries or an unmatched OID give -1.
 if (keyEntries.Count > 0)
 {
 ShroudedKeyBag bag = ((BagEntry) keyEntries[0]).CertificateBag;
 byte[] decrypted = null;
 string algorithm = bag.Q.d.y;
 EncryptionParameters parameters = bag.Q.dqq;
 decrypted = Decrypt(bag.S.n, algorithm, parameters);
 PrivateKeyInfo keyInfo = new PrivateKeyInfo();
 keyInfo.j(decrypted);
 keyAlgorithm = keyInfo.H.d.y;
 if (keyAlgorithm.Equals("1.2.840.113549.1.1.1"))
 return 1;
 if (keyAlgorithm.Equals("1.2.840.10040.4.1"))
 return 2;
 if (keyAlgorithm.Equals("1.2.840.10045.2.1"))
 return 3;
 if (keyAlgorithm.Equals("1.3.101.112") || keyAlgorithm.Equals("1.3.101.113"))
 return 4;
 }
 return -1;
 }

 /// <summary>This method extracts the private key associated with the specified local key id and returns it as an asymmetric key.</summary>
 public override PrivateKeyObject GetAsymmetricKey(string localKeyId)
 {
 // A shrouded bag is decrypted and parsed; a plain bag is used directly as the parsed key info.
 // The RSA and DSA branches rebuild the key from its integer fields. The EC and edKey branches
 // pass the decrypted bytes in keyData to JwtSigner.Z with type 3 or 4. Any failure becomes code
 // 289; an unhandled algorithm returns null.
 BagEntry entry = FindBagEntry(localKeyId);
 if (entry == null)
 throw new CryptoException(289, "Unable to parse private key");
 try
 {
 byte[] keyData = null;
 PrivateKeyInfo keyInfo = null;
 if (entry.CertificateBag != null)
 {
 string algorithm = entry.CertificateBag.Q.d.y;
 EncryptionParameters parameters = entry.CertificateBag.Q.dqq;
 keyData = Decrypt(entry.CertificateBag.S.n, algorithm, parameters);
 }
 else if (entry.KeyBag != null)
 {
 keyInfo = entry.KeyBag;
 }
 if (keyInfo == null)
 {
 keyInfo = new PrivateKeyInfo();
 keyInfo.j(keyData);
 }
 keyAlgorithm = keyInfo.H.d.y;
 if (keyAlgorithm.Equals("1.2.840.113549.1.1.1"))
 {
 RsaPrivateKey rsaKey = new RsaPrivateKey();
 rsaKey.j(keyInfo.drg.n);
 BigNumber2 modulus = new BigNumber2(1, rsaKey.drj.n);
 BigNumber2 publicExponent = new BigNumber2(1, rsaKey.y.n);
 BigNumber2 privateExponent = new BigNumber2(1, rsaKey.g.n);
 BigNumber2 prime1 = new BigNumber2(1, rsaKey.S.n);
 BigNumber2 prime2 = new BigNumber2(1, rsaKey.f.n);
 BigNumber2 exponent1 = new BigNumber2(1, rsaKey.O.n);
 BigNumber2 exponent2 = new BigNumber2(1, rsaKey.e.n);
 BigNumber2 coefficient = new BigNumber2(1, rsaKey.i.n);
 KeySequence rsaParameters = new RsaKeySequence(modulus, publicExponent, privateExponent, prime1, prime2, exponent1, exponent2, coefficient);
 return JwtSigner.pL("RSA").Tb(rsaParameters);
 }
 if (keyAlgorithm.Equals("1.2.840.10040.4.1"))
 {
 DssParms dsaDomain = new DssParms();
 // The DSA domain values p, q and g come from the algorithm identifier parameters, and only the
 // private value comes from the key octets.
 dsaDomain.j(keyInfo.H.dqq.N());
 sQL dsaKey = new sQL();
 dsaKey.j(keyInfo.drg.n);
 BigNumber2 privateValue = new BigNumber2(1, dsaKey.n);
 BigNumber2 primeP = new BigNumber2(1, dsaDomain.H.n);
 BigNumber2 subprimeQ = new BigNumber2(1, dsaDomain.y.n);
 BigNumber2 generator = new BigNumber2(1, dsaDomain.g.n);
 KeySequence dsaParameters = new DsaKeySequence(privateValue, primeP, subprimeQ, generator);
 return JwtSigner.pL("DSA").Tb(dsaParameters);
 }
 if (keyAlgorithm.Equals("1.2.840.10045.2.1"))
 {
 Pkcs8Key ecKey = new Pkcs8Key();
 JwtSigner.Z(ecKey, 3, keyData);
 return JwtSigner.rG(ecKey, e).r();
 }
 if (keyAlgorithm.Equals("1.3.101.112") || keyAlgorithm.Equals("1.3.101.113"))
 {
 Pkcs8Key edKey = new Pkcs8Key();
 JwtSigner.Z(edKey, 4, keyData);
 return JwtSigner.rG(edKey, e).r();
 }
 return null;
 }
 catch (System.Exception)
 {
 throw new CryptoException(289, "Unable to parse private key");
 }
 }

 /// <summary>This method adds the certificates contained within the certificate store to the specified context.</summary>
 public override void AddCertificatesTo(ValidationContext context)
 {
 // Passes each certificate to the context as PEM text labelled CERTIFICATE, with a flag telling
 // whether a key exists under the certificate's local key id. With fallback enabled, that flag is
 // true for every certificate once any key entry exists.
 for (int index = 0; index < j.Count; index++)
 {
 sDy certificate = ((CertificateEntry) j[index]).W;
 context.r(StringUtil.hh(g(certificate), "CERTIFICATE"), TokenStoreProvider.yg(certificate), a(certificate), this.Z(certificate), this.HasPrivateKey(((CertificateEntry) j[index]).n));
 }
 }

 /// <summary>This method returns the certificate from the store which matches the specified subject or encoded certificate.</summary>
 public override PublicKeyObject FindCertificate(string subject, byte[] match)
 {
 // The subject test here is a plain ordinal substring search without the UD conversion, and the
 // last matching entry wins. JwtSigner.FF(j) runs first, so the order it leaves j in decides which
 // entry counts as last. When nothing matches, the method returns null.
 CertificateEntry found = null;
 JwtSigner.FF(j);
 for (int index = 0; index < j.Count; index++)
 {
 string pattern = subject;
 CertificateEntry entry = (CertificateEntry) j[index];
 if (pattern.Equals("*"))
 found = entry;
 else
 {
 if (TokenStoreProvider.yg(entry.W).IndexOf(pattern, System.StringComparison.Ordinal) > -1)
 found = entry;
 }
 if (StringUtil.hG(match, g(entry.W)))
 found = entry;
 }
 if (found == null)
 return null;
 return yq(found.W);
 }

 /// <summary>Creates a PKCS#12 formatted container and writes it to the store file or keeps it in the internal buffer.</summary>
 public override void SaveEncrypted(string subject, int keyType, int encryptionAlgorithm, int iterationCount, IProgressHandler certificate, hZh privateKey, DirEntryList chain, string friendlyName, int options, string macAlgorithm, string cipherName)
 {
 // Encodes a new container with the stored password U. For store type 2 the bytes are written to
 // the path held in x; otherwise x is replaced by the new bytes. Any failure becomes code 291
 // carrying the original message.
 try
 {
 byte[] encoded = JwtSigner.y(subject, keyType, U, encryptionAlgorithm, iterationCount, certificate, privateKey, chain, options, macAlgorithm, cipherName);
 if (N == 2)
 {
 FileByteSink sink = new FileByteSink(StringUtil.bu(base.x));
 sink.KJ(encoded);
 sink.An();
 }
 else
 {
 base.x = StringUtil.o(encoded);
 }
 }
 catch (System.Exception ex)
 {
 throw new CryptoException(291, CryptoException.H(ex));
 }
 }
 }
}
