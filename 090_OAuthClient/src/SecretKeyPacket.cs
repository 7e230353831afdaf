/*
 * Holds the secret half of an OpenPGP secret-key packet on top of PublicKeyPacket. That half is
 * the S2K usage byte, the symmetric algorithm, the S2K specifier, the stored secret bytes in
 * encryptedData, and decrypted secret values kept per algorithm family. ReadBody and WriteBody
 * move the S2K header and encryptedData to and from the packet. DecryptSecretKeyData fills the
 * secret buffers from encryptedData or from a ProtectedKey loaded by InitializeKeyLoader, and
 * ExtractKeyParameters merges them into the base public parameters. SetPublicKeyParameters goes
 * the other way and EncryptSecretKeyData encodes the values back into encryptedData, with packet
 * version 3 taking a separate RSA-only path.
 */
using System;

namespace OAuthClient
{
    internal class SecretKeyPacket : PublicKeyPacket
    {
        /// <summary>
        /// S2K usage byte: 0 leaves the secret values unprotected, 254 and 255 are followed in the
        /// packet by symmetricAlgorithm and s2kSpecifier, and any other value doubles as the
        /// symmetric algorithm (ReadBody copies it into symmetricAlgorithm, EncryptVersion3Key sets
        /// it from that field).
        /// </summary>
        private int s2kUsage;

        /// <summary>
        /// Symmetric algorithm id used to size the IV through PgpUtilities.F and to build the
        /// cipher; ReadBody sets it to 0 when s2kUsage is 0.
        /// </summary>
        private int symmetricAlgorithm;

        /// <summary>
        /// Length of the public fields alone: WriteBody takes output.N() right after base.WriteBody
        /// has run, ReadBody takes lG(), and GetBodyLength returns it.
        /// </summary>
        private int publicPartLength;

        /// <summary>
        /// Set only by InitializeKeyLoader or CopyFromPacket; when non-null, DecryptSecretKeyData
        /// loads secrets from it instead of encryptedData and WriteBody accepts an empty
        /// encryptedData.
        /// </summary>
        private ProtectedKey protectedKey;

        /// <summary>
        /// Written and read only when s2kUsage is 254 or 255, and used by EncryptSecretKeyData to
        /// derive the key from the passphrase for those usages.
        /// </summary>
        private OpenPgpCipher s2kSpecifier = new OpenPgpCipher();

        /// <summary>
        /// Secret part exactly as it follows the S2K header: for version 4 the encoded secret
        /// values plus an integrity check, prefixed by an IV and encrypted when s2kUsage is
        /// non-zero; for version 3 the per-value encrypted layout built by EncryptVersion3Key.
        /// </summary>
        private ByteBuffer encryptedData = new ByteBuffer();

        /// <summary>
        /// Decrypted secret values: secretD and secretU hold RSA d and u, secretX the DSA or
        /// ElGamal x, secretSk the EC secret; the RSA primes live in the base class as PrimeP and
        /// OrderQ.
        /// </summary>
        private ByteBuffer secretD = new ByteBuffer();

        private ByteBuffer secretU = new ByteBuffer();

        private ByteBuffer secretX = new ByteBuffer();

        private ByteBuffer secretSk = new ByteBuffer();

        /// <summary>
        /// Starts as a protected packet with s2kUsage 254 and symmetricAlgorithm 3; the 5 passed to
        /// Y here and the 7 in SecretSubkeyPacket are the two D() values CopyFromPacket accepts.
        /// </summary>
        public SecretKeyPacket()
        {
            Y(5);
            s2kUsage = 254;
            symmetricAlgorithm = 3;
            publicPartLength = 0;
            protectedKey = null;
        }

        /// <summary>
        /// Returns s2kUsage, while base.GetVersion() is the packet version that CheckVersion tests.
        /// The same pattern follows: GetCreationTime returns symmetricAlgorithm, GetExpireDays the
        /// S2K specifier, and each byte[]/int getter pair below returns the u() bytes and N() of
        /// one secret buffer.
        /// </summary>
        public int GetVersion()
        {
            E();
            return s2kUsage;
        }

        /// <summary>
        /// Calls P() only when the value actually changes, so setting the current usage again has
        /// no side effect.
        /// </summary>
        public void SetS2kUsage(int usage)
        {
            if (s2kUsage != usage)
            {
                s2kUsage = usage;
                P();
            }
        }

        public int GetCreationTime()
        {
            E();
            return symmetricAlgorithm;
        }

        public OpenPgpCipher GetExpireDays()
        {
            E();
            return s2kSpecifier;
        }

        /// <summary>
        /// Bytes of secretD (RSA d); base.GetPublicKeyAlgorithm is the one returning the algorithm
        /// id, and GetRsaModulus below returns secretD's N().
        /// </summary>
        public byte[] GetPublicKeyAlgorithm()
        {
            E();
            return secretD.u();
        }

        public int GetRsaModulus()
        {
            E();
            return secretD.N();
        }

        /// <summary>
        /// Stores RSA d in secretD, not the prime p; base.SetPrimeP is what stores p.
        /// </summary>
        public void SetPrimeP(byte[] value, int length)
        {
            secretD.P(value, length);
            P();
        }

        /// <summary>
        /// secretU bytes, the RSA coefficient written by SetPublicKeyParameters or
        /// DecryptSecretKeyData; GetRsaExponent returns its N().
        /// </summary>
        public byte[] GetRsaModulusLength()
        {
            E();
            return secretU.u();
        }

        public int GetRsaExponent()
        {
            E();
            return secretU.N();
        }

        public void SetRsaExponent(byte[] value, int length)
        {
            secretU.P(value, length);
            P();
        }

        /// <summary>
        /// secretX bytes, the DSA or ElGamal secret x; GetPrimeP returns its N().
        /// </summary>
        public byte[] GetRsaExponentLength()
        {
            E();
            return secretX.u();
        }

        public int GetPrimeP()
        {
            E();
            return secretX.N();
        }

        public void SetSecretX(byte[] value, int length)
        {
            secretX.P(value, length);
            P();
        }

        /// <summary>
        /// secretSk bytes, the EC secret value; GetOrderQ returns its N().
        /// </summary>
        public byte[] GetPrimePLength()
        {
            E();
            return secretSk.u();
        }

        public int GetOrderQ()
        {
            E();
            return secretSk.N();
        }

        public void SetSecretSk(byte[] value, int length)
        {
            secretSk.P(value, length);
            P();
        }

        /// <summary>
        /// Returns publicPartLength after l() and E(), the size of the public fields as recorded by
        /// WriteBody or ReadBody.
        /// </summary>
        public override int GetBodyLength()
        {
            l();
            E();
            return publicPartLength;
        }

        /// <summary>
        /// Reports whether secret values are already present. &amp;&amp; binds tighter than ||, so
        /// this is (d and u non-empty) or x non-empty or sk non-empty; an RSA key with d loaded but
        /// u empty gives false, so ExtractKeyParameters decrypts again.
        /// </summary>
        public bool GetOrderQLength()
        {
            return GetRsaModulus() > 0 && GetRsaExponent() > 0 || GetPrimeP() > 0 || GetOrderQ() > 0;
        }

        /// <summary>
        /// Starts from the base public parameters and decrypts only when GetOrderQLength finds no
        /// secret values, so a packet already decrypted or filled by SetPublicKeyParameters needs
        /// no passphrase. The object returned has the runtime type GetPublicKeyParameters gave,
        /// with its secret fields added.
        /// </summary>
        public object ExtractKeyParameters(string passphrase)
        {
            object parameters = GetPublicKeyParameters();
            if (!GetOrderQLength())
            {
                DecryptSecretKeyData(passphrase);
            }

            // Checked after any decryption too, so an unsupported packet version fails with 108
            // even when secrets were already loaded.
            CheckVersion(base.GetVersion());
            switch (base.GetPublicKeyAlgorithm())
            {
                case 1:
                case 2:
                case 3:
                    {
                        // D comes from secretD, while P and Q come from the base PrimeP and OrderQ
                        // storage.
                        System.Security.Cryptography.RSAParameters rsaParameters = (System.Security.Cryptography.RSAParameters)parameters;
                        rsaParameters.D = this.GetPublicKeyAlgorithm();
                        rsaParameters.P = base.GetPrimeP();
                        rsaParameters.Q = base.GetOrderQ();
                        return rsaParameters;
                    }
                case 17:
                    {
                        System.Security.Cryptography.DSAParameters dsaParameters = (System.Security.Cryptography.DSAParameters)parameters;
                        dsaParameters.X = GetRsaExponentLength();
                        return dsaParameters;
                    }
                case 16:
                    {
                        if (ConfigBase.gwl)
                        {
                            throw new CryptoException(109, "ElGamal is not a FIPS compliant algorithm.");
                        }

                        ElGamalParameters elGamal = (ElGamalParameters)parameters;
                        elGamal.n = GetRsaExponentLength();
                        return elGamal;
                    }
                case 18:
                    {
                        EcKeyParameters ecKey = (EcKeyParameters)parameters;
                        // When F() holds, sk passes through StringUtil.o and StringUtil.an on the
                        // way out, the same pair SetPublicKeyParameters applies on the way in, and
                        // goes to T; otherwise it goes to C.
                        if (ecKey.F())
                        {
                            ecKey.T = StringUtil.o(GetPrimePLength());
                            StringUtil.an(ecKey.T);
                        }
                        else
                        {
                            ecKey.C = GetPrimePLength();
                        }

                        return ecKey;
                    }
                case 19:
                    {
                        EcKeyParameters ecKey = (EcKeyParameters)parameters;
                        ecKey.C = GetPrimePLength();
                        return ecKey;
                    }
                case 22:
                    {
                        EcKeyParameters ecKey = (EcKeyParameters)parameters;
                        ecKey.T = GetPrimePLength();
                        return ecKey;
                    }
                default:
                    {
                        // Any other algorithm id is rejected with error 109, the id rendered by
                        // PgpUtilities.Jt.
                        ByteBuffer message = new ByteBuffer();
                        message.B("Unsupport public-key algorithms: ");
                        message.S(PgpUtilities.Jt(base.GetPublicKeyAlgorithm()));
                        throw new CryptoException(109, message.P());
                    }
            }
        }

        /// <summary>
        /// Lets the base store the public part first, then stores the secret part by the runtime
        /// type of parameters and sets the base algorithm id to match: RSA 1, DSA 17, ElGamal 16,
        /// and 22, 18 or 19 for EC depending on B() and F().
        /// </summary>
        public override void SetPublicKeyParameters(object parameters)
        {
            base.SetPublicKeyParameters(parameters);
            ByteBuffer coefficient;
            switch (parameters)
            {
                case System.Security.Cryptography.RSAParameters rsaParameters:
                    coefficient = new ByteBuffer();
                    // D, P and Q must be non-null, since their Length is read directly.
                    SetPrimeP(rsaParameters.D, rsaParameters.D.Length);
                    base.SetPrimeP(rsaParameters.P, rsaParameters.P.Length);
                    SetOrderQ(rsaParameters.Q, rsaParameters.Q.Length);
                    // The coefficient is built with PrimeP as value and OrderQ as modulus and kept
                    // in secretU; EncryptSecretKeyData recomputes it with the roles swapped when p
                    // is not the smaller prime.
                    this.ComputeModInverse(this.PrimeP, this.OrderQ, coefficient);
                    SetRsaExponent(coefficient.u(), coefficient.N());
                    base.SetPublicKeyAlgorithm(1);
                    break;
                case System.Security.Cryptography.DSAParameters dsaParameters:
                    SetSecretX(dsaParameters.X, dsaParameters.X.Length);
                    base.SetPublicKeyAlgorithm(17);
                    break;
                case ElGamalParameters elGamal:
                    // With ConfigBase.gwl set, ElGamal is refused before any secret is stored,
                    // although base.SetPublicKeyParameters has already run.
                    if (ConfigBase.gwl)
                    {
                        throw new CryptoException(109, "ElGamal is not a FIPS compliant algorithm.");
                    }

                    SetSecretX(elGamal.n, elGamal.n.Length);
                    base.SetPublicKeyAlgorithm(16);
                    break;
                case EcKeyParameters ecKey:
                    {
                        // B() is tested before F(), so a key for which both hold is stored under
                        // 22 with T unchanged.
                        if (ecKey.B())
                        {
                            SetSecretSk(ecKey.T, ecKey.T.Length);
                            base.SetPublicKeyAlgorithm(22);
                            break;
                        }

                        if (ecKey.F())
                        {
                            byte[] reversed = StringUtil.o(ecKey.T);
                            StringUtil.an(reversed);
                            SetSecretSk(reversed, reversed.Length);
                            base.SetPublicKeyAlgorithm(18);
                            break;
                        }

                        SetSecretSk(ecKey.C, ecKey.C.Length);
                        base.SetPublicKeyAlgorithm(19);
                        break;
                    }
                default:
                    {
                        ByteBuffer message = new ByteBuffer();
                        message.B("Unsupport public-key algorithms: ");
                        message.S(PgpUtilities.Jt(base.GetPublicKeyAlgorithm()));
                        throw new CryptoException(109, message.P());
                    }
            }
        }

        /// <summary>
        /// Builds encryptedData from the current secret values. Version 3 goes to
        /// EncryptVersion3Key; for version 4 a passphrase for which PgpUtilities.EN holds switches
        /// s2kUsage to 0, any other passphrase turns usage 0 into 254, and other usages stay as
        /// set.
        /// </summary>
        private void EncryptSecretKeyData(string passphrase)
        {
            if (base.GetVersion() == 3)
            {
                // Version 3 refuses a passphrase for which EN holds with error 122 unless s2kUsage
                // is already 0.
                if (PgpUtilities.EN(passphrase) && this.GetVersion() != 0)
                {
                    throw new CryptoException(122, PgpUtilities.Ek(122));
                }

                EncryptVersion3Key(passphrase);
                return;
            }

            if (PgpUtilities.EN(passphrase))
            {
                SetS2kUsage(0);
            }
            else if (this.GetVersion() == 0)
            {
                SetS2kUsage(254);
            }

            ByteBuffer secretData = new ByteBuffer();
            try
            {
                // Secret values are appended with PacketPrinter.S in the order
                // DecryptSecretKeyData reads them back: RSA d then primes and coefficient, DSA or
                // ElGamal x, or EC sk.
                switch (base.GetPublicKeyAlgorithm())
                {
                    case 1:
                    case 2:
                    case 3:
                        PacketPrinter.S(secretData, this.GetPublicKeyAlgorithm(), this.GetRsaModulus());
                        // The smaller prime is written first. Example: p = 11, q = 7 fails p < q,
                        // so q = 7 is written, then p = 11, then a coefficient freshly computed
                        // with OrderQ as value and PrimeP as modulus instead of the stored
                        // secretU, which pairs them the other way.
                        if (this.IsPrimePLessThanQ())
                        {
                            PacketPrinter.S(secretData, base.GetPrimeP(), base.GetPrimePLength());
                            PacketPrinter.S(secretData, base.GetOrderQ(), base.GetOrderQLength());
                            PacketPrinter.S(secretData, this.GetRsaModulusLength(), this.GetRsaExponent());
                        }
                        else
                        {
                            ByteBuffer coefficient = new ByteBuffer();
                            PacketPrinter.S(secretData, base.GetOrderQ(), base.GetOrderQLength());
                            PacketPrinter.S(secretData, base.GetPrimeP(), base.GetPrimePLength());
                            this.ComputeModInverse(this.OrderQ, this.PrimeP, coefficient);
                            PacketPrinter.S(secretData, coefficient.u(), coefficient.N());
                        }

                        break;
                    case 17:
                        PacketPrinter.S(secretData, GetRsaExponentLength(), GetPrimeP());
                        break;
                    case 16:
                        PacketPrinter.S(secretData, GetRsaExponentLength(), GetPrimeP());
                        break;
                    case 18:
                    case 19:
                    case 22:
                        PacketPrinter.S(secretData, GetPrimePLength(), GetOrderQ());
                        break;
                    default:
                        {
                            ByteBuffer message = new ByteBuffer();
                            message.B("Unsupport public-key algorithms: ");
                            message.S(PgpUtilities.Jt(base.GetPublicKeyAlgorithm()));
                            throw new CryptoException(109, message.P());
                        }
                }

                // The integrity check goes onto the plain values before encryption, so it ends up
                // inside the ciphertext: usage 254 appends the PgpUtilities.N(2) result fed
                // secretData through B and written by t, other usages append the PgpUtilities.l
                // result.
                if (this.GetVersion() == 254)
                {
                    CryptoAlgorithm hash = PgpUtilities.N(2);
                    PgpUtilities.B(hash, secretData.u(), secretData.N());
                    PgpUtilities.t(hash, secretData);
                }
                else
                {
                    PgpUtilities.l(secretData.u(), secretData.N(), secretData);
                }

                // Usage 0 leaves the values and check unencrypted.
                if (this.GetVersion() != 0)
                {
                    ByteQueue key = new ByteQueue();
                    // Usages 254 and 255 derive the key through the S2K specifier with
                    // PgpUtilities.Em(symmetricAlgorithm); other non-zero usages feed the
                    // passphrase bytes through PgpUtilities.N(1), B and q, the same derivation the
                    // version 3 paths use.
                    if (this.GetVersion() == 254 || this.GetVersion() == 255)
                    {
                        this.GetExpireDays().E(key, passphrase, PgpUtilities.Em(this.GetCreationTime()));
                    }
                    else
                    {
                        ByteBuffer passphraseBytes = new ByteBuffer();
                        PgpUtilities.Ec(passphraseBytes, passphrase);
                        CryptoAlgorithm keyHash = PgpUtilities.N(1);
                        PgpUtilities.B(keyHash, passphraseBytes.u(), passphraseBytes.N());
                        PgpUtilities.q(keyHash, key);
                    }

                    ByteBuffer iv = new ByteBuffer();
                    // IV length is PgpUtilities.F(symmetricAlgorithm) / 8 bytes, so 128 gives 16;
                    // the cipher is CFB with no padding, built with false where the version 3
                    // decrypt passes true.
                    PgpUtilities.k(iv, (PgpUtilities.F(this.GetCreationTime()) / 8));
                    CryptoAlgorithm cipher = PgpUtilities.x(this.GetCreationTime(), key.g(), iv.u(), false, System.Security.Cryptography.CipherMode.CFB, System.Security.Cryptography.PaddingMode.None);
                    ByteBuffer encrypted = new ByteBuffer();
                    encrypted.H(cipher.S(secretData.u(), 0, secretData.N(), true));
                    // secretData is rebuilt as the IV followed by the ciphertext, the form handed
                    // to ProtectedKey.DecryptSecret when decrypting.
                    secretData.o();
                    secretData.r(iv.u(), iv.N());
                    secretData.r(encrypted.u(), encrypted.N());
                }

                // encryptedData is replaced and P() called only on success; the catch turns any
                // failure, including the 109 thrown above, into error 123 wrapping the cause.
                encryptedData.P(secretData.u(), secretData.N());
                P();
            }
            catch (Exception ex)
            {
                throw new CryptoException(ex, 123, PgpUtilities.Z(123, CryptoException.H(ex)));
            }
        }

        /// <summary>
        /// Fills the secret buffers from encryptedData, or from protectedKey when one is loaded.
        /// Usages 254 and 255 return at once when the specifier's S() holds; otherwise empty
        /// encryptedData is error 508, and a passphrase for which EN holds is error 122 unless
        /// usage is 0.
        /// </summary>
        public void DecryptSecretKeyData(string passphrase)
        {
            CheckVersion(base.GetVersion());
            if (HasProtectedKey())
            {
                LoadProtectedKey(passphrase, false);
                return;
            }

            int usage = this.GetVersion();
            OpenPgpCipher s2k = GetExpireDays();
            if ((usage == 255 || usage == 254) && s2k.S())
            {
                return;
            }

            if (encryptedData.N() <= 0)
            {
                throw new CryptoException(508, "No secret key data.");
            }

            if (PgpUtilities.EN(passphrase) && usage != 0)
            {
                throw new CryptoException(122, PgpUtilities.Ek(122));
            }

            if (base.GetVersion() == 3)
            {
                DecryptVersion3Key(passphrase);
                return;
            }

            ByteBuffer decrypted = new ByteBuffer();
            try
            {
                // ProtectedKey.DecryptSecret yields the plain encoded values, which the reader
                // reads in the order EncryptSecretKeyData wrote them, resetting each target with
                // o() first.
                ProtectedKey.DecryptSecret(this.GetCreationTime(), usage, passphrase, s2k, encryptedData.u(), encryptedData.N(), decrypted);
                PacketPrinter reader = new PacketPrinter();
                reader.k(decrypted.u(), decrypted.N());
                switch (base.GetPublicKeyAlgorithm())
                {
                    case 1:
                    case 2:
                    case 3:
                        // RSA reads d, p, q and u into secretD, PrimeP, OrderQ and secretU in that
                        // order.
                        secretD.o();
                        PrimeP.o();
                        OrderQ.o();
                        secretU.o();
                        reader.E(secretD);
                        reader.E(PrimeP);
                        reader.E(OrderQ);
                        reader.E(secretU);
                        break;
                    case 17:
                        secretX.o();
                        reader.E(secretX);
                        break;
                    case 16:
                        secretX.o();
                        reader.E(secretX);
                        break;
                    case 18:
                    case 19:
                    case 22:
                        secretSk.o();
                        reader.E(secretSk);
                        break;
                    default:
                        {
                            ByteBuffer message = new ByteBuffer();
                            message.B("Unsupport public-key algorithms: ");
                            message.S(PgpUtilities.Jt(base.GetPublicKeyAlgorithm()));
                            throw new CryptoException(109, message.P());
                        }
                }
            }
            catch (Exception ex)
            {
                // Any failure here, including bad data or the unsupported-algorithm 109 above,
                // surfaces as error 122.
                throw new CryptoException(ex, 122, PgpUtilities.Ek(122));
            }
        }

        /// <summary>
        /// Afterward HasProtectedKey is true, so DecryptSecretKeyData goes through LoadProtectedKey
        /// and WriteBody no longer requires encryptedData.
        /// </summary>
        public void InitializeKeyLoader(string keyData)
        {
            protectedKey = new ProtectedKey();
            protectedKey.LoadKey(keyData);
            u();
        }

        /// <summary>
        /// Version 3 RSA layout: an IV of F(symmetricAlgorithm)/8 bytes, then d, p, q and u, then a
        /// 2-byte checksum. Each value is decrypted on its own in CFB, the next IV being the last
        /// IV-length bytes of the previous value's ciphertext.
        /// </summary>
        private void DecryptVersion3Key(string passphrase)
        {
            if (base.GetPublicKeyAlgorithm() != 1)
            {
                throw new CryptoException(109, "Version 3 key packet only support RSA public-key algorithm.");
            }

            try
            {
                ByteBuffer iv = new ByteBuffer();
                ByteBuffer body = new ByteBuffer();
                ByteBuffer checksum = new ByteBuffer();
                iv.P(encryptedData.u(), PgpUtilities.F(GetCreationTime()) / 8);
                // The body is everything between the IV and the last 2 bytes. Example: 300 bytes
                // with a 16-byte IV give a 282-byte body and the checksum at offset 298.
                body.P(encryptedData.SK(iv.N()), encryptedData.N() - iv.N() - 2);
                checksum.P(encryptedData.SK(iv.N() + body.N()), 2);
                PacketPrinter reader = new PacketPrinter();
                reader.k(body.u(), body.N());
                ByteBuffer exponentD = new ByteBuffer();
                ByteBuffer primeP = new ByteBuffer();
                ByteBuffer primeQ = new ByteBuffer();
                ByteBuffer coefficient = new ByteBuffer();
                ByteBuffer decrypted = new ByteBuffer();
                // The four reader.o calls split the body into the still-encrypted d, p, q and u.
                reader.o(exponentD, false);
                reader.o(primeP, false);
                reader.o(primeQ, false);
                reader.o(coefficient, false);
                // The key comes from the passphrase bytes fed through PgpUtilities.N(1), B and q,
                // as in EncryptVersion3Key.
                ByteQueue key = new ByteQueue();
                ByteBuffer passphraseBytes = new ByteBuffer();
                PgpUtilities.Ec(passphraseBytes, passphrase);
                CryptoAlgorithm hash = PgpUtilities.N(1);
                PgpUtilities.B(hash, passphraseBytes.u(), passphraseBytes.N());
                PgpUtilities.q(hash, key);
                CryptoAlgorithm cipher = PgpUtilities.x(GetCreationTime(), key.g(), iv.u(), true, System.Security.Cryptography.CipherMode.CFB, System.Security.Cryptography.PaddingMode.None);
                decrypted.o();
                decrypted.H(cipher.i(exponentD.u(), 0, exponentD.N(), true));
                // The next IV is copied from exponentD before SL overwrites it with plaintext;
                // reversing these two lines would chain from plaintext and garble p, q and u.
                iv.P(exponentD.SK(exponentD.N() - iv.N()), iv.N());
                exponentD.SL(decrypted);
                cipher = PgpUtilities.x(GetCreationTime(), key.g(), iv.u(), true, System.Security.Cryptography.CipherMode.CFB, System.Security.Cryptography.PaddingMode.None);
                decrypted.o();
                decrypted.H(cipher.i(primeP.u(), 0, primeP.N(), true));
                iv.P(primeP.SK(primeP.N() - iv.N()), iv.N());
                primeP.SL(decrypted);
                cipher = PgpUtilities.x(GetCreationTime(), key.g(), iv.u(), true, System.Security.Cryptography.CipherMode.CFB, System.Security.Cryptography.PaddingMode.None);
                decrypted.o();
                decrypted.H(cipher.i(primeQ.u(), 0, primeQ.N(), true));
                iv.P(primeQ.SK(primeQ.N() - iv.N()), iv.N());
                primeQ.SL(decrypted);
                cipher = PgpUtilities.x(GetCreationTime(), key.g(), iv.u(), true, System.Security.Cryptography.CipherMode.CFB, System.Security.Cryptography.PaddingMode.None);
                decrypted.o();
                // u is last, so no further IV is taken.
                decrypted.H(cipher.i(coefficient.u(), 0, coefficient.N(), true));
                coefficient.SL(decrypted);
                // The checksum is recomputed over the plain values re-encoded with
                // PacketPrinter.S, the same encoding EncryptVersion3Key checksums.
                body.o();
                PacketPrinter.S(body, exponentD.u(), exponentD.N());
                PacketPrinter.S(body, primeP.u(), primeP.N());
                PacketPrinter.S(body, primeQ.u(), primeQ.N());
                PacketPrinter.S(body, coefficient.u(), coefficient.N());
                ByteBuffer computedChecksum = new ByteBuffer();
                PgpUtilities.l(body.u(), body.N(), computedChecksum);
                if (!checksum.c(computedChecksum.u(), computedChecksum.N()))
                {
                    // On a mismatch the key is still accepted when d's byte length is not a
                    // multiple of 8 and VerifyRsaPrivateExponent accepts d; then only d is kept
                    // and p, q, u are cleared. Example: a 127-byte d gets this test, a 128-byte d
                    // is rejected at once with 122.
                    if (exponentD.N() % 8 != 0 && VerifyRsaPrivateExponent(exponentD.u()))
                    {
                        primeP.o();
                        primeQ.o();
                        coefficient.o();
                    }
                    else
                    {
                        throw new CryptoException(122, PgpUtilities.Ek(122));
                    }
                }

                // Stored secrets change only after the checksum test, so any throw leaves the
                // earlier values in place.
                PrimeP.SL(primeP);
                OrderQ.SL(primeQ);
                secretU.SL(coefficient);
                secretD.SL(exponentD);
            }
            catch (Exception ex)
            {
                throw new CryptoException(ex, 122, PgpUtilities.Ek(122));
            }
        }

        /// <summary>
        /// Unprotects with the passphrase and routes the exported key through
        /// SetPublicKeyParameters, which also resets the algorithm id; key types other than 1 to 4
        /// load nothing. With encrypt set, the values are then encrypted into encryptedData under
        /// the same passphrase.
        /// </summary>
        private void LoadProtectedKey(string passphrase, bool encrypt)
        {
            protectedKey.Unprotect(passphrase);
            switch (protectedKey.GetKeyType())
            {
                case 1:
                    {
                        System.Security.Cryptography.RSAParameters rsaParameters = default(System.Security.Cryptography.RSAParameters);
                        protectedKey.ExportRsa(ref rsaParameters);
                        CryptoUtil.kp(ref rsaParameters);
                        SetPublicKeyParameters(rsaParameters);
                        break;
                    }
                case 2:
                    {
                        System.Security.Cryptography.DSAParameters dsaParameters = default(System.Security.Cryptography.DSAParameters);
                        protectedKey.ExportDsa(ref dsaParameters);
                        CryptoUtil.ko(ref dsaParameters);
                        SetPublicKeyParameters(dsaParameters);
                        break;
                    }
                case 3:
                    {
                        // The id is saved first because SetPublicKeyParameters picks 22, 18 or 19
                        // from B() and F(); an original 18 or 19 is put back afterward, while any
                        // other id keeps what SetPublicKeyParameters chose.
                        byte algorithm = base.GetPublicKeyAlgorithm();
                        EcKeyParameters ecKey = new EcKeyParameters();
                        protectedKey.ExportEcc(ref ecKey);
                        SetPublicKeyParameters(ecKey);
                        if (algorithm == 18 || algorithm == 19)
                        {
                            base.SetPublicKeyAlgorithm(algorithm);
                        }

                        break;
                    }
                case 4:
                    {
                        if (ConfigBase.gwl)
                        {
                            throw new CryptoException(109, "ElGamal is not a FIPS compliant algorithm.");
                        }

                        ElGamalParameters elGamal = new ElGamalParameters();
                        protectedKey.ExportElGamal(ref elGamal);
                        SetPublicKeyParameters(elGamal);
                        break;
                    }
            }

            if (encrypt)
            {
                EncryptSecretKeyData(passphrase);
            }
        }

        /// <summary>
        /// Tests a candidate d with only d and the base public exponent and modulus: a fixed sample
        /// string goes through rsa.i then rsa.q and must come back equal. A CryptographicException
        /// counts as false; other exceptions reach the caller's catch.
        /// </summary>
        private bool VerifyRsaPrivateExponent(byte[] exponent)
        {
            try
            {
                CryptoAlgorithm rsa = new CryptoAlgorithm();
                System.Security.Cryptography.RSAParameters parameters = default(System.Security.Cryptography.RSAParameters);
                parameters.D = exponent;
                parameters.Exponent = base.GetRsaExponent();
                parameters.Modulus = base.GetRsaModulus();
                rsa.S(parameters);
                ByteBuffer sample = new ByteBuffer();
                sample.B("Hello Kitty");
                byte[] encrypted = rsa.i(sample.u());
                byte[] decrypted = rsa.q(encrypted);
                return sample.Sr(decrypted);
            }
            catch (System.Security.Cryptography.CryptographicException)
            {
                return false;
            }
        }

        /// <summary>
        /// Writes the version 3 RSA layout that DecryptVersion3Key reads. s2kUsage becomes
        /// symmetricAlgorithm, so WriteBody emits just that one byte and ReadBody maps it back; the
        /// first value uses the IV from PgpUtilities.k and each later one the tail of the previous
        /// ciphertext.
        /// </summary>
        private void EncryptVersion3Key(string passphrase)
        {
            if (base.GetPublicKeyAlgorithm() != 1)
            {
                throw new CryptoException(109, "Version 3 key packet only support RSA public-key algorithm.");
            }

            SetS2kUsage(GetCreationTime());
            try
            {
                ByteQueue key = new ByteQueue();
                ByteBuffer passphraseBytes = new ByteBuffer();
                PgpUtilities.Ec(passphraseBytes, passphrase);
                CryptoAlgorithm hash = PgpUtilities.N(1);
                PgpUtilities.B(hash, passphraseBytes.u(), passphraseBytes.N());
                PgpUtilities.q(hash, key);
                ByteBuffer iv = new ByteBuffer();
                ByteBuffer chainIv = new ByteBuffer();
                PgpUtilities.k(iv, PgpUtilities.F(GetCreationTime()) / 8);
                CryptoAlgorithm cipher = PgpUtilities.x(GetCreationTime(), key.g(), iv.u(), false, System.Security.Cryptography.CipherMode.CFB, System.Security.Cryptography.PaddingMode.None);
                ByteBuffer encryptedD = new ByteBuffer();
                encryptedD.H(cipher.S(this.GetPublicKeyAlgorithm(), 0, GetRsaModulus(), true));
                // chainIv takes the last iv.N() bytes of the ciphertext just produced, the same
                // chaining DecryptVersion3Key performs.
                chainIv.P(encryptedD.SK(encryptedD.N() - iv.N()), iv.N());
                ByteBuffer encryptedP = new ByteBuffer();
                cipher = PgpUtilities.x(GetCreationTime(), key.g(), chainIv.u(), false, System.Security.Cryptography.CipherMode.CFB, System.Security.Cryptography.PaddingMode.None);
                encryptedP.H(cipher.S(base.GetPrimeP(), 0, base.GetPrimePLength(), true));
                chainIv.P(encryptedP.SK(encryptedP.N() - iv.N()), iv.N());
                ByteBuffer encryptedQ = new ByteBuffer();
                cipher = PgpUtilities.x(GetCreationTime(), key.g(), chainIv.u(), false, System.Security.Cryptography.CipherMode.CFB, System.Security.Cryptography.PaddingMode.None);
                encryptedQ.H(cipher.S(base.GetOrderQ(), 0, base.GetOrderQLength(), true));
                chainIv.P(encryptedQ.SK(encryptedQ.N() - iv.N()), iv.N());
                ByteBuffer encryptedU = new ByteBuffer();
                cipher = PgpUtilities.x(GetCreationTime(), key.g(), chainIv.u(), false, System.Security.Cryptography.CipherMode.CFB, System.Security.Cryptography.PaddingMode.None);
                encryptedU.H(cipher.S(GetRsaModulusLength(), 0, GetRsaExponent(), true));
                // encryptedData becomes the IV, then for each of d, p, q and u the PacketPrinter.g
                // output for the plain value followed by its ciphertext, then the PgpUtilities.l
                // checksum over the plain values encoded with PacketPrinter.S.
                encryptedData.o();
                encryptedData.r(iv.u(), iv.N());
                PacketPrinter.g(encryptedData, this.GetPublicKeyAlgorithm(), GetRsaModulus());
                encryptedData.r(encryptedD.u(), encryptedD.N());
                PacketPrinter.g(encryptedData, base.GetPrimeP(), base.GetPrimePLength());
                encryptedData.r(encryptedP.u(), encryptedP.N());
                PacketPrinter.g(encryptedData, base.GetOrderQ(), base.GetOrderQLength());
                encryptedData.r(encryptedQ.u(), encryptedQ.N());
                PacketPrinter.g(encryptedData, GetRsaModulusLength(), GetRsaExponent());
                encryptedData.r(encryptedU.u(), encryptedU.N());
                ByteBuffer plainValues = new ByteBuffer();
                PacketPrinter.S(plainValues, this.GetPublicKeyAlgorithm(), GetRsaModulus());
                PacketPrinter.S(plainValues, base.GetPrimeP(), base.GetPrimePLength());
                PacketPrinter.S(plainValues, base.GetOrderQ(), base.GetOrderQLength());
                PacketPrinter.S(plainValues, GetRsaModulusLength(), GetRsaExponent());
                PgpUtilities.l(plainValues.u(), plainValues.N(), encryptedData);
                P();
            }
            catch (Exception ex)
            {
                // Any failure becomes error 123 wrapping the cause.
                throw new CryptoException(ex, 123, PgpUtilities.Ek(123));
            }
        }

        /// <summary>
        /// Only packet versions 3 and 4 pass; any other raises error 108 with a message that
        /// includes the version.
        /// </summary>
        private void CheckVersion(int version)
        {
            if (version != 3 && version != 4)
            {
                ByteBuffer message = new ByteBuffer();
                message.B("Do not support version ");
                message.Y(version);
                message.S(" secret key or secret-subkey packet");
                throw new CryptoException(108, message.P());
            }
        }

        /// <summary>
        /// Builds BigNumber2 values, 1 as first argument, from the PrimeP and OrderQ bytes and
        /// reports true when AC returns a negative result.
        /// </summary>
        private bool IsPrimePLessThanQ()
        {
            BigNumber2 primeP = new BigNumber2(1, this.PrimeP.u());
            BigNumber2 primeQ = new BigNumber2(1, OrderQ.u());
            return primeP.AC(primeQ) < 0;
        }

        /// <summary>
        /// Puts into result, through H, PgpUtilities.o of AV applied to value with modulus as
        /// argument; callers choose which prime is the value by argument order.
        /// </summary>
        private void ComputeModInverse(ByteBuffer value, ByteBuffer modulus, ByteBuffer result)
        {
            result.H(PgpUtilities.o(new BigNumber2(1, value.u()).AV(new BigNumber2(1, modulus.u()))));
        }

        /// <summary>
        /// Appends the secret part after the public fields. s2kUsage 0 writes only the usage byte,
        /// 254 or 255 write usage, symmetric algorithm and specifier, and any other usage writes
        /// symmetricAlgorithm as its one byte. Error 113 for missing encryptedData and protectedKey
        /// comes only after that header is already in output.
        /// </summary>
        protected internal override void WriteBody(ByteBuffer output)
        {
            base.WriteBody(output);
            publicPartLength = output.N();
            if (s2kUsage == 0)
            {
                PacketPrinter.H(output, s2kUsage, 1);
            }
            else if (s2kUsage == 254 || s2kUsage == 255)
            {
                PacketPrinter.H(output, s2kUsage, 1);
                PacketPrinter.H(output, symmetricAlgorithm, 1);
                PacketPrinter.i(output, s2kSpecifier);
            }
            else
            {
                PacketPrinter.H(output, symmetricAlgorithm, 1);
            }

            if (encryptedData.N() <= 0 && !HasProtectedKey())
            {
                throw new CryptoException(113, PgpUtilities.Ek(113));
            }

            output.r(encryptedData.u(), encryptedData.N());
        }

        /// <summary>
        /// Reads what WriteBody writes: usage 0 sets symmetricAlgorithm to 0, 254 or 255 read it
        /// and the specifier, and any other usage is itself the algorithm. The rest goes into
        /// encryptedData and is not decrypted here.
        /// </summary>
        protected internal override void ReadBody()
        {
            base.ReadBody();
            publicPartLength = lG();
            s2kUsage = P(1);
            if (s2kUsage == 0)
            {
                symmetricAlgorithm = 0;
            }
            else if (s2kUsage == 254 || s2kUsage == 255)
            {
                symmetricAlgorithm = P(1);
                k(s2kSpecifier);
            }
            else
            {
                symmetricAlgorithm = s2kUsage;
            }

            encryptedData.o();
            E(encryptedData, -1);
        }

        private bool HasProtectedKey()
        {
            return protectedKey != null;
        }

        /// <summary>
        /// base.ToString() is called for what it leaves in e and its return value is dropped; the
        /// text comes from e.P(). Secret values print when secretD or secretX has bytes, otherwise
        /// only the encryptedData length.
        /// </summary>
        public override string ToString()
        {
            base.ToString();
            e.S("\r\n\tS2K Usage: ");
            e.Y(GetVersion());
            e.S("\r\n\tSecret-Key Encryption: ");
            if (GetVersion() == 0)
            {
                e.S("Unencrypted");
            }
            else if (GetVersion() == 254 || GetVersion() == 255)
            {
                e.S("\r\n\t\tSymmetric Alg: ");
                e.S(PgpUtilities.Jk(GetCreationTime()));
                e.S("\r\n\t\tS2K: ");
                e.S(s2kSpecifier.ToString());
            }
            else
            {
                e.S("\r\n\t\tSymmetric Alg: ");
                e.S(PgpUtilities.Jk(GetCreationTime()));
            }

            if (GetRsaModulus() > 0 || GetPrimeP() > 0)
            {
                switch (base.GetPublicKeyAlgorithm())
                {
                    case 1:
                    case 2:
                    case 3:
                        e.S("\r\n\td: ");
                        PgpUtilities.P(this.GetPublicKeyAlgorithm(), GetRsaModulus(), e);
                        e.S("\r\n\tp: ");
                        PgpUtilities.P(base.GetPrimeP(), base.GetPrimePLength(), e);
                        e.S("\r\n\tq: ");
                        PgpUtilities.P(base.GetOrderQ(), base.GetOrderQLength(), e);
                        e.S("\r\n\tu: ");
                        PgpUtilities.P(GetRsaModulusLength(), GetRsaExponent(), e);
                        break;
                    case 17:
                        e.S("\r\n\tx: ");
                        PgpUtilities.P(GetRsaExponentLength(), GetPrimeP(), e);
                        break;
                    case 16:
                        e.S("\r\n\tx: ");
                        PgpUtilities.P(GetRsaExponentLength(), GetPrimeP(), e);
                        break;
                    case 18:
                    case 19:
                    case 22:
                        e.S("\r\n\tsk: ");
                        PgpUtilities.P(GetPrimePLength(), GetOrderQ(), e);
                        break;
                    default:
                        e.S("\r\n\tUnsupported public-key algorithm");
                        break;
                }
            }
            else
            {
                e.S("\r\n\t[Encrypted Data] len: ");
                e.Y(encryptedData.N());
            }

            return e.P();
        }

        /// <summary>
        /// After the base copy, secret fields are copied only when packet.D() is 5 or 7, the values
        /// the constructors here and in SecretSubkeyPacket pass to Y, and the cast relies on that.
        /// Buffers are copied into this packet's own instances with SL, and protectedKey is
        /// duplicated with CopyFrom or cleared when the source has none.
        /// </summary>
        public override void CopyFromPacket(PublicKeyPacket packet)
        {
            base.CopyFromPacket(packet);
            if (packet.D() != 7 && packet.D() != 5)
            {
                return;
            }

            SecretKeyPacket other = (SecretKeyPacket)packet;
            s2kUsage = other.s2kUsage;
            symmetricAlgorithm = other.symmetricAlgorithm;
            s2kSpecifier.P(other.s2kSpecifier);
            encryptedData.SL(other.encryptedData);
            secretD.SL(other.secretD);
            secretU.SL(other.secretU);
            secretX.SL(other.secretX);
            secretSk.SL(other.secretSk);
            publicPartLength = other.publicPartLength;
            if (other.protectedKey != null)
            {
                protectedKey = new ProtectedKey();
                protectedKey.CopyFrom(other.protectedKey);
            }
            else
            {
                protectedKey = null;
            }
        }
    }
}
