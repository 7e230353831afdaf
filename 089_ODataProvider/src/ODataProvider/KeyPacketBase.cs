// KeyPacketBase, the public-key packet (tag 6) that SecretKeyPacket, SignaturePacket (SecureBlackbox.cs) and PgpTransferableKey
// build on: 088's PublicKeyPacket, versions 2 to 4, RSA, DSA, ElGamal and the curves, under the names those files call. As in
// the twin, several short names hide Packet2's (j the version, H() the exponent, f() the length of p, Z() that of q), and
// Packet2's own are reached by a cast. WriteSecretKey/ReadSecretKey are the body's encoder and decoder (088's EncodeBody and
// DecodeBody), which SecretKeyPacket extends with its secret part; GetSecretDataSize is 088's GetBodyLength, the length of the
// public part.
using System;
using System.Security.Cryptography;

namespace ODataProvider {
    internal class KeyPacketBase : Packet2 {
        private int version = 4;
        private long creationTime;
        private int validDays;
        private byte algorithm = 1;
        private int curveId = -1;
        private readonly ByteBuffer2 modulus = new ByteBuffer2();
        private readonly ByteBuffer2 exponent = new ByteBuffer2();
        // 088's PublicKeyPacket.PrimeP
        protected internal readonly ByteBuffer2 N = new ByteBuffer2();
        // 088's PublicKeyPacket.PrimeQ
        protected internal readonly ByteBuffer2 r = new ByteBuffer2();
        private readonly ByteBuffer2 generator = new ByteBuffer2();
        private readonly ByteBuffer2 publicValue = new ByteBuffer2();
        private readonly ByteBuffer2 ecPoint = new ByteBuffer2();
        private readonly ByteBuffer2 kdfParams = new ByteBuffer2();

        public KeyPacketBase() {
            l(6);
            creationTime = Clock.t();
        }

        // 088's PublicKeyPacket.IsCritical (the version)
        public int j() { ((Packet2)this).H(); return version; }
        public int GetVersion() { return j(); }

        // 088's PublicKeyPacket.EnsureDecoded (the creation time, in milliseconds)
        public long B() { ((Packet2)this).H(); return creationTime; }

        // 088's PublicKeyPacket.GetValidityDays
        public new int S() { ((Packet2)this).H(); return validDays; }

        // 088's PublicKeyPacket.GetAlgorithm / SetAlgorithm
        public byte A() { ((Packet2)this).H(); return algorithm; }
        public void y(byte value) {
            if (algorithm != value) { algorithm = value; E(); }
        }

        // 088's PublicKeyPacket.GetModulus / MarkNeedsDecoding (its length)
        public new byte[] P() { ((Packet2)this).H(); return modulus.C(); }
        public int GetModulusLength() { ((Packet2)this).H(); return modulus.f(); }

        // 088's PublicKeyPacket.GetEncodedLength (the exponent) / GetExponentLength
        public new byte[] H() { ((Packet2)this).H(); return exponent.C(); }
        public int GetExponentLength() { ((Packet2)this).H(); return exponent.f(); }

        // 088's PublicKeyPacket.GetEncoded (p) / MarkDirty (p's length) / SetPrimeP
        public byte[] l() { ((Packet2)this).H(); return N.C(); }
        public new int f() { ((Packet2)this).H(); return N.f(); }
        public new void y(byte[] value, int length) { Set(N, value, length); }

        // 088's PublicKeyPacket.GetPrimeQ / MarkClean (q's length) / SetPrimeQ
        public byte[] C() { ((Packet2)this).H(); return r.C(); }
        public new int Z() { ((Packet2)this).H(); return r.f(); }
        public void g(byte[] value, int length) { Set(r, value, length); }

        // 088's PublicKeyPacket.GetGenerator / GetPublicValue / GetEcPoint
        public byte[] GetGenerator() { ((Packet2)this).H(); return generator.C(); }
        public byte[] GetPublicValue() { ((Packet2)this).H(); return publicValue.C(); }
        public byte[] GetEcPoint() { ((Packet2)this).H(); return ecPoint.C(); }

        // 088's PublicKeyPacket.GetCurveId
        public int Bw() { ((Packet2)this).H(); return curveId; }

        // 088's PublicKeyPacket.GetKdfParams / GetKdfParamsLength
        public byte[] BO() { ((Packet2)this).H(); return kdfParams.C(); }
        public int BU() { ((Packet2)this).H(); return kdfParams.f(); }

        // 088's PublicKeyPacket's setters: the value replaces the old one
        private void Set(ByteBuffer2 field, byte[] value, int length) {
            field.d();
            field.y(value, length);
            E();
        }

        // 088's PublicKeyPacket.GetBodyLength: the public part's length (SecretKeyPacket gives where its secret part starts)
        public virtual int GetSecretDataSize() { return GetDataLength(); }
        public int GetPublicBodyLength() { return GetSecretDataSize(); }

        // 088's PublicKeyPacket.GetKeyParameters
        public object BA() {
            CheckVersion(j());
            switch (A()) {
                case 1:
                case 2:
                case 3:
                    return new RSAParameters { Modulus = P(), Exponent = H() };
                case 17:
                    return new DSAParameters { Y = GetPublicValue(), P = l(), G = GetGenerator(), Q = C() };
                case 16:
                    if (Buffers.hdr) throw new ProtocolException(109, "ElGamal is not a FIPS compliant algorithm.");
                    return new ElGamalParameters { P = l(), G = GetGenerator(), Y = GetPublicValue() };
                case 18:
                case 19:
                case 22: {
                    CurveKey key = new CurveKey { CurveId = Bw() };
                    if (key.HasPrefix()) key.PublicKey = PgpNames.StripPointPrefix(GetEcPoint());
                    else key.Decode(GetEcPoint());
                    return key;
                }
                default:
                    throw new ProtocolException(109, "Unsupport public-key algorithms: " + PgpNames.UW(A()));
            }
        }
        public object GetPublicKey() { return BA(); }

        // 088's PublicKeyPacket.SetKeyParameters: the public values and the algorithm of a key's parameters
        public virtual void SetKeyParameters(object keyParameters) {
            if (keyParameters is RSAParameters rsa) {
                int start = 0;
                while (start < rsa.Modulus.Length - 1 && rsa.Modulus[start] == 0) start++;
                Set(modulus, rsa.Modulus.AsSpan(start).ToArray(), rsa.Modulus.Length - start);
                Set(exponent, rsa.Exponent, rsa.Exponent.Length);
                y((byte)1);
            } else if (keyParameters is DSAParameters dsa) {
                Set(publicValue, dsa.Y, dsa.Y.Length);
                Set(N, dsa.P, dsa.P.Length);
                Set(generator, dsa.G, dsa.G.Length);
                Set(r, dsa.Q, dsa.Q.Length);
                y((byte)17);
            } else if (keyParameters is ElGamalParameters elGamal) {
                if (Buffers.hdr) throw new ProtocolException(109, "ElGamal is not a FIPS compliant algorithm.");
                Set(N, elGamal.P, elGamal.P.Length);
                Set(generator, elGamal.G, elGamal.G.Length);
                Set(publicValue, elGamal.Y, elGamal.Y.Length);
                y((byte)16);
            } else if (keyParameters is CurveKey curve) {
                // an Edwards or Montgomery key is its raw public key with the 0x40 prefix; its curve is taken too (088's
                // branch leaves the old one, so such a key could not be written)
                curveId = curve.CurveId;
                if (curve.Tr() || curve.Z()) {
                    byte[] point = PgpNames.AddPointPrefix(curve.PublicKey);
                    Set(ecPoint, point, point.Length);
                    y(curve.Z() ? (byte)18 : (byte)22);
                } else {
                    byte[] point = curve.Encode();
                    Set(ecPoint, point, point.Length);
                    y((byte)19);
                }
            } else {
                throw new ProtocolException(109, "Unsupport public-key algorithms: " + PgpNames.UW(A()));
            }
        }

        // 088's PublicKeyPacket.WriteKeyId: v4 the last 8 bytes of the fingerprint, v2/v3 those of the modulus
        public void m(ByteBuffer2 keyId) {
            CheckVersion(j());
            byte[] source;
            if (j() == 4) {
                ByteBuffer2 fingerprint = new ByteBuffer2();
                Q(fingerprint);
                source = fingerprint.C();
            } else {
                source = P();
            }
            keyId.y(source.AsSpan(source.Length - 8).ToArray(), 8);
        }
        public void GetKeyId(ByteBuffer2 keyId) { m(keyId); }

        // 088's PublicKeyPacket.ComputeFingerprint: v4 SHA-1 of 0x99, the 2-octet length and the public part; v2/v3 MD5 of n and e
        public void Q(ByteBuffer2 output) {
            CheckVersion(j());
            ByteBuffer2 data = new ByteBuffer2();
            if (j() == 4) {
                data.TN(0x99);
                bx(data, GetSecretDataSize(), 2);
                data.y(GetData(), GetSecretDataSize());
            } else {
                data.E(P());
                data.E(H());
            }
            output.E(j() == 4 ? SHA1.HashData(data.C()) : MD5.HashData(data.C()));
        }

        private static void CheckVersion(int value) {
            if (value != 2 && value != 3 && value != 4) {
                throw new ProtocolException(108, "Do not support version " + value + " public key or public-subkey packet");
            }
        }

        protected internal override void WriteBody(ByteBuffer2 output) { WriteSecretKey(output); }

        protected internal override void ReadBody() { ReadSecretKey(); }

        // 088's PublicKeyPacket.EncodeBody
        protected internal virtual void WriteSecretKey(ByteBuffer2 output) {
            CheckVersion(version);
            bx(output, version, 1);
            WriteTime(output, creationTime);
            if (version == 3) bx(output, validDays, 2);
            bx(output, algorithm, 1);
            switch (algorithm) {
                case 1:
                case 2:
                case 3:
                    bp(output, modulus.C(), modulus.f());
                    bp(output, exponent.C(), exponent.f());
                    return;
                case 17:
                    bp(output, N.C(), N.f());
                    bp(output, r.C(), r.f());
                    bp(output, generator.C(), generator.f());
                    bp(output, publicValue.C(), publicValue.f());
                    return;
                case 16:
                    bp(output, N.C(), N.f());
                    bp(output, generator.C(), generator.f());
                    bp(output, publicValue.C(), publicValue.f());
                    return;
                case 18:
                case 19:
                case 22:
                    WriteLengthPrefixed(output, PgpNames.CurveOid(curveId));
                    bp(output, ecPoint.C(), ecPoint.f());
                    if (algorithm == 18) {
                        // ECDH's KDF parameters (size, reserved, hash, cipher); SHA256 and AES256 when none were read or set, as the twin
                        output.E(kdfParams.f() == 4 ? kdfParams.C() : new byte[] { 3, 1, 8, 9 });
                    }
                    return;
                default:
                    throw new ProtocolException(109, "Unsupport public-key algorithms: " + PgpNames.UW(algorithm));
            }
        }

        // 088's PublicKeyPacket.DecodeBody: an unknown algorithm leaves the key values empty
        protected internal virtual void ReadSecretKey() {
            version = K(1);
            CheckVersion(version);
            creationTime = ReadTime();
            if (version == 2 || version == 3) validDays = K(2);
            algorithm = (byte)K(1);
            switch (algorithm) {
                case 1:
                case 2:
                case 3:
                    Read(modulus, exponent);
                    return;
                case 17:
                    Read(N, r, generator, publicValue);
                    return;
                case 16:
                    Read(N, generator, publicValue);
                    return;
                case 18:
                case 19:
                case 22: {
                    ByteBuffer2 oid = new ByteBuffer2();
                    ReadLengthPrefixed(oid);
                    Read(ecPoint);
                    curveId = PgpNames.CurveCode(oid.C());
                    if (algorithm == 18) {
                        int size = K(1);
                        kdfParams.d();
                        kdfParams.TN((byte)size);
                        P(kdfParams, size);
                        if (kdfParams.f() != 4) throw new ProtocolException(145, "Invalid KDF parameters.");
                    }
                    return;
                }
            }
        }

        private void Read(params ByteBuffer2[] fields) {
            foreach (ByteBuffer2 field in fields) {
                field.d();
                i(field);
            }
        }

        // 088's PublicKeyPacket.ToString
        public override string ToString() {
            base.ToString();
            ByteBuffer2 value = new ByteBuffer2();
            m(value);
            ftp.N("\r\n\tKeyId: ");
            PgpNames.X(value.C(), value.f(), ftp);
            value.d();
            Q(value);
            ftp.N("\r\n\tFingerPrint: ");
            PgpNames.X(value.C(), value.f(), ftp);
            ftp.N("\r\n\tVersion: ");
            ftp.d(j());
            ftp.N("\r\n\tCreated Time: ");
            PgpNames.AppendTime(B(), "dd-MMM-yyyy HH:mm:ss", ftp);
            if (j() == 2 || j() == 3) {
                ftp.N("\r\n\tExpire Days: ");
                ftp.d(S());
            }
            ftp.N("\r\n\tAlgorithm: ");
            ftp.N(PgpNames.UW(A()));
            switch (A()) {
                case 1:
                case 2:
                case 3:
                    Describe("n", modulus);
                    Describe("e", exponent);
                    break;
                case 17:
                    Describe("p", N);
                    Describe("q", r);
                    Describe("g", generator);
                    Describe("y", publicValue);
                    break;
                case 16:
                    Describe("p", N);
                    Describe("g", generator);
                    Describe("y", publicValue);
                    break;
                case 18:
                case 19:
                case 22:
                    ftp.N("\r\n\tCurve name: ");
                    ftp.N(PgpNames.CurveName(Bw()));
                    Describe("EC point", ecPoint);
                    break;
                default:
                    ftp.N("\r\n\tUnsupported public-key algorithm!!!");
                    break;
            }
            return ftp.N();
        }

        private void Describe(string name, ByteBuffer2 field) {
            ftp.N("\r\n\t" + name + ": ");
            PgpNames.X(field.C(), field.f(), ftp);
        }

        // 088's PublicKeyPacket.CopyAllFrom: the packet state and every key value
        public virtual void CopyFrom(KeyPacketBase that) {
            CopyState(that, -1);
            version = that.version;
            creationTime = that.creationTime;
            validDays = that.validDays;
            algorithm = that.algorithm;
            curveId = that.curveId;
            ByteBuffer2[] mine = { modulus, exponent, N, r, generator, publicValue, ecPoint, kdfParams };
            ByteBuffer2[] theirs = { that.modulus, that.exponent, that.N, that.r, that.generator, that.publicValue, that.ecPoint, that.kdfParams };
            for (int k = 0; k < mine.Length; k++) {
                mine[k].d();
                mine[k].NT(theirs[k]);
            }
        }
    }
}
