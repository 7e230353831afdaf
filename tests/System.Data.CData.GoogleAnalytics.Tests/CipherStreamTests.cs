using System.IO;
using DataAccess;
using Xunit;

namespace System.Data.CData.GoogleAnalytics.Tests
{
	/// <summary>The driver's protected files: EncryptingStream and DecryptingStream over BlockCipher's AES engine (CBC, PKCS7, IV in front).</summary>
	public class CipherStreamTests
	{
		private static byte[] Encrypt(byte[] key, byte[] data)
		{
			MemoryStream target = new MemoryStream();
			EncryptingStream stream = new EncryptingStream(target, key);
			stream.Write(data, 0, data.Length);
			stream.Close();
			return target.ToArray();
		}

		[Fact]
		public void WrittenDataReadsBackAcrossChunksWithARandomIV()
		{
			byte[] key = new byte[32];
			for (int i = 0; i < key.Length; i++) key[i] = (byte)i;
			byte[] data = new byte[20000];
			new Random(1).NextBytes(data);
			byte[] sealedBytes = Encrypt(key, data);
			Assert.Equal(16 + 20000 + 16 - 20000 % 16, sealedBytes.Length);
			Assert.NotEqual(sealedBytes, Encrypt(key, data));
			MemoryStream plain = new MemoryStream();
			new DecryptingStream(new MemoryStream(sealedBytes), key).CopyTo(plain);
			Assert.Equal(data, plain.ToArray());
		}

		[Fact]
		public void DataCutInsideTheIVFailsWithTheDriversError()
		{
			Assert.Throws<ConnectionRefusedException>(() => new DecryptingStream(new MemoryStream(new byte[5]), new byte[32]).ReadByte());
		}
	}
}
