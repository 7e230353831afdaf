using System;
using MelmeTro;

namespace OAuthClient
{
    /// <summary>
    /// A common class for things crypto.
    /// </summary>
    internal class CryptoHelper
    {
        /// <summary>
        /// Runs the block cipher in electronic codebook mode over the data, using the pass key
        /// padded to 16 characters, and returns the result as a string.
        /// </summary>
        /// <param name="passKey">key of at most 16 characters</param>
        /// <param name="cipherText">data to process</param>
        /// <returns>the resulting String representation, otherwise exception is thrown</returns>
        public static string EncryptToString(string passKey, byte[] cipherText)
        {
            if (passKey.Length > 16)
            {
                throw new System.Exception("The password of encrypt should be less than 16 bit.");
            }
            else if (passKey.Length < 16)
            {
                passKey = PadRight(passKey, ' ', 16);
            }

            try
            {
                BlockCipher cipher = new BlockCipher();
                byte[] key = StringUtil2.uC(passKey, "utf-8");
                cipher.t(key, 0, key.Length);
                cipher.x(1);
                cipher.B(0);
                cipher.j(cipherText);
                cipher.P();

                return StringUtil2.EL(cipher.c());
            }
            catch (System.Exception e)
            {
                throw new System.Exception("Unable to decrypt value: " + e.Message);
            }
        }

        private static BufferAdapter bufferAdapter = new BufferAdapter();

        /// <summary>
        /// Used to hash data based on the SHA256 algorithm.
        /// </summary>
        /// <param name="data">Data to hash to the data returned based on the SHA256 hash algorithm.</param>
        /// <returns>result based on SHA256 hash algorithm</returns>
        public static byte[] Sha256Hash(byte[] data)
        {
            try
            {
                HmacSigner md = new HmacSigner();
                md.g("SHA256");
                md.c(data);
                md.M(false);
                md.g();
                return md.S();
            }
            catch (Exception)
            {
                throw new System.Exception("Hash SHA256 data failed,");
            }
        }
        /// <summary>
        /// Computes the HMAC of the specified message string using the specified key.
        /// The hashing function is denoted by H in the HMAC standards.
        /// </summary>
        /// <param name="a">key for hash function H</param>
        /// <param name="b">message for hash function H</param>
        /// <param name="e">algorithm used for hash function H</param>
        /// <returns>The hashed message that results by applying a hash function twice.
        /// After each step, MAC(K,text) = H(K_opad CONCAT H(K_ipad CONCAT text))
        /// Where,
        /// K  = K0 ( ipad = 0x36 and opad = 0x5c)
        /// if K > B, then {
        ///    K0 = H(K)
        /// } else {
        ///    K0 = K
        /// }
        /// appended with zeros to create a B byte string
        /// </returns>
        public static string ComputeHmacOfText(string a, string b, string e)
        {
            return ComputeHmacBase64(StringUtil2.uC(a, "ISO-8859-1"), StringUtil2.uC(b, "ISO-8859-1"), e);
        }

        /// <summary>
        /// Computes the HMAC of the specified message bytes using the specified key.
        /// The hashing function is denoted by H in the HMAC standards. 
        /// </summary>
        /// <param name="a">key for hash function H</param>
        /// <param name="b">message for hash function H</param>
        /// <param name="e">algorithm used for hash function H</param>
        /// <returns>The hashed message that results by applying a hash function twice.
        /// After each step, MAC(K,text) = H(K_opad CONCAT H(K_ipad CONCAT text))
        /// Where,
        /// K  = K0 ( ipad = 0x36 and opad = 0x5c)
        /// if K > B, then {
        ///    K0 = H(K)
        /// } else {
        ///    K0 = K
        /// }
        /// appended with zeros to create a B byte string
        /// </returns>
        public static string ComputeHmacBase64(byte[] a, byte[] b, string e)
        {
            string mAC = "";

            try
            {
                mAC = StringUtil2.Eb(ComputeHmacBytes(e, NormalizeHmacKey(e, a), b));
            }
            catch (Exception)
            {
                throw new MIRORELException("602", "Cryptographic packages not available, unable to compute HMAC");
            }
            return mAC;
        }

        /// <summary>
        /// Decrypts a cipher text value back to byte[] based on the ECB algorithm.  If the key doesn't match
        /// this method will fail.
        /// </summary>
        /// <param name="passKey">key of at most 16 characters</param>
        /// <param name="cipherText">value to decrypt</param>
        /// <returns>byte[] when decryption succeeds, otherwise exception is thrown</returns>
        public static byte[] DecryptFromString(string passKey, string cipherText)
        {
            if (passKey.Length > 16)
            {
                throw new System.Exception("The password of decrypt should be less than 16 bit.");
            }
            else if (passKey.Length < 16)
            {
                passKey = PadRight(passKey, ' ', 16);
            }

            try
            {
                BlockCipher cipher = new BlockCipher();
                cipher.x(1);
                cipher.B(0);
                cipher.D(passKey);
                cipher.j(StringUtil2.EZ(cipherText));
                cipher.D();

                return cipher.c();
            }
            catch (System.Exception e)
            {
                throw new System.Exception("Unable to decrypt value: " + e.Message);
            }
        }


        /// <summary>
        /// Method to pad passkey to the specified size.
        /// </summary>
        /// <param name="a">passkey to pad</param>
        /// <param name="b">character to pad with</param>
        /// <param name="c">size of padded passkey</param>
        /// <returns>padded passkey.</returns>
        public static string PadRight(string a, char b, int c)
        {
            string key = a;
            for (int i = a.Length; i < c; i++)
            {
                key += b.ToString();
            }

            return key;
        }

        /// <summary>
        /// Method to determine the MD-5 of the byte-array.  The resulting value is useful for signing
        /// message digests.
        /// </summary>
        /// <param name="a">data to perform MD-5 on</param>
        /// <returns>md-5 digest of the data</returns>
        public static byte[] Md5Hash(byte[] a)
        {
            return ComputeHash("MD5", a);
        }

        /// <summary>
        /// Method to determine the digest of the byte-array with the given algorithm.
        /// </summary>
        /// <param name="a">algorithm to use, e.g. MD5 or SHA-256.</param>
        /// <param name="b">data to hash</param>
        /// <returns>digest of the data</returns>
        public static byte[] ComputeHash(string a, byte[] b)
        {
            try
            {
                HmacSigner md = new HmacSigner();
                if (StringUtil2.kC(a, "SHA-1"))
                {
                    a = "SHA1";
                }
                else if (StringUtil2.kC(a, "SHA-256"))
                {
                    a = "SHA256";
                }
                else if (StringUtil2.kC(a, "SHA-384"))
                {
                    a = "SHA384";
                }
                else if (StringUtil2.kC(a, "SHA-512"))
                {
                    a = "SHA512";
                }
                md.M(false);
                md.g(a);
                md.c(b);
                md.g();
                return md.S();
            }
            catch (Exception e)
            {
                throw new TimeParseException(e);
            }
        }


        /**
         * Applies the outer hash function of the HMAC function.
         * @param algorithm the algorithm to use.
         * @param key the key is the secret key as an array of bytes
         * @param message  the message is the text to be authenticated as an array of bytes
         * @return The result as an array of bytes.
         */
        internal static byte[] ComputeHmacBytes(string a, byte[] b, byte[] c)
        {
            byte[] innerKey = new byte[64];
            //XOR key with ipad
            for (int i = 0; i < 64; i++)
            {
                innerKey[i] = (byte)(b[i] ^ 0x36);
            }

            byte[] outerKey = new byte[64];
            //XOR key with opad
            for (int i = 0; i < 64; i++)
            {
                outerKey[i] = (byte)(b[i] ^ 0x5c);
            }

            HmacSigner hashF1 = new HmacSigner();
            hashF1.M(false);
            hashF1.g(a);
            byte[] appParam1 = new byte[64 + c.Length];
            BufferCopy.a(innerKey, 0, appParam1, 0, 64);
            BufferCopy.a(c, 0, appParam1, 64, c.Length);
            hashF1.c(appParam1);
            hashF1.g(); //Applies the hashing function to
            //the inner key actually returns Hash(innerKey . message) 
            //as a byte 
            byte[] hash1;
            hash1 = hashF1.S();

            byte[] appParam2 = new byte[64 + hash1.Length];
            BufferCopy.a(outerKey, 0, appParam2, 0, 64);
            BufferCopy.a(hash1, 0, appParam2, 64, hash1.Length);

            hashF1.c(appParam2);
            hashF1.g(); //finally returns Hash(outerKey . Hash(innerKey . message))

            return hashF1.S();
        }

        /// <summary>
        /// Prepare the key for usage to produce a HMAC
        /// </summary>
        /// <param name="a">The algorithm to use during digest calculation</param>
        /// <param name="b">The key used for secure authentication</param>
        /// <returns>The key prepared accordingly</returns>
        internal static byte[] NormalizeHmacKey(string a, byte[] b)
        {
            if (b.Length > 64)
            {
                HmacSigner digest = new HmacSigner();
                digest.g(a);
                digest.c(b);
                digest.M(false);
                digest.g();
                b = digest.S();
            }
            byte[] keyHMAC = new byte[64];
            BufferCopy.a(b, 0, keyHMAC, 0, System.Math.Min(64, b.Length));
            return keyHMAC;
        }

    }
}
