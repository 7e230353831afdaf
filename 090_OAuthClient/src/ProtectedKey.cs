/*
 * Reads a private key written as a parenthesized, length-prefixed expression, optionally preceded
 * by text header lines, into RSA, DSA, ECC or ElGamal parameter holders, and can remove passphrase
 * protection from it. LoadKey passes the file name to PgpUtilities.o and hands the result to
 * ParseKey, which skips a header up to a "key" label and feeds the rest to the ParseExpression
 * state machine. That machine sets keyType from the algorithm name, routes each named value
 * through SetKeyParameter and collects every token inside a "protected" list into
 * protectionParams. Unprotect must follow a parse: it derives a key from the passphrase with
 * OpenPgpCipher, decrypts with AES OCB or CBC and parses the plaintext again, or, for
 * "openpgp-native" protection, walks the items in UnprotectNative and checks them with
 * DecryptSecret. The Export methods and CopyFrom pass every stored array through StringUtil.o on
 * the way out.
 */
using System;
using System.Collections.Generic;
using System.Security.Cryptography;

namespace OAuthClient
{
    /// <summary>
    /// One instance holds one key at a time, and ParseKey, Unprotect and CopyFrom all write into
    /// the same fields rather than building new objects, so a reused instance reflects whatever the
    /// last of these calls left behind.
    /// </summary>
    internal sealed class ProtectedKey : PgpOperationBase
    {
        /// <summary>
        /// Only the holder that matches keyType is rebuilt while parsing; the other three keep
        /// whatever they held before, because Reset does not touch them.
        /// </summary>
        private RSAParameters rsaParams;
        private DSAParameters dsaParams;
        private ElGamalParameters elGamalParams;
        private EcKeyParameters eccParams;
        /// <summary>
        /// 0 after construction or Reset, then set by ParseExpression from the algorithm token: 1
        /// for "rsa", 2 for "dsa", 3 for "ecc" and 4 for "elg". SetKeyParameter,
        /// BuildKeyExpression, UnprotectNative and CopyFrom all branch on it, so any other value
        /// makes them skip the parameter work.
        /// </summary>
        private int keyType;
        /// <summary>
        /// Raw bytes of every token found inside the "protected" list, in the order they appeared,
        /// with nested lists flattened. Unprotect reads them by position: 0 is the mode, 1 the hash
        /// name, 2 the salt, 3 the iteration count, 4 the IV and 5 the encrypted data;
        /// UnprotectNative uses its own layout starting at position 3.
        /// </summary>
        private List<byte[]> protectionParams = new List<byte[]>();
        /// <summary>
        /// extraNames and extraValues are parallel: AddExtraParameter adds to both together, so
        /// entry i of one pairs with entry i of the other, and BuildKeyExpression and CopyFrom
        /// depend on that pairing.
        /// </summary>
        private PathSegments extraNames = new PathSegments();
        private PathSegments extraValues = new PathSegments();
        /// <summary>
        /// Keeps the curve text exactly as it was read, so BuildKeyExpression can write it back and
        /// the unsupported-curve message can quote it.
        /// </summary>
        private ByteBuffer curveName = new ByteBuffer();
        /// <summary>
        /// Holds the ECC "flags" value; SetKeyParameter looks for "djb-tweak" in it when the "d"
        /// value arrives.
        /// </summary>
        private ByteBuffer eccFlags = new ByteBuffer();
        /// <summary>
        /// Set only by LoadKey and used only in error messages. Reset does not touch it, so after a
        /// direct ParseKey call it can still name a file loaded earlier.
        /// </summary>
        private ByteBuffer keyFile = new ByteBuffer();
        /// <summary>
        /// Kept apart from the extra name/value pairs so that BuildKeyExpression writes the
        /// "protected-at" entry before them.
        /// </summary>
        private ByteBuffer protectedAt = new ByteBuffer();

        public ProtectedKey()
        {
            // 0 means no key has been parsed; the Export methods then work on default-valued
            // structs.
            keyType = 0;
        }

        /// <summary>
        /// Lets a caller choose the Export method that matches the parsed key: 1 ExportRsa, 2
        /// ExportDsa, 3 ExportEcc, 4 ExportElGamal.
        /// </summary>
        public int GetKeyType()
        {
            return keyType;
        }

        /// <summary>
        /// Fills the caller's struct through CopyRsa. The result has meaning only when GetKeyType
        /// returns 1; otherwise it copies whatever rsaParams still holds.
        /// </summary>
        public void ExportRsa(ref RSAParameters parameters)
        {
            CopyRsa(rsaParams, ref parameters);
        }

        /// <summary>
        /// Same pattern as ExportRsa, using CopyDsa; meaningful only for keyType 2.
        /// </summary>
        public void ExportDsa(ref DSAParameters parameters)
        {
            CopyDsa(dsaParams, ref parameters);
        }

        /// <summary>
        /// Uses CopyEcc, which chooses which fields to copy from the curve held in bii; meaningful
        /// only for keyType 3.
        /// </summary>
        public void ExportEcc(ref EcKeyParameters parameters)
        {
            CopyEcc(eccParams, ref parameters);
        }

        /// <summary>
        /// Same pattern with CopyElGamal; meaningful only for keyType 4.
        /// </summary>
        public void ExportElGamal(ref ElGamalParameters parameters)
        {
            CopyElGamal(elGamalParams, ref parameters);
        }

        /// <summary>
        /// Runs before every parse. It empties protectionParams, calls E or o on the name, value,
        /// protected-at, curve and flags holders, and sets keyType back to 0. keyFile and the four
        /// parameter structs are left as they are.
        /// </summary>
        public void Reset()
        {
            protectionParams.Clear();
            extraNames.E();
            protectedAt.o();
            extraValues.E();
            curveName.o();
            eccFlags.o();
            keyType = 0;
        }

        /// <summary>
        /// keyFile is set before parsing so that error messages raised later by Unprotect can name
        /// the file.
        /// </summary>
        public void LoadKey(string fileName)
        {
            ByteBuffer content = new ByteBuffer();
            this.keyFile.B(fileName);
            PgpUtilities.o(fileName, content);
            this.ParseKey(content.u(), content.N());
        }

        /// <summary>
        /// Accepts either bare expression text or text header lines ahead of it. Leading spaces
        /// (32) are skipped. If the next byte is '(' (40), parsing starts there; otherwise the
        /// bytes are scanned as header lines until a label colon is accepted by header.q("key").
        /// ParseExpression then receives the bytes from just after that colon to the end.
        /// </summary>
        public void ParseKey(byte[] data, int length)
        {
            this.Reset();
            int index = 0;
            // Only byte 32 is skipped here; tabs and line breaks are not.
            while (data[index] == 32)
            {
                index++;
            }
            if (data[index] != 40)
            {
                byte current;
                ByteBuffer header = new ByteBuffer();
                for (; index < length; index++)
                {
                    current = data[index];
                    // A colon (58) counts as a label end only when it is not preceded by a
                    // backslash (92); the index > 0 test keeps data[index - 1] within the array.
                    // An escaped colon falls through and is added to header like any other byte.
                    if (current == 58 && index > 0 && data[index - 1] != 92)
                    {
                        // A label that is not accepted is skipped by continue, so the colon itself
                        // is never added to header and scanning goes on to the next line.
                        if (!header.q("key"))
                        {
                            continue;
                        }
                        // Steps past the colon so that the expression, or the spaces before it,
                        // start at index.
                        index++;
                        break;
                    }
                    // A newline (10) calls header.o() and is not itself added, so each line's
                    // label is tested on its own.
                    if (current == 10)
                    {
                        header.o();
                    }
                    else
                    {
                        header.F(current);
                    }
                }
            }
            // If no accepted label was found, index ends up equal to length and the expression is
            // given no bytes to work on.
            this.ParseExpression(data, index, length - index);
        }

        /// <summary>
        /// Must run after ParseKey or LoadKey, because it works only from protectionParams.
        /// Positions 0 and 1 choose the path, positions 2 to 5 supply the salt, iteration count, IV
        /// and encrypted data, and a successful decryption is parsed in place, adding the secret
        /// values to the parameters already held.
        /// </summary>
        public void Unprotect(string passphrase)
        {
            ByteBuffer message = new ByteBuffer();
            int count = protectionParams.Count;
            // No protection items means the key is stored in the clear. The call returns quietly
            // when PgpUtilities.EN(passphrase) is true and throws when a passphrase was given for
            // a key that has none.
            if (count == 0)
            {
                if (PgpUtilities.EN(passphrase))
                {
                    return;
                }
                throw new CryptoException(0x94, "The key is not protected with passphrase.");
            }
            // Fewer than six items cannot fill positions 0 to 5. count is at least 1 here, because
            // zero was handled above, so reading protectionParams[0] for the message is within
            // range.
            if (count < 6)
            {
                message.B("Unsupported key protection parameters. Parameter count: ");
                message.Y(count);
                message.S(". Encryption mode: ");
                message.r(protectionParams[0]);
                message.S(". Private key file: ");
                message.S(keyFile.P());
                throw new CryptoException(0x94, message.P());
            }
            string mode = StringUtil.bY(protectionParams[0]);
            string hashName = StringUtil.bY(protectionParams[1]);
            // "openpgp-native" is handed off before the hash name is checked, because
            // UnprotectNative reads its own item layout.
            if (mode.Equals("openpgp-native"))
            {
                this.UnprotectNative(passphrase);
                return;
            }
            int hashAlgorithm;
            // "sha1" is the only hash name accepted; it becomes the selector value 2 passed to
            // s2k.l.
            if (hashName.Equals("sha1"))
            {
                hashAlgorithm = 2;
            }
            else
            {
                message.B("Unsupported key protection hash algorithm: ");
                message.S(hashName);
                message.S(". Encryption mode: ");
                message.S(mode);
                message.S(". Private key file: ");
                message.S(keyFile.P());
                throw new CryptoException(0x94, message.P());
            }
            // Binary items go through DecodeValueTo, so a value wrapped in '#' has the wrapper
            // removed and its inner bytes converted by StringUtil.bt, while any other value is
            // used as it is. The iteration count is read with int.Parse outside the try block
            // below, so a non-numeric count surfaces as a FormatException rather than a
            // CryptoException.
            ByteQueue salt = new ByteQueue();
            ByteQueue iv = new ByteQueue();
            ByteQueue encrypted = new ByteQueue();
            byte[] item = protectionParams[2];
            this.DecodeValueTo(item, item.Length, salt);
            int iterations = int.Parse(StringUtil.bY(protectionParams[3]));
            item = protectionParams[4];
            this.DecodeValueTo(item, item.Length, iv);
            item = protectionParams[5];
            this.DecodeValueTo(item, item.Length, encrypted);
            ByteQueue key = new ByteQueue();
            OpenPgpCipher s2k = new OpenPgpCipher();
            // The first argument, 3, is fixed for every mode handled on this path, all of whose
            // names carry "s2k3"; the salt comes from salt.g() and salt.q().
            s2k.l(3, hashAlgorithm, iterations, salt.g(), salt.q());
            ByteBuffer decrypted = new ByteBuffer();
            // Every failure inside this block is caught below and thrown again as a single "Cannot
            // decrypt private key" CryptoException with code 0x94. That includes the
            // unsupported-mode exception raised inside the block, whose own text then appears
            // after the colon.
            try
            {
                // The three modes differ only in the value passed to s2k.E and the decryption
                // path: OCB with 0x80, CBC with cipher number 7 and 0x80, and the aes256 CBC mode
                // with cipher number 9 and 0x100.
                if (mode.Equals("openpgp-s2k3-ocb-aes"))
                {
                    s2k.E(key, passphrase, 0x80);
                    this.DecryptOcb(key, iv, encrypted, decrypted);
                }
                else if (mode.Equals("openpgp-s2k3-sha1-aes-cbc"))
                {
                    s2k.E(key, passphrase, 0x80);
                    this.DecryptCbc(7, key, iv, encrypted, decrypted);
                }
                else
                {
                    if (!mode.Equals("openpgp-s2k3-sha1-aes256-cbc"))
                    {
                        throw new CryptoException(0x94, "Unsupported key protection mode.");
                    }
                    s2k.E(key, passphrase, 0x100);
                    this.DecryptCbc(9, key, iv, encrypted, decrypted);
                }
            }
            catch (Exception exception)
            {
                message.B("Cannot decrypt private key");
                // The file name appears only when keyFile.N() is above 0, which is the case after
                // LoadKey.
                if (keyFile.N() > 0)
                {
                    message.S(" file ");
                    message.S(keyFile.P());
                }
                message.S(": ");
                message.S(CryptoException.H(exception));
                throw new CryptoException(0x94, message.P());
            }
            // Plaintext is accepted only if decrypted.N() is at least 12 and the first three bytes
            // are '('. The CBC paths run with PaddingMode.None and have no tag, so this check is
            // the only test applied to their result; otherwise the failure is reported with code
            // 0x7a.
            if ((decrypted.N() < 12) || (decrypted.SH(0) != '(') || (decrypted.SH(1) != '(') || (decrypted.SH(2) != '('))
            {
                throw new CryptoException(0x7a, PgpUtilities.Ek(0x7a));
            }
            // ParseExpression does not call Reset, so keyType and the values from the first parse
            // stay in place, and values found in the plaintext are set on top of them.
            this.ParseExpression(decrypted.u(), 0, decrypted.N());
        }

        /// <summary>
        /// A single-pass tokenizer for the parenthesized format. depth counts the open '(' bytes,
        /// and tokenDepth records the depth at which the current token ends. state goes from none
        /// to name when a token starts, from name to value once the list name has been stored, and
        /// to protected for the contents of a "protected" list. Tokens are quoted strings with
        /// escapes, length-prefixed data after ':', or bare bytes ended by a space or ')'. For
        /// example, in (11:private-key(3:rsa(1:n...))) the token private-key is checked at depth 1,
        /// rsa at depth 2 sets keyType 1, and at depth 3 the token n becomes the name and the token
        /// after it becomes its value.
        /// </summary>
        private void ParseExpression(byte[] data, int offset, int length)
        {
            int pos = offset;
            while (data[pos] == 32)
            {
                pos++;
            }
            // The first non-space byte must be '(' (40), or the key is rejected with code 0x94.
            if (data[pos] != 40)
            {
                throw new CryptoException(0x94, "Cannot decode private key.");
            }
            byte current = 0;
            byte previous;
            ByteQueue token = new ByteQueue();
            ByteBuffer message = new ByteBuffer();
            ByteBuffer name = new ByteBuffer();
            int depth = 0;
            int tokenDepth = 0;
            int stateNone = 0;
            int stateName = 1;
            int stateValue = 2;
            int stateProtected = 3;
            int state = stateNone;
            while (pos < (offset + length))
            {
                previous = current;
                current = data[pos];
                pos++;
                // A '"' (0x22) starts a quoted string that runs to the next '"'. A backslash
                // (0x5c) sends the byte after it to AppendEscaped, and every other byte goes to
                // token.P unchanged.
                if (current == 0x22)
                {
                    bool escaped = false;
                    while (pos < (offset + length))
                    {
                        current = data[pos];
                        pos++;
                        if (current == 0x22)
                        {
                            break;
                        }
                        if (escaped)
                        {
                            AppendEscaped(current, token);
                            escaped = false;
                        }
                        else if (current == 0x5c)
                        {
                            escaped = true;
                        }
                        else
                        {
                            token.P(current);
                        }
                    }
                }
                else if (current == 0x3a)
                {
                    int count = token.D();
                    token.D(data, pos, count);
                    pos += count;
                    if (state == stateNone)
                    {
                        state = stateName;
                    }
                }
                else if (current == 40)
                {
                    depth++;
                    tokenDepth = depth;
                    if (state != stateProtected)
                    {
                        state = stateNone;
                    }
                    continue;
                }
                else if (current == 41)
                {
                    tokenDepth = depth;
                    depth--;
                }
                else if (current == 0x20)
                {
                    // A space right after a newline is treated as continuation indentation and
                    // ignored.
                    if (previous == 10)
                    {
                        continue;
                    }
                    if (state == stateNone)
                    {
                        state = stateName;
                    }
                }
                else
                {
                    // Bare carriage returns (13) and newlines (10) are dropped. Every other byte
                    // is added to the current bare token, and the loop continues without treating
                    // it as the end of a token.
                    if ((current == 13) || (current == 10))
                    {
                        continue;
                    }
                    token.P(current);
                    continue;
                }
                // Reached only after '"', ':', ')' or a space; this is where a finished token is
                // acted on according to state.
                if (token.q() > 0)
                {
                    if (state == stateName)
                    {
                        token.a();
                        // The outermost list name must pass token.IE for "private-key" or
                        // "protected-private-key"; any other name is quoted in a 0x94 error.
                        if (tokenDepth == 1)
                        {
                            if (!token.IE("private-key") && !token.IE("protected-private-key"))
                            {
                                message.B("Private key format ");
                                message.S(token.H());
                                message.S(" is not supported.");
                                throw new CryptoException(0x94, message.P());
                            }
                        }
                        else if (tokenDepth == 2)
                        {
                            // An algorithm name that matches none of these leaves keyType as it
                            // was (0 after Reset) without raising an error, and SetKeyParameter
                            // then ignores every value.
                            if (token.IE("rsa"))
                            {
                                keyType = 1;
                                rsaParams = new RSAParameters();
                            }
                            else if (token.IE("dsa"))
                            {
                                keyType = 2;
                                dsaParams = new DSAParameters();
                            }
                            else if (token.IE("ecc"))
                            {
                                keyType = 3;
                                eccParams = new EcKeyParameters();
                            }
                            else if (token.IE("elg"))
                            {
                                // When ConfigBase.gwl is set, ElGamal is refused before keyType or
                                // elGamalParams is changed.
                                if (ConfigBase.gwl)
                                {
                                    throw new CryptoException(0x6d, "ElGamal is not a FIPS compliant algorithm.");
                                }
                                keyType = 4;
                                elGamalParams = new ElGamalParameters();
                            }
                        }
                        else if ((tokenDepth == 3) && token.IE("protected"))
                        {
                            state = stateProtected;
                        }
                        // P replaces what name held, so it holds only the current list name.
                        name.P(token.g(), token.q());
                        // Only the name state moves to value here; protected state is kept, so the
                        // tokens after "protected" stay in it.
                        if (state == stateName)
                        {
                            state = stateValue;
                        }
                    }
                    else if (state == stateValue)
                    {
                        // Only values at depth 3, the parameter lists inside the algorithm list,
                        // are stored. A value at any other depth is passed nowhere.
                        if (tokenDepth == 3)
                        {
                            SetKeyParameter(name, token, message);
                        }
                    }
                    else if (state == stateProtected)
                    {
                        // Protected state ends when a token is closed by ')' at depth 3, which is
                        // the close of the protected list itself. Tokens in deeper nested lists
                        // keep the state.
                        if ((current == 41) && (tokenDepth == 3))
                        {
                            state = stateNone;
                        }
                        // Every protected token is added, including the one that ends the state,
                        // so the last item of the list is kept too.
                        protectionParams.Add(token.g());
                    }
                    token.i();
                }
                // Parsing stops as soon as the outermost list closes, so any bytes after it are
                // ignored.
                if (depth == 0)
                {
                    break;
                }
            }
        }

        /// <summary>
        /// Routes a value by keyType and by the name tests name.i(...). A name that is not
        /// recognized goes to AddExtraParameter, so it is kept and can be written back by
        /// BuildKeyExpression. When keyType is 0 nothing is stored at all.
        /// </summary>
        private void SetKeyParameter(ByteBuffer name, ByteQueue value, ByteBuffer message)
        {
            if (keyType == 1)
            {
                // The RSA names n, e, d, p, q and u map to Modulus, Exponent, D, P, Q and
                // InverseQ; this method sets no other RSAParameters fields.
                if (name.i("n"))
                {
                    rsaParams.Modulus = DecodeValue(value.g(), value.q());
                }
                else if (name.i("e"))
                {
                    rsaParams.Exponent = DecodeValue(value.g(), value.q());
                }
                else if (name.i("d"))
                {
                    rsaParams.D = DecodeValue(value.g(), value.q());
                }
                else if (name.i("p"))
                {
                    rsaParams.P = DecodeValue(value.g(), value.q());
                }
                else if (name.i("q"))
                {
                    rsaParams.Q = DecodeValue(value.g(), value.q());
                }
                else if (name.i("u"))
                {
                    rsaParams.InverseQ = DecodeValue(value.g(), value.q());
                }
                else
                {
                    this.AddExtraParameter(name, value.H());
                }
            }
            else if (keyType == 2)
            {
                if (name.i("p"))
                {
                    dsaParams.P = DecodeValue(value.g(), value.q());
                }
                else if (name.i("q"))
                {
                    dsaParams.Q = DecodeValue(value.g(), value.q());
                }
                else if (name.i("g"))
                {
                    dsaParams.G = DecodeValue(value.g(), value.q());
                }
                else if (name.i("y"))
                {
                    dsaParams.Y = DecodeValue(value.g(), value.q());
                }
                else if (name.i("x"))
                {
                    dsaParams.X = DecodeValue(value.g(), value.q());
                }
                else
                {
                    this.AddExtraParameter(name, value.H());
                }
            }
            else if (keyType == 3)
            {
                // curveName is filled from value before value.a() is called, so the stored text
                // and the error message keep the value as it was read. Each supported name sets
                // its own number in eccParams.bii, and an unknown curve throws 0x94.
                if (name.i("curve"))
                {
                    curveName.B(value.H());
                    value.a();
                    if (value.IE("nist p-256"))
                    {
                        eccParams.bii = 0;
                    }
                    else if (value.IE("nist p-384"))
                    {
                        eccParams.bii = 1;
                    }
                    else if (value.IE("nist p-521"))
                    {
                        eccParams.bii = 2;
                    }
                    else if (value.IE("ed448"))
                    {
                        eccParams.bii = 4;
                    }
                    else if (value.IE("ed25519"))
                    {
                        eccParams.bii = 3;
                    }
                    else if (value.IE("curve25519"))
                    {
                        eccParams.bii = 5;
                    }
                    else if (value.IE("curve448"))
                    {
                        eccParams.bii = 6;
                    }
                    else if (value.IE("secp256k1"))
                    {
                        eccParams.bii = 10;
                    }
                    else if (value.IE("secp224k1"))
                    {
                        eccParams.bii = 9;
                    }
                    else if (value.IE("secp192k1"))
                    {
                        eccParams.bii = 8;
                    }
                    else if (value.IE("secp160k1"))
                    {
                        eccParams.bii = 7;
                    }
                    else if (value.IE("brainpoolp256r1"))
                    {
                        eccParams.bii = 14;
                    }
                    else if (value.IE("brainpoolp384r1"))
                    {
                        eccParams.bii = 16;
                    }
                    else
                    {
                        if (!value.IE("brainpoolp512r1"))
                        {
                            message.B("Unsupported ECC curve ");
                            message.S(curveName.P());
                            throw new CryptoException(0x94, message.P());
                        }
                        eccParams.bii = 17;
                    }
                }
                else if (name.i("q"))
                {
                    ByteQueue point = new ByteQueue();
                    this.DecodeValueTo(value.g(), value.q(), point);
                    this.SetPublicPoint(point);
                }
                else
                {
                    if (name.i("d"))
                    {
                        // When eccParams.Z() or M() is true, the secret goes to T and otherwise to
                        // C. StringUtil.an is applied only if eccFlags already contains
                        // "djb-tweak" at this point, so the order matters: flags must come before
                        // d in the key for that step to run.
                        if (eccParams.Z() || eccParams.M())
                        {
                            eccParams.T = DecodeValue(value.g(), value.q());
                            if (eccFlags.SP("djb-tweak"))
                            {
                                StringUtil.an(eccParams.T);
                            }
                            return;
                        }
                        eccParams.C = DecodeValue(value.g(), value.q());
                        return;
                    }
                    if (name.i("flags"))
                    {
                        eccFlags.B(value.H());
                        return;
                    }
                    this.AddExtraParameter(name, value.H());
                }
            }
            else if (keyType == 4)
            {
                // The ElGamal names p, g, x and y go to d, S, n and O; BuildKeyExpression writes
                // the same fields back under those names.
                if (name.i("p"))
                {
                    elGamalParams.d = DecodeValue(value.g(), value.q());
                }
                else if (name.i("g"))
                {
                    elGamalParams.S = DecodeValue(value.g(), value.q());
                }
                else if (name.i("x"))
                {
                    elGamalParams.n = DecodeValue(value.g(), value.q());
                }
                else if (name.i("y"))
                {
                    elGamalParams.O = DecodeValue(value.g(), value.q());
                }
                else
                {
                    this.AddExtraParameter(name, value.H());
                }
            }
        }

        /// <summary>
        /// Refused with 0x7d when PgpUtilities.i() or ConfigBase.gwl is true. The associated data
        /// is the public-only expression rebuilt by BuildKeyExpression(true), so any difference
        /// between the parsed public values, protected-at or extra entries and the bytes that were
        /// originally authenticated makes decryption fail.
        /// </summary>
        private void DecryptOcb(ByteQueue key, ByteQueue nonce, ByteQueue encrypted, ByteBuffer output)
        {
            if (PgpUtilities.i() || ConfigBase.gwl)
            {
                throw new CryptoException(0x7d, "AES OCB mode is not a FIPS compliant algorithm.");
            }
            byte[] associatedData = BuildKeyExpression(true);
            // The last 16 bytes of encrypted are copied into tag. TransformFinalBlock is then
            // given a count of encrypted.q() minus 16 from offset 0, so the tag bytes are never
            // fed in as ciphertext.
            byte[] tag = new byte[0x10];
            BufferCopier.H(encrypted.g(), encrypted.q() - tag.Length, tag, 0, tag.Length);
            AeadAlgorithm cipher = (AeadAlgorithm)CryptoUtil.i("aes-ocb");
            cipher.a(0x80);
            byte[] plain = cipher.nU(key.g(), nonce.g(), associatedData, tag).TransformFinalBlock(encrypted.g(), 0, encrypted.q() - tag.Length);
            output.P(plain, plain.Length);
        }

        private void DecryptCbc(int algorithm, ByteQueue key, ByteQueue iv, ByteQueue encrypted, ByteBuffer output)
        {
            // The whole encrypted buffer is decrypted in CBC mode with PaddingMode.None, so its
            // length must be a multiple of the cipher's block size. Any trailing bytes in the
            // plaintext are left for ParseExpression to stop before.
            byte[] plain = PgpUtilities.x(algorithm, key.g(), iv.g(), true, CipherMode.CBC, PaddingMode.None).i(encrypted.g(), 0, encrypted.q(), true);
            output.P(plain, plain.Length);
        }

        /// <summary>
        /// Handles protectionParams in the "openpgp-native" layout: position 3 must be the single
        /// byte 0x34, position 5 the algorithm name ("RSA", "DSA" or "ELG" only; ECC is not
        /// accepted here) and position 6 "skey". From position 7 on, marker items describe plain
        /// values, encrypted parts and the protection settings. Secret values are written into the
        /// parameter struct chosen by keyType.
        /// </summary>
        private void UnprotectNative(string passphrase)
        {
            OpenPgpCipher s2k = new OpenPgpCipher();
            ByteBuffer message = new ByteBuffer();
            byte[] version = protectionParams[3];
            if ((version.Length != 1) || (version[0] != 0x34))
            {
                message.B("Unsupported openpgp-native version ");
                message.Y(version[0]);
                message.S(". Private key file: ");
                message.S(keyFile.P());
                throw new CryptoException(0x94, message.P());
            }
            int count = protectionParams.Count;
            string algorithm = StringUtil.bY(protectionParams[5]);
            string format = StringUtil.bY(protectionParams[6]);
            if (!AreEqual("skey", format))
            {
                throw new CryptoException(0x94, "Invalid openpgp-native skey format.");
            }
            if (!AreEqual("RSA", algorithm) && !AreEqual("DSA", algorithm) && !AreEqual("ELG", algorithm))
            {
                message.B("Unsupported openpgp-native asymmetric algorithm ");
                message.S(algorithm);
                message.S(". Private key file: ");
                message.S(keyFile.P());
                throw new CryptoException(0x94, message.P());
            }
            int cipherAlgorithm = 0;
            int index = 7;
            int valueIndex = 0;
            bool unprotected = false;
            ByteQueue encrypted = new ByteQueue();
            ByteBuffer encryptedPart = new ByteBuffer();
            for (; index < count; index++)
            {
                byte[] item = protectionParams[index];
                int itemLength = item.Length;
                // A single-byte item 0x5f means the next item is a plain value. valueIndex counts
                // these values in order, and only the secret positions are kept: 2 to 5 for RSA
                // (D, P, Q, InverseQ), 4 for DSA (X) and 3 for ElGamal (n). Earlier positions are
                // counted and skipped.
                if ((itemLength == 1) && (item[0] == 0x5f))
                {
                    index++;
                    item = protectionParams[index];
                    itemLength = item.Length;
                    if (keyType == 1)
                    {
                        if (valueIndex == 2)
                        {
                            byte[] value = DecodeValue(item, itemLength);
                            rsaParams.D = StringUtil.o(value);
                        }
                        else if (valueIndex == 3)
                        {
                            byte[] value = DecodeValue(item, itemLength);
                            rsaParams.P = StringUtil.o(value);
                        }
                        else if (valueIndex == 4)
                        {
                            byte[] value = DecodeValue(item, itemLength);
                            rsaParams.Q = StringUtil.o(value);
                        }
                        else if (valueIndex == 5)
                        {
                            byte[] value = DecodeValue(item, itemLength);
                            rsaParams.InverseQ = StringUtil.o(value);
                        }
                    }
                    else if ((keyType == 2) && (valueIndex == 4))
                    {
                        byte[] value = DecodeValue(item, itemLength);
                        dsaParams.X = StringUtil.o(value);
                    }
                    else if ((keyType == 4) && (valueIndex == 3))
                    {
                        byte[] value = DecodeValue(item, itemLength);
                        elGamalParams.n = StringUtil.o(value);
                    }
                    valueIndex++;
                    continue;
                }
                // A single-byte item 0x65 means the next item is decoded and passed to
                // encryptedPart.P, so several encrypted parts are gathered in order.
                if ((itemLength == 1) && (item[0] == 0x65))
                {
                    index++;
                    item = protectionParams[index];
                    byte[] value = DecodeValue(item, item.Length);
                    encryptedPart.P(value, value.Length);
                    continue;
                }
                // This four-byte marker item is skipped and has no effect.
                if ((itemLength == 4) && (item[0] == 0x63) && (item[1] == 0x73) && (item[2] == 0x75) && (item[3] == 0x6d))
                {
                    continue;
                }
                // Only a ten-byte item can match "protection". The item after it names the
                // checksum. "sum" is rejected and "none" marks the key as unprotected, in which
                // case the items that follow are examined as ordinary items by this same loop.
                if (itemLength == 10)
                {
                    string itemName = StringUtil.bY(item);
                    if (AreEqual("protection", itemName))
                    {
                        string checksumName = StringUtil.bY(protectionParams[index + 1]);
                        if (AreEqual("sum", checksumName))
                        {
                            message.B("Unsupported openpgp-native checksum algorithm sum. Private key file: ");
                            message.S(keyFile.P());
                            throw new CryptoException(0x94, message.P());
                        }
                        if (AreEqual("none", checksumName))
                        {
                            unprotected = true;
                            continue;
                        }
                        // The next seven items, in order, are the cipher name (index+2), the IV
                        // (+3), the S2K mode digit (+4, where subtracting 0x30 turns '3' into 3),
                        // the hash name (+5), the salt (+6) and the iteration count (+7). index +=
                        // 7 together with the loop increment moves past all of them.
                        cipherAlgorithm = PgpUtilities.EZ(StringUtil.bY(protectionParams[index + 2]));
                        item = protectionParams[index + 3];
                        byte[] iv = DecodeValue(item, item.Length);
                        encrypted.g(iv, iv.Length);
                        item = protectionParams[index + 4];
                        int s2kMode = item[0] - 0x30;
                        int hashAlgorithm = PgpUtilities.Eo(StringUtil.bY(protectionParams[index + 5]));
                        item = protectionParams[index + 6];
                        byte[] salt = DecodeValue(item, item.Length);
                        int iterations = StringUtil.u(StringUtil.bY(protectionParams[index + 7]));
                        index += 7;
                        s2k.l(s2kMode, hashAlgorithm, iterations, salt, salt.Length);
                    }
                }
            }
            // Secrets held in an unprotected key were already set from the 0x5f items above.
            // Otherwise checksumType 0xfe selects, in DecryptSecret, the passphrase key from s2k.E
            // and the 20-byte trailing checksum.
            if (!unprotected)
            {
                int checksumType = 0xfe;
                ByteBuffer decrypted = new ByteBuffer();
                // The IV was handed to encrypted.g earlier and the encrypted parts are added now,
                // so the buffer begins with the IV. DecryptSecret takes its first block-size bytes
                // as the initial vector.
                encrypted.F(encryptedPart.u(), encryptedPart.N());
                ByteBuffer value = new ByteBuffer();
                PacketPrinter reader = new PacketPrinter();
                try
                {
                    DecryptSecret(cipherAlgorithm, checksumType, passphrase, s2k, encrypted.g(), encrypted.q(), decrypted);
                    reader.k(decrypted.u(), decrypted.N());
                    // The decrypted values are read by reader.E in a fixed order: for RSA D, P, Q
                    // and InverseQ, with value.o() between reads; for DSA X; for ElGamal n.
                    if (keyType == 1)
                    {
                        reader.E(value);
                        rsaParams.D = StringUtil.o(value.u());
                        value.o();
                        reader.E(value);
                        rsaParams.P = StringUtil.o(value.u());
                        value.o();
                        reader.E(value);
                        rsaParams.Q = StringUtil.o(value.u());
                        value.o();
                        reader.E(value);
                        rsaParams.InverseQ = StringUtil.o(value.u());
                        value.o();
                    }
                    else if (keyType == 2)
                    {
                        reader.E(value);
                        dsaParams.X = StringUtil.o(value.u());
                    }
                    else if (keyType == 4)
                    {
                        reader.E(value);
                        elGamalParams.n = StringUtil.o(value.u());
                    }
                }
                catch (Exception exception)
                {
                    // Any failure, including a checksum mismatch reported by DecryptSecret, is
                    // thrown again with code 0x7b and the inner exception attached.
                    throw new CryptoException(exception, 0x7b, PgpUtilities.Z(0x7b, CryptoException.H(exception)));
                }
            }
        }

        /// <summary>
        /// Uses string.Equals, so the match is ordinal and case-sensitive. expected is always a
        /// literal here, so a null actual simply returns false.
        /// </summary>
        private bool AreEqual(string expected, string actual)
        {
            return expected.Equals(actual);
        }

        /// <summary>
        /// Builds one list made of the algorithm name, its parameter lists, an optional
        /// protected-at entry, the extra entries and a closing ')'. Each entry is the name, then
        /// its length passed to expression.Y, then ':' and the value bytes, matching the
        /// length-prefixed form that ParseExpression reads after ':'. With publicOnly true the
        /// secret parts are left out; DecryptOcb uses this form as associated data.
        /// </summary>
        private byte[] BuildKeyExpression(bool publicOnly)
        {
            ByteQueue expression = new ByteQueue();
            expression.W('(');
            if (keyType == 1)
            {
                expression.E("3:rsa(1:n");
                expression.Y(rsaParams.Modulus.Length);
                expression.W(':');
                expression.F(rsaParams.Modulus, rsaParams.Modulus.Length);
                expression.E(")(1:e");
                expression.Y(rsaParams.Exponent.Length);
                expression.W(':');
                expression.F(rsaParams.Exponent, rsaParams.Exponent.Length);
                expression.W(')');
                if (!publicOnly)
                {
                    expression.E("(1:d");
                    expression.Y(rsaParams.D.Length);
                    expression.W(':');
                    expression.F(rsaParams.D, rsaParams.D.Length);
                    expression.E(")(1:p");
                    expression.Y(rsaParams.P.Length);
                    expression.W(':');
                    expression.F(rsaParams.P, rsaParams.P.Length);
                    expression.E(")(1:q");
                    expression.Y(rsaParams.Q.Length);
                    expression.W(':');
                    expression.F(rsaParams.Q, rsaParams.Q.Length);
                    expression.E(")(1:u");
                    expression.Y(rsaParams.InverseQ.Length);
                    expression.W(':');
                    expression.F(rsaParams.InverseQ, rsaParams.InverseQ.Length);
                    expression.W(')');
                }
            }
            else if (keyType == 2)
            {
                expression.E("3:dsa(1:p");
                expression.Y(dsaParams.P.Length);
                expression.W(':');
                expression.F(dsaParams.P, dsaParams.P.Length);
                expression.E(")(1:q");
                expression.Y(dsaParams.Q.Length);
                expression.W(':');
                expression.F(dsaParams.Q, dsaParams.Q.Length);
                expression.E(")(1:g");
                expression.Y(dsaParams.G.Length);
                expression.W(':');
                expression.F(dsaParams.G, dsaParams.G.Length);
                expression.E(")(1:y");
                expression.Y(dsaParams.Y.Length);
                expression.W(':');
                expression.F(dsaParams.Y, dsaParams.Y.Length);
                expression.W(')');
                if (!publicOnly)
                {
                    expression.E("(1:x");
                    expression.Y(dsaParams.X.Length);
                    expression.W(':');
                    expression.F(dsaParams.X, dsaParams.X.Length);
                    expression.W(')');
                }
            }
            else if (keyType == 3)
            {
                expression.E("3:ecc(5:curve");
                expression.Y(curveName.N());
                expression.W(':');
                expression.E(curveName.P());
                expression.W(')');
                // Flags are written only for curves where Z() or M() is true and only when
                // eccFlags.N() is above 0.
                bool edwards = eccParams.Z() || eccParams.M();
                if (edwards && (eccFlags.N() > 0))
                {
                    expression.E("(5:flags");
                    expression.Y(eccFlags.N());
                    expression.W(':');
                    expression.E(eccFlags.P());
                    expression.W(')');
                }
                expression.E("(1:q");
                ByteBuffer point = new ByteBuffer();
                // For these curves the point is written as a 64 (0x40, '@') byte followed by
                // eccParams.d. SetEccPoint removes that same prefix when it reads a point back, so
                // a write and a later read agree.
                if (edwards)
                {
                    point.F((byte)64);
                    point.r(eccParams.d, eccParams.d.Length);
                }
                else
                {
                    byte[] buffer = eccParams.P(false);
                    point.r(buffer);
                }
                expression.Y(point.N());
                expression.W(':');
                expression.F(point.u(), point.N());
                expression.W(')');
                if (!publicOnly)
                {
                    expression.E("(1:d");
                    if (edwards)
                    {
                        expression.Y(eccParams.T.Length);
                        expression.W(':');
                        expression.F(eccParams.T, eccParams.T.Length);
                    }
                    else
                    {
                        expression.Y(eccParams.C.Length);
                        expression.W(':');
                        expression.F(eccParams.C, eccParams.C.Length);
                    }
                    expression.W(')');
                }
            }
            else if (keyType == 4)
            {
                expression.E("3:elg(1:p");
                expression.Y(elGamalParams.d.Length);
                expression.W(':');
                expression.F(elGamalParams.d, elGamalParams.d.Length);
                expression.E(")(1:g");
                expression.Y(elGamalParams.S.Length);
                expression.W(':');
                expression.F(elGamalParams.S, elGamalParams.S.Length);
                expression.E(")(1:y");
                expression.Y(elGamalParams.O.Length);
                expression.W(':');
                expression.F(elGamalParams.O, elGamalParams.O.Length);
                expression.W(')');
                if (!publicOnly)
                {
                    expression.E("(1:x");
                    expression.Y(elGamalParams.n.Length);
                    expression.W(':');
                    expression.F(elGamalParams.n, elGamalParams.n.Length);
                    expression.W(')');
                }
            }
            // protected-at is written after the algorithm parameters and before the extra entries,
            // as a separate list.
            if (protectedAt.N() > 0)
            {
                expression.E("(12:protected-at");
                expression.Y(protectedAt.N());
                expression.W(':');
                expression.H(protectedAt.P(), protectedAt.N());
                expression.W(')');
            }
            // The extra entries are written in the order they were added, each as its own list,
            // with lengths from extraNames.W(i) and extraValues.W(i).
            int num = extraNames.c();
            if (num > 0)
            {
                for (int i = 0; i < num; i++)
                {
                    expression.W('(');
                    string text = extraNames.Y(i);
                    expression.Y(extraNames.W(i));
                    expression.W(':');
                    expression.H(text, extraNames.W(i));
                    expression.Y(extraValues.W(i));
                    expression.W(':');
                    expression.H(extraValues.Y(i), extraValues.W(i));
                    expression.W(')');
                }
            }
            expression.W(')');
            return expression.g();
        }

        private void SetPublicPoint(ByteQueue point)
        {
            SetEccPoint(eccParams, point);
        }

        /// <summary>
        /// A value that starts and ends with '#' (0x23) has the two '#' bytes removed, and the
        /// inner bytes are converted by StringUtil.bt. Any other value is returned as the same
        /// array object, not a copy.
        /// </summary>
        private byte[] DecodeValue(byte[] value, int length)
        {
            if ((value[0] == 0x23) && (value[length - 1] == 0x23))
            {
                return StringUtil.bt(StringUtil.g(value, 1, length - 2));
            }
            return value;
        }

        private void DecodeValueTo(byte[] value, int length, ByteQueue output)
        {
            output.N(this.DecodeValue(value, length));
        }

        /// <summary>
        /// Called for the byte that follows a backslash inside a quoted string. A quote, a slash or
        /// a backslash is kept as that byte, and b, f, n, r and t become the control characters \b,
        /// \f, \n, \r and \t. Any other byte keeps its backslash, so an escape like \x yields both
        /// the backslash and x.
        /// </summary>
        private void AppendEscaped(byte value, ByteQueue output)
        {
            switch ((char)value)
            {
                case '"':
                case '/':
                case '\\':
                    output.P(value);
                    return;
                case 'b':
                    output.W('\b');
                    return;
                case 'f':
                    output.W('\f');
                    return;
                case 'n':
                    output.W('\n');
                    return;
                case 'r':
                    output.W('\r');
                    return;
                case 't':
                    output.W('\t');
                    return;
                default:
                    output.W('\\');
                    output.P(value);
                    return;
            }
        }

        /// <summary>
        /// A "protected-at" entry is kept in its own buffer so BuildKeyExpression can place it
        /// first. Every other name is added to extraNames and extraValues together, which keeps the
        /// two lists paired by index.
        /// </summary>
        private void AddExtraParameter(ByteBuffer name, string value)
        {
            if (name.i("protected-at"))
            {
                protectedAt.B(value);
            }
            else
            {
                extraNames.B(name.P());
                extraValues.B(value);
            }
        }

        private static void CopyRsa(RSAParameters source, ref RSAParameters target)
        {
            target.Modulus = StringUtil.o(source.Modulus);
            target.Exponent = StringUtil.o(source.Exponent);
            target.D = StringUtil.o(source.D);
            target.P = StringUtil.o(source.P);
            target.Q = StringUtil.o(source.Q);
            target.InverseQ = StringUtil.o(source.InverseQ);
        }

        private static void CopyDsa(DSAParameters source, ref DSAParameters target)
        {
            target.P = StringUtil.o(source.P);
            target.Q = StringUtil.o(source.Q);
            target.G = StringUtil.o(source.G);
            target.Y = StringUtil.o(source.Y);
            target.X = StringUtil.o(source.X);
        }

        private static void CopyElGamal(ElGamalParameters source, ref ElGamalParameters target)
        {
            target.d = StringUtil.o(source.d);
            target.S = StringUtil.o(source.S);
            target.n = StringUtil.o(source.n);
            target.O = StringUtil.o(source.O);
        }

        /// <summary>
        /// bii is set on target first, and target.M() and Z() are then used to choose which fields
        /// to copy, so the choice follows the source's curve. One set of curves copies d and T, and
        /// the others copy big, U and C.
        /// </summary>
        private static void CopyEcc(EcKeyParameters source, ref EcKeyParameters target)
        {
            target.bii = source.bii;
            if (target.M() || target.Z())
            {
                target.d = StringUtil.o(source.d);
                target.T = StringUtil.o(source.T);
            }
            else
            {
                target.big = StringUtil.o(source.big);
                target.U = StringUtil.o(source.U);
                target.C = StringUtil.o(source.C);
            }
        }

        /// <summary>
        /// For curves where M() or Z() is true, the point is stored in key.d, dropping a leading
        /// '@' when point.q() equals key.r() plus 1; otherwise the whole point is stored. Points on
        /// other curves are handed to key.t.
        /// </summary>
        public static void SetEccPoint(EcKeyParameters key, ByteQueue point)
        {
            if (key.M() || key.Z())
            {
                if ((point.IW(0) == '@') && (point.q() == (key.r() + 1)))
                {
                    key.d = StringUtil.P(point.g(), 1, point.q() - 1);
                }
                else
                {
                    key.d = StringUtil.P(point.g(), 0, point.q());
                }
            }
            else
            {
                key.t(point.g());
            }
        }

        /// <summary>
        /// checksumType 0 means the data is not encrypted, and its last 2 bytes are the checksum.
        /// 0xfe and 0xff take the key from s2k.E, sized by PgpUtilities.Em(cipherAlgorithm). Any
        /// other type hashes the passphrase bytes with PgpUtilities.N(1).
        /// </summary>
        public static void DecryptSecret(int cipherAlgorithm, int checksumType, string passphrase, OpenPgpCipher s2k, byte[] data, int length, ByteBuffer output)
        {
            ByteQueue checksum = new ByteQueue();
            try
            {
                if (checksumType == 0)
                {
                    output.P(data, length - 2);
                    checksum.D(data, length - 2, 2);
                }
                else
                {
                    CryptoAlgorithm cipher;
                    ByteQueue key = new ByteQueue();
                    if ((checksumType == 0xfe) || (checksumType == 0xff))
                    {
                        s2k.E(key, passphrase, PgpUtilities.Em(cipherAlgorithm));
                    }
                    else
                    {
                        ByteBuffer passphraseBytes = new ByteBuffer();
                        PgpUtilities.Ec(passphraseBytes, passphrase);
                        CryptoAlgorithm hash = PgpUtilities.N(1);
                        PgpUtilities.B(hash, passphraseBytes.u(), passphraseBytes.N());
                        PgpUtilities.q(hash, key);
                    }
                    // The first blockSize bytes are the initial vector and the rest is decrypted
                    // in CFB mode. For example, if PgpUtilities.F returns 128, blockSize is 16; a
                    // 200-byte input then gives 184 decrypted bytes, of which the last 20 (for
                    // 0xfe) are taken as the checksum and 164 remain in output.
                    int blockSize = PgpUtilities.F(cipherAlgorithm) / 8;
                    byte[] initialVector = StringUtil.P(data, 0, blockSize);
                    cipher = PgpUtilities.x(cipherAlgorithm, key.g(), initialVector, true, CipherMode.CFB, PaddingMode.None);
                    output.H(cipher.i(data, blockSize, length - blockSize, true));
                    checksum.g(output.SK(output.N() - ((checksumType == 0xfe) ? 20 : 2)), (checksumType == 0xfe) ? 20 : 2);
                    output.Sn(output.N() - checksum.q());
                }
                // A 2-byte checksum is compared with the value PgpUtilities.l computes over the
                // output. A 20-byte one is compared with the digest of the output from
                // PgpUtilities.N(2).
                if (checksum.q() == 2)
                {
                    ByteBuffer computed = new ByteBuffer();
                    PgpUtilities.l(output.u(), output.N(), computed);
                    if (!checksum.M(computed.u(), computed.N()))
                    {
                        throw new CryptoException(0x7a, PgpUtilities.Ek(0x7a));
                    }
                }
                else
                {
                    CryptoAlgorithm hash = PgpUtilities.N(2);
                    PgpUtilities.B(hash, output.u(), output.N());
                    ByteQueue digest = new ByteQueue();
                    PgpUtilities.q(hash, digest);
                    if (!digest.M(checksum.g(), checksum.q()))
                    {
                        throw new CryptoException(0x7a, PgpUtilities.Ek(0x7a));
                    }
                }
            }
            catch (Exception exception)
            {
                throw new CryptoException(exception, 0x7a, PgpUtilities.Ek(0x7a));
            }
        }

        /// <summary>
        /// Copies keyType and only the parameter struct that matches it; this object's other three
        /// structs are left as they were. The ElGamal FIPS check runs after keyType has already
        /// been assigned. The buffers are copied with SL, the extra pairs are added again after the
        /// lists are emptied, and each protection item passes through StringUtil.o.
        /// </summary>
        public void CopyFrom(ProtectedKey other)
        {
            keyType = other.keyType;
            if (keyType == 1)
            {
                rsaParams = new RSAParameters();
                CopyRsa(other.rsaParams, ref rsaParams);
            }
            else if (keyType == 2)
            {
                dsaParams = new DSAParameters();
                CopyDsa(other.dsaParams, ref dsaParams);
            }
            else if (keyType == 4)
            {
                if (ConfigBase.gwl)
                {
                    throw new CryptoException(0x6d, "ElGamal is not a FIPS compliant algorithm.");
                }
                elGamalParams = new ElGamalParameters();
                CopyElGamal(other.elGamalParams, ref elGamalParams);
            }
            else if (keyType == 3)
            {
                eccParams = new EcKeyParameters();
                CopyEcc(other.eccParams, ref eccParams);
            }
            curveName.SL(other.curveName);
            eccFlags.SL(other.eccFlags);
            keyFile.SL(other.keyFile);
            protectedAt.SL(other.protectedAt);
            extraNames.E();
            extraValues.E();
            for (int i = 0; i < other.extraNames.c(); i++)
            {
                extraNames.B(other.extraNames.Y(i));
                extraValues.B(other.extraValues.Y(i));
            }
            protectionParams.Clear();
            for (int i = 0; i < other.protectionParams.Count; i++)
            {
                byte[] buffer = other.protectionParams[i];
                protectionParams.Add(StringUtil.o(buffer));
            }
        }
    }
}
