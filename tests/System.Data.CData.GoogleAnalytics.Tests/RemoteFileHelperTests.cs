using System.IO;
using System.Security.Cryptography;
using DataAccess;
using Xunit;

namespace System.Data.CData.GoogleAnalytics.Tests
{
	/// <summary>Remote file helpers: the base-directory check, the SFTP open flags of a resumed upload, ranged hashing and the token file's lock.</summary>
	public class RemoteFileHelperTests
	{
		[Fact]
		public void ASiblingDirectoryWhoseNameStartsWithTheBaseIsOutsideIt()
		{
			Assert.True(FileHelpers.IsOutsideBase("/database/a.txt", "/data"));
			Assert.False(FileHelpers.IsOutsideBase("/data/a.txt", "/data"));
			Assert.False(FileHelpers.IsOutsideBase("/data", "/data"));
		}

		[Fact]
		public void AResumedOverwritingUploadOpensWithoutTruncatingOnVersionFive()
		{
			// Request: length, type 3, id, the path "/f" with its length, the access mask, then the flags.
			PacketBuffer3 packet = FileHelpers.CreateFileMessage("/", "/f", 4, 100, 5, 0, true, true, "/", "utf-8");

			Assert.Equal(3, packet.GetInt32(19));
		}

		[Fact]
		public void HashingARangeLeavesTheCallersArrayUnchanged()
		{
			byte[] data = { 1, 2, 3, 4, 5, 6 };
			HashComputer hash = new HashComputer("SHA256");

			hash.UpdateRange(data, 3, 3);

			Assert.Equal(new byte[] { 1, 2, 3, 4, 5, 6 }, data);
			Assert.Equal(SHA256.HashData(new byte[] { 4, 5, 6 }), hash.Finish());
		}

		[Fact]
		public void TheTokenFileLockIsTakenBesideAnExistingTokenAndReleased()
		{
			string path = Path.Combine(Path.GetTempPath(), "ga8-" + Guid.NewGuid().ToString("N") + ".dat");
			try
			{
				FileTokenStore store = new FileTokenStore(path);
				store.SetProperty("oauth", "token");

				store.SetIntProperty("oauth", 5000);
				Assert.True(File.Exists(path + ".lock"));
				store.RemoveProperty("oauth");
				Assert.False(File.Exists(path + ".lock"));
			}
			finally
			{
				File.Delete(path);
				File.Delete(path + ".lock");
			}
		}
	}
}
