/*
 * Reads a PKCS#12 (PFX) blob into certificate and key lists and hands out certificates and private
 * keys on request. LoadStore prepares the bytes, ParsePfx walks the authenticated-safe entries and
 * decrypts the encrypted ones, and ParseSafeContents puts certificate bags into doe and key bags
 * into keys. Shrouded keys stay encrypted until a key accessor asks for them, and then they are
 * decrypted with the password held in dog. SyslogClient parses received syslog messages, in both
 * the version-1 and the BSD style, and raises them to a sink. Through AccessProperty it also
 * exposes outgoing and received header fields and structured-data elements, and it sends some
 * calls to a TLS session when useTcp is set.
 */
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;

namespace DataAccess
{
  //X509Store implementation
  internal sealed class PfxCertificateStore : TokenStoreProvider
  {
    /// <summary>
    /// When true, FindKey returns the first key if no alias matches. ContainsKey, GetFriendlyName,
    /// GetPrivateKey and GetPrivateKeyPem then accept any name whenever the store holds at least
    /// one key.
    /// </summary>
    public bool FallbackToFirst = false;

    /// <summary>
    /// Static, so every instance shares it. Within this class it is only read: GetPrivateKey passes
    /// it to CertificateHelper.bo for EC and EdDSA keys.
    /// </summary>
    internal static byte[] ScratchBuffer = null;
   
    /// <summary>
    /// Set as a side effect each time GetPrivateKeyBytes, GetKeyType or GetPrivateKey decodes a
    /// key. GetPrivateKeyPem reads it right after GetPrivateKeyBytes, so that call must run first.
    /// It stays empty until some key has been decoded.
    /// </summary>
    private string keyAlgorithmOid = "";
    
    /// <summary>
    /// Holds KeyEntry objects in the order ParseSafeContents met their bags. FindKey searches it by
    /// alias, and GetKeyType looks only at index 0.
    /// </summary>
    private ObjectList3 keys = new ObjectList3();

    //constructors
    protected internal PfxCertificateStore()
    {
    }

    /// <summary>
    /// The flag becomes FallbackToFirst and changes only how FindKey resolves names that match no
    /// alias.
    /// </summary>
    protected internal PfxCertificateStore(bool first)
    {
      FallbackToFirst = first;
    }

    /// <summary>
    /// Stores pass in dog, StringUtil2.n of the raw store in P and dataType in dof before any
    /// check, so BuildStore can use them even when parsing stops early. For dataType 2 the bytes go
    /// through StringUtil2.xE and CertificateHelper.jA. An empty result, or an empty store for
    /// other types, returns without parsing and leaves doe and keys unchanged.
    /// </summary>
    public override void LoadStore(int dataType, byte[] store, string pass)
    {
      dog = pass;
      P = StringUtil2.n(store);
      dof = dataType;
      
      if (dataType == 2) 
      {
        byte[] decodedByte = CertificateHelper.jA(StringUtil2.xE(store));
        if (decodedByte == null || decodedByte.Length == 0) return;

        store = decodedByte;
      }
      else if (store.Length == 0) return;

      // Bytes that StringUtil2.xO rejects are passed through StringUtil2.U(1, ...) before ParsePfx
      // sees them.
      if (!StringUtil2.xO(store))
      {
        store = StringUtil2.U(1, store);
      }

      // Code 4001 is what DecryptContent throws for RC4 or RC2 while EmptyBytes.hmp is set, and it
      // passes through unchanged. Every other EdiException becomes 271, whose message does not
      // tell a bad format from a wrong password. Other exception types are not caught here.
      try
      {
        ParsePfx(store);
      }
      catch (EdiException ex)
      {
        if (ex.n() == 4001) { throw ex; }
        
        throw new EdiException(ex, 271, "Cannot open certificate store: Invalid format or the specified password is not correct.");
      }
    }

    /// <summary>
    /// Reads authSafe content only when it is NullContent; otherwise ao stays empty and no bags are
    /// loaded. NullContent entries are read as plain safe contents. VersionedSequence entries are
    /// encrypted: their algorithm OID and parameters go to DecryptContentWithFallback, and the
    /// decrypted bytes are parsed the same way. Entries of any other type are skipped.
    /// </summary>
    private void ParsePfx(byte[] certBlob)
    {
      PfxPdu pfxBlob = new PfxPdu();
      pfxBlob.Decode(certBlob);

      ContentInfoList ao = new ContentInfoList();
      if (pfxBlob.authSafe.T.A is NullContent)
        ao.Decode(((NullContent)pfxBlob.authSafe.T.A).Y);

      for (int i = 0; i < ao.ChildCount(); i++)
      {
        CertBundleBuilder co = (CertBundleBuilder)ao.GetChild(i);
        
        if (co.T.A is NullContent)
        {
          ParseSafeContents(((NullContent)(co.T.A)).Y);
        }
        else if (co.T.A is VersionedSequence)
        {
          VersionedSequence pField = (VersionedSequence)(co.T.A);
          string s1 = pField.Payload.q.B.Y;

          Asn1Element param = pField.Payload.q.f;
          byte[] bv = DecryptContentWithFallback(pField.Payload.V.Y, s1, param);
          ParseSafeContents(bv);
        }
      }
    }

    /// <summary>
    /// Sorts each SafeBag by type. A SecretBag whose type is the PKCS#9 x509Certificate OID is
    /// decoded as a StoreCertificate and added to doe, together with its localKeyId (9.21) and
    /// friendlyName (9.20) attribute values. Shrouded key bags are stored still encrypted, and
    /// KeyBags are stored as they are, so key decryption waits until a key is requested. Other bag
    /// types and other secret types are ignored.
    /// </summary>
    private void ParseSafeContents(byte[] certBlob)
    {
      SafeContentsList cBlob = new SafeContentsList();
      cBlob.Decode(certBlob);
      for (int j = 0; j < cBlob.ChildCount(); j++)
      {
        SafeBag qvar = (SafeBag)(cBlob.GetChild(j));
        if (qvar.bagValue.A is SecretBag)
        {
          SecretBag cField = (SecretBag)(qvar.bagValue.A);
          if (cField.secretTypeId.Y.Equals("1.2.840.113549.1.9.22.1"))
          {
            StoreCertificate certF = new StoreCertificate();
            certF.Decode(((SecretBagValue)cField.secretValue.A).Y);
            StoreCertificateEntry owner = new StoreCertificateEntry();
            owner.Y = GetAttributeValue(qvar.bagAttributes.Children, "1.2.840.113549.1.9.21");
            owner.i = GetAttributeValue(qvar.bagAttributes.Children, "1.2.840.113549.1.9.20");
            owner.doj = certF;
            doe.Add(owner);
          }
        }
        else if (qvar.bagValue.A is ShroudedKeyBag)
        {
          KeyEntry keyF = new KeyEntry();
          keyF.Alias = GetAttributeValue(qvar.bagAttributes.Children, "1.2.840.113549.1.9.21");
          keyF.FriendlyName = GetAttributeValue(qvar.bagAttributes.Children, "1.2.840.113549.1.9.20");
          keyF.EncryptedKey = (ShroudedKeyBag)qvar.bagValue.A;
          keys.Add(keyF);
        }
        else if (qvar.bagValue.A is KeyBag)
        {
          KeyEntry keyF = new KeyEntry();
          keyF.Alias = GetAttributeValue(qvar.bagAttributes.Children, "1.2.840.113549.1.9.21");
          keyF.FriendlyName = GetAttributeValue(qvar.bagAttributes.Children, "1.2.840.113549.1.9.20");
          keyF.PlainKey = (KeyBag)qvar.bagValue.A;
          keys.Add(keyF);
        }
      }
    }

    /// <summary>
    /// Keeps scanning while the type matches but the value tag does not, and returns "" when
    /// nothing fits. For 9.21 only an OCTET STRING value (tag 4) is taken, through StringUtil2.k.
    /// For 9.20 only a BMPString (tag 30) is taken. Only the first value in the attribute's set is
    /// read, and any other OID gives "".
    /// </summary>
    private string GetAttributeValue(ObjectList3 attrs, string oid)
    {
      for (int j = 0; j < attrs.Count; j++)
      {
        BagAttribute tempAttr = (BagAttribute)attrs[j];
        if (tempAttr.attributeType.Y.Equals(oid))
        {
          Asn1Element elem = tempAttr.attributeValue.GetChild(0);
          byte[] data = elem.Content;
          if (oid.Equals("1.2.840.113549.1.9.21") && elem.ExpectedTag == 4) return "" + StringUtil2.k(data, 0, data.Length);
          if (oid.Equals("1.2.840.113549.1.9.20") && elem.ExpectedTag == 30)
          { 
            string tmp = StringUtil2.Gh(data, "UTF-16BE");
            // Trailing NULs are dropped, so bytes 00 41 00 42 00 00 decode to "AB\0" and come back
            // as "AB".
            while (tmp.Length > 0 && tmp[tmp.Length - 1] == '\0')
              tmp = StringUtil2.o(tmp, 0, tmp.Length - 1);
            return tmp;
          }
        }
      }
      return "";
    }

    /// <summary>
    /// Walks all of doe and overwrites cert on every match, so the last match wins. "*" matches
    /// every entry, which selects the final certificate. Names are matched by ordinal substring
    /// after both sides pass through CertificateHelper.AB. A keyID match from StringUtil2.z also
    /// overwrites the choice, even when the name did not match.
    /// </summary>
    public override string GetCertificateData(string name, byte[] keyID)
    {
      StoreCertificateEntry cert = null;
      for (int i = 0; i < doe.Count; i++)
      {
        StoreCertificateEntry tempCert = (StoreCertificateEntry)doe[i];
        if (name.Equals("*"))
          cert = tempCert;
        else if (CertificateHelper.AB(TokenStoreProvider.o(tempCert.doj)).IndexOf(CertificateHelper.AB(name), StringComparison.Ordinal) > -1)
          cert = tempCert;

        if (StringUtil2.z(keyID, V(tempCert.doj)))
          cert = tempCert;
      }
      return TokenStoreProvider.J(cert.doj);//certificate
    }

    /// <summary>
    /// Decrypts with the current dog. If dog is "" or "\0" and the result fails Asn1Reader.GL, it
    /// retries with the other of those two values, so a store written with either form of empty
    /// password opens. dog is shared instance state, so the finally block restores it. Exceptions
    /// from the retry are swallowed and the first result is kept. Exceptions from the first attempt
    /// propagate.
    /// </summary>
    private byte[] DecryptContentWithFallback(byte[] bbKey, string algOid, Asn1Element param)
    {
      byte[] pKeyBytes = DecryptContent(bbKey, algOid, param);

      if (dog.Equals("") || dog.Equals("\0"))
      {
        if (!Asn1Reader.GL(pKeyBytes))
        {
          string tempPass = dog;
          try
          {
            dog = dog.Equals("")? "\0" : "";
            
            byte[] pKeyBytes1 = DecryptContent(bbKey, algOid, param);
            
            if (Asn1Reader.GL(pKeyBytes1))
            {
              pKeyBytes = pKeyBytes1;
            }
          }
          catch (Exception) {}
          finally { dog = tempPass; }
        }
      }

      return pKeyBytes;
    }

    /// <summary>
    /// PBES2 reads the salt and iteration count from the PBKDF2 parameters. When pY() reports 2,
    /// one more integer, the optional key length, is read and dropped so the PRF identifier comes
    /// next. Only hmacWithSHA256 is accepted as the PRF, and only AES-256-CBC, AES-128-CBC and
    /// DES-EDE3-CBC as the cipher; anything else throws 271 naming the OID. This branch sits
    /// outside the try below, so its errors are not rewritten as password errors.
    /// </summary>
    private byte[] DecryptContent(byte[] bbKey, string algOid, Asn1Element param)
    {
      if (algOid.Equals("1.2.840.113549.1.5.13"))
      {//PBES2
        Asn1Reader pbes2Param = new Asn1Reader(param.Content);
        Asn1Reader pbkdf2Param = pbes2Param.a(0).a(1);
        byte[] salt = pbkdf2Param.pN();
        int c = pbkdf2Param.pp();
        if (pbkdf2Param.pY() == 2)
        {
          pbkdf2Param.pp();
        }
        string hashOid = pbkdf2Param.ps().pb();
        Asn1Reader encryptionParam = pbes2Param.a(1);
        string encAlgOid = encryptionParam.pb();
        byte[] iv = encryptionParam.pN();

        if (hashOid.Equals("1.2.840.113549.2.9"))
        {
          hashOid = "hmacsha256";
        } else throw new EdiException(271, "Cannot open certificate store: The specified hash algorithm is not supported for PBES2, oid=" + hashOid);

        if (encAlgOid.Equals("2.16.840.1.101.3.4.1.42"))
        {
          encAlgOid = "AES-256-CBC";
        }
        else if (encAlgOid.Equals("2.16.840.1.101.3.4.1.2"))
        {
          encAlgOid = "AES-128-CBC";
        }
        else if (encAlgOid.Equals("1.2.840.113549.3.7"))
        {
          encAlgOid = "DES-EDE3-CBC";
        } else throw new EdiException(271, "Cannot open certificate store: The specified encryption algorithm is not supported for PBES2, oid=" + encAlgOid);

        return CertificateHelper.G(bbKey, dog, encAlgOid, salt, false, hashOid, c, iv);
      }
     
      // Key lengths are in bits for the PKCS#12 PBE schemes: 12.1.1 is 128-bit RC4, 12.1.2 is
      // 40-bit RC4, 12.1.3 is 3-key 3DES (192), 12.1.4 is 2-key 3DES (128), 12.1.5 is 128-bit RC2
      // and 12.1.6 is 40-bit RC2. An unlisted OID leaves 0, still runs key derivation and then
      // returns EmptyBytes.hmj.
      int keyLen = 0;
      if (algOid.Equals("1.2.840.113549.1.12.1.1"))
      {
        keyLen = 128;
      }
      else if (algOid.Equals("1.2.840.113549.1.12.1.2"))
      {
        keyLen = 40;
      }
      else if (algOid.Equals("1.2.840.113549.1.12.1.3"))
      {
        keyLen = 192;
      }
      else if (algOid.Equals("1.2.840.113549.1.12.1.4"))
      {
        keyLen = 128;
      }
      else if (algOid.Equals("1.2.840.113549.1.12.1.5"))
      {
        keyLen = 128;
      }
      else if (algOid.Equals("1.2.840.113549.1.12.1.6"))
      {
        keyLen = 40;
      }

      // The parameters are decoded as PrivateKeyInfo only to get the salt and iteration count, and
      // the deriver is set up with that salt, SHA1 and dog. keyLen / 8 gives the key size in
      // bytes, for example 192 / 8 = 24 for 3-key 3DES. The 8-byte IV matches the 64-bit block of
      // 3DES and RC2.
      byte[] paramBytes = param.GetEncoded();
      PrivateKeyInfo keyP = new PrivateKeyInfo();
      keyP.Decode(paramBytes);
      PbeKeyDeriver kd = new PbeKeyDeriver();
      kd.V(keyP.salt.Y);
      kd.C("SHA1");
      kd.a(dog);
      
      try
      {
        byte[] k = kd.R(keyP.iterations.IntegerValue, (keyLen / 8));
        byte[] iv = kd.a(keyP.iterations.IntegerValue, 8);

        if (algOid.Equals("1.2.840.113549.1.12.1.1") || algOid.Equals("1.2.840.113549.1.12.1.2"))
        {
          // RC4 is a stream cipher, so no IV or padding setup is needed. Rc4Cipher.i gets only the
          // data and the derived key.
          if (EmptyBytes.hmp) throw new EdiException(4001, "Cannot open certificate store: RC4 is not supported in FIPS compliance mode.");
          return Rc4Cipher.i(bbKey, k);
        }
        else if (algOid.Equals("1.2.840.113549.1.12.1.3") || algOid.Equals("1.2.840.113549.1.12.1.4"))
        {
          SymmetricAlgorithm alg = CryptoFactory.a("3des");
          CryptoFactory.g(alg, PaddingMode.PKCS7);
          CryptoFactory.Y(alg, CipherMode.CBC);

          return alg.CreateDecryptor(k, iv).TransformFinalBlock(bbKey, 0, bbKey.Length);
        }
        else if (algOid.Equals("1.2.840.113549.1.12.1.5") || algOid.Equals("1.2.840.113549.1.12.1.6"))
        {
          if (EmptyBytes.hmp) throw new EdiException(4001, "Cannot open certificate store: RC2 is not supported in FIPS compliance mode.");
          SymmetricAlgorithm alg = CryptoFactory.a("rc2");
          CryptoFactory.g(alg, PaddingMode.PKCS7);
          CryptoFactory.Y(alg, CipherMode.CBC);
          // RC2 also gets keyLen, so its 40-bit and 128-bit variants differ in this setting as
          // well as in the length of the derived key.
          CryptoFactory.M(alg, keyLen);

          return alg.CreateDecryptor(k, iv).TransformFinalBlock(bbKey, 0, bbKey.Length);
        }
        return EmptyBytes.hmj;
      }catch(Exception ex)
      {
        if (ex is EdiException && ((EdiException)ex).n() == 4001) throw (EdiException)ex;
        throw new EdiException(ex, 271, "Cannot open certificate store: The specified password is not correct.");
      }
    }

    /// <summary>
    /// Throws 702 on every call; the password can only be supplied through LoadStore.
    /// </summary>
    public override void SetPassword(string name)
    {
      throw new EdiException(702, "Not implemented.");
    }

    /// <summary>
    /// Uses an exact, case-sensitive match against the 9.21 alias, and the first match wins.
    /// Because Alias defaults to "", a name of "" matches any key whose bag had no usable alias.
    /// </summary>
    private KeyEntry FindKey(string name)
    {
      for (int i = 0; i < keys.Count; i++)
      {
        KeyEntry tempKey = (KeyEntry)keys[i];
        if (tempKey.Alias.Equals(name)) return tempKey;
      }

      if (FallbackToFirst && keys.Count > 0)
      {
        return (KeyEntry)keys[0];
      }
 
      return null;
    }

    /// <summary>
    /// Works only through EncryptedKey. GetPrivateKeyBytes sets keyAlgorithmOid, and the check that
    /// follows relies on that. The five listed algorithms (RSA, DSA, EC, Ed25519, Ed448) are
    /// PEM-wrapped with the "PRIVATE KEY" label; any other algorithm returns "". A missing key and
    /// any failure both give 289.
    /// </summary>
    public override string GetPrivateKeyPem(string name)
    {
      KeyEntry keyField = FindKey(name);
      if (keyField == null) throw new EdiException(289, "Unable to parse private key");

      try
      {
        byte[] bbKey = GetPrivateKeyBytes(keyField.EncryptedKey);        
        if (keyAlgorithmOid.Equals("1.2.840.113549.1.1.1") || keyAlgorithmOid.Equals("1.2.840.10040.4.1") || keyAlgorithmOid.Equals("1.2.840.10045.2.1") || keyAlgorithmOid.Equals("1.3.101.112") || keyAlgorithmOid.Equals("1.3.101.113"))
        {
          return StringUtil2.xh(StringUtil2.S(bbKey, "PRIVATE KEY"));
        } else return "";
      }catch(Exception )
      {
        throw new EdiException(289, "Unable to parse private key");
      }
    }

    /// <summary>
    /// Decrypts the shrouded bag and reads it as version (Header), algorithm (Body) and key octets
    /// (Footer), then re-encodes it. RSA rebuilds the algorithm from the OID alone with version 0.
    /// DSA and EC reuse priv.Body, so their domain parameters or curve are kept. Ed25519 and Ed448
    /// use version 1 and carry the payload field. Any other algorithm returns null.
    /// </summary>
    private byte[] GetPrivateKeyBytes(ShroudedKeyBag keyField)
    {
      byte[] pKeyBytes = null;
      if (keyField != null)
      {
        string s1 = keyField.KeyIdentifier.B.Y;
        Asn1Element params1 = keyField.KeyIdentifier.f;
        pKeyBytes = DecryptContentWithFallback(keyField.KeyValue.Y, s1, params1);
      }

      SignedPayload priv = new SignedPayload();
      priv.Decode(pKeyBytes);
      keyAlgorithmOid = priv.Body.B.Y;
      
      if (keyAlgorithmOid.Equals("1.2.840.113549.1.1.1"))
      {
        byte[] pubKey = StringUtil2.n(priv.Footer.Y);

        SignedPayload priv2 = new SignedPayload();
        priv2.Header.IntegerValue = 0;
        priv2.Body.B.Y = keyAlgorithmOid;
        priv2.Footer.Y = pubKey;
        return StringUtil2.n(priv2.GetEncoded());
      } else if (keyAlgorithmOid.Equals("1.2.840.10040.4.1"))
      {
        byte[] pubKey = StringUtil2.n(priv.Footer.Y);

        return StringUtil2.n(new SignedPayload() { Header = { IntegerValue = 0 }, Body = priv.Body, Footer = { Y = pubKey } }.GetEncoded());
      }
      else if (keyAlgorithmOid.Equals("1.2.840.10045.2.1"))
      {
        byte[] pubKey = StringUtil2.n(priv.Footer.Y);

        return StringUtil2.n(new SignedPayload() { Header = { IntegerValue = 0 }, Body = priv.Body, Footer = { Y = pubKey } }.GetEncoded());
      }
      else if (keyAlgorithmOid.Equals("1.3.101.112") || keyAlgorithmOid.Equals("1.3.101.113"))
      {
        byte[] pubKey = StringUtil2.n(priv.Footer.Y);

        SignedPayload asnPriv = new SignedPayload() { Header = { IntegerValue = 1 }, Body = priv.Body, Footer = { Y = pubKey } };

        // With no stored public key, one is derived: SshKeyBlob gets the algorithm OID and the
        // inner OCTET STRING from Footer, key.J() runs, and key.bmu is written under tag 129, the
        // context-specific [1] tag. Version 1 is set above because that field is present.
        if (priv.payload == null || priv.payload.Length == 0)
        {
          SshKeyBlob key = new SshKeyBlob();
          key.l(priv.Body.B.Y);

          Asn1Reader pubKey1 = new Asn1Reader(pubKey);
          key.bmv = pubKey1.pN();
          key.J();
          Asn1Reader attrs = new Asn1Reader();
          attrs.i(key.bmu, 129);
          priv.payload = attrs.pr();
        }

        asnPriv.payload = priv.payload;
        return StringUtil2.n(asnPriv.GetEncoded());
      }
      return null;
    }

    /// <summary>
    /// Because it goes through FindKey, it returns true for any name when FallbackToFirst is set
    /// and keys is not empty.
    /// </summary>
    public override bool ContainsKey(string name)
    {
      return FindKey(name) != null;
    }

    /// <summary>
    /// Returns "" both for an unknown name and for a key whose bag had no BMPString friendlyName.
    /// </summary>
    public override string GetFriendlyName(string name)
    {
      KeyEntry keyField = FindKey(name);
      if (keyField != null) return keyField.FriendlyName;
      
      return "";
    }

    /// <summary>
    /// Looks only at the first key, whatever name the caller uses, and decrypts it to read the
    /// algorithm OID, which also updates keyAlgorithmOid. Codes: 1 RSA, 2 DSA, 3 EC, 4 Ed25519 or
    /// Ed448, and -1 for an empty store or any other algorithm. Decryption errors are not wrapped
    /// here.
    /// </summary>
    public override int GetKeyType()
    {
      if (keys.Count > 0)
      {
        ShroudedKeyBag keyF = ((KeyEntry)keys[0]).EncryptedKey;

        byte[] pKeyBytes = null;
        string s1 = keyF.KeyIdentifier.B.Y;
        Asn1Element params1 = keyF.KeyIdentifier.f;
        pKeyBytes = DecryptContentWithFallback(keyF.KeyValue.Y, s1, params1);

        SignedPayload priv = new SignedPayload();
        priv.Decode(pKeyBytes);
        keyAlgorithmOid = priv.Body.B.Y;

        if (keyAlgorithmOid.Equals("1.2.840.113549.1.1.1"))
        {
          return 1;
        }
        else if (keyAlgorithmOid.Equals("1.2.840.10040.4.1"))
        {
          return 2;
        }
        else if (keyAlgorithmOid.Equals("1.2.840.10045.2.1"))
        {
          return 3;
        } else if (keyAlgorithmOid.Equals("1.3.101.112") || keyAlgorithmOid.Equals("1.3.101.113"))
        {
          return 4;
        } 
      }
      return -1;
    }

    /// <summary>
    /// Takes the encrypted bag if present and otherwise the plain KeyBag, which is used directly as
    /// the decoded structure. The algorithm OID picks how the key object is built. Any exception
    /// inside, including decode failures, becomes 289.
    /// </summary>
    public override PublicKeyInfo GetPrivateKey(string name)
    {
      KeyEntry keyField = FindKey(name);
      if (keyField == null) throw new EdiException(289, "Unable to parse private key");

      try
      {
        byte[] pKeyBytes = null;
        SignedPayload priv = null;
        if (keyField.EncryptedKey != null)
        {
          string s1 = keyField.EncryptedKey.KeyIdentifier.B.Y;
          Asn1Element params1 = keyField.EncryptedKey.KeyIdentifier.f;
          pKeyBytes = DecryptContentWithFallback(keyField.EncryptedKey.KeyValue.Y, s1, params1);
        }
        else if (keyField.PlainKey != null)
        {
          priv = keyField.PlainKey;
        }

        if (priv == null)
        {
          priv = new SignedPayload();
          priv.Decode(pKeyBytes);
        }

        keyAlgorithmOid = priv.Body.B.Y;

        if (keyAlgorithmOid.Equals("1.2.840.113549.1.1.1"))
        {
          // Components are read in their encoded order (modulus, public exponent, private
          // exponent, prime1, prime2, exponent1, exponent2, coefficient), each as a positive
          // BigNumber. The local names do not match the fields; what matters is that
          // RsaKeySequence receives them in this same order.
          RsaPrivateKey privField = new RsaPrivateKey();
          privField.Decode(priv.Footer.Y);

          BigNumber p = new BigNumber(1, privField.Modulus.Y);
          BigNumber q = new BigNumber(1, privField.PublicExponent.Y);
          BigNumber g = new BigNumber(1, privField.PrivateExponent.Y);
          BigNumber x = new BigNumber(1, privField.Prime1.Y);
          BigNumber y = new BigNumber(1, privField.Prime2.Y);
          BigNumber dkp = new BigNumber(1, privField.Exponent1.Y);
          BigNumber dkq = new BigNumber(1, privField.Exponent2.Y);
          BigNumber qbar = new BigNumber(1, privField.Coefficient.Y);

          KeySequence r = new RsaKeySequence(p, q, g, x, y, dkp, dkq, qbar);
          
          return CertificateHelper.Av("RSA").rK(r);
        } else if (keyAlgorithmOid.Equals("1.2.840.10040.4.1"))
        {
          // DSA domain parameters come from the algorithm parameters (Body.f), read as three
          // integers. The private value is the integer inside Footer and is passed first to
          // DsaKeySequence.
          IntegerTriple privField = new IntegerTriple();
          privField.Decode(priv.Body.f.GetEncoded());
          ZeroInteger priv1 = new ZeroInteger();
          priv1.Decode(priv.Footer.Y);

          BigNumber s = new BigNumber(1, priv1.Y);
          BigNumber p = new BigNumber(1, privField.Alpha.Y);
          BigNumber q = new BigNumber(1, privField.Beta.Y);
          BigNumber g = new BigNumber(1, privField.Gamma.Y);
          KeySequence r = new DsaKeySequence(s, p, q, g);

          return CertificateHelper.Av("DSA").rK(r);
        }
        else if (keyAlgorithmOid.Equals("1.2.840.10045.2.1"))
        {
          // 3 here, and 4 in the EdDSA branch below, are the same codes GetKeyType returns for
          // these algorithms.
          PublicKeyInfo2 so = new PublicKeyInfo2();
          CertificateHelper.U(so, 3, pKeyBytes);
          
          return CertificateHelper.bo(so, ScratchBuffer).R();
        }
        else if (keyAlgorithmOid.Equals("1.3.101.112") || keyAlgorithmOid.Equals("1.3.101.113"))
        {
          PublicKeyInfo2 so = new PublicKeyInfo2();
          CertificateHelper.U(so, 4, pKeyBytes);

          return CertificateHelper.bo(so, ScratchBuffer).R();
        }

        return null;
      }
      catch (Exception)
      {
        throw new EdiException(289, "Unable to parse private key");
      }
    }

    /// <summary>
    /// Writes one line per entry of doe, in order. The last argument is ContainsKey on the 9.21
    /// value ParseSafeContents stored with the certificate, so with FallbackToFirst and at least
    /// one key it is true for every line.
    /// </summary>
    public override void ListCertificates(CertificateManager list)
    {
      for (int i = 0; i < doe.Count; i++)
      {
        StoreCertificate certF = ((StoreCertificateEntry)doe[i]).doj;
        list.WriteCertificateBoolLine(StringUtil2.S(V(certF), "CERTIFICATE"), TokenStoreProvider.o(certF), x(certF), a(certF), ContainsKey(((StoreCertificateEntry)(doe[i])).Y));
      }
    }

    /// <summary>
    /// CertificateHelper.jT runs on doe before the scan. As in GetCertificateData, the last match
    /// wins and a keyID match overrides the name. Unlike there, names are compared without
    /// CertificateHelper.AB, and no match returns null.
    /// </summary>
    public override AsymmetricKey FindCertificate(string name, byte[] keyID)
    {
      StoreCertificateEntry cert = null;
      CertificateHelper.jT(doe);
      for (int i = 0; i < doe.Count; i++)
      {
        StoreCertificateEntry tempCert = (StoreCertificateEntry)doe[i];
        if (name.Equals("*"))
          cert = tempCert;
        else if (TokenStoreProvider.o(tempCert.doj).IndexOf(name, StringComparison.Ordinal) > -1)
          cert = tempCert;

        if (StringUtil2.z(keyID, V(tempCert.doj)))
          cert = tempCert;
      }

      if (cert == null) return null;
      return E(cert.doj);//certificate
    }

    /// <summary>
    /// Creates new content with CertificateHelper.l, using dog as the password. With dof 2 the
    /// bytes are written through a FileByteStream opened on StringUtil2.xE(P); otherwise P is
    /// replaced. doe and keys are not reloaded afterwards. Any failure becomes 291 carrying
    /// EdiException.J's text for the cause.
    /// </summary>
    public override void BuildStore(string subject, int rsaKeySize, int validityTimeInDays, int flags, 
      CertificateHandle usages, ClientInfo altNames, ObjectList3 extensions, 
      string subjectSignatureHashName, int signatureScheme, 
      string gost2012PublicParamSet, string gost2012KeyAlgorithm)
    {
      try
      {
        byte[] bb = CertificateHelper.l(subject, rsaKeySize, dog, validityTimeInDays, flags, usages, altNames, extensions, signatureScheme, 
          gost2012PublicParamSet, gost2012KeyAlgorithm);
        if (dof == 2)
        {
          FileByteStream b64enc = new FileByteStream(StringUtil2.xE(P));
          b64enc.vr(bb);
          b64enc.uZ();
        }
        else
        {
          P = StringUtil2.n(bb);
        }
      }
      catch (Exception ex)
      {
        throw new EdiException(291, EdiException.J(ex));
      }
    }
  }

  /// <summary>
  /// ParseSafeContents sets only one of EncryptedKey and PlainKey. Alias and FriendlyName start as
  /// "", so FindKey and GetFriendlyName never see null.
  /// </summary>
  internal sealed class KeyEntry
  {
    internal ShroudedKeyBag EncryptedKey;
    internal KeyBag PlainKey;
    internal string Alias = "";
    internal string FriendlyName = "";
  }

  //Syslog
  internal sealed class SyslogClient : QuicConnectionBase
  {
    //syslog options
    private bool useLocalTime = false;
    /// <summary>
    /// Only stored and returned through the TCPMessageDelimiter property in this class.
    /// </summary>
    private int tcpMessageDelimiter = 0;
    /// <summary>
    /// Set only when the component implements ILogSink2; while it is null, RaiseMessage does
    /// nothing.
    /// </summary>
    private ILogSink2 logSink = null;

    //Following are for sending Syslog Messages

    //Syslog protocol version
    private int version = 0;

    //Hostname
    private bool useHostname = true;

    //AppName
    private int sdElementIndex = 0;
    /// <summary>
    /// Outgoing header fields. ClearOutgoing resets them to "", and AccessProperty reads and writes
    /// them by name.
    /// </summary>
    private string appName;
    private string procId;
    private string msgId;
    private string structData;
    /// <summary>
    /// Outgoing structured-data elements; the SDElementId and SDParam properties work on the one at
    /// sdElementIndex.
    /// </summary>
    private System.Collections.Generic.List<CommandLine> sdElements = new System.Collections.Generic.List<CommandLine>();

    //Following are for Received Syslog Messages

    //AppName
    private int receivedSdElementIndex = 0;
    /// <summary>
    /// Received fields are filled while ParseMessage runs and cleared at its end, so they can only
    /// be read from inside the sink callback.
    /// </summary>
    private string receivedAppName;
    private string receivedProcId;
    private string receivedMsgId;
    private string receivedStructData;
    private System.Collections.Generic.List<CommandLine> receivedSdElements = new System.Collections.Generic.List<CommandLine>();

    //TCP (use TCP or UDP)

    private bool useTcp = false;

    /// <summary>
    /// Used in place of the base class for activity, options and unknown properties whenever useTcp
    /// is true.
    /// </summary>
    private LogSession tlsSession = null;

    public SyslogClient(object component, object control) : base(component, control)
    {
      if (component is ILogSink2)
      {
        logSink = (ILogSink2)(component);
      }

      // Defaults are applied at construction, so ports and the address are set before first use.
      ResetDefaults();
    }

    /// <summary>
    /// Over TCP the value also goes to tlsSession.Release before the base class stores it.
    /// </summary>
    public override void SetLocalTime(bool value)
    {
      if (useTcp)
      {
        tlsSession.Release(value);
      }

      base.SetLocalTime(value);
    }

    public override void Reset()
    {
      ResetDefaults();
    }

    //Reset Control Value
    private void ResetDefaults()
    {
      useHostname = true;
      useLocalTime = false;
      version = 0;

      ClearOutgoing();
      ClearReceived();

      try
      {
        rc(0);
        iU(514);
        iV(514);
        iq("255.255.255.255");
      }
      catch (EdiException) {}
    }

    public override bool IsActive()
    {
      if (!useTcp) return base.IsActive();

      return tlsSession.IsActive();
    }

    public override void SetTcpOption(bool v)
    {
      if (useTcp)
      {
        tlsSession.SetActive(v);
        return;
      }

      base.SetTcpOption(v);
    }

    internal override void SetTcpPort(int value)
    {
      if (useTcp)
      {
        base.SetTcpPort(value);
        tlsSession.SetMaxLogLevel(value);
        return;
      }

      base.SetTcpPort(value);
    }

    /// <summary>
    /// Dispatches on the property name. When prop.S() holds, a branch returns the current value as
    /// a string; otherwise it stores the value taken from prop and returns "". Names not listed go
    /// to the base class over UDP and to tlsSession over TCP.
    /// </summary>
    protected internal override string AccessProperty(SettingRequest prop)
    {
      if (prop.a("UseHostname"))
      {
        if (prop.S())
          return "" + useHostname;
        useHostname = prop.b();
        return ""; 
      }
      else if (prop.a("UseLocalTime"))
      {
        if (prop.S())
          return "" + useLocalTime;
        useLocalTime = prop.b();
        return "";
      }
      else if (prop.a("Version"))
      {
        if (prop.S())
          return "" + version;
        version = prop.J();
        return "";
      }
      else if (prop.a("AppName"))
      {
        if (prop.S())
          return appName;
        appName = prop.p();
        return "";
      }
      else if (prop.a("ProcId"))
      {
        if (prop.S())
          return procId;
        procId = prop.p();
        return "";
      }
      else if (prop.a("MsgId"))
      {
        if (prop.S())
          return msgId;
        msgId = prop.p();
        return "";
      }
      else if (prop.a("StructData"))
      {
        if (prop.S())
          return structData;
        structData = prop.p();
        return "";
      }
      else if (prop.a("SDElementCount"))
      {
        if (prop.S())
          return "" + sdElements.Count;
        // Growing adds empty CommandLine elements and shrinking drops them from the end; see
        // ResizeElements.
        ResizeElements(sdElements, prop.J());
        return "";
      }
      else if (prop.a("SDElementIndex"))
      {
        if (prop.S())
          return "" + sdElementIndex;

        // The index is stored before it is checked. An index at or past the count resets it to 0
        // and throws 202; with 2 elements, setting 2 leaves the index at 0 and throws.
        sdElementIndex = prop.J();
        if (sdElementIndex >= sdElements.Count)
        {
          sdElementIndex = 0;
          throw new EdiException(202, "Invalid Index (SDElementIndex).");
        }
        return "";
      }
      else if (prop.a("SDElementId"))
      {
        if (sdElementIndex >= sdElements.Count)
        {
          throw new EdiException(202, "Invalid Index (SDElementIndex).");
        }
        if (prop.S())
          return sdElements[sdElementIndex].GetName();

        sdElements[sdElementIndex].SetName(prop.p());
        return "";
      }
      else if (prop.a("SDParamCount"))
      {
        if (sdElementIndex >= sdElements.Count)
        {
          throw new EdiException(202, "Invalid Index (SDElementIndex).");
        }

        if (prop.S())
          return "" + sdElements[sdElementIndex].Count();

        sdElements[sdElementIndex].RemoveAt(prop.J());
        return "";
      }
      else if (prop.a("SDParamName"))
      {
        if (sdElementIndex >= sdElements.Count)
        {
          throw new EdiException(202, "Invalid Index (SDElementIndex).");
        }
        CommandLine element = sdElements[sdElementIndex];
        // The parameter index comes from prop.a() and must be below the element's Count(), or 202
        // is thrown for SDParamIndex.
        int j = prop.a();
        if (j >= element.Count())
        {
          throw new EdiException(202, "Invalid Index (SDParamIndex).");
        }
        if (prop.S())
          return element.GetKey(j);
        sdElements[sdElementIndex].SetKey(prop.p(), j);
        return "";
      }
      else if (prop.a("SDParamValue"))
      {
        if (sdElementIndex >= sdElements.Count)
        {
          throw new EdiException(202, "Invalid Index (SDElementIndex).");
        }
        CommandLine element = sdElements[sdElementIndex];
        int j = prop.a();
        if (j >= element.Count())
        {
          throw new EdiException(202, "Invalid Index (SDParamIndex).");
        }
        if (prop.S())
          return element.GetValue(j);
        sdElements[sdElementIndex].SetValue(prop.p(), j);
        return "";
      }
      else if (prop.a("ReceivedAppName"))
      {
        if (prop.S())
          return receivedAppName;
        receivedAppName = prop.p();
        return "";
      }
      else if (prop.a("ReceivedProcId"))
      {
        if (prop.S())
          return receivedProcId;
        receivedProcId = prop.p();
        return "";
      }
      else if (prop.a("ReceivedMsgId"))
      {
        if (prop.S())
          return receivedMsgId;
        receivedMsgId = prop.p();
        return "";
      }
      else if (prop.a("ReceivedStructData"))
      {
        if (prop.S())
          return receivedStructData;
        receivedStructData = prop.p();
        return "";
      }
      else if (prop.a("ReceivedSDElementCount"))
      {
        if (prop.S())
          return "" + receivedSdElements.Count;
        ResizeElements(receivedSdElements, prop.J());
        return "";
      }
      else if (prop.a("ReceivedSDElementIndex"))
      {
        if (prop.S())
          return "" + receivedSdElementIndex;

        receivedSdElementIndex = prop.J();
        if (receivedSdElementIndex >= receivedSdElements.Count)
        {
          receivedSdElementIndex = 0;
          throw new EdiException(202, "Invalid Index (SDElementIndex).");
        }
        return "";
      }
      else if (prop.a("ReceivedSDElementId"))
      {
        if (receivedSdElementIndex >= receivedSdElements.Count)
        {
          throw new EdiException(202, "Invalid Index (SDElementIndex).");
        }
        if (prop.S())
          return receivedSdElements[receivedSdElementIndex].GetName();

        receivedSdElements[receivedSdElementIndex].SetName(prop.p());
        return "";
      }
      else if (prop.a("ReceivedSDParamCount"))
      {
        if (receivedSdElementIndex >= receivedSdElements.Count)
        {
          throw new EdiException(202, "Invalid Index (SDElementIndex).");
        }

        if (prop.S())
          return "" + receivedSdElements[receivedSdElementIndex].Count();

        receivedSdElements[receivedSdElementIndex].RemoveAt(prop.J());
        return "";
      }
      else if (prop.a("ReceivedSDParamName"))
      {
        if (receivedSdElementIndex >= receivedSdElements.Count)
        {
          throw new EdiException(202, "Invalid Index (SDElementIndex).");
        }
        CommandLine element = receivedSdElements[receivedSdElementIndex];
        int j = prop.a();
        if (j >= element.Count())
        {
          throw new EdiException(202, "Invalid Index (SDParamIndex).");
        }
        if (prop.S())
          return element.GetKey(j);
        receivedSdElements[receivedSdElementIndex].SetKey(prop.p(), j);
        return "";
      }
      else if (prop.a("ReceivedSDParamValue"))
      {
        if (receivedSdElementIndex >= receivedSdElements.Count)
        {
          throw new EdiException(202, "Invalid Index (SDElementIndex).");
        }
        CommandLine element = receivedSdElements[receivedSdElementIndex];
        int j = prop.a();
        if (j >= element.Count())
        {
          throw new EdiException(202, "Invalid Index (SDParamIndex).");
        }
        if (prop.S())
          return element.GetValue(j);
        receivedSdElements[receivedSdElementIndex].SetValue(prop.p(), j);
        return "";
      }
      else if (prop.a("TCPMessageDelimiter"))
      {
        if (prop.S())
          return "" + tcpMessageDelimiter;
        tcpMessageDelimiter = prop.J();
        return "";
      }
      else if (prop.a("UseIPv6"))
      {
        // Reading goes to the base class only. Writing goes first to tlsSession.ResolveAddress and
        // then to the base class as well.
        if (prop.S())
          return base.AccessProperty(prop);

        tlsSession.ResolveAddress(prop);
        return base.AccessProperty(prop);
      }
      else if (!useTcp)
      {
        return base.AccessProperty(prop);
      }

      return tlsSession.ResolveAddress(prop);
    }


    /// <summary>
    /// The nil value "-" is accepted. Other text must fit one of the listed forms; for example
    /// "2003-10-11T22:14:15.003Z" fits the three-digit fraction form. Any EdiException from
    /// DateFormatter.f gives false.
    /// </summary>
    private bool IsValidTimestamp(string text)
    {
      if ("-".Equals(text)) return true;

      string[] fmt = {"yyyy-MM-ddTHH:mm:ssZ", "yyyy-MM-ddTHH:mm:ss.ffZ", "yyyy-MM-ddTHH:mm:ss.fffZ", "yyyy-MM-ddTHH:mm:ss.ffffffZ",
      "yyyy-MM-ddTHH:mm:ss.fffffffffZ", "yyyy-MM-ddTHH:mm:ss zzz"};
      try
      {
        DateFormatter.f(text, fmt, false);
        return true;
      }
      catch (EdiException ) {
        return false;
      }
    }
    
    private void ClearOutgoing()
    {
      appName = "";
      procId = "";
      msgId = "";
      structData = "";
      sdElements.Clear();
      sdElementIndex = 0;
    }

    private void ClearReceived()
    {
      receivedAppName = "";
      receivedProcId = "";
      receivedMsgId = "";
      receivedStructData = "";
      receivedSdElements.Clear();
      receivedSdElementIndex = 0;
    }

    /// <summary>
    /// Splits on ']'. For each piece longer than one character, the first character (the '[') is
    /// dropped and the rest goes to CommandLine.Parse. The new elements are appended, so
    /// ClearReceived must run between messages. Example: "[a x=\"1\"][b]" gives elements from "a
    /// x=\"1\"" and "b"; the trailing empty piece is skipped.
    /// </summary>
    private void ParseReceivedStructData()
    {
      string[] sdList = receivedStructData.Split(new char[] { ']' });
      for (int i = 0; i < sdList.Length; i++)
      {
        if (sdList[i].Length > 1)
        {
          CommandLine element = new CommandLine();
          element.Parse(StringUtil2.GO(sdList[i], 1));
          receivedSdElements.Add(element);
        }
      }
    }

    /// <summary>
    /// Growing from 1 to 3 sets Capacity to 3 and adds two empty elements. Shrinking from 3 to 1
    /// removes the last two; a count equal to the current size changes nothing.
    /// </summary>
    private void ResizeElements(System.Collections.Generic.List<CommandLine> sds, int count)
    {
      int j = sds.Count;
      if (count >= j)
      {
        //add
        sds.Capacity = count;
        for (int i = j; i < count; i++)
          sds.Add(new CommandLine());
      }
      else
      {
        sds.RemoveRange(count, j - count);
      }
    }

    /// <summary>
    /// Groups: 1 is the PRI digits, 2 the whole optional timestamp, 3 the day, 4 an optional year,
    /// 5 an optional extra time field, 6 the hostname and 7 the rest of the message.
    /// </summary>
    private static PatternMatcher bsdPattern = new PatternMatcher("<(\\d{1,3})>((?:Jan|Feb|Mar|Apr|May|Jun|Jul|Aug|Sep|Oct|Nov|Dec) ([ \\d]?\\d)( \\d{4})? \\d{2}:\\d{2}:\\d{2}(:\\d{2,3})?)? ([^ ]+)? (.*)", 5);

    /// <summary>
    /// Indexed by facility code 0 to 23, which is pri &gt;&gt; 3 for codes in range.
    /// </summary>
    private static string[] facilityNames = {"Kernel", "User-level", "Mail System", "System Daemons", "Security/authorization", "Internal", "Line Printer Subsystem", "Network News Subsystem",
        "UUCP Subsystem", "Clock Daemon", "Security/Authorization", "FTP", "NTP Subsystem", "Log Audit", "Log Alert", "Clock Daemon", "Local Use 0", "Local Use 1",
        "Local Use 2", "Local Use 3", "Local Use 4", "Local Use 5", "Local Use 6", "Local Use 7"};

    /// <summary>
    /// Indexed by severity 0 to 7, which is pri &amp; 7.
    /// </summary>
    private static string[] severityNames = {"Emergency: System Is Unusable", "Alert: Action Must Be Taken Immediately", "Critical Condition", "Error Condition", "Warning Condition",
        "Notice: Normal But Significant Condition", "Informational Message", "Debug-level Messages"};

    //Reads Syslog Messages we received.
    public override void ParseMessage(byte[] syslogbytes, string hostname, int port)
    {
      // The first '>' is found at index 2, 3 or 4 for a PRI of 1, 2 or 3 digits; a '1' right after
      // it selects version 1. For example, "<34>1 ..." has '>' at 3 and '1' at 4. Inputs of 5
      // bytes or fewer are always treated as BSD.
      string s1 = StringUtil2.Gh(syslogbytes, TextEncoder.g());
      if (syslogbytes.Length > 5)
      {
        if ((syslogbytes[2] == '>' && syslogbytes[3] == '1') || (syslogbytes[3] == '>' && syslogbytes[4] == '1') || (syslogbytes[4] == '>' && syslogbytes[5] == '1'))
        {
          version = 1;
        }
        else
        {
          version = 0;
        }
      }
      else
      {
        version = 0;
      }

      if (version == 1)
      {
        // Splits into at most seven parts: PRI and version, timestamp, hostname, app name, process
        // id, message id, and the rest, which holds the structured data and the message. Fewer
        // parts raise a failed parse with the raw bytes.
        string[] message = s1.Split(new char[] { ' ' }, 7);
        if (message.Length < 7)
        {
          RaiseMessage(0, 0, "", "", "", false, syslogbytes, hostname, port);
        }
        else
        {
          int pri = 0;
          bool parsepass = false;
          string part1 = message[0];

          // PRI 34 gives facility 34 >> 3 = 4 ("Security/authorization") and severity 34 & 7 = 2
          // ("Critical Condition"). If part1 lacks the "<...>1" shape, pri stays 0 and parsepass
          // stays false.
          if ((part1[0] == '<' && part1.EndsWith(">1", StringComparison.Ordinal)) == true)
          {
            pri = S(StringUtil2.GO(part1, 1));
            parsepass = true;
          }

          //getting facility and severity
          int autoGotFac = (pri >> 3) & 0x1f;
          int autoGotSev = pri & 0x07;

          string timestamp = message[1];

          string hName = message[2].Equals("-") ? "" : message[2];
          receivedAppName = message[3].Equals("-") ? "" : message[3];
          receivedProcId = message[4].Equals("-") ? "" : message[4];
          receivedMsgId = message[5].Equals("-") ? "" : message[5];
          string msg = "";

          // "- " means no structured data, and the message follows it. "- " with nothing after it
          // fails the parse.
          if (message[6].StartsWith("- ", StringComparison.Ordinal))
          {
            receivedStructData = "";
            if (message[6].Length < 3) parsepass = false;
            else
              msg = StringUtil2.GO(message[6], 2);
          }
          else
          {
            // "] " ends the structured data: the data runs up to and including ']' and the message
            // starts after the space. Text ending in ']' is all structured data with an empty
            // message, and anything else fails the parse.
            int id = message[6].IndexOf("] ", StringComparison.Ordinal);
            if (id > 0)
            {
              receivedStructData = StringUtil2.o(message[6], 0, id + 1);
              ParseReceivedStructData();
              if (message[6].Length > 2)
                msg = StringUtil2.GO(message[6], id + 2);
            }
            else
            {
              if (message[6].EndsWith("]", StringComparison.Ordinal))
              {
                receivedStructData = message[6];
                ParseReceivedStructData();
              }
              else
              {
                receivedStructData = "";
                parsepass = false;
              }
            }
          }

          if (parsepass)
          {
            // The timestamp is checked only after the structure has passed; a bad timestamp turns
            // the whole message into a failed parse.
            if (IsValidTimestamp(message[1]))
              RaiseMessage(autoGotFac, autoGotSev, timestamp, hName, msg, true, syslogbytes, hostname, port);
            else
              RaiseMessage(0, 0, "", "", "", false, syslogbytes, hostname, port);
          }
          else
          {
            RaiseMessage(0, 0, "", "", "", false, syslogbytes, hostname, port);
          }
        }
      }
      else
      {
        ////BSD Syslog
        EntryInfo match = bsdPattern.FindMatches(s1);
        // The PRI and the facility and severity are worked out as in version 1. parsepass comes
        // from match.f on groups 3, 4 and 5. Missing groups give null, which is replaced with ""
        // before the sink sees it.
        if (match.f())
        {
          int pri = Int32.Parse(match.V(1));
          int autoGotFac = (pri >> 3) & 0x1f;
          int autoGotSev = pri & 0x07;

          string timestamp = match.V(2);
          bool parsepass = !match.f(3) && match.f(4) && match.f(5);

          string hName = match.V(6);
          string msg = match.V(7);

          if (timestamp == null) timestamp = "";
          if (hName == null) hName = "";
          if (msg == null) msg = "";

          //Details of Syslog Messages that we received
          RaiseMessage(autoGotFac, autoGotSev, timestamp, hName, msg, parsepass, syslogbytes, hostname, port);
        }
        else
        {
          RaiseMessage(0, 0, "", "", "", false, syslogbytes, hostname, port);
        }
      }

      // Runs after the sink has been called, so received fields and elements never carry over into
      // the next message.
      ClearReceived();
    }

    /// <summary>
    /// Facility or severity values outside the name tables are reported as "&lt;unknown
    /// facility&gt;" or "&lt;unknown severity&gt;", while the numbers themselves pass through
    /// unchanged.
    /// </summary>
    public void RaiseMessage(int facility, int severity, string timestamp, string hostname, string message, bool fmtParse, byte[] syslogbytes, string address, int port)
    {
      if (logSink != null)
      {
        string facString = "<unknown facility>";
        if (facility > -1 && facility < facilityNames.Length)
          facString = facilityNames[facility];

        string sevString = "<unknown severity>";
        if (severity > -1 && severity < severityNames.Length)
          sevString = severityNames[severity];

        logSink.y(facility, facString, severity, sevString, timestamp, hostname, message, fmtParse, syslogbytes, address, port);
      }
    }

    /// <summary>
    /// The active check comes first (117), then the missing TLS session (702), so a change is
    /// refused while active even when useTcp is off.
    /// </summary>
    public void SetServerCertificate(CertificateHandle serverCert)
    {
      if (IsActive())
      {
        throw new EdiException(117, "You cannot change the SSLAcceptServerCert when control is Active.");
      }

      if (tlsSession == null)
      {
        throw new EdiException(702, "Please set UseTCP to true before using the feature.");
      }
      tlsSession.ApplyOptions(serverCert);
    }

    /// <summary>
    /// Uses the same two checks in the same order as SetServerCertificate, then passes the flag to
    /// tlsSession.SetTracing.
    /// </summary>
    public void SetAuthenticateClients(bool authenticateClients)
    {
      if (IsActive())
      {
        throw new EdiException(117, "You cannot change the SSLAuthenticateClients when control is Active.");
      }
      
      if (tlsSession == null)
      {
        throw new EdiException(702, "Please set UseTCP to true before using the feature.");
      }

      tlsSession.SetTracing(authenticateClients);
    }
  }
}
