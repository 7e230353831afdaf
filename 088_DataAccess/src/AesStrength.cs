using System.IO;

namespace DataAccess
{
	/// <summary>
	/// A class that specifies the encryption strength for AES encryption and sets
	/// the salt and key length accordingly.
	/// </summary>
	internal sealed class AesStrength
	{
		private int keySize;
		private int saltSize;

		/// <summary>
		/// A method to retrieve the key length for the chosen encryption strength
		/// of AES.
		/// </summary>
		/// <returns>The key length in bytes.</returns>
		public int GetKeySize()
		{
			return keySize;
		}

		/// <summary>
		/// A method to retrieve the salt length for the chosen encryption strength
		/// of AES.
		/// </summary>
		/// <returns>The salt length in bytes.</returns>
		public int GetSaltSize()
		{
			return saltSize;
		}

		/// <summary>
		/// A constructor used to set the encryption strength as required.
		/// </summary>
		/// <param name="level">The strength level: 1, 2 or 3.</param>
		public AesStrength(int level)
		{
			if (level == 3)
			{
				keySize = 32;
			}
			else if (level == 2)
			{
				keySize = 24;
			}
			else
			{
				if (level != 1)
				{
					throw new IOException("Unknown level of AES encryption strength.");
				}
				keySize = 16;
			}
			saltSize = keySize / 2;
		}
	}
}
