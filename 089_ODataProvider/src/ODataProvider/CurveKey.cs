// The key values 089's PGP key packets hand out by algorithm (KeyPacketBase.BA, SecretKeyPacket.ExtractKeyParameters), beside
// .NET's RSAParameters and DSAParameters: ElGamalParameters is 088's ElGamalKey (W the secret x, the one member 089 names;
// P, G, Y the public values), CurveKey 088's SshKeyBlob (x the raw secret of an Edwards or Montgomery key, J the scalar of a
// Weierstrass one, Z() a Montgomery curve, Tr() an EdDSA curve: the members SecretKeyPacket calls; CurveId, PublicKey, PointX
// and PointY, named by no 089 caller, like 088's bmw/bmu/f/L). Curve codes as 088's OpenPgpUtil: 0 P-256, 1 P-384, 2 P-521,
// 3 Ed25519, 4 Ed448, 5 Curve25519, 6 Curve448, 10 secp256k1, 14/16/17 brainpoolP256r1/P384r1/P512r1.
using System;
using System.Security.Cryptography;
using Org.BouncyCastle.Asn1.X9;

namespace ODataProvider {
    internal struct ElGamalParameters {
        public byte[] P;
        public byte[] G;
        public byte[] Y;
        // 088's ElGamalKey.f: the secret x
        public byte[] W;
    }

    internal sealed partial class CurveKey {
        public int CurveId;
        public byte[] PublicKey;
        public byte[] PointX;
        public byte[] PointY;
        // 088's SshKeyBlob.bmv: the raw secret
        public byte[] x;
        // 088's SshKeyBlob.m: the scalar
        public byte[] J;

        // 088's SshKeyBlob.n(): a Montgomery curve (Curve25519, Curve448)
        public bool Z() { return CurveId == 5 || CurveId == 6; }

        // 088's SshKeyBlob.CC(): an EdDSA curve (Ed25519, Ed448)
        public bool Tr() { return CurveId == 3 || CurveId == 4; }

        // 088's SshKeyBlob.Cy(): the 25519 curves, whose OpenPGP point carries the 0x40 prefix
        public bool HasPrefix() { return CurveId == 3 || CurveId == 5; }

        // 088's SshKeyBlob.n(point): a SEC 1 point into PointX and PointY
        public void Decode(byte[] point) {
            X9ECParameters curve = Curve();
            Org.BouncyCastle.Math.EC.ECPoint q = curve.Curve.DecodePoint(point).Normalize();
            PointX = q.AffineXCoord.GetEncoded();
            PointY = q.AffineYCoord.GetEncoded();
        }

        // 088's SshKeyBlob.R(false): the uncompressed point 04 X Y
        public byte[] Encode() {
            byte[] point = new byte[1 + PointX.Length + PointY.Length];
            point[0] = 4;
            Array.Copy(PointX, 0, point, 1, PointX.Length);
            Array.Copy(PointY, 0, point, 1 + PointX.Length, PointY.Length);
            return point;
        }

        // 088's SshKeyBlob.Curve
        private X9ECParameters Curve() {
            string name = PgpNames.CurveName(CurveId);
            X9ECParameters curve = name.Length == 0 || Tr() || Z() ? null : ECNamedCurveTable.GetByName(name);
            if (curve == null) throw new CryptographicException("Unsupported curve: " + CurveId);
            return curve;
        }
    }

    internal static partial class PgpNames {
        private static readonly byte[][] CurveOids = {
            new byte[] { 0x2A, 0x86, 0x48, 0xCE, 0x3D, 0x03, 0x01, 0x07 },
            new byte[] { 0x2B, 0x81, 0x04, 0x00, 0x22 },
            new byte[] { 0x2B, 0x81, 0x04, 0x00, 0x23 },
            new byte[] { 0x2B, 0x06, 0x01, 0x04, 0x01, 0xDA, 0x47, 0x0F, 0x01 },
            new byte[] { 0x2B, 0x06, 0x01, 0x04, 0x01, 0x97, 0x55, 0x01, 0x05, 0x01 },
            new byte[] { 0x2B, 0x81, 0x04, 0x00, 0x0A },
            new byte[] { 0x2B, 0x24, 0x03, 0x03, 0x02, 0x08, 0x01, 0x01, 0x07 },
            new byte[] { 0x2B, 0x24, 0x03, 0x03, 0x02, 0x08, 0x01, 0x01, 0x0B },
            new byte[] { 0x2B, 0x24, 0x03, 0x03, 0x02, 0x08, 0x01, 0x01, 0x0D },
        };
        private static readonly int[] CurveCodes = { 0, 1, 2, 3, 5, 10, 14, 16, 17 };
        private static readonly string[] CurveNames = { "secp256r1", "secp384r1", "secp521r1", "Ed25519", "Curve25519", "secp256k1", "brainpoolP256r1", "brainpoolP384r1", "brainpoolP512r1" };

        // 088's OpenPgpUtil.GetEccAlgorithmId: -1 for an unknown OID
        public static int CurveCode(byte[] oid) {
            for (int i = 0; i < CurveOids.Length; i++) {
                if (CurveOids[i].AsSpan().SequenceEqual(oid)) return CurveCodes[i];
            }
            return -1;
        }

        // 088's OpenPgpUtil.GetEccOidBytes: an unknown code is error 0x90
        public static byte[] CurveOid(int curve) {
            int i = Array.IndexOf(CurveCodes, curve);
            if (i < 0) throw new ProtocolException(0x90, "Unknown ecc algorithm: " + curve + ".");
            return CurveOids[i];
        }

        // 088's OpenPgpUtil.GetCurveName: "" for an unknown code
        public static string CurveName(int curve) {
            int i = Array.IndexOf(CurveCodes, curve);
            return i < 0 ? "" : CurveNames[i];
        }

        // 088's OpenPgpUtil.StripEdPointPrefix
        public static byte[] StripPointPrefix(byte[] point) {
            if (point.Length == 0 || point[0] != 0x40) throw new ProtocolException(0x6d, "Unsupported EdDSA point format.");
            return point.AsSpan(1).ToArray();
        }

        // 088's OpenPgpUtil.AddEdPointPrefix
        public static byte[] AddPointPrefix(byte[] point) {
            byte[] prefixed = new byte[point.Length + 1];
            prefixed[0] = 0x40;
            Array.Copy(point, 0, prefixed, 1, point.Length);
            return prefixed;
        }
    }
}
