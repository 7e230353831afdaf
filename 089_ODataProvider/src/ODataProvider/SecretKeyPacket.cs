/*
 * Holds the secret half of an OpenPGP key packet: the private values for RSA (d, u), for DSA and
 * ElGamal (x), and for algorithm cases 18, 19 and 22. It also holds the S2K usage, symmetric
 * algorithm and S2K specifier that describe how those values are protected. ReadSecretKey and
 * WriteSecretKey move that protection header and the stored bytes in encryptedData between the
 * packet and this object. DecryptSecretData unpacks encryptedData into the private-value buffers,
 * and EncryptSecretData packs them back. ExtractKeyParameters and SetKeyParameters convert between
 * those buffers and the .NET parameter structs or the curve and ElGamal types. Version 3 packets
 * take a separate RSA-only path, and a loaded SecretKeyReader replaces decryption with an import.
 */
using System;
using System.Security;
using System.Security.Cryptography;

namespace ODataProvider
{
    /// <summary>
    /// Adds only the secret fields and their protection to KeyPacketBase; RSA p and q stay in the
    /// base buffers base.N and base.r, and the algorithm number switched on throughout comes from
    /// A().
    /// </summary>
    internal class SecretKeyPacket : KeyPacketBase
    {
        /// <summary>
        /// 0 means unencrypted; 0xFE or 0xFF mean a symmetric algorithm byte and an S2K specifier
        /// follow in the packet; any other value is itself the symmetric algorithm number, as
        /// ReadSecretKey and WriteSecretKey show.
        /// </summary>
        private int s2kUsage;
        /// <summary>
        /// ReadSecretKey sets this to 0 for an unencrypted key and to s2kUsage itself for the
        /// single-byte form.
        /// </summary>
        private int symmetricAlgorithm;
        /// <summary>
        /// Set to base.Td() on read and to blob.f() right after the base part is written, before
        /// the S2K header; stays 0 until one of those runs.
        /// </summary>
        private int secretDataSize;
        /// <summary>
        /// Non-null only after LoadKeyDecoder or CopyFrom. While set, DecryptSecretData imports
        /// from it instead of decrypting, and WriteSecretKey accepts an empty encryptedData.
        /// </summary>
        private SecretKeyReader keyReader;
        private S2kSpecifier s2kSpecifier = new S2kSpecifier();
        /// <summary>
        /// The secret section exactly as stored after the S2K header. When encrypted it includes
        /// the IV and the trailing check value. The setters below do not update it; only
        /// EncryptSecretData, EncryptVersion3, ReadSecretKey and CopyFrom do.
        /// </summary>
        private ByteBuffer2 encryptedData = new ByteBuffer2();
        private ByteBuffer2 rsaD = new ByteBuffer2();
        /// <summary>
        /// Holds u, the value DecryptSecretData labels (p^-1) mod q.
        /// </summary>
        private ByteBuffer2 rsaU = new ByteBuffer2();
        /// <summary>
        /// Also holds the ElGamal secret; every path for cases 16 and 17 reads and writes this one
        /// buffer.
        /// </summary>
        private ByteBuffer2 dsaX = new ByteBuffer2();
        /// <summary>
        /// Despite its name, this buffer holds the secret for cases 18, 19 and 22 only.
        /// </summary>
        private ByteBuffer2 elGamalX = new ByteBuffer2();

        /// <summary>
        /// The 5 passed to base.l here and the 7 passed by SecretSubkeyPacket are the two values
        /// CopyFrom tests. A fresh packet starts with usage 0xFE and algorithm 3, so
        /// EncryptSecretData uses the S2K path unless PgpNames.Vo holds for the passphrase.
        /// </summary>
        public SecretKeyPacket() : base()
        {
            base.l(5);
            s2kUsage = 0xFE;
            this.symmetricAlgorithm = 3;
            secretDataSize = 0;
            keyReader = null;
        }

        /// <summary>
        /// Every getter calls H() on the packet before reading its field; the setters skip that
        /// call.
        /// </summary>
        public int GetS2kUsage()
        {
            ((Packet2)this).H();
            return s2kUsage;
        }

        /// <summary>
        /// base.E() runs only when the value actually changes, so repeating the current value has
        /// no effect.
        /// </summary>
        public void SetS2kUsage(int b)
        {
            if (s2kUsage != b)
            {
                s2kUsage = b;
                base.E();
            }
        }

        public int GetSymmetricAlgorithm()
        {
            ((Packet2)this).H();
            return this.symmetricAlgorithm;
        }

        public S2kSpecifier GetS2kSpecifier()
        {
            ((Packet2)this).H();
            return this.s2kSpecifier;
        }

        public byte[] GetRsaD()
        {
            ((Packet2)this).H();
            return rsaD.C();
        }

        public int GetRsaDLength()
        {
            ((Packet2)this).H();
            return rsaD.f();
        }

        /// <summary>
        /// Copies e bytes of b into rsaD, then calls base.E(); encryptedData is left as it was
        /// until EncryptSecretData runs again.
        /// </summary>
        public void SetRsaD(byte[] b, int e)
        {
            rsaD.y(b, e);
            base.E();
        }

        public byte[] GetRsaU()
        {
            ((Packet2)this).H();
            return rsaU.C();
        }

        public int GetRsaULength()
        {
            ((Packet2)this).H();
            return rsaU.f();
        }

        public void SetRsaU(byte[] b, int e)
        {
            rsaU.y(b, e);
            base.E();
        }

        public byte[] GetDsaX()
        {
            ((Packet2)this).H();
            return dsaX.C();
        }

        public int GetDsaXLength()
        {
            ((Packet2)this).H();
            return dsaX.f();
        }

        public void SetDsaX(byte[] b, int e)
        {
            dsaX.y(b, e);
            base.E();
        }

        public byte[] GetElGamalX()
        {
            ((Packet2)this).H();
            return elGamalX.C();
        }

        public int GetElGamalXLength()
        {
            ((Packet2)this).H();
            return elGamalX.f();
        }

        public void SetElGamalX(byte[] b, int e)
        {
            elGamalX.y(b, e);
            base.E();
        }

        /// <summary>
        /// Calls base.N() and H() before returning the offset recorded by the last read, write or
        /// copy.
        /// </summary>
        public override int GetSecretDataSize()
        {
            base.N();
            ((Packet2)this).H();
            return secretDataSize;
        }

        /// <summary>
        /// Check if the secret key packet holds secret key material.
        /// </summary>
        /// <returns>true, if the secret key material is present. otherwise, false.</returns>
        public bool HasSecretKeyMaterial()
        {
            // Returns false only when RSA d or u is empty and both x buffers are empty. Example: d
            // of 256 bytes, u empty, dsaX and elGamalX empty gives false; any non-empty dsaX or
            // elGamalX alone gives true.
            if ((this.GetRsaDLength() <= 0 || this.GetRsaULength() <= 0)  // RSA d and u
                && this.GetDsaXLength() <= 0                                // DSA/ElGamal x
                && this.GetElGamalXLength() <= 0)                           // ECDSA/EdDSA/Curve25519
                return false;

            return true;
        }

        /// <summary>
        /// b is the passphrase; it is used only when no secret values are present yet, in which
        /// case decryption fills the buffers first.
        /// </summary>
        public object ExtractKeyParameters(string b)
        {
            // Each case below casts the object from BA() to its own type and fills in the secret
            // part; an object of another type makes the cast throw InvalidCastException.
            object obj = BA();

            if (!this.HasSecretKeyMaterial())
                this.DecryptSecretData(b);

            this.CheckVersion(this.j());

            switch (A())
            {
                case 1:
                case 2:
                case 3:
                    {
                        // RSAParameters and DSAParameters are structs, so this unboxes a copy; the
                        // copy is what gets filled and returned.
                        System.Security.Cryptography.RSAParameters rSAParameters = (System.Security.Cryptography.RSAParameters)obj;

                        // Set RSA privte-key. It includes the public-key part.
                        rSAParameters.D = this.GetRsaD();
                        // Only D, P and Q are assigned here; every other field keeps the value it
                        // had in obj.
                        rSAParameters.P = this.l();
                        rSAParameters.Q = base.C();
                        return rSAParameters;
                    }

                case 17:
                    {
                        System.Security.Cryptography.DSAParameters dSAParameters = (System.Security.Cryptography.DSAParameters)obj;

                        dSAParameters.X = this.GetDsaX();
                        return dSAParameters;
                    }

                case 16:
                    // When Buffers.hdr is set, ElGamal is refused with code 109; SetKeyParameters
                    // and ImportFromReader make the same check.
                    if (Buffers.hdr)
                        throw new ProtocolException(109, "ElGamal is not a FIPS compliant algorithm.");

                    ElGamalParameters elGamalParameters = (ElGamalParameters)obj;

                    // The ElGamal secret comes from dsaX, where SetKeyParameters and
                    // DecryptSecretData store it.
                    elGamalParameters.W = this.GetDsaX();
                    return elGamalParameters;

                case 18:
                    CurveKey eCKParameters = (CurveKey)obj;
                    // When Z() holds, the stored bytes pass through StringHelper.g and iO into x;
                    // SetKeyParameters runs the same pair on x before storing, so the two
                    // directions mirror each other. Otherwise the bytes go unchanged into J.
                    if (eCKParameters.Z())
                    {
                        // Convert little-endian octet string to big-endian.
                        eCKParameters.x = StringHelper.g(this.GetElGamalX());
                        StringHelper.iO(eCKParameters.x);
                    }
                    else
                    {
                        eCKParameters.J = this.GetElGamalX();
                    }
                    return eCKParameters;

                case 19:
                    // Matches SetKeyParameters, which picks 19 when neither Tr() nor Z() holds and
                    // stores J.
                    CurveKey eDSAParameters = (CurveKey)obj;
                    eDSAParameters.J = this.GetElGamalX();
                    return eDSAParameters;

                case 22: // Curve25519
                    // Matches SetKeyParameters, which picks 22 when Tr() holds and stores x
                    // unchanged.
                    CurveKey curve25519Parameters = (CurveKey)obj;
                    curve25519Parameters.x = this.GetElGamalX();
                    return curve25519Parameters;

                default:
                    {
                        // The message names the algorithm through PgpNames.UW, under the same code
                        // 109 as the other unsupported cases.
                        ByteBuffer2 eC = new ByteBuffer2();
                        eC.H("Unsupport public-key algorithms: ");
                        eC.N(PgpNames.UW(A()));
                        throw new ProtocolException(109, eC.N());
                    }
            }
        }

        /// <summary>
        /// The base class first takes the public part from b. The runtime type of b then decides
        /// which secret buffer is filled and which algorithm byte is written with y: RSA gives 1,
        /// DSA 0x11 (17), ElGamal 0x10 (16), and a curve key gives 22, 18 or 19. These are the same
        /// numbers the switches on A() use.
        /// </summary>
        public override void SetKeyParameters(object b)
        {
            base.SetKeyParameters(b);

            // RSA, DSA, ElGamal and ECDSA?
            if (b is System.Security.Cryptography.RSAParameters)
            {
                System.Security.Cryptography.RSAParameters rSAParameters = (System.Security.Cryptography.RSAParameters)b;
                ByteBuffer2 eC = new ByteBuffer2();

                // D, P and Q must be non-null, since their Length is read; the order matters,
                // because ComputeInverse below reads the p and q that y and g have just stored.
                SetRsaD(rSAParameters.D, rSAParameters.D.Length);
                this.y(rSAParameters.P, rSAParameters.P.Length);
                this.g(rSAParameters.Q, rSAParameters.Q.Length);

                // u is derived from base.N (p) and base.r (q), not taken from the struct, so any
                // InverseQ in the input is ignored.
                ComputeInverse(base.N, base.r, eC);
                SetRsaU(eC.C(), eC.f());

                this.y((byte)1);
            }
            else if (b is System.Security.Cryptography.DSAParameters)
            {
                System.Security.Cryptography.DSAParameters dSAParameters = (System.Security.Cryptography.DSAParameters)b;

                this.SetDsaX(dSAParameters.X, dSAParameters.X.Length);
                this.y((byte)0x11);
            }
            else if (b is ElGamalParameters)
            {
                if (Buffers.hdr)
                    throw new ProtocolException(109, "ElGamal is not a FIPS compliant algorithm.");

                ElGamalParameters elgamalParameters = (ElGamalParameters)b;

                this.SetDsaX(elgamalParameters.W, elgamalParameters.W.Length);
                this.y((byte)0x10);
            }
            else if (b is CurveKey)
            {
                CurveKey ellipticCurveParameters = (CurveKey)b;

                // Tr() is tested before Z(), so a key for which both hold is stored as case 22,
                // unconverted.
                if (ellipticCurveParameters.Tr())
                {
                    this.SetElGamalX(ellipticCurveParameters.x, ellipticCurveParameters.x.Length);
                    this.y((byte)22);
                }
                else if (ellipticCurveParameters.Z())
                {
                    byte[] ba = StringHelper.g(ellipticCurveParameters.x);

                    StringHelper.iO(ba);
                    this.SetElGamalX(ba, ba.Length);
                    this.y((byte)18);
                }
                else
                {
                    this.SetElGamalX(ellipticCurveParameters.J, ellipticCurveParameters.J.Length);
                    this.y((byte)19);
                }
            }
            else
            {
                // The message uses A(), the algorithm already on the packet, because b's type was
                // not recognized.
                ByteBuffer2 eC = new ByteBuffer2();
                eC.H("Unsupport public-key algorithms: ");
                eC.N(PgpNames.UW(A()));
                throw new ProtocolException(109, eC.N());
            }
        }

        /// <summary>
        /// Packs the current private values into encryptedData, encrypting them when s2kUsage is
        /// nonzero. b is the passphrase.
        /// </summary>
        private void EncryptSecretData(string b)
        {
            // Version 3 uses its own layout. There, a passphrase for which PgpNames.Vo holds is
            // refused with 122 unless the key is already unencrypted.
            if (this.j() == 3)
            {
                if (PgpNames.Vo(b) && GetS2kUsage() != 0)
                    throw new ProtocolException(122, PgpNames.Vg(122));

                this.EncryptVersion3(b);
                return;
            }

            // For other versions, a passphrase for which Vo holds switches the key to unencrypted
            // (usage 0). Otherwise a currently unencrypted key is raised to 0xFE, while 0xFF or a
            // single-byte usage is kept.
            if (PgpNames.Vo(b))
                this.SetS2kUsage(0);
            else if (GetS2kUsage() == 0)
                this.SetS2kUsage(0xfe);

            ByteBuffer2 eC = new ByteBuffer2();

            try
            {
                switch (A())
                {
                    case 1:
                    case 2:
                    case 3:
                        // Values are written with Packet2.bp in the order d, p, q, u, which is the
                        // order DecryptSecretData reads them back.
                        Packet2.bp(eC, this.GetRsaD(), GetRsaDLength());  // d
                        // When p is not smaller than q, the primes are written as q, p, and u is
                        // recomputed with the roles swapped. A later DecryptSecretData therefore
                        // loads the smaller prime into base.N; equal primes also take the swapped
                        // branch.
                        if (IsPLessThanQ())
                        {
                            // p < q
                            Packet2.bp(eC, this.l(), base.f());       // p
                            Packet2.bp(eC, base.C(), base.Z());       // q
                            Packet2.bp(eC, this.GetRsaU(), GetRsaULength());  // u
                        }
                        else
                        {
                            ByteBuffer2 eC1 = new ByteBuffer2();
                            Packet2.bp(eC, base.C(), base.Z());     // q
                            Packet2.bp(eC, this.l(), base.f());     // p
                            ComputeInverse(base.r, base.N, eC1);    // u
                            Packet2.bp(eC, eC1.C(), eC1.f());
                        }
                        break;

                    case 17:
                        Packet2.bp(eC, this.GetDsaX(), GetDsaXLength());
                        break;

                    case 16:
                        Packet2.bp(eC, this.GetDsaX(), GetDsaXLength());
                        break;

                    case 18: // ECDSA
                    case 19: // EdDSA
                    case 22: // Curve25519
                        Packet2.bp(eC, this.GetElGamalX(), GetElGamalXLength());
                        break;

                    default:
                        {
                            ByteBuffer2 eC2 = new ByteBuffer2();
                            eC2.H("Unsupport public-key algorithms: ");
                            eC2.N(PgpNames.UW(A()));
                            throw new ProtocolException(109, eC2.N());
                        }
                }

                // A check value is appended to the plaintext even for usage 0. Usage 0xFE appends
                // a digest from the hash PgpNames.A(2); every other usage appends PgpNames.g's
                // output, the same routine the version 3 paths use.
                if (this.GetS2kUsage() == 0xfe)
                {
                    HashTransform hash = PgpNames.A(2);
                    PgpNames.H(hash, eC.C(), eC.f());
                    PgpNames.u(hash, eC);
                }
                else
                    PgpNames.g(eC.C(), eC.f(), eC);

                if (this.GetS2kUsage() != 0)
                {
                    // The key comes from the S2K specifier for usages 0xFE and 0xFF, with its size
                    // from PgpNames.VQ; any other nonzero usage takes it from the PgpNames.A(1)
                    // hash of the passphrase.
                    ByteBuffer key = new ByteBuffer();

                    if (this.GetS2kUsage() == 0xFE || this.GetS2kUsage() == 0xFF)
                    {
                        // S2K usage is 254 or 255
                        this.GetS2kSpecifier().DeriveKey(key, b, PgpNames.VQ(this.GetSymmetricAlgorithm()));
                    }
                    else
                    {
                        // MD5 of password
                        ByteBuffer2 passphrase = new ByteBuffer2();
                        PgpNames.C(passphrase, b);
                        HashTransform md5 = PgpNames.A(1);
                        PgpNames.H(md5, passphrase.C(), passphrase.f());
                        PgpNames.S(md5, key);
                    }

                    // Generate a "zero" initial vector
                    ByteBuffer2 iv = new ByteBuffer2();
                    // The IV is PgpNames.H(algorithm) / 8 bytes long; for example, an H value of
                    // 128 gives a 16-byte IV.
                    PgpNames.g(iv, PgpNames.H(this.GetSymmetricAlgorithm()) / 8);

                    // CFB with no padding, so the ciphertext is as long as the plaintext; the
                    // decryption paths pass true where this passes false.
                    HashTransform bt = PgpNames.Oc(GetSymmetricAlgorithm(), key.N(), iv.C(), false, System.Security.Cryptography.CipherMode.CFB, System.Security.Cryptography.PaddingMode.None);
                    ByteBuffer2 encrypted = new ByteBuffer2();
                    encrypted.E(bt.f(eC.C(), 0, eC.f(), true));
                    // eC is rebuilt as the IV followed by the ciphertext, so the IV is stored in
                    // front of the encrypted data.
                    eC.d();
                    eC.N(iv.C(), iv.f());
                    eC.N(encrypted.C(), encrypted.f());
                }

                this.encryptedData.y(eC.C(), eC.f());
                base.E();
            }
            catch (System.Exception e)
            {
                // Any failure, including the unsupported-algorithm error above, is rethrown as
                // code 123 carrying the inner message.
                throw new ProtocolException(e, 123, PgpNames.K(123, ProtocolException.K(e)));
            }
        }

        /// <summary>
        /// Steps in order: version check, import from a loaded reader, early return for a GNU dummy
        /// specifier, error 508 on empty data, error 122 for a Vo passphrase on an encrypted key,
        /// then the version 3 or version 4 path.
        /// </summary>
        public void DecryptSecretData(string b)
        {
            this.CheckVersion(this.j());

            if (this.HasKeyReader())
            {
                this.ImportFromReader(b, false);
                return;
            }

            int usage = this.GetS2kUsage();
            S2kSpecifier gPgEncryptionSpecifier = this.GetS2kSpecifier();

            if (usage == 0xFF || usage == 0xFE)
            {
                // A dummy specifier returns with the buffers untouched, so HasSecretKeyMaterial
                // stays false and ExtractKeyParameters returns no secret values.
                if (gPgEncryptionSpecifier.IsGnuDummy())
                    return;
            }
            if (this.encryptedData.f() <= 0)
                throw new ProtocolException(508, "No secret key data.");

            if (PgpNames.Vo(b) && usage != 0)
                throw new ProtocolException(122, PgpNames.Vg(122));

            if (this.j() == 3)
            {
                this.DecryptVersion3(b);
                return;
            }

            ByteBuffer2 eC = new ByteBuffer2();

            try
            {
                // SecretKeyReader.S gets the algorithm, usage, passphrase, specifier and stored
                // bytes and writes its output into eC. A scratch Packet2 then reads the values out
                // of eC.
                SecretKeyReader.S(this.GetSymmetricAlgorithm(), usage, b, gPgEncryptionSpecifier, this.encryptedData.C(), this.encryptedData.f(), eC);

                Packet2 gPgPacket = new Packet2();

                gPgPacket.y(eC.C(), eC.f());

                switch (A())
                {
                    case 1:
                    case 2:
                    case 3:
                        // d() is called on each target before i() reads into it. The read order d,
                        // p, q, u matches what EncryptSecretData writes, so p and q overwrite the
                        // base buffers.
                        this.rsaD.d();		// RSA private exponent
                        base.N.d();		// RSA co-factor p
                        base.r.d();		// RSA co-factor q
                        this.rsaU.d();		// (p^-1) mod q

                        gPgPacket.i(this.rsaD);
                        gPgPacket.i(base.N);
                        gPgPacket.i(base.r);
                        gPgPacket.i(this.rsaU);
                        break;

                    case 17:
                        this.dsaX.d();
                        gPgPacket.i(this.dsaX);
                        break;

                    case 16:
                        this.dsaX.d();
                        gPgPacket.i(this.dsaX);
                        break;

                    case 18: // ECDSA
                        this.elGamalX.d();
                        gPgPacket.i(this.elGamalX);
                        break;

                    case 19: // EdDSA
                        this.elGamalX.d();
                        gPgPacket.i(this.elGamalX);
                        break;

                    case 22: // Curve25519
                        this.elGamalX.d();
                        gPgPacket.i(this.elGamalX);
                        break;

                    default:
                        {
                            ByteBuffer2 eC1 = new ByteBuffer2();
                            eC1.H("Unsupport public-key algorithms: ");
                            eC1.N(PgpNames.UW(A()));
                            throw new ProtocolException(109, eC1.N());
                        }
                }
            }
            catch (System.Exception e)
            {
                // Every failure inside the try, including the unsupported-algorithm 109, comes out
                // as code 122.
                throw new ProtocolException(e, 122, PgpNames.Vg(122));
            }
        }

        /// <summary>
        /// Replaces any earlier reader; from then on DecryptSecretData imports from it through
        /// ImportFromReader instead of decrypting encryptedData.
        /// </summary>
        public void LoadKeyDecoder(string b)
        {
            this.keyReader = new SecretKeyReader();
            this.keyReader.P(b);
            ((Packet2)this).Z();
        }

        /// <summary>
        /// Layout of encryptedData: IV, then four MPIs (d, p, q, u) each with a plain length and
        /// encrypted body, then a 2-byte check value. Example: a 16-byte IV in 300 bytes leaves 282
        /// for the MPIs and the last 2 bytes for the check.
        /// </summary>
        private void DecryptVersion3(string b)
        {
            if (this.A() != 1)
                throw new ProtocolException(109, "Version 3 key packet only support RSA public-key algorithm.");

            try
            {
                // Extract checksum and encrypted data.
                ByteBuffer2 iv = new ByteBuffer2();
                ByteBuffer2 body = new ByteBuffer2();
                ByteBuffer2 storedChecksum = new ByteBuffer2();
                iv.y(this.encryptedData.C(), PgpNames.H(this.GetSymmetricAlgorithm()) / 8);
                body.y(this.encryptedData.Nd(iv.f()), this.encryptedData.f() - iv.f() - 2);
                storedChecksum.y(this.encryptedData.Nd(iv.f() + body.f()), 2);
                Packet2 gPgPacket = new Packet2();
                gPgPacket.y(body.C(), body.f());
                ByteBuffer2 dValue = new ByteBuffer2();
                ByteBuffer2 pValue = new ByteBuffer2();
                ByteBuffer2 qValue = new ByteBuffer2();
                ByteBuffer2 uValue = new ByteBuffer2();
                ByteBuffer2 decrypted = new ByteBuffer2();
                // Each l(..., false) call reads one MPI from the body in the order d, p, q, u.
                gPgPacket.l(dValue, false);
                gPgPacket.l(pValue, false);
                gPgPacket.l(qValue, false);
                gPgPacket.l(uValue, false);
                /* Computing MD5 of user-specified passphrase */
                ByteBuffer passphraseHash = new ByteBuffer();
                ByteBuffer2 passphrase = new ByteBuffer2();
                PgpNames.C(passphrase, b);
                // The cipher key is the PgpNames.A(1) hash of the passphrase.
                HashTransform hash = PgpNames.A(1);

                PgpNames.H(hash, passphrase.C(), passphrase.f());
                PgpNames.S(hash, passphraseHash);
                // d
                HashTransform bt = PgpNames.Oc(GetSymmetricAlgorithm(), passphraseHash.N(), iv.C(), true, System.Security.Cryptography.CipherMode.CFB, System.Security.Cryptography.PaddingMode.None);
                decrypted.d();
                decrypted.E(bt.g(dValue.C(), 0, dValue.f(), true));
                // The next IV is the last IV-length bytes of this MPI's ciphertext, so it must be
                // taken before dValue is overwritten with the plaintext. p and q repeat this; u,
                // being last, does not.
                iv.y(dValue.Nd(dValue.f() - iv.f()), iv.f());
                dValue.NT(decrypted);
                // p
                bt = PgpNames.Oc(GetSymmetricAlgorithm(), passphraseHash.N(), iv.C(), true, System.Security.Cryptography.CipherMode.CFB, System.Security.Cryptography.PaddingMode.None);
                decrypted.d();
                decrypted.E(bt.g(pValue.C(), 0, pValue.f(), true));
                iv.y(pValue.Nd(pValue.f() - iv.f()), iv.f());
                pValue.NT(decrypted);
                // q
                bt = PgpNames.Oc(GetSymmetricAlgorithm(), passphraseHash.N(), iv.C(), true, System.Security.Cryptography.CipherMode.CFB, System.Security.Cryptography.PaddingMode.None);
                decrypted.d();
                decrypted.E(bt.g(qValue.C(), 0, qValue.f(), true));
                iv.y(qValue.Nd(qValue.f() - iv.f()), iv.f());
                qValue.NT(decrypted);
                // u
                bt = PgpNames.Oc(GetSymmetricAlgorithm(), passphraseHash.N(), iv.C(), true, System.Security.Cryptography.CipherMode.CFB, System.Security.Cryptography.PaddingMode.None);
                decrypted.d();
                decrypted.E(bt.g(uValue.C(), 0, uValue.f(), true));
                uValue.NT(decrypted);
                // The check value is recomputed over the plaintext MPIs re-encoded with bp, the
                // same encoding EncryptVersion3 checksums.
                body.d();
                Packet2.bp(body, dValue.C(), dValue.f());
                Packet2.bp(body, pValue.C(), pValue.f());
                Packet2.bp(body, qValue.C(), qValue.f());
                Packet2.bp(body, uValue.C(), uValue.f());
                ByteBuffer2 checksum = new ByteBuffer2();
                PgpNames.g(body.C(), body.f(), checksum);

                if (!storedChecksum.Z(checksum.C(), checksum.f()))
                {
                    // On a mismatch, d is tried against the public key. If d's length is a
                    // multiple of 8 or the test fails, the passphrase is rejected. Otherwise d is
                    // kept and p, q and u are emptied, so those buffers end up empty after the
                    // copies below.
                    if (((dValue.f() % 8) == 0) || !this.IsValidRsaD(dValue.C()))
                    {
                        throw new ProtocolException(122, PgpNames.Vg(122));
                    }
                    else
                    {
                        pValue.d();
                        qValue.d();
                        uValue.d();
                    }
                }

                base.N.NT(pValue);
                base.r.NT(qValue);
                this.rsaU.NT(uValue);
                this.rsaD.NT(dValue);
            }
            catch (System.Exception e)
            {
                throw new ProtocolException(e, 122, PgpNames.Vg(122));
            }
        }

        /// <summary>
        /// b is the passphrase handed to the reader; the reader's N() result (1 to 4) chooses the
        /// parameter type. Any other result imports nothing and raises no error.
        /// </summary>
        private void ImportFromReader(string b, bool encrypt)
        {
            this.keyReader.A(b);
            int keyType = this.keyReader.N();
            System.Security.Cryptography.RSAParameters rSAParameters;
            switch (keyType)
            {
                case 1:
                    rSAParameters = default(System.Security.Cryptography.RSAParameters);
                    this.keyReader.N(ref rSAParameters);
                    // The RSA and DSA structs pass through RandomBytes.Nq and Nr before being
                    // stored; curve and ElGamal imports do not.
                    RandomBytes.Nq(ref rSAParameters);
                    SetKeyParameters(rSAParameters);
                    break;

                case 2:
                    System.Security.Cryptography.DSAParameters dSAParameters;
                    dSAParameters = default(System.Security.Cryptography.DSAParameters);
                    this.keyReader.C(ref dSAParameters);
                    RandomBytes.Nr(ref dSAParameters);
                    SetKeyParameters(dSAParameters);
                    break;

                case 3:
                    byte algorithm = A();
                    CurveKey ecParameters;

                    ecParameters = new CurveKey();
                    this.keyReader.d(ref ecParameters);
                    SetKeyParameters(ecParameters);
                    // SetKeyParameters picks 18, 19 or 22 from the curve key's flags; writing back
                    // the earlier A() keeps an existing 18 or 19.
                    if (algorithm == 18 || algorithm == 19)
                    {
                        // ECDSA or EdDSA has been found.
                        this.y(algorithm);
                    }
                    break;

                case 4:
                    if (Buffers.hdr)
                        throw new ProtocolException(109, "ElGamal is not a FIPS compliant algorithm.");

                    ElGamalParameters cSParameters = new ElGamalParameters();
                    this.keyReader.f(ref cSParameters);
                    SetKeyParameters(cSParameters);
                    break;

                default:
                    break;
            }

            // DecryptSecretData passes false here, so an import leaves encryptedData untouched.
            if (encrypt)
            {
                this.EncryptSecretData(b);
            }
        }

        /// <summary>
        /// Check if the specified d works with the current RSA public key,
        /// by encrypting and decrypting a test message.
        /// </summary>
        /// <param name="d">RSA private exponent in bytes.</param>
        /// <returns>true if the specified d is valid. otherwise, false.</returns>
        private bool IsValidRsaD(byte[] d)
        {
            // Only CryptographicException maps to false; any other exception propagates, and in
            // DecryptVersion3 it becomes code 122.
            try
            {
                HashTransform rsa = new HashTransform();

                rsa.JU(new System.Security.Cryptography.RSAParameters
                {
                    D = d,
                    Exponent = base.H(),
                    Modulus = base.P()
                });

                ByteBuffer2 message = new ByteBuffer2();
                message.H("Hello Kitty");

                byte[] encrypted = rsa.JG(message.C());
                byte[] decrypted = rsa.Jb(encrypted);

                // True only if the round trip through JG and Jb gives back the original bytes, as
                // compared by Tm.
                return message.Tm(decrypted);
            }
            catch (System.Security.Cryptography.CryptographicException)
            {
                return false;
            }
        }

        /// <summary>
        /// Writes the version 3 layout that DecryptVersion3 reads; only algorithm 1 is accepted.
        /// </summary>
        private void EncryptVersion3(string b)
        {
            if (this.A() != 1)
                throw new ProtocolException(109, "Version 3 key packet only support RSA public-key algorithm.");

            // Usage is set to the symmetric algorithm number itself, the single-byte form that
            // ReadSecretKey maps back to symmetricAlgorithm.
            this.SetS2kUsage(this.GetSymmetricAlgorithm());

            try
            {
                /* Computing MD5 of user-specified passphrase */
                ByteBuffer passphraseHash = new ByteBuffer();
                ByteBuffer2 passphrase = new ByteBuffer2();
                PgpNames.C(passphrase, b);
                HashTransform hash = PgpNames.A(1);

                PgpNames.H(hash, passphrase.C(), passphrase.f());
                PgpNames.S(hash, passphraseHash);
                // Generate a "zero" initial vector
                ByteBuffer2 iv = new ByteBuffer2();
                ByteBuffer2 nextIv = new ByteBuffer2();
                // Each of d, p, q and u is encrypted separately. The IV for the next one is the
                // last IV-length bytes of the previous ciphertext, mirroring DecryptVersion3;
                // nextIv keeps iv intact for the header.
                PgpNames.g(iv, PgpNames.H(this.GetSymmetricAlgorithm()) / 8);
                HashTransform bt = PgpNames.Oc(GetSymmetricAlgorithm(), passphraseHash.N(), iv.C(), false, System.Security.Cryptography.CipherMode.CFB, System.Security.Cryptography.PaddingMode.None);
                ByteBuffer2 eC = new ByteBuffer2();
                eC.E(bt.f(this.GetRsaD(), 0, this.GetRsaDLength(), true));
                nextIv.y(eC.Nd(eC.f() - iv.f()), iv.f());

                ByteBuffer2 eC1 = new ByteBuffer2();
                bt = PgpNames.Oc(GetSymmetricAlgorithm(), passphraseHash.N(), nextIv.C(), false, System.Security.Cryptography.CipherMode.CFB, System.Security.Cryptography.PaddingMode.None);
                eC1.E(bt.f(this.l(), 0, base.f(), true));
                nextIv.y(eC1.Nd(eC1.f() - iv.f()), iv.f());

                ByteBuffer2 eC2 = new ByteBuffer2();
                bt = PgpNames.Oc(GetSymmetricAlgorithm(), passphraseHash.N(), nextIv.C(), false, System.Security.Cryptography.CipherMode.CFB, System.Security.Cryptography.PaddingMode.None);
                eC2.E(bt.f(base.C(), 0, base.Z(), true));
                nextIv.y(eC2.Nd(eC2.f() - iv.f()), iv.f());

                ByteBuffer2 eC3 = new ByteBuffer2();
                bt = PgpNames.Oc(GetSymmetricAlgorithm(), passphraseHash.N(), nextIv.C(), false, System.Security.Cryptography.CipherMode.CFB, System.Security.Cryptography.PaddingMode.None);
                eC3.E(bt.f(this.GetRsaU(), 0, this.GetRsaULength(), true));

                // encryptedData is written as the IV, then for each value a bk prefix built from
                // the plaintext MPI followed by its ciphertext. This is the pairing
                // DecryptVersion3's four l reads expect.
                this.encryptedData.d();
                this.encryptedData.N(iv.C(), iv.f());
                Packet2.bk(this.encryptedData, this.GetRsaD(), this.GetRsaDLength());
                this.encryptedData.N(eC.C(), eC.f());
                Packet2.bk(this.encryptedData, this.l(), base.f());
                this.encryptedData.N(eC1.C(), eC1.f());
                Packet2.bk(this.encryptedData, base.C(), base.Z());
                this.encryptedData.N(eC2.C(), eC2.f());
                Packet2.bk(this.encryptedData, this.GetRsaU(), this.GetRsaULength());
                this.encryptedData.N(eC3.C(), eC3.f());
                ByteBuffer2 plain = new ByteBuffer2();
                Packet2.bp(plain, this.GetRsaD(), this.GetRsaDLength());
                Packet2.bp(plain, this.l(), base.f());
                Packet2.bp(plain, base.C(), base.Z());
                Packet2.bp(plain, this.GetRsaU(), this.GetRsaULength());
                // The check value is computed over the plaintext MPIs and appended last; these are
                // the 2 bytes DecryptVersion3 compares.
                PgpNames.g(plain.C(), plain.f(), this.encryptedData);
                base.E();
            }
            catch (System.Exception e)
            {
                throw new ProtocolException(e, 123, PgpNames.Vg(123));
            }
        }

        /// <summary>
        /// Only versions 3 and 4 pass; anything else is code 108 with the number in the message.
        /// </summary>
        private void CheckVersion(int version)
        {
            // Check version validity
            if (version != 3 && version != 4)
            {
                ByteBuffer2 eC = new ByteBuffer2();
                eC.H("Do not support version ");
                eC.d(version);
                eC.N(" secret key or secret-subkey packet");
                throw new ProtocolException(108, eC.N());
            }
        }

        /// <summary>
        /// Compares p (base.N) with q (base.r) as DhNumber values; a negative VH result means p
        /// &lt; q, and equal values give false.
        /// </summary>
        private bool IsPLessThanQ()
        {
            // Check which one of p and q is grater.
            DhNumber gMPInteger2 = new DhNumber(1, base.N.C());
            DhNumber gMPInteger3 = new DhNumber(1, base.r.C());

            return (gMPInteger2.VH(gMPInteger3) < 0);	// p < q ?
        }

        /// <summary>
        /// Builds DhNumbers from value and modulus, combines them with S, and appends the
        /// PgpNames.o result to result. Callers pass (p, q) normally and (q, p) when the primes are
        /// written swapped.
        /// </summary>
        private void ComputeInverse(ByteBuffer2 value, ByteBuffer2 modulus, ByteBuffer2 result)
        {
            result.E(PgpNames.o(new DhNumber(1, value.C()).S(new DhNumber(1, modulus.C()))));
        }

        /// <summary>
        /// Writes the S2K header in the three forms ReadSecretKey accepts, then the stored secret
        /// bytes. encryptedData must already have been produced by an encrypt path or a read,
        /// because this does not re-encrypt.
        /// </summary>
        protected internal override void WriteSecretKey(ByteBuffer2 blob)
        {
            base.WriteSecretKey(blob);

            this.secretDataSize = blob.f();

            if (this.s2kUsage == 0)
            {
                // Unencrypted secret key
                Packet2.bx(blob, this.s2kUsage, 1);
            }
            else if (this.s2kUsage == 0xFE || this.s2kUsage == 0xFF)
            {
                Packet2.bx(blob, this.s2kUsage, 1);
                Packet2.bx(blob, this.symmetricAlgorithm, 1);
                Packet2.N(blob, this.s2kSpecifier);
            }
            else
            {
                // MD5
                Packet2.bx(blob, this.symmetricAlgorithm, 1);
            }

            // Empty secret data is error 113 unless a reader is loaded; in that case the empty
            // buffer is appended as-is.
            if (this.encryptedData.f() <= 0 && !this.HasKeyReader())
                throw new ProtocolException(113, PgpNames.Vg(113));

            blob.N(this.encryptedData.C(), this.encryptedData.f());
        }

        protected internal override void ReadSecretKey()
        {
            base.ReadSecretKey();

            // The mirror of WriteSecretKey: the base part is read first, then the usage byte
            // decides how many header fields follow.
            this.secretDataSize = base.Td();
            this.s2kUsage = this.K(1);
            if (this.s2kUsage == 0)
            {
                this.symmetricAlgorithm = 0;
            }
            else if (this.s2kUsage == 0xfe || this.s2kUsage == 0xff)
            {
                this.symmetricAlgorithm = this.K(1);
                this.y(this.s2kSpecifier);
            }
            else
            {
                this.symmetricAlgorithm = this.s2kUsage;
            }

            // The rest of the packet (length -1) is taken as encryptedData without being
            // decrypted.
            this.encryptedData.d();
            ((Packet2)this).P(this.encryptedData, -1);
        }

        private bool HasKeyReader()
        {
            return this.keyReader != null;
        }

        public override String ToString()
        {
            // The text returned is whatever ftp holds after base.ToString() and the appends below.
            base.ToString();

            this.ftp.N("\r\n\tS2K Usage: ");
            this.ftp.d(this.GetS2kUsage());

            this.ftp.N("\r\n\tSecret-Key Encryption: ");
            if (this.GetS2kUsage() == 0x00)
            {
                this.ftp.N("Unencrypted");
            }
            else if (this.GetS2kUsage() == 0xFE || this.GetS2kUsage() == 0xFF)
            {
                this.ftp.N("\r\n\t\tSymmetric Alg: ");
                this.ftp.N(PgpNames.tV(this.GetSymmetricAlgorithm()));
                this.ftp.N("\r\n\t\tS2K: ");
                this.ftp.N(this.s2kSpecifier.ToString());
            }
            else
            {
                this.ftp.N("\r\n\t\tSymmetric Alg: ");
                this.ftp.N(PgpNames.tV(this.GetSymmetricAlgorithm()));
            }

            // Private values are printed with PgpNames.X only when d or DSA/ElGamal x has a
            // nonzero length; otherwise only the length of encryptedData is shown.
            if (this.GetRsaDLength() > 0 || this.GetDsaXLength() > 0)
            {
                switch (this.A())
                {
                    case 1:
                    case 2:
                    case 3:
                        this.ftp.N("\r\n\td: ");
                        PgpNames.X(this.GetRsaD(), this.GetRsaDLength(), this.ftp);
                        this.ftp.N("\r\n\tp: ");
                        PgpNames.X(this.l(), base.f(), this.ftp);
                        this.ftp.N("\r\n\tq: ");
                        PgpNames.X(base.C(), base.Z(), this.ftp);
                        this.ftp.N("\r\n\tu: ");
                        PgpNames.X(this.GetRsaU(), this.GetRsaULength(), this.ftp);
                        break;

                    case 17:
                        this.ftp.N("\r\n\tx: ");
                        PgpNames.X(this.GetDsaX(), this.GetDsaXLength(), this.ftp);
                        break;

                    case 16:
                        this.ftp.N("\r\n\tx: ");
                        PgpNames.X(this.GetDsaX(), this.GetDsaXLength(), this.ftp);
                        break;

                    case 18: // ECDSA
                        this.ftp.N("\r\n\tsk: ");
                        PgpNames.X(this.GetElGamalX(), this.GetElGamalXLength(), this.ftp);
                        break;

                    case 19: // EdDSA
                        this.ftp.N("\r\n\tsk: ");
                        PgpNames.X(this.GetElGamalX(), this.GetElGamalXLength(), this.ftp);
                        break;

                    case 22: // Curve25519
                        this.ftp.N("\r\n\tsk: ");
                        PgpNames.X(this.GetElGamalX(), this.GetElGamalXLength(), this.ftp);
                        break;

                    default:
                        this.ftp.N("\r\n\tUnsupported public-key algorithm");
                        break;
                }
            }
            else
            {
                this.ftp.N("\r\n\t[Encrypted Data] len: ");
                this.ftp.d(encryptedData.f());
            }

            return this.ftp.N();
        }

        /// <summary>
        /// Secret fields are copied only when the source reports 7 or 5, the values the two
        /// constructors set. A source that reports either value but is not a SecretKeyPacket makes
        /// the cast throw.
        /// </summary>
        public override void CopyFrom(KeyPacketBase ccPacket)
        {
            base.CopyFrom(ccPacket);

            // Secert key packet or Secret subkey packet?
            if (((Packet2)ccPacket).f() == 7 || ((Packet2)ccPacket).f() == 5)
            {
                SecretKeyPacket gPgSecretKeyPacket = (SecretKeyPacket)ccPacket;

                this.s2kUsage = gPgSecretKeyPacket.s2kUsage;
                this.symmetricAlgorithm = gPgSecretKeyPacket.symmetricAlgorithm;
                this.s2kSpecifier.CopyFrom(gPgSecretKeyPacket.s2kSpecifier);
                this.encryptedData.NT(gPgSecretKeyPacket.encryptedData);
                this.rsaD.NT(gPgSecretKeyPacket.rsaD);
                this.rsaU.NT(gPgSecretKeyPacket.rsaU);
                this.dsaX.NT(gPgSecretKeyPacket.dsaX);
                this.elGamalX.NT(gPgSecretKeyPacket.elGamalX);
                this.secretDataSize = gPgSecretKeyPacket.secretDataSize;
                // The reader is copied into a new SecretKeyReader through y rather than shared,
                // and a null source reader clears this one.
                if (gPgSecretKeyPacket.keyReader != null)
                {
                    this.keyReader = new SecretKeyReader();
                    this.keyReader.y(gPgSecretKeyPacket.keyReader);
                }
                else
                {
                    this.keyReader = null;
                }
            }
        }
    }
}
