namespace DataAccess
{
	/// <summary>
	/// A class that creates a password verification vector and keys for a given
	/// password based on the AES encryption strength.
	/// </summary>
	internal sealed class DerivedKeyState
	{
		internal byte[] LastSalt = new byte[0];
		internal byte[] LastPassword = new byte[0];
		internal byte[] EncryptionKey;
		internal byte[] AuthKey;
		internal byte[] Verifier;
		internal int CurrentKeySize;
		internal bool ReuseSalt;

		/// <summary>Initializes the keys with no salt or password.</summary>
		public DerivedKeyState()
		{
		}

		/// <summary>
		/// Sets whether the previous salt is reused or a new random salt is created.
		/// </summary>
		/// <param name="reuse">True to reuse the previous salt, false for a new salt.</param>
		public void SetReuseSalt(bool reuse)
		{
			ReuseSalt = reuse;
		}

		/// <summary>Method used to return the encryption key.</summary>
		/// <returns>A byte array containing the encryption key.</returns>
		public byte[] GetEncryptionKey()
		{
			return EncryptionKey;
		}

		/// <summary>Method used to return the authentication key.</summary>
		/// <returns>A byte array containing the authentication key.</returns>
		public byte[] GetAuthKey()
		{
			return AuthKey;
		}

		/// <summary>Method used to return the password verification vector.</summary>
		/// <returns>A byte array containing the password verification vector.</returns>
		public byte[] GetVerifier()
		{
			return Verifier;
		}

		/// <summary>Method used to return the current salt.</summary>
		/// <returns>A byte array containing the salt.</returns>
		public byte[] GetSalt()
		{
			return LastSalt;
		}

		/// <summary>
		/// Method used to create the keys based on an entered password and salt.
		/// </summary>
		/// <param name="password">A password.</param>
		/// <param name="salt">A salt.</param>
		/// <param name="strength">An encryption strength level.</param>
		public void DeriveKeys(byte[] password, byte[] salt, AesStrength strength)
		{
			// Skips the costly derivation when the password, salt and key size all match the
			// previous call.
			if (StringUtil2.z(password, LastPassword) && StringUtil2.z(salt, LastSalt) && (CurrentKeySize == strength.GetKeySize()))
			{
				return;
			}
			Pbkdf2Generator generator = new Pbkdf2Generator(password, salt, 1000);
			int keySize = strength.GetKeySize();
			// Derives 2 + 2 * keySize bytes with 1000 iterations. Example: at keySize 16 that is
			// 34 bytes, split as encryption key [0..16), auth key [16..32) and verifier [32..34).
			byte[] derived = generator.f(2 + 2 * keySize);
			EncryptionKey = new byte[keySize];
			AuthKey = new byte[keySize];
			Verifier = new byte[2];
			ArrayUtil.C(derived, 0, EncryptionKey, 0, keySize);
			ArrayUtil.C(derived, keySize, AuthKey, 0, keySize);
			ArrayUtil.C(derived, keySize * 2, Verifier, 0, 2);
			LastPassword = password;
			LastSalt = salt;
			CurrentKeySize = strength.GetKeySize();
		}

		/// <summary>
		/// Creates the keys, reusing the previous salt when requested or else
		/// using a new random salt.
		/// </summary>
		/// <param name="password">A password.</param>
		/// <param name="strength">The encryption strength.</param>
		public void DeriveKeysWithSalt(byte[] password, AesStrength strength)
		{
			byte[] salt = null;
			// A salt is reused only when its length matches the requested strength. Otherwise a
			// new one is generated.
			if (ReuseSalt && LastSalt.Length == strength.GetSaltSize())
			{
				salt = LastSalt;
			}
			else
			{
				salt = CryptoFactory.LV(strength.GetSaltSize());
			}
			DeriveKeys(password, salt, strength);
		}
	}
}
