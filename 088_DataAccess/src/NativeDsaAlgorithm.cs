/*
 * Keeps one native DSA key handle, filled either by importing DSAParameters or by creating a new
 * key, and offers export, signing and verification on it. ImportParameters builds a key blob whose
 * layout depends on P's bit length: one layout covers 512 to 1024 bits and another covers 1025 to
 * 3072 bits. ExportKey parses the same two layouts back into DSAParameters and matches each blob
 * by its leading four bytes. keyHandle is the shared state: ImportParameters and CreateKey replace
 * it, ClearKey releases it, and SignHash and VerifySignature throw while it is zero. Native status
 * codes go through ThrowOnError, which turns each nonzero code into an EdiException.
 */
namespace DataAccess
{
    using System;
    using System.Security.Cryptography;

    internal sealed partial class NativeDsaAlgorithm : DsaProvider
    {
        /// <summary>
        /// Zero means no key is loaded. ExportParametersCore creates a key on demand in that case.
        /// </summary>
        private IntPtr keyHandle = IntPtr.Zero;
        private static string algorithmName = "DSA";
        /// <summary>
        /// Holds the last imported or exported values. GetParameters returns it without touching
        /// the handle.
        /// </summary>
        private DSAParameters parameters;

        public void SetParameters(DSAParameters dsaParameters)
        {
            this.ImportParameters(dsaParameters);
        }

        public void ClearKey()
        {
            if (this.keyHandle != IntPtr.Zero)
            {
                // Releases the handle and resets it, then nulls every parameter array, so
                // GetParameters afterwards returns an empty struct.
                NCryptNativeMethods.D(ref this.keyHandle);
                this.keyHandle = IntPtr.Zero;
            }
            this.parameters.P = null;
            this.parameters.Q = null;
            this.parameters.G = null;
            this.parameters.Y = null;
            this.parameters.X = null;
            this.parameters.J = null;
            this.parameters.Seed = null;
            this.parameters.Counter = 0;
        }

        public DSAParameters GetParameters()
        {
            return this.parameters;
        }

        public DSAParameters ExportParametersWithKeySize(int keySize)
        {
            return this.ExportParametersCore(keySize, true);
        }

        public void ImportParameters(DSAParameters dsaParameters)
        {
            uint num = 0;
            // The struct is stored before CryptoFactory.LN runs on the stored copy, and the blob
            // below is built from that copy.
            this.parameters = dsaParameters;
            CryptoFactory.LN(ref this.parameters);
            IntPtr zero = IntPtr.Zero;
            // Any existing key is released first, so a failed import leaves the object with no
            // key, not the old one.
            if (this.keyHandle != IntPtr.Zero)
            {
                NCryptNativeMethods.D(ref this.keyHandle);
                this.keyHandle = IntPtr.Zero;
            }
            num = NCryptNativeMethods.x(out zero, NCryptNativeMethods.K, 0);
            if (num != 0)
            {
                this.ThrowOnError(num);
            }
            byte[] blobMagic;
            string bsBlobType;
            ByteBuilder builder = new ByteBuilder();
            // P's size in bits picks the layout. For example, P of 128 bytes is 1024 bits and
            // takes the first branch, while 256 bytes is 2048 bits and takes the second. Anything
            // under 512 or over 3072 bits throws.
            int bufLen = this.parameters.P.Length * 8;
            if ((bufLen >= 0x200) && (bufLen <= 0x400))
            {
                // A non-empty X selects the private magic and blob type; otherwise the public ones
                // are used, and X is not written.
                if ((this.parameters.X != null) && (this.parameters.X.Length != 0))
                {
                    blobMagic = CngNativeMethods.bsh;
                    bsBlobType = CngNativeMethods.bsr;
                }
                else
                {
                    blobMagic = CngNativeMethods.w;
                    bsBlobType = CngNativeMethods.j;
                }
                builder.C(blobMagic);
                // The value passed is bufLen/8, which equals P.Length in bytes.
                builder.C(StringUtil2.Ge(bufLen / 8, 4));
                if ((this.parameters.Seed != null) && (this.parameters.Seed.Length != 0))
                {
                    builder.C(StringUtil2.GJ(this.parameters.Counter, 4));
                    builder.C(this.parameters.Seed);
                }
                else
                {
                    // Without a seed, four 0xff bytes fill the counter position and Q.Length 0xff
                    // bytes fill the seed position. Those four bytes read back as -1, which
                    // ExportKey turns back into no seed.
                    builder.C(new byte[] { 0xff, 0xff, 0xff, 0xff });
                    for (int i = 0; i < this.parameters.Q.Length; i++)
                    {
                        builder.D(0xff);
                    }
                }
                // Field order after the header is Q, P, G, Y, then X for private keys. ExportKey
                // reads them in this order.
                builder.C(this.parameters.Q);
                builder.C(this.parameters.P);
                builder.C(this.parameters.G);
                builder.C(this.parameters.Y);
                if (blobMagic == CngNativeMethods.bsh)
                {
                    builder.C(this.parameters.X);
                }
            }
            else if ((bufLen > 0x400) && (bufLen <= 0xc00))
            {
                if ((this.parameters.X != null) && (this.parameters.X.Length != 0))
                {
                    blobMagic = CngNativeMethods.V;
                    bsBlobType = CngNativeMethods.bsr;
                }
                else
                {
                    blobMagic = CngNativeMethods.s;
                    bsBlobType = CngNativeMethods.j;
                }
                builder.C(blobMagic);
                builder.C(StringUtil2.Ge(bufLen / 8, 4));
                // Two fields of value 1 follow the key length. ExportKey skips over them without
                // reading them.
                builder.C(StringUtil2.Ge(1L, 4));
                builder.C(StringUtil2.Ge(1L, 4));
                if ((this.parameters.Seed != null) && (this.parameters.Seed.Length != 0))
                {
                    // With a seed, the order is seed length, Q length, counter, then the seed
                    // bytes. ExportKey reads these from offsets 16, 20, 24 and 28.
                    builder.C(StringUtil2.Ge(this.parameters.Seed.Length, 4));
                    builder.C(StringUtil2.Ge(this.parameters.Q.Length, 4));
                    builder.C(StringUtil2.GJ(this.parameters.Counter, 4));
                    builder.C(this.parameters.Seed);
                }
                else
                {
                    // Without a seed, Q.Length fills both length fields, matching the Q.Length
                    // filler bytes written after the 0xff counter.
                    builder.C(StringUtil2.Ge(this.parameters.Q.Length, 4));
                    builder.C(StringUtil2.Ge(this.parameters.Q.Length, 4));
                    builder.C(new byte[] { 0xff, 0xff, 0xff, 0xff });
                    for (int j = 0; j < this.parameters.Q.Length; j++)
                    {
                        builder.D(0xff);
                    }
                }
                builder.C(this.parameters.Q);
                builder.C(this.parameters.P);
                builder.C(this.parameters.G);
                builder.C(this.parameters.Y);
                if (blobMagic == CngNativeMethods.V)
                {
                    builder.C(this.parameters.X);
                }
            }
            else
            {
                throw new EdiException("Inner Error: Unsupported key size");
            }
            try
            {
                // Imports the assembled blob into keyHandle. The temporary handle held in zero is
                // released in the finally block whether or not the import succeeds.
                num = NCryptNativeMethods.E(zero, IntPtr.Zero, bsBlobType, IntPtr.Zero, out this.keyHandle, builder.g(), builder.U(), 0);
                if (num != 0)
                {
                    this.ThrowOnError(num);
                }
            }
            finally
            {
                NCryptNativeMethods.D(ref zero);
            }
        }

        public DSAParameters ExportParametersCore(int keySize, bool includePrivateParameters)
        {
            // A key is created only when none is loaded. The export at 409 then overwrites the
            // stored parameters, and the struct is returned by value.
            if (this.keyHandle == IntPtr.Zero)
            {
                this.CreateKey(keySize);
            }
            this.ExportKey(includePrivateParameters, ref this.parameters);
            return this.parameters;
        }

        private void CreateKey(int keySize)
        {
            uint num = 0;
            IntPtr zero = IntPtr.Zero;
            if (this.keyHandle != IntPtr.Zero)
            {
                NCryptNativeMethods.D(ref this.keyHandle);
            }
            try
            {
                num = NCryptNativeMethods.x(out zero, NCryptNativeMethods.K, 0);
                if (num != 0)
                {
                    this.ThrowOnError(num);
                }
                string bsAlgID = algorithmName;
                num = NCryptNativeMethods.I(zero, out this.keyHandle, bsAlgID, null, 0, 0);
                if (num != 0)
                {
                    this.ThrowOnError(num);
                }
                // "Export Policy" and "Length" are both set on the new handle before the call at
                // 449.
                byte[] buffer = BitConverter.GetBytes(NCryptNativeMethods.G);
                num = NCryptNativeMethods.k(this.keyHandle, "Export Policy", buffer, buffer.Length, 0x80000000u);
                if (num != 0)
                {
                    this.ThrowOnError(num);
                }
                // A keySize of zero or less skips the Length property entirely.
                if (keySize > 0)
                {
                    byte[] pbInput = BitConverter.GetBytes(keySize);
                    num = NCryptNativeMethods.k(this.keyHandle, "Length", pbInput, pbInput.Length, 0u);
                    if (num != 0)
                    {
                        this.ThrowOnError(num);
                    }
                }
                num = NCryptNativeMethods.T(this.keyHandle, 0);
                if (num != 0)
                {
                    this.ThrowOnError(num);
                }
            }
            finally
            {
                NCryptNativeMethods.D(ref zero);
            }
        }

        private void ExportKey(bool includePrivateParameters, ref DSAParameters d)
        {
            uint num = 0;
            int cbOutput = 0;
            string bsBlobType = includePrivateParameters ? CngNativeMethods.bsr : CngNativeMethods.j;
            // First call with a null buffer only reports cbOutput; the second fills a buffer of
            // that size.
            num = NCryptNativeMethods.s(this.keyHandle, IntPtr.Zero, bsBlobType, IntPtr.Zero, null, 0, out cbOutput, 0);
            if (num != 0)
            {
                this.ThrowOnError(num);
            }
            byte[] inBuff = new byte[cbOutput];
            num = NCryptNativeMethods.s(this.keyHandle, IntPtr.Zero, bsBlobType, IntPtr.Zero, inBuff, inBuff.Length, out cbOutput, 0);
            if (num != 0)
            {
                this.ThrowOnError(num);
            }
            d = new DSAParameters();
            string str2 = "";
            int sourceIndex = 0;
            bool flag = false;
            // The first four bytes must match one of four magic constants. w and bsh select the
            // first layout, s and V select the second (flag true), and str2 records whether the
            // blob is private. Any other magic throws.
            if (ByteBuilder.a(inBuff, 0, CngNativeMethods.w, sourceIndex, 4))
            {
                str2 = CngNativeMethods.j;
            }
            else if (ByteBuilder.a(inBuff, 0, CngNativeMethods.bsh, sourceIndex, 4))
            {
                str2 = CngNativeMethods.bsr;
            }
            else if (ByteBuilder.a(inBuff, 0, CngNativeMethods.s, sourceIndex, 4))
            {
                flag = true;
                str2 = CngNativeMethods.j;
            }
            else
            {
                if (!ByteBuilder.a(inBuff, 0, CngNativeMethods.V, sourceIndex, 4))
                {
                    throw new EdiException("Specified DSA keys are invalid.");
                }
                flag = true;
                str2 = CngNativeMethods.bsr;
            }
            sourceIndex += 4;
            if (!flag)
            {
                // First layout: key length at 4, counter at 8, 20-byte seed at 12, 20-byte Q at
                // 32, then P, G and Y. For key length 128, P is at 52, G at 180, Y at 308, and a
                // private X at 436.
                int num3 = (int) StringUtil2.gg(inBuff, sourceIndex, 4);
                sourceIndex += 4;
                d.Counter = (int) StringUtil2.ga(inBuff, sourceIndex, 4);
                sourceIndex += 4;
                d.Seed = new byte[20];
                Array.Copy(inBuff, sourceIndex, d.Seed, 0, 20);
                sourceIndex += 20;
                d.Q = new byte[20];
                Array.Copy(inBuff, sourceIndex, d.Q, 0, 20);
                sourceIndex += 20;
                d.P = new byte[num3];
                Array.Copy(inBuff, sourceIndex, d.P, 0, num3);
                sourceIndex += num3;
                d.G = new byte[num3];
                Array.Copy(inBuff, sourceIndex, d.G, 0, num3);
                sourceIndex += num3;
                d.Y = new byte[num3];
                Array.Copy(inBuff, sourceIndex, d.Y, 0, num3);
                sourceIndex += num3;
                if (str2 == CngNativeMethods.bsr)
                {
                    d.X = new byte[20];
                    Array.Copy(inBuff, sourceIndex, d.X, 0, 20);
                }
            }
            else
            {
                // Second layout: key length at 4, and the skip of 12 passes the key length and the
                // two fixed fields. Seed length is at 16, Q length at 20, counter at 24, and the
                // seed starts at 28. Q and X share the Q length.
                int num4 = (int) StringUtil2.gg(inBuff, sourceIndex, 4);
                sourceIndex += 12;
                int num5 = (int) StringUtil2.gg(inBuff, sourceIndex, 4);
                sourceIndex += 4;
                int num6 = (int) StringUtil2.gg(inBuff, sourceIndex, 4);
                sourceIndex += 4;
                d.Counter = (int) StringUtil2.ga(inBuff, sourceIndex, 4);
                sourceIndex += 4;
                d.Seed = new byte[num5];
                Array.Copy(inBuff, sourceIndex, d.Seed, 0, num5);
                sourceIndex += num5;
                d.Q = new byte[num6];
                Array.Copy(inBuff, sourceIndex, d.Q, 0, num6);
                sourceIndex += num6;
                d.P = new byte[num4];
                Array.Copy(inBuff, sourceIndex, d.P, 0, num4);
                sourceIndex += num4;
                d.G = new byte[num4];
                Array.Copy(inBuff, sourceIndex, d.G, 0, num4);
                sourceIndex += num4;
                d.Y = new byte[num4];
                Array.Copy(inBuff, sourceIndex, d.Y, 0, num4);
                sourceIndex += num4;
                if (str2 == CngNativeMethods.bsr)
                {
                    d.X = new byte[num6];
                    Array.Copy(inBuff, sourceIndex, d.X, 0, num6);
                }
            }
            // A counter of -1 marks the 0xff filler written on import, so the seed is dropped and
            // the counter reset to 0.
            if (d.Counter == -1)
            {
                d.Counter = 0;
                d.Seed = null;
            }
        }

        public byte[] SignHash(byte[] hash, string hashAlgorithm, int flags)
        {
            byte[] buffer = null;
            uint num = 0;
            int pcbResult = 0;
            if (this.keyHandle == IntPtr.Zero)
            {
                throw new EdiException("Specified DSA keys are invalid.");
            }
            // Same two-call pattern: the first call sizes the signature, and the second writes it
            // into a buffer of that size.
            num = NCryptNativeMethods.m(this.keyHandle, IntPtr.Zero, hash, hash.Length, null, 0, out pcbResult, 0);
            if (num != 0)
            {
                this.ThrowOnError(num);
            }
            buffer = new byte[pcbResult];
            num = NCryptNativeMethods.m(this.keyHandle, IntPtr.Zero, hash, hash.Length, buffer, buffer.Length, out pcbResult, 0);
            if (num != 0)
            {
                this.ThrowOnError(num);
            }
            return buffer;
        }

        public bool VerifySignature(byte[] signature, byte[] hash, string hashAlgorithm)
        {
            if (this.keyHandle == IntPtr.Zero)
            {
                throw new EdiException("Specified DSA keys are invalid.");
            }
            // Any nonzero status yields false instead of an exception, so an invalid signature and
            // other failures look the same to callers.
            return (NCryptNativeMethods.a(this.keyHandle, IntPtr.Zero, hash, hash.Length, signature, signature.Length, 0) == 0);
        }

        private void ThrowOnError(uint status)
        {
            // Status 0 returns quietly, although every caller already checks for nonzero before
            // calling.
            if (status == 0)
            {
                return;
            }
            if (status == 0x80090026)
            {
                throw new EdiException("Inner Error: The supplied handle is invalid.");
            }
            if (status == 0x80090028)
            {
                throw new EdiException("Inner Error: The buffer supplied to a function was too small.");
            }
            if (status == 0x80090029)
            {
                throw new EdiException("Inner Error: The requested operation is not supported.");
            }
            if (status == 0x80090027)
            {
                throw new EdiException("Inner Error: The parameter is incorrect.");
            }
            // Unlisted codes are formatted as lowercase hex; for example, 0x8009000f gives "Inner
            // Error: 0x8009000f".
            throw new EdiException("Inner Error: 0x" + Convert.ToString((long) status, 16));
        }
    }
}
