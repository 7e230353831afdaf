/*
 * Reads a private key written as a parenthesised S-expression with length prefixes, which may
 * follow text headers, into RSA, DSA, ECC or ElGamal key structures, and can decrypt a
 * passphrase-protected form of it. ImportKeyText or ImportKeyBytes resets state and runs ParseKey.
 * ParseKey fills the key fields through SetKeyElement and, for a protected key, collects the
 * protection list into protectionParams. DecryptProtectedKey must come after an import: it derives
 * a key from the passphrase, decrypts with OCB or CBC, and parses the plaintext again with
 * ParseKey, while the openpgp-native mode goes through DecryptNativeKey and
 * DecryptProtectedSecret. The Copy methods hand the parsed values out through StringUtil2.n.
 */
using System;
using System.Security.Cryptography;

namespace DataAccess
{
	internal sealed class ProtectedKeyImporter : BaseCommand
	{
		/// <summary>
		/// Used when keyType is 1; SetKeyElement sets its parts one at a time as named elements
		/// arrive.
		/// </summary>
		private RSAParameters rsaKey;

		private DSAParameters dsaKey;

		private ElGamalKey elGamalKey;

		private SshKeyBlob eccKey;

		/// <summary>
		/// Stays 0 until ParseKey meets an algorithm name at nesting level 2, then becomes 1 for
		/// RSA, 2 for DSA, 3 for ECC or 4 for ElGamal. Every branch that reads or writes key data
		/// switches on it.
		/// </summary>
		private int keyType;

		/// <summary>
		/// Raw tokens of the protected element, in file order. DecryptProtectedKey reads them by
		/// position: 0 is the mode, 1 the hash, 2 the salt, 3 the count, 4 the IV and 5 the
		/// ciphertext. An empty list means the key was stored unprotected.
		/// </summary>
		private System.Collections.Generic.List<byte[]> protectionParams = new System.Collections.Generic.List<byte[]>();

		/// <summary>
		/// Names that SetKeyElement does not recognise for the current key type. They are kept
		/// index for index with extraValues, so EncodeKey can write them back in parse order.
		/// </summary>
		private StringList extraNames = new StringList();

		private StringList extraValues = new StringList();

		/// <summary>
		/// Curve text as it appeared in the file, kept for EncodeKey and for the unsupported-curve
		/// message.
		/// </summary>
		private ByteBuffer2 curveName = new ByteBuffer2();

		/// <summary>
		/// Value of the flags element. SetKeyElement checks it when it reaches d, and EncodeKey
		/// writes it out again.
		/// </summary>
		private ByteBuffer2 eccFlags = new ByteBuffer2();

		/// <summary>
		/// Set only by ImportKeyText and read only for error messages. The decrypt failure message
		/// names the file only when this is non-empty.
		/// </summary>
		private ByteBuffer2 keyFileName = new ByteBuffer2();

		/// <summary>
		/// Value of a protected-at element. It is held apart from the other extras so EncodeKey
		/// writes it before them.
		/// </summary>
		private ByteBuffer2 protectedAt = new ByteBuffer2();

		public ProtectedKeyImporter()
		{
			keyType = 0;
		}

		/// <returns>Private key type.</returns>
		public int GetKeyType()
		{
			return keyType;
		}

		/// <param name="key">Output value: private RSA key data.</param>
		public void CopyRsaParameters(ref RSAParameters key)
		{
			CopyRsa(rsaKey, ref key);
		}

		/// <param name="key">Output value: private DSA key data.</param>
		public void CopyDsaParameters(ref DSAParameters key)
		{
			CopyDsa(dsaKey, ref key);
		}

		/// <param name="key">Output value: private ECDSA key data.</param>
		public void CopyEccKey(ref SshKeyBlob key)
		{
			CopyEcc(eccKey, ref key);
		}

		/// <param name="key">Output value: private ElGamal key data.</param>
		public void CopyElGamalKey(ref ElGamalKey key)
		{
			CopyElGamal(elGamalKey, ref key);
		}

		/// <summary>
		/// Clears parse state so a new import does not mix with the previous one. The key
		/// structures and keyFileName are not touched here. ParseKey replaces a key structure when
		/// a new algorithm name is parsed.
		/// </summary>
		public void Reset()
		{
			protectionParams.Clear();
			extraNames.i();
			protectedAt.l();
			extraValues.i();
			curveName.l();
			eccFlags.l();
			keyType = 0;
		}

		/// <param name="fileName">Input value: private key file to read.</param>
		public void ImportKeyText(string fileName)
		{
			ByteBuffer2 fileData = new ByteBuffer2();
			// Stored before ImportKeyBytes runs. Reset does not clear keyFileName, so the name is
			// still there for later error messages.
			keyFileName.M(fileName);
			OpenPgpUtil.ReadFileInto(fileName, fileData);
			ImportKeyBytes(fileData.M(), fileData.k());
		}

		/// <param name="data">Input value: key data.</param>
		/// <param name="length">Input value: length of valid data in key data.</param>
		public void ImportKeyBytes(byte[] data, int length)
		{
			Reset();
			int pos = 0;
			// Leading spaces are skipped. An opening parenthesis means a bare S-expression, which
			// goes straight to ParseKey.
			for (; data[pos] == ' '; pos++)
			{
			}
			if (data[pos] != '(')
			{
				// Otherwise the data is read as text headers, gathered line by line in header. At
				// a colon (58) not preceded by a backslash (92), the gathered text is tested
				// against "key". If it matches, the scan stops just past that colon so the key
				// value starts there; if not, the scan carries on.
				ByteBuffer2 header = new ByteBuffer2();
				for (; pos < length; pos++)
				{
					byte b = data[pos];
					if (b == 58 && pos > 0 && data[pos - 1] != 92)
					{
						if (!header.Y("key"))
						{
							continue;
						}
						pos++;
						break;
					}
					if (b == 10)
					{
						header.l();
					}
					else
					{
						header.g(b);
					}
				}
			}
			// Parses from pos to the end of the buffer. That is the whole buffer for a bare
			// S-expression, or the text after the key header.
			ParseKey(data, pos, length - pos);
		}

		/// <param name="passphrase">Input value: key protection passphrase.</param>
		public void DecryptProtectedKey(string passphrase)
		{
			ByteBuffer2 message = new ByteBuffer2();
			int count = protectionParams.Count;
			// With no protection list the key is stored in clear. An empty passphrase is then a
			// no-op, but a supplied passphrase is rejected with 148 so the caller learns the key
			// is not protected.
			if (count == 0)
			{
				if (OpenPgpUtil.IsNullOrEmpty(passphrase))
				{
					return;
				}
				throw new EdiException(148, "The key is not protected with passphrase.");
			}
			// The modes below index at least six parameters, so shorter lists are rejected up
			// front with the count and mode in the message.
			if (count < 6)
			{
				message.M("Unsupported key protection parameters. Parameter count: ");
				message.R(count);
				message.x(". Encryption mode: ");
				message.q(protectionParams[0]);
				message.x(". Private key file: ");
				message.x(keyFileName.f());
				throw new EdiException(148, message.f());
			}
			string mode = StringUtil2.xh(protectionParams[0]);
			string hash = StringUtil2.xh(protectionParams[1]);
			// The native mode is checked before the hash name because DecryptNativeKey reads its
			// own parameter layout.
			if (mode.Equals("openpgp-native"))
			{
				DecryptNativeKey(passphrase);
				return;
			}
			int hashAlg;
			// Only sha1 is accepted. 2 is the OpenPGP hash algorithm number for SHA-1 and is
			// handed to the S2K setup below.
			if (hash.Equals("sha1"))
			{
				hashAlg = 2;
			}
			else
			{
				message.M("Unsupported key protection hash algorithm: ");
				message.x(hash);
				message.x(". Encryption mode: ");
				message.x(mode);
				message.x(". Private key file: ");
				message.x(keyFileName.f());
				throw new EdiException(148, message.f());
			}
			DigestState salt = new DigestState();
			DigestState iv = new DigestState();
			DigestState encrypted = new DigestState();
			byte[] param = protectionParams[2];
			AppendValue(param, param.Length, salt);
			// The count arrives as decimal text. int.Parse runs outside the try below, so a bad
			// count propagates as the parser's own exception rather than as error 148.
			int iterCount = int.Parse(StringUtil2.xh(protectionParams[3]));
			param = protectionParams[4];
			AppendValue(param, param.Length, iv);
			param = protectionParams[5];
			AppendValue(param, param.Length, encrypted);
			DigestState key = new DigestState();
			S2kSpecifier s2k = new S2kSpecifier();
			// S2K type 3 is the OpenPGP iterated-and-salted form, taking the salt and count from
			// parameters 2 and 3.
			s2k.SetParameters(3, hashAlg, iterCount, salt.i(), salt.R());
			ByteBuffer2 plain = new ByteBuffer2();
			try
			{
				// Key size follows the mode: 128 bits for OCB and for sha1-aes-cbc, 256 bits for
				// aes256-cbc. 7 and 9 are the OpenPGP cipher numbers for AES-128 and AES-256.
				if (mode.Equals("openpgp-s2k3-ocb-aes"))
				{
					s2k.GenerateKey(key, passphrase, 128);
					DecryptOcb(key, iv, encrypted, plain);
				}
				else if (mode.Equals("openpgp-s2k3-sha1-aes-cbc"))
				{
					s2k.GenerateKey(key, passphrase, 128);
					DecryptCbc(7, key, iv, encrypted, plain);
				}
				else
				{
					if (!mode.Equals("openpgp-s2k3-sha1-aes256-cbc"))
					{
						throw new EdiException(148, "Unsupported key protection mode.");
					}
					s2k.GenerateKey(key, passphrase, 256);
					DecryptCbc(9, key, iv, encrypted, plain);
				}
			}
			catch (Exception ex)
			{
				// Any failure in key derivation or decryption, including an unknown mode, is
				// rethrown as 148. The file name is added when one is known, together with text
				// taken from the inner exception.
				message.M("Cannot decrypt private key");
				if (keyFileName.k() > 0)
				{
					message.x(" file ");
					message.x(keyFileName.f());
				}
				message.x(": ");
				message.x(EdiException.J(ex));
				throw new EdiException(148, message.f());
			}
			// Decrypted plaintext must be at least 12 bytes and open with three parentheses.
			// Anything else is reported as error 122 before parsing.
			if (plain.k() < 12 || plain.qu(0) != '(' || plain.qu(1) != '(' || plain.qu(2) != '(')
			{
				throw new EdiException(122, OpenPgpUtil.GetErrorMessage(122));
			}
			// Parsing the plaintext writes its elements into the same key fields the first pass
			// chose.
			ParseKey(plain.M(), 0, plain.k());
		}

		private void ParseKey(byte[] data, int offset, int length)
		{
			int pos = offset;
			for (; data[pos] == ' '; pos++)
			{
			}
			// Leading spaces are skipped, as in ImportKeyBytes, and anything other than an opening
			// parenthesis is rejected.
			if (data[pos] != '(')
			{
				throw new EdiException(148, "Cannot decode private key.");
			}
			// current and previous hold the last two bytes read. previous lets a space that
			// follows a newline be ignored.
			byte current = 0;
			DigestState token = new DigestState();
			ByteBuffer2 elementName = new ByteBuffer2();
			ByteBuffer2 message = new ByteBuffer2();
			// depth counts open parentheses. level is taken at each parenthesis, so a token that
			// ends at ')' is judged at the depth of its own list.
			int depth = 0;
			int level = 0;
			// state goes from none to name on the first token of a list, then from name to value
			// once that token is handled. Inside the protected element it is protected until a
			// token closes a level-3 list.
			int stateNone = 0;
			int stateName = 1;
			int stateValue = 2;
			int stateProtected = 3;
			int state = stateNone;
			while (pos < offset + length)
			{
				byte previous = current;
				current = data[pos];
				pos++;
				// A quoted string (34) is read up to the next unescaped quote, with escapes
				// resolved by AppendEscapedChar. An unterminated string runs to the end of the
				// data.
				if (current == 34)
				{
					bool escaped = false;
					while (pos < offset + length)
					{
						current = data[pos];
						pos++;
						if (current == 34)
						{
							break;
						}
						if (escaped)
						{
							AppendEscapedChar(current, token);
							escaped = false;
						}
						else if (current == 92)
						{
							escaped = true;
						}
						else
						{
							token.Pr(current);
						}
					}
				}
				else if (current == 58)
				{
					// At a colon the digits gathered so far give a length, and exactly that many
					// raw bytes become the token, so binary values may contain parentheses or
					// quotes. For example, "3:rsa" gives length 3 and the token rsa. A negative
					// length, or one past the end of the data, is rejected.
					int tokenLength = token.x();
					if (tokenLength < 0 || tokenLength > offset + length - pos)
					{
						throw new EdiException(148, "Cannot decode private key.");
					}
					token.x(data, pos, tokenLength);
					pos += tokenLength;
					// A length-prefixed token at the start of a list is its name.
					if (state == stateNone)
					{
						state = stateName;
					}
				}
				else
				{
					if (current == 40)
					{
						// An opening parenthesis starts a new list and resets the state, except
						// inside protected, where nested tokens all go to protectionParams.
						depth++;
						level = depth;
						if (state == stateProtected)
						{
							continue;
						}
						state = stateNone;
						continue;
					}
					else if (current == 41)
					{
						// level is read before the decrement, so the token that ends at this ')'
						// counts as part of the list being closed.
						level = depth;
						depth--;
					}
					else if (current == 32)
					{
						// A space right after a newline is indentation and does not end a token.
						// Any other space ends the token and, at a list start, marks it as the
						// name.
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
						// CR and LF are skipped without ending a token, and every other byte is
						// added to a bare token.
						if (current == 13 || current == 10)
						{
							continue;
						}
						token.Pr(current);
						continue;
					}
				}
				// Reached only after ')', a space or a length-prefixed token; a token gathered by
				// then is handled according to the state.
				if (token.R() > 0)
				{
					if (state == stateName)
					{
						token.b();
						// At level 1 the list name must be private-key or protected-private-key.
						// At level 2 the name picks the algorithm and resets that key structure,
						// so a later algorithm list replaces an earlier one.
						if (level == 1)
						{
							if (!token.Pe("private-key") && !token.Pe("protected-private-key"))
							{
								message.M("Private key format ");
								message.x(token.C());
								message.x("is not supported.");
								throw new EdiException(148, message.f());
							}
						}
						else if (level == 2)
						{
							if (token.Pe("rsa"))
							{
								keyType = 1;
								rsaKey = default(RSAParameters);
							}
							else if (token.Pe("dsa"))
							{
								keyType = 2;
								dsaKey = default(DSAParameters);
							}
							else if (token.Pe("ecc"))
							{
								keyType = 3;
								eccKey = new SshKeyBlob();
							}
							else if (token.Pe("elg"))
							{
								// ElGamal is refused with error 109 when EmptyBytes.hmp is set.
								if (EmptyBytes.hmp)
								{
									throw new EdiException(109, "ElGamal is not a FIPS compliant algorithm.");
								}
								keyType = 4;
								elGamalKey = new ElGamalKey();
							}
						}
						else if (level == 3 && token.Pe("protected"))
						{
							state = stateProtected;
						}
						// The name is kept for the value token that comes next. Only values
						// directly inside level-3 lists are passed to SetKeyElement.
						elementName.a(token.i(), token.R());
						if (state == stateName)
						{
							state = stateValue;
						}
					}
					else if (state == stateValue)
					{
						if (level == 3)
						{
							SetKeyElement(elementName, token, message);
						}
					}
					else if (state == stateProtected)
					{
						// Protected collection ends on a token that closes a level-3 list, and
						// that last token is still added.
						if (current == 41 && level == 3)
						{
							state = stateNone;
						}
						protectionParams.Add(token.i());
					}
					token.o();
				}
				// Parsing stops once the outer list closes (depth 0). Any bytes after it are
				// ignored.
				if (depth == 0)
				{
					break;
				}
			}
		}

		private void SetKeyElement(ByteBuffer2 name, DigestState value, ByteBuffer2 message)
		{
			// Maps a level-3 element name onto the field for the current key type. Unknown names
			// go to AddExtraElement so EncodeKey can write them back. With keyType 0, elements are
			// dropped.
			if (keyType == 1)
			{
				if (name.k("n"))
				{
					rsaKey.Modulus = DecodeValue(value.i(), value.R());
				}
				else if (name.k("e"))
				{
					rsaKey.Exponent = DecodeValue(value.i(), value.R());
				}
				else if (name.k("d"))
				{
					rsaKey.D = DecodeValue(value.i(), value.R());
				}
				else if (name.k("p"))
				{
					rsaKey.P = DecodeValue(value.i(), value.R());
				}
				else if (name.k("q"))
				{
					rsaKey.Q = DecodeValue(value.i(), value.R());
				}
				else if (name.k("u"))
				{
					// The element u is stored as InverseQ.
					rsaKey.InverseQ = DecodeValue(value.i(), value.R());
				}
				else
				{
					AddExtraElement(name, value.C());
				}
			}
			else if (keyType == 2)
			{
				if (name.k("p"))
				{
					dsaKey.P = DecodeValue(value.i(), value.R());
				}
				else if (name.k("q"))
				{
					dsaKey.Q = DecodeValue(value.i(), value.R());
				}
				else if (name.k("g"))
				{
					dsaKey.G = DecodeValue(value.i(), value.R());
				}
				else if (name.k("y"))
				{
					dsaKey.Y = DecodeValue(value.i(), value.R());
				}
				else if (name.k("x"))
				{
					dsaKey.X = DecodeValue(value.i(), value.R());
				}
				else
				{
					AddExtraElement(name, value.C());
				}
			}
			else if (keyType == 3)
			{
				if (name.k("curve"))
				{
					// The original curve text is kept for EncodeKey and messages. Each listed name
					// maps to a bmw identifier, and any other name raises 148 naming the curve.
					curveName.M(value.C());
					value.b();
					if (value.Pe("nist p-256"))
					{
						eccKey.bmw = 0;
					}
					else if (value.Pe("nist p-384"))
					{
						eccKey.bmw = 1;
					}
					else if (value.Pe("nist p-521"))
					{
						eccKey.bmw = 2;
					}
					else if (value.Pe("ed448"))
					{
						eccKey.bmw = 4;
					}
					else if (value.Pe("ed25519"))
					{
						eccKey.bmw = 3;
					}
					else if (value.Pe("curve25519"))
					{
						eccKey.bmw = 5;
					}
					else if (value.Pe("curve448"))
					{
						eccKey.bmw = 6;
					}
					else if (value.Pe("secp256k1"))
					{
						eccKey.bmw = 10;
					}
					else if (value.Pe("secp224k1"))
					{
						eccKey.bmw = 9;
					}
					else if (value.Pe("secp192k1"))
					{
						eccKey.bmw = 8;
					}
					else if (value.Pe("secp160k1"))
					{
						eccKey.bmw = 7;
					}
					else if (value.Pe("brainpoolp256r1"))
					{
						eccKey.bmw = 14;
					}
					else if (value.Pe("brainpoolp384r1"))
					{
						eccKey.bmw = 16;
					}
					else
					{
						if (!value.Pe("brainpoolp512r1"))
						{
							message.M("Unsupported ECC curve ");
							message.x(curveName.f());
							throw new EdiException(148, message.f());
						}
						eccKey.bmw = 17;
					}
				}
				else if (name.k("q"))
				{
					// The public point is decoded into its own buffer and stored by LoadEccPoint,
					// which treats the two curve groups differently.
					DigestState point = new DigestState();
					AppendValue(value.i(), value.R(), point);
					LoadPoint(point);
				}
				else if (name.k("d"))
				{
					// For the isEdwards group the secret goes to bmv, and StringUtil2.Tn is
					// applied when the flags seen so far include djb-tweak. Other curves store it
					// in m. Flags only affect d when the flags element comes before d in the file.
					if (eccKey.Ci() || eccKey.Cy())
					{
						eccKey.bmv = DecodeValue(value.i(), value.R());
						if (eccFlags.ui("djb-tweak"))
						{
							StringUtil2.Tn(eccKey.bmv);
						}
					}
					else
					{
						eccKey.m = DecodeValue(value.i(), value.R());
					}
				}
				else if (name.k("flags"))
				{
					eccFlags.M(value.C());
				}
				else
				{
					AddExtraElement(name, value.C());
				}
			}
			else if (keyType == 4)
			{
				if (name.k("p"))
				{
					// ElGamal stores p, g, x and y in B, C, f and k.
					elGamalKey.B = DecodeValue(value.i(), value.R());
				}
				else if (name.k("g"))
				{
					elGamalKey.C = DecodeValue(value.i(), value.R());
				}
				else if (name.k("x"))
				{
					elGamalKey.f = DecodeValue(value.i(), value.R());
				}
				else if (name.k("y"))
				{
					elGamalKey.k = DecodeValue(value.i(), value.R());
				}
				else
				{
					AddExtraElement(name, value.C());
				}
			}
		}

		private void DecryptOcb(DigestState key, DigestState nonce, DigestState encrypted, ByteBuffer2 output)
		{
			// OCB is refused in FIPS mode or when EmptyBytes.hmp is set.
			if (OpenPgpUtil.IsFipsMode() || EmptyBytes.hmp)
			{
				throw new EdiException(125, "AES OCB mode is not a FIPS compliant algorithm.");
			}
			// The associated data is the public-only encoding of the key parsed so far, so the
			// public elements must match those the key was encrypted with.
			byte[] associatedData = EncodeKey(true);
			byte[] tag = new byte[16];
			// The last 16 bytes of the ciphertext are the tag, and only the bytes before them are
			// decrypted. For example, 100 bytes in gives an 84-byte body and a 16-byte tag.
			ArrayUtil.C(encrypted.i(), encrypted.R() - tag.Length, tag, 0, tag.Length);
			AesGcmTransformer cipher = (AesGcmTransformer)CryptoFactory.a("aes-ocb");
			cipher.U(128);
			byte[] decrypted = cipher.Xr(key.i(), nonce.i(), associatedData, tag).TransformFinalBlock(encrypted.i(), 0, encrypted.R() - tag.Length);
			output.a(decrypted, decrypted.Length);
		}

		private void DecryptCbc(int cipherAlgorithm, DigestState key, DigestState iv, DigestState encrypted, ByteBuffer2 output)
		{
			// CBC runs without padding removal. ParseKey later stops at the close of the outer
			// list, so trailing bytes in the plaintext are ignored.
			byte[] decrypted = OpenPgpUtil.CreateSymmetricCipher(cipherAlgorithm, key.i(), iv.i(), true, CipherMode.CBC, PaddingMode.None).SymmetricDecrypt(encrypted.i(), 0, encrypted.R(), true);
			output.a(decrypted, decrypted.Length);
		}

		/// <param name="passphrase">Input value: key file protection passphrase.</param>
		private void DecryptNativeKey(string passphrase)
		{
			// Parameter 3 must be the single byte 52, parameter 5 names the algorithm (RSA, DSA or
			// ELG), and parameter 6 must be skey. From index 7 on, the entries describe each key
			// value in turn.
			S2kSpecifier s2k = new S2kSpecifier();
			ByteBuffer2 message = new ByteBuffer2();
			byte[] version = protectionParams[3];
			if (version.Length != 1 || version[0] != 52)
			{
				message.M("Unsupported openpgp-native version ");
				message.R(version[0]);
				message.x(". Private key file: ");
				message.x(keyFileName.f());
				throw new EdiException(148, message.f());
			}
			int count = protectionParams.Count;
			string algorithm = StringUtil2.xh(protectionParams[5]);
			string format = StringUtil2.xh(protectionParams[6]);
			if (!AreEqual("skey", format))
			{
				throw new EdiException(148, "Invalid openpgp-native skey format.");
			}
			if (!AreEqual("RSA", algorithm) && !AreEqual("DSA", algorithm) && !AreEqual("ELG", algorithm))
			{
				message.M("Unsupported openpgp-native asymmetric algorithm ");
				message.x(algorithm);
				message.x(". Private key file: ");
				message.x(keyFileName.f());
				throw new EdiException(148, message.f());
			}
			int cipherAlg = 0;
			int index = 7;
			int mpiIndex = 0;
			bool unprotected = false;
			DigestState ivAndData = new DigestState();
			ByteBuffer2 encryptedData = new ByteBuffer2();
			// Walks the entries. A single byte 95 marks a value given in clear, placed by its
			// position mpiIndex. A single byte 101 marks encrypted bytes, which are appended to
			// encryptedData. A protection entry reads the next seven entries as its settings.
			while (index < count)
			{
				byte[] param = protectionParams[index];
				int paramLength = param.Length;
				if (paramLength == 1 && param[0] == 95)
				{
					index++;
					param = protectionParams[index];
					paramLength = param.Length;
					if (keyType == 1)
					{
						// mpiIndex counts every clear value, public ones included. For RSA,
						// positions 2 to 5 are d, p, q and u; DSA takes x at position 4 and
						// ElGamal at position 3.
						if (mpiIndex == 2)
						{
							byte[] d = DecodeValue(param, paramLength);
							rsaKey.D = StringUtil2.n(d);
						}
						else if (mpiIndex == 3)
						{
							byte[] p = DecodeValue(param, paramLength);
							rsaKey.P = StringUtil2.n(p);
						}
						else if (mpiIndex == 4)
						{
							byte[] q = DecodeValue(param, paramLength);
							rsaKey.Q = StringUtil2.n(q);
						}
						else if (mpiIndex == 5)
						{
							byte[] inverseQ = DecodeValue(param, paramLength);
							rsaKey.InverseQ = StringUtil2.n(inverseQ);
						}
					}
					else if (keyType == 2 && mpiIndex == 4)
					{
						byte[] x = DecodeValue(param, paramLength);
						dsaKey.X = StringUtil2.n(x);
					}
					else if (keyType == 4 && mpiIndex == 3)
					{
						byte[] x = DecodeValue(param, paramLength);
						elGamalKey.f = StringUtil2.n(x);
					}
					mpiIndex++;
				}
				else if (paramLength == 1 && param[0] == 101)
				{
					index++;
					param = protectionParams[index];
					byte[] data = DecodeValue(param, param.Length);
					encryptedData.a(data, data.Length);
				}
				else
				{
					// A four-byte entry with this exact content is passed over. A ten-byte entry
					// is checked for the name protection.
					if (paramLength != 4 || param[0] != 99 || param[1] != 115 || param[2] != 117 || param[3] != 109)
					{
						if (paramLength == 10)
						{
							string paramName = StringUtil2.xh(param);
							if (AreEqual("protection", paramName))
							{
								string protection = StringUtil2.xh(protectionParams[index + 1]);
								if (AreEqual("sum", protection))
								{
									// The sum checksum is rejected outright.
									message.M("Unsupported openpgp-native checksum algorithm sum. Private key file: ");
									message.x(keyFileName.f());
									throw new EdiException(148, message.f());
								}
								if (AreEqual("none", protection))
								{
									// none means the secret values were all given in clear, so the
									// method returns after the loop without decrypting.
									unprotected = true;
								}
								else
								{
									// The seven entries after protection hold the cipher name, the
									// IV, the S2K digit, the hash name, the salt and the count.
									cipherAlg = OpenPgpUtil.ParseSymmetricAlgorithm(StringUtil2.xh(protectionParams[index + 2]));
									param = protectionParams[index + 3];
									byte[] iv = DecodeValue(param, param.Length);
									ivAndData.S(iv, iv.Length);
									param = protectionParams[index + 4];
									// The S2K mode is one ASCII digit, so subtracting 48 gives its
									// value. index skips the seven consumed entries, and the
									// loop's own increment then moves past the last of them.
									int s2kMode = param[0] - 48;
									int hashAlg = OpenPgpUtil.ParseHashAlgorithm(StringUtil2.xh(protectionParams[index + 5]));
									param = protectionParams[index + 6];
									byte[] salt = DecodeValue(param, param.Length);
									int iterCount = StringUtil2.xQ(StringUtil2.xh(protectionParams[index + 7]));
									index += 7;
									s2k.SetParameters(s2kMode, hashAlg, iterCount, salt, salt.Length);
								}
							}
						}
					}
				}
				index++;
			}
			if (unprotected)
			{
				return;
			}
			// 254 selects the 20-byte SHA-1 check in DecryptProtectedSecret.
			int mode = 254;
			ByteBuffer2 decrypted = new ByteBuffer2();
			// The IV goes in front of the encrypted bytes because DecryptProtectedSecret takes the
			// first cipher block of its input as the IV.
			ivAndData.p(encryptedData.M(), encryptedData.k());
			ByteBuffer2 mpi = new ByteBuffer2();
			ContainedPacket packet = new ContainedPacket();
			try
			{
				DecryptProtectedSecret(cipherAlg, mode, passphrase, s2k, ivAndData.i(), ivAndData.R(), decrypted);
				packet.AppendBody(decrypted.M(), decrypted.k());
				// The decrypted values are read in the same order as the clear positions: d, p, q
				// and u for RSA, and x for DSA and ElGamal.
				if (keyType == 1)
				{
					packet.ReadMpi(mpi);
					rsaKey.D = StringUtil2.n(mpi.M());
					mpi.l();
					packet.ReadMpi(mpi);
					rsaKey.P = StringUtil2.n(mpi.M());
					mpi.l();
					packet.ReadMpi(mpi);
					rsaKey.Q = StringUtil2.n(mpi.M());
					mpi.l();
					packet.ReadMpi(mpi);
					rsaKey.InverseQ = StringUtil2.n(mpi.M());
					mpi.l();
				}
				else if (keyType == 2)
				{
					packet.ReadMpi(mpi);
					dsaKey.X = StringUtil2.n(mpi.M());
				}
				else if (keyType == 4)
				{
					packet.ReadMpi(mpi);
					elGamalKey.f = StringUtil2.n(mpi.M());
				}
			}
			catch (Exception ex)
			{
				// Any failure here, including a failed check, is rethrown as error 123 with the
				// inner message.
				throw new EdiException(ex, 123, OpenPgpUtil.FormatErrorMessage(123, EdiException.J(ex)));
			}
		}

		private bool AreEqual(string expected, string actual)
		{
			// Compares strings ordinally. A null actual gives false.
			return expected.Equals(actual);
		}

		private byte[] EncodeKey(bool publicOnly)
		{
			// Rebuilds the key as a canonical S-expression. Each element is written as a
			// parenthesised name with its length prefix, then the value's byte length, a colon and
			// the value bytes. For example, a 256-byte modulus gives "(1:n256:" followed by the
			// bytes and ")". With publicOnly set, secret elements are left out; this is the
			// associated data for OCB.
			DigestState builder = new DigestState();
			builder.PH('(');
			if (keyType == 1)
			{
				builder.Py("3:rsa(1:n");
				builder.PB(rsaKey.Modulus.Length);
				builder.PH(':');
				builder.p(rsaKey.Modulus, rsaKey.Modulus.Length);
				builder.Py(")(1:e");
				builder.PB(rsaKey.Exponent.Length);
				builder.PH(':');
				builder.p(rsaKey.Exponent, rsaKey.Exponent.Length);
				builder.PH(')');
				if (!publicOnly)
				{
					builder.Py("(1:d");
					builder.PB(rsaKey.D.Length);
					builder.PH(':');
					builder.p(rsaKey.D, rsaKey.D.Length);
					builder.Py(")(1:p");
					builder.PB(rsaKey.P.Length);
					builder.PH(':');
					builder.p(rsaKey.P, rsaKey.P.Length);
					builder.Py(")(1:q");
					builder.PB(rsaKey.Q.Length);
					builder.PH(':');
					builder.p(rsaKey.Q, rsaKey.Q.Length);
					builder.Py(")(1:u");
					builder.PB(rsaKey.InverseQ.Length);
					builder.PH(':');
					builder.p(rsaKey.InverseQ, rsaKey.InverseQ.Length);
					builder.PH(')');
				}
			}
			else if (keyType == 2)
			{
				builder.Py("3:dsa(1:p");
				builder.PB(dsaKey.P.Length);
				builder.PH(':');
				builder.p(dsaKey.P, dsaKey.P.Length);
				builder.Py(")(1:q");
				builder.PB(dsaKey.Q.Length);
				builder.PH(':');
				builder.p(dsaKey.Q, dsaKey.Q.Length);
				builder.Py(")(1:g");
				builder.PB(dsaKey.G.Length);
				builder.PH(':');
				builder.p(dsaKey.G, dsaKey.G.Length);
				builder.Py(")(1:y");
				builder.PB(dsaKey.Y.Length);
				builder.PH(':');
				builder.p(dsaKey.Y, dsaKey.Y.Length);
				builder.PH(')');
				if (!publicOnly)
				{
					builder.Py("(1:x");
					builder.PB(dsaKey.X.Length);
					builder.PH(':');
					builder.p(dsaKey.X, dsaKey.X.Length);
					builder.PH(')');
				}
			}
			else if (keyType == 3)
			{
				builder.Py("3:ecc(5:curve");
				builder.PB(curveName.k());
				builder.PH(':');
				builder.Py(curveName.f());
				builder.PH(')');
				// isEdwards keys write flags when present, and write their point as byte 64
				// followed by bmu; LoadEccPoint drops that same prefix. Other curves write the
				// encoded point from R(false).
				bool isEdwards = eccKey.Ci() || eccKey.Cy();
				if (isEdwards && eccFlags.k() > 0)
				{
					builder.Py("(5:flags");
					builder.PB(eccFlags.k());
					builder.PH(':');
					builder.Py(eccFlags.f());
					builder.PH(')');
				}
				builder.Py("(1:q");
				ByteBuffer2 point = new ByteBuffer2();
				if (isEdwards)
				{
					point.g((byte)64);
					point.n(eccKey.bmu, eccKey.bmu.Length);
				}
				else
				{
					byte[] encodedPoint = eccKey.R(false);
					point.q(encodedPoint);
				}
				builder.PB(point.k());
				builder.PH(':');
				builder.p(point.M(), point.k());
				builder.PH(')');
				if (!publicOnly)
				{
					builder.Py("(1:d");
					if (isEdwards)
					{
						builder.PB(eccKey.bmv.Length);
						builder.PH(':');
						builder.p(eccKey.bmv, eccKey.bmv.Length);
					}
					else
					{
						builder.PB(eccKey.m.Length);
						builder.PH(':');
						builder.p(eccKey.m, eccKey.m.Length);
					}
					builder.PH(')');
				}
			}
			else if (keyType == 4)
			{
				builder.Py("3:elg(1:p");
				builder.PB(elGamalKey.B.Length);
				builder.PH(':');
				builder.p(elGamalKey.B, elGamalKey.B.Length);
				builder.Py(")(1:g");
				builder.PB(elGamalKey.C.Length);
				builder.PH(':');
				builder.p(elGamalKey.C, elGamalKey.C.Length);
				builder.Py(")(1:y");
				builder.PB(elGamalKey.k.Length);
				builder.PH(':');
				builder.p(elGamalKey.k, elGamalKey.k.Length);
				builder.PH(')');
				if (!publicOnly)
				{
					builder.Py("(1:x");
					builder.PB(elGamalKey.f.Length);
					builder.PH(':');
					builder.p(elGamalKey.f, elGamalKey.f.Length);
					builder.PH(')');
				}
			}
			// protected-at is written with its 12-byte name, before the extras.
			if (protectedAt.k() > 0)
			{
				builder.Py("(12:protected-at");
				builder.PB(protectedAt.k());
				builder.PH(':');
				builder.Y(protectedAt.f(), protectedAt.k());
				builder.PH(')');
			}
			// Extras are written as (name value) pairs with each part length-prefixed, in the
			// order they were parsed.
			int count = extraNames.Y();
			if (count > 0)
			{
				for (int i = 0; i < count; i++)
				{
					string extraName = extraNames.a(i);
					builder.PH('(');
					builder.PB(extraNames.l(i));
					builder.PH(':');
					builder.Y(extraName, extraNames.l(i));
					builder.PB(extraValues.l(i));
					builder.PH(':');
					builder.Y(extraValues.a(i), extraValues.l(i));
					builder.PH(')');
				}
			}
			builder.PH(')');
			return builder.i();
		}

		private void LoadPoint(DigestState point)
		{
			LoadEccPoint(eccKey, point);
		}

		private byte[] DecodeValue(byte[] value, int length)
		{
			// A value with a # at both ends has the text between the # marks passed to
			// StringUtil2.S and then xj; any other value is returned as the same array. For
			// example, the 6-byte "#0102#" passes on the 4 inner bytes.
			if (value[0] == 35 && value[length - 1] == 35)
			{
				return StringUtil2.xj(StringUtil2.S(value, 1, length - 2));
			}
			return value;
		}

		private void AppendValue(byte[] value, int length, DigestState output)
		{
			output.PQ(DecodeValue(value, length));
		}

		private void AppendEscapedChar(byte c, DigestState output)
		{
			// Resolves the character after a backslash in a quoted string. Quote, slash and
			// backslash stand for themselves, and b, f, n, r and t give control characters. Any
			// other character keeps its backslash.
			switch ((char)c)
			{
			case '"':
			case '/':
			case '\\':
				output.Pr(c);
				break;
			case 'b':
				output.PH('\b');
				break;
			case 'f':
				output.PH('\f');
				break;
			case 'n':
				output.PH('\n');
				break;
			case 'r':
				output.PH('\r');
				break;
			case 't':
				output.PH('\t');
				break;
			default:
				output.PH('\\');
				output.Pr(c);
				break;
			}
		}

		private void AddExtraElement(ByteBuffer2 name, string value)
		{
			// protected-at is kept in its own field. Every other name is added to both parallel
			// lists, so their indexes stay aligned.
			if (name.k("protected-at"))
			{
				protectedAt.M(value);
				return;
			}
			extraNames.f(name.f());
			extraValues.f(value);
		}

		private static void CopyRsa(RSAParameters source, ref RSAParameters target)
		{
			// Each part goes through StringUtil2.n before it is stored. Fields not listed here,
			// such as DP and DQ, are left as the target has them.
			target.Modulus = StringUtil2.n(source.Modulus);
			target.Exponent = StringUtil2.n(source.Exponent);
			target.D = StringUtil2.n(source.D);
			target.P = StringUtil2.n(source.P);
			target.Q = StringUtil2.n(source.Q);
			target.InverseQ = StringUtil2.n(source.InverseQ);
		}

		private static void CopyDsa(DSAParameters source, ref DSAParameters target)
		{
			target.P = StringUtil2.n(source.P);
			target.Q = StringUtil2.n(source.Q);
			target.G = StringUtil2.n(source.G);
			target.Y = StringUtil2.n(source.Y);
			target.X = StringUtil2.n(source.X);
		}

		private static void CopyElGamal(ElGamalKey source, ref ElGamalKey target)
		{
			target.B = StringUtil2.n(source.B);
			target.C = StringUtil2.n(source.C);
			target.f = StringUtil2.n(source.f);
			target.k = StringUtil2.n(source.k);
		}

		private static void CopyEcc(SshKeyBlob source, ref SshKeyBlob target)
		{
			// The curve id is set first, because the target's Cy and Ci checks then decide which
			// fields are taken.
			target.bmw = source.bmw;
			if (target.Cy() || target.Ci())
			{
				target.bmu = StringUtil2.n(source.bmu);
				target.bmv = StringUtil2.n(source.bmv);
			}
			else
			{
				target.f = StringUtil2.n(source.f);
				target.L = StringUtil2.n(source.L);
				target.m = StringUtil2.n(source.m);
			}
		}

		/// <param name="key">Algorithm specific data.</param>
		/// <param name="point">Q value in the file.</param>
		public static void LoadEccPoint(SshKeyBlob key, DigestState point)
		{
			// For the isEdwards group, a point that starts with 64 and is exactly one byte longer
			// than key.x() loses that first byte; otherwise every byte is kept. For example, if
			// x() is 32, a 33-byte point starting with 64 keeps its last 32 bytes. Other curves
			// pass the point to key.n.
			if (key.Cy() || key.Ci())
			{
				if (point.Ps(0) == '@' && point.R() == key.x() + 1)
				{
					key.bmu = StringUtil2.a(point.i(), 1, point.R() - 1);
				}
				else
				{
					key.bmu = StringUtil2.a(point.i(), 0, point.R());
				}
			}
			else
			{
				key.n(point.i());
			}
		}

		/// <param name="cipherAlgorithm">Cipher to use.</param>
		/// <param name="protectionMode">Key protection mode to use.</param>
		/// <param name="passphrase">Key protection passphrase.</param>
		/// <param name="s2k">String-to-key specifier.</param>
		/// <param name="data">File data to decrypt.</param>
		/// <param name="length">Number of valid bytes in the file data.</param>
		public static void DecryptProtectedSecret(int cipherAlgorithm, int protectionMode, string passphrase, S2kSpecifier s2k, byte[] data, int length, ByteBuffer2 output)
		{
			DigestState checksum = new DigestState();
			try
			{
				// Mode 0 means the secret is stored in clear with a trailing 2-byte checksum and
				// no decryption.
				if (protectionMode == 0)
				{
					output.a(data, length - 2);
					checksum.x(data, length - 2, 2);
				}
				else
				{
					DigestState key = new DigestState();
					int blockSize;
					// Modes 254 and 255 derive the key through the S2K. Any other non-zero mode
					// hashes the passphrase with hash algorithm 1, which is MD5 in OpenPGP
					// numbering.
					if (protectionMode == 254 || protectionMode == 255)
					{
						s2k.GenerateKey(key, passphrase, OpenPgpUtil.GetSymmetricKeyBits(cipherAlgorithm));
					}
					else
					{
						ByteBuffer2 hashInput = new ByteBuffer2();
						OpenPgpUtil.AppendDecodedString(hashInput, passphrase);
						CryptoService hash = OpenPgpUtil.CreateHash(1);
						OpenPgpUtil.FinishHash(hash, hashInput.M(), hashInput.k());
						OpenPgpUtil.CopyResultToArray(hash, key);
					}
					// The first block of data is the CFB IV and the rest is ciphertext. For
					// example, with a 128-bit block, blockSize is 16: bytes 0 to 15 form the IV
					// and length minus 16 bytes are decrypted.
					blockSize = OpenPgpUtil.GetSymmetricBlockSize(cipherAlgorithm) / 8;
					CryptoService cipher = OpenPgpUtil.CreateSymmetricCipher(cipherAlgorithm, key.i(), StringUtil2.a(data, 0, blockSize), true, CipherMode.CFB, PaddingMode.None);
					output.b(cipher.SymmetricDecrypt(data, blockSize, length - blockSize, true));
					// Mode 254 ends the plaintext with a 20-byte hash and the other modes with a
					// 2-byte sum. The trailer is moved into checksum and the output is cut to the
					// bytes before it.
					checksum.S(output.qx(output.k() - ((protectionMode != 254) ? 2 : 20)), (protectionMode == 254) ? 20 : 2);
					output.qq(output.k() - checksum.R());
				}
				// A 2-byte trailer is compared with AppendChecksum16 over the secret, and a
				// 20-byte trailer with hash algorithm 2 (SHA-1).
				if (checksum.R() == 2)
				{
					ByteBuffer2 computed = new ByteBuffer2();
					OpenPgpUtil.AppendChecksum16(output.M(), output.k(), computed);
					if (!checksum.n(computed.M(), computed.k()))
					{
						throw new EdiException(122, OpenPgpUtil.GetErrorMessage(122));
					}
				}
				else
				{
					CryptoService hash = OpenPgpUtil.CreateHash(2);
					OpenPgpUtil.FinishHash(hash, output.M(), output.k());
					DigestState computed = new DigestState();
					OpenPgpUtil.CopyResultToArray(hash, computed);
					if (!computed.n(checksum.i(), checksum.R()))
					{
						throw new EdiException(122, OpenPgpUtil.GetErrorMessage(122));
					}
				}
			}
			catch (Exception internalException)
			{
				// Every failure, including a mismatch already raised above, comes out as error
				// 122, so callers see one code whatever went wrong.
				throw new EdiException(internalException, 122, OpenPgpUtil.GetErrorMessage(122));
			}
		}

		/// <param name="other">Key to copy.</param>
		public void CopyFrom(ProtectedKeyImporter other)
		{
			// Copies the other importer's type and matching key structure, again refusing ElGamal
			// when EmptyBytes.hmp is set. The name buffers, extras and protection list follow
			// whatever the type.
			keyType = other.keyType;
			if (keyType == 1)
			{
				rsaKey = default(RSAParameters);
				CopyRsa(other.rsaKey, ref rsaKey);
			}
			else if (keyType == 2)
			{
				dsaKey = default(DSAParameters);
				CopyDsa(other.dsaKey, ref dsaKey);
			}
			else if (keyType == 4)
			{
				if (EmptyBytes.hmp)
				{
					throw new EdiException(109, "ElGamal is not a FIPS compliant algorithm.");
				}
				elGamalKey = new ElGamalKey();
				CopyElGamal(other.elGamalKey, ref elGamalKey);
			}
			else if (keyType == 3)
			{
				eccKey = new SshKeyBlob();
				CopyEcc(other.eccKey, ref eccKey);
			}
			curveName.ub(other.curveName);
			eccFlags.ub(other.eccFlags);
			keyFileName.ub(other.keyFileName);
			protectedAt.ub(other.protectedAt);
			// Extras are cleared and rebuilt in pairs so names and values stay aligned.
			extraNames.i();
			extraValues.i();
			for (int i = 0; i < other.extraNames.Y(); i++)
			{
				extraNames.f(other.extraNames.a(i));
				extraValues.f(other.extraValues.a(i));
			}
			protectionParams.Clear();
			// Each protection entry passes through StringUtil2.n, in the same order, so
			// DecryptProtectedKey can later read them by position.
			for (int i = 0; i < other.protectionParams.Count; i++)
			{
				byte[] param = other.protectionParams[i];
				protectionParams.Add(StringUtil2.n(param));
			}
		}
	}
}
