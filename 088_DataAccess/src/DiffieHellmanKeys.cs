/*
 * Generates Diffie-Hellman key pairs and derives shared secrets through native handles, packing
 * the prime, the generator and the key values into byte blobs that are laid out by offset.
 * GenerateKeyPair opens a handle, imports a 12+2n parameter blob, reads back an exported blob, and
 * returns two n-byte slices cut from fixed offsets. DeriveSecretFromKeys and DeriveSecret only
 * fill in defaults and forward to DeriveSecretWithKdf. DeriveSecretWithKdf imports two blobs of
 * 8+3n and 8+4n bytes, combines the handles, and pulls the derived bytes out with a size-query
 * call followed by a fill call. Every native handle and unmanaged buffer is released in a finally
 * block.
 */
namespace DataAccess
{
    using System;
    using System.Runtime.InteropServices;

    internal sealed class DiffieHellmanKeys
    {
        public static BigNumber[] GenerateKeyPair(BigNumber generator, BigNumber prime, int keySize)
        {
            IntPtr zero = IntPtr.Zero;
            IntPtr zero2 = IntPtr.Zero;
            // n is the width in bytes of every field. For example, keySize 2048 gives 256; integer
            // division drops leftover bits, so 2050 also gives 256.
            int num = keySize / 8;
            if (num > 0x200)
            {
                // 0x200 bytes is 512, which is 4096 bits, the limit the message states.
                throw new EdiException(0x3ec, "The DH key size should less than or equal to 4096 bits.");
            }
            // Prime and generator are both brought to n bytes through CryptoFactory.LY, so the
            // fixed-width copies below can take exactly n bytes from each.
            byte[] buffer1 = CryptoFactory.LY(num, prime.k());
            byte[] buffer2 = CryptoFactory.LY(num, generator.k());
            if (CngNativeMethods.a(out zero, CngNativeMethods.G, (string) null, 0) != 0)
            {
                throw new EdiException(0x3eb, "Cannot open Diffie Hellman algorithm provider.");
            }
            try
            {
                // The requested size is passed back in bits (n*8), so a keySize that is not a
                // multiple of 8 is rounded down here.
                if (CngNativeMethods.T(zero, out zero2, num * 8, 0) != 0)
                {
                    throw new EdiException(0x3ec, "Cannot generate Diffie Hellman key pair.");
                }
                // Blob layout: 4-byte total length, 4 bytes from CngNativeMethods.u, 4-byte n,
                // then the prime and the generator at n bytes each. For n = 256 that is 12 + 512 =
                // 524 bytes. BitConverter writes the integers in the platform's byte order.
                int count = 12 + (num * 2);
                byte[] buffer3 = new byte[count];
                byte[] buffer4 = BitConverter.GetBytes(count);
                byte[] buffer5 = BitConverter.GetBytes(num);
                int destinationIndex = 0;
                Array.Copy(buffer4, 0, buffer3, destinationIndex, 4);
                destinationIndex += 4;
                Array.Copy(CngNativeMethods.u, 0, buffer3, destinationIndex, 4);
                destinationIndex += 4;
                Array.Copy(buffer5, 0, buffer3, destinationIndex, 4);
                destinationIndex += 4;
                Array.Copy(buffer1, 0, buffer3, destinationIndex, num);
                destinationIndex += num;
                Array.Copy(buffer2, 0, buffer3, destinationIndex, num);
                destinationIndex += num;
                // The parameter blob is imported before the call at 49, and a failure at either
                // step throws with a 0x3ec code.
                if (CngNativeMethods.J(zero2, CngNativeMethods.I, buffer3, 0) != 0)
                {
                    throw new EdiException(0x3ec, "Cannot import Diffie Hellman parameters.");
                }
                if (CngNativeMethods.R(zero2, 0) != 0)
                {
                    throw new EdiException(0x3ec, "Cannot generate Diffie Hellman key pair.");
                }
                // Sizing pattern: the first call passes a null buffer only to learn pcbResult, and
                // the second call fills a buffer of exactly that size.
                int pcbResult = 0;
                if (CngNativeMethods.r(zero2, IntPtr.Zero, CngNativeMethods.m, null, 0, out pcbResult, 0) != 0)
                {
                    throw new EdiException(0x3ec, "Cannot generate Diffie Hellman key pair.");
                }
                byte[] buffer6 = new byte[pcbResult];
                if (CngNativeMethods.r(zero2, IntPtr.Zero, CngNativeMethods.m, buffer6, buffer6.Length, out pcbResult, 0) != 0)
                {
                    throw new EdiException(0x3ec, "Cannot generate Diffie Hellman key pair.");
                }
                // The field width is read from the four bytes at offset 4 of the exported blob.
                // Fields start after an 8-byte header, so the slices taken are at 8+2w and 8+3w.
                int num6 = (int) StringUtil2.gg(buffer6, 4, 4);
                byte[] destinationArray = new byte[num6];
                byte[] buffer8 = new byte[num6];
                Array.Copy(buffer6, 8 + (2 * num6), destinationArray, 0, num6);
                Array.Copy(buffer6, 8 + (3 * num6), buffer8, 0, num6);
                // The slice from 8+3w comes first in the returned array and the slice from 8+2w
                // second; callers depend on this order.
                return new BigNumber[] { new BigNumber(1, buffer8), new BigNumber(1, destinationArray) };
            }
            finally
            {
                // Each handle is checked separately, because an exception can leave either one
                // still unset.
                if (zero != IntPtr.Zero)
                {
                    CngNativeMethods.x(zero, 0);
                }
                if (zero2 != IntPtr.Zero)
                {
                    CngNativeMethods.Y(zero2);
                }
            }
        }

        public static byte[] DeriveSecretFromKeys(BigNumber otherPublicKey, BigNumber privateKey, BigNumber prime, BigNumber generator)
        {
            // Passes a null own public key, which DeriveSecretWithKdf replaces with n zero bytes.
            return DeriveSecret(otherPublicKey, null, privateKey, prime, generator);
        }

        public static byte[] DeriveSecret(BigNumber otherPublicKey, BigNumber publicKey, BigNumber privateKey, BigNumber prime, BigNumber generator)
        {
            // Fixes the kdf to CngNativeMethods.A with no hash name and no prepend or append
            // bytes; for that kdf the result is byte-reversed at the end.
            return DeriveSecretWithKdf(otherPublicKey, publicKey, privateKey, prime, generator, CngNativeMethods.A, null, null, null);
        }

        public static byte[] DeriveSecretWithKdf(BigNumber otherPublicKey, BigNumber publicKey, BigNumber privateKey, BigNumber prime, BigNumber generator, string kdf, string hashAlgorithm, byte[] secretPrepend, byte[] secretAppend)
        {
            IntPtr zero = IntPtr.Zero;
            IntPtr handle = IntPtr.Zero;
            IntPtr hAgreedSecret = IntPtr.Zero;
            IntPtr pSecretValue = IntPtr.Zero;
            IntPtr ptr5 = IntPtr.Zero;
            IntPtr ptr6 = IntPtr.Zero;
            IntPtr ptr7 = IntPtr.Zero;
            CngNativeMethods.BCryptBuffer[] pParameters = new CngNativeMethods.BCryptBuffer[3];
            GCHandle parametersHandle = new GCHandle();
            byte[] destinationArray = null;
            if (CngNativeMethods.a(out zero, CngNativeMethods.G, (string) null, 0) != 0)
            {
                throw new EdiException(0x3eb, "Cannot open Diffie Hellman algorithm provider.");
            }
            try
            {
                byte[] buffer2 = prime.k();
                // Rounds the prime's byte length to a multiple of 8: a remainder under 4 rounds
                // down, otherwise up. For example, 129 gives 128, 132 gives 136, and 256 stays
                // 256.
                int num = (buffer2.Length - (buffer2.Length % 8)) + (((buffer2.Length % 8) < 4) ? 0 : 8);
                if (num > 0x200)
                {
                    throw new EdiException(0x3ec, "The DH key size should less than or equal to 4096 bits.");
                }
                byte[] buffer3 = CryptoFactory.LY(num, otherPublicKey.k());
                // A missing own public key becomes n zero bytes so that the private blob layout
                // keeps its size.
                byte[] buffer4 = (publicKey == null) ? new byte[num] : CryptoFactory.LY(num, publicKey.k());
                byte[] buffer5 = CryptoFactory.LY(num, privateKey.k());
                buffer2 = CryptoFactory.LY(num, buffer2);
                byte[] buffer6 = CryptoFactory.LY(num, generator.k());
                // One buffer of 8+4n bytes serves both imports. The first uses only its leading
                // 8+3n bytes: the CngNativeMethods.bsj header, n, prime, generator, and the other
                // party's key.
                destinationArray = new byte[8 + (num * 4)];
                byte[] buffer7 = BitConverter.GetBytes(num);
                int destinationIndex = 8 + (num * 3);
                int index = 0;
                Array.Copy(CngNativeMethods.bsj, 0, destinationArray, index, 4);
                index += 4;
                Array.Copy(buffer7, 0, destinationArray, index, 4);
                index += 4;
                Array.Copy(buffer2, 0, destinationArray, index, num);
                index += num;
                Array.Copy(buffer6, 0, destinationArray, index, num);
                index += num;
                Array.Copy(buffer3, 0, destinationArray, index, num);
                if (CngNativeMethods.f(zero, IntPtr.Zero, CngNativeMethods.F, ref handle, destinationArray, destinationIndex, 0) != 0)
                {
                    throw new EdiException(0x3ec, "Cannot import Diffie Hellman key pair. A");
                }
                // The buffer is rewritten for the second import: the bsk header, n, prime,
                // generator, own public key, and private key, 8+4n bytes in all.
                destinationIndex = 8 + (num * 4);
                index = 0;
                Array.Copy(CngNativeMethods.bsk, 0, destinationArray, index, 4);
                index += 4;
                Array.Copy(buffer7, 0, destinationArray, index, 4);
                index += 4;
                Array.Copy(buffer2, 0, destinationArray, index, num);
                index += num;
                Array.Copy(buffer6, 0, destinationArray, index, num);
                index += num;
                Array.Copy(buffer4, 0, destinationArray, index, num);
                index += num;
                Array.Copy(buffer5, 0, destinationArray, index, num);
                if (CngNativeMethods.f(zero, IntPtr.Zero, CngNativeMethods.m, ref hAgreedSecret, destinationArray, destinationIndex, 0) != 0)
                {
                    throw new EdiException(0x3ec, "Cannot import Diffie Hellman key pair.");
                }
                // Clears the buffer right after import, so the private key bytes do not remain in
                // managed memory.
                Array.Clear(destinationArray, 0, destinationArray.Length);
                // Combines the handle from the second import with the other party's handle; the
                // result pSecretValue is the input to both calls at 190 and 195.
                if (CngNativeMethods.Y(hAgreedSecret, handle, ref pSecretValue, 0) != 0)
                {
                    throw new EdiException(0x3ed, "Cannot do Diffie Hellman key exchange.");
                }
                uint pcbResult = 0;
                CngNativeMethods.BCryptBufferDesc pSecretAppend = new CngNativeMethods.BCryptBufferDesc();
                // Parameter entries are filled only for kdf CngNativeMethods.bss; for any other
                // kdf, pSecretAppend stays a default struct.
                if (kdf == CngNativeMethods.bss)
                {
                    pParameters[0].C = CngNativeMethods.bsm;
                    // The byte count (Length+1)*2 covers the UTF-16 characters plus the
                    // terminating null written by StringToCoTaskMemUni. A null hashAlgorithm
                    // throws here.
                    pParameters[0].G = (hashAlgorithm.Length + 1) * 2;
                    ptr7 = Marshal.StringToCoTaskMemUni(hashAlgorithm);
                    pParameters[0].F = ptr7;
                    pParameters[1].C = CngNativeMethods.bsn;
                    pParameters[1].G = (secretPrepend == null) ? 0 : secretPrepend.Length;
                    // Empty or null prepend data leaves the pointer at zero with length 0, and no
                    // unmanaged memory is allocated.
                    if ((secretPrepend != null) && (secretPrepend.Length != 0))
                    {
                        ptr5 = Marshal.AllocHGlobal(secretPrepend.Length);
                        Marshal.Copy(secretPrepend, 0, ptr5, secretPrepend.Length);
                    }
                    pParameters[1].F = ptr5;
                    pParameters[2].C = CngNativeMethods.bso;
                    pParameters[2].G = (secretAppend == null) ? 0 : secretAppend.Length;
                    if ((secretAppend != null) && (secretAppend.Length != 0))
                    {
                        ptr6 = Marshal.AllocHGlobal(secretAppend.Length);
                        Marshal.Copy(secretAppend, 0, ptr6, secretAppend.Length);
                    }
                    pParameters[2].F = ptr6;
                    pSecretAppend.L = pParameters.Length;
                    // The array is pinned because its address is handed to native code. The pin is
                    // held until the finally block frees it.
                    parametersHandle = GCHandle.Alloc(pParameters, GCHandleType.Pinned);
                    pSecretAppend.G = Marshal.UnsafeAddrOfPinnedArrayElement(pParameters, 0);
                    pSecretAppend.O = 0;
                }
                // Uses the same sizing pattern as key export: the first call reports the byte
                // count, and the second writes into a buffer of that size.
                if (CngNativeMethods.Q(pSecretValue, kdf, ref pSecretAppend, (byte[]) null, 0, out pcbResult, 0) != 0)
                {
                    throw new EdiException(0x3ed, "Cannot derive Diffie Hellman key pair.");
                }
                byte[] buffer8 = new byte[(int) pcbResult];
                if (CngNativeMethods.Q(pSecretValue, kdf, ref pSecretAppend, buffer8, pcbResult, out pcbResult, 0) != 0)
                {
                    throw new EdiException(0x3ed, "Cannot derive Diffie Hellman key pair.");
                }
                if (kdf == CngNativeMethods.A)
                {
                    // Only for kdf CngNativeMethods.A are the output bytes reversed end to end.
                    Array.Reverse(buffer8, 0, buffer8.Length);
                }
                return buffer8;
            }
            finally
            {
                // Releases the pin and the unmanaged strings and buffers first, then the secret,
                // the key handles, and the provider last. Each one is checked because a failure
                // can occur before it is created.
                if (parametersHandle.IsAllocated)
                {
                    parametersHandle.Free();
                }
                if (ptr7 != IntPtr.Zero)
                {
                    Marshal.FreeCoTaskMem(ptr7);
                }
                if (ptr6 != IntPtr.Zero)
                {
                    Marshal.FreeHGlobal(ptr6);
                }
                if (ptr5 != IntPtr.Zero)
                {
                    Marshal.FreeHGlobal(ptr5);
                }
                if (pSecretValue != IntPtr.Zero)
                {
                    CngNativeMethods.a(pSecretValue);
                }
                if (handle != IntPtr.Zero)
                {
                    CngNativeMethods.Y(handle);
                }
                if (hAgreedSecret != IntPtr.Zero)
                {
                    CngNativeMethods.Y(hAgreedSecret);
                }
                if (zero != IntPtr.Zero)
                {
                    CngNativeMethods.x(zero, 0);
                }
            }
        }
    }
}
