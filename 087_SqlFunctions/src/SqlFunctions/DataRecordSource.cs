/*
 * Holds the metadata of one archive entry, mostly through plain getters and setters: name, sizes,
 * offsets, CRC, comment, extra-field bytes, timestamps and encryption settings. encryptionMode
 * ties the encryption members together: it defaults to 0, ReadLegacyExtraData sets 1, and
 * SetEncrypted and SetAesStrength set 2. GetEffectiveMethod, NeedsPassword and IsLegacyEncrypted
 * derive their answers from the mode and aesStrength. Timestamps are kept either as a packed DOS
 * value in dosTime or as modifiedTicks; a non-zero dosTime takes priority, and the tick setters
 * clear it.
 */
using System;
using System.IO;

namespace SqlFunctions
{
	internal sealed class DataRecordSource
	{
		private string fileName = null;

		private string passwordSalt = "";

		private string encryptedPassword = "";

		private int compressionMethod = 8;

		private int minVersion = 4;

		private int diskStart = 0;

		private int encryptionMode = 0;

		private int aesStrength = 0;

		private int versionToExtract = 20;

		private int dosTime = 0;

		private int versionNeeded = 0;

		private long compressedSize = -1L;

		private long uncompressedSize = -1L;

		private long dataOffset = -1L;

		private long modifiedTicks = 0L;

		private string comment = "";

		public long LocalHeaderPosition = -1L;

		private int aesVendorVersion = 0;

		private int externalAttributes = -1;

		private bool streamed = false;

		private bool prepared = false;

		private bool split = false;

		private bool zip64 = false;

		private bool directory = false;

		private int crc32 = -1;

		private byte[] payload;

		private byte[] extraData = new byte[0];

		private byte[] rawData = PlatformInfo.x;

		public DataRecordSource()
		{
		}

		public DataRecordSource(string name)
		{
			fileName = name;
		}

		public bool IsDirectory()
		{
			return directory;
		}

		public void SetDirectory(bool value)
		{
			directory = value;
		}

		public string GetFileName()
		{
			return fileName;
		}

		public int GetCompressionMethod()
		{
			return compressionMethod;
		}

		public void SetCompressionMethod(int value)
		{
			compressionMethod = value;
		}

		public int GetMinVersion()
		{
			return minVersion;
		}

		public void SetMinVersion(int value)
		{
			minVersion = value;
		}

		public int GetEffectiveMethod()
		{
			if (!IsAesEncrypted())
			{
				return compressionMethod;
			}
			// 99 replaces the stored method only while encryptionMode is 2; the real method stays
			// in compressionMethod, where AppendAesExtraField reads it.
			return 99;
		}

		public byte[] GetRawData()
		{
			return rawData;
		}

		public void SetRawData(byte[] value)
		{
			rawData = value;
		}

		public long GetCompressedSize()
		{
			return compressedSize;
		}

		public void SetCompressedSize(long value)
		{
			compressedSize = value;
		}

		public bool IsZip64()
		{
			return zip64;
		}

		public void SetZip64(bool value)
		{
			zip64 = value;
		}

		public long GetUncompressedSize()
		{
			return uncompressedSize;
		}

		public void SetUncompressedSize(long value)
		{
			uncompressedSize = value;
		}

		public long GetDataOffset()
		{
			return dataOffset;
		}

		public void SetDataOffset(long value)
		{
			dataOffset = value;
		}

		public bool IsPrepared()
		{
			return prepared;
		}

		public void SetPrepared(bool value)
		{
			prepared = value;
		}

		public bool IsAesEncrypted()
		{
			return encryptionMode == 2;
		}

		public bool IsAesVersion2()
		{
			return encryptionMode == 2 && aesVendorVersion == 2;
		}

		public bool IsPreparedUnencrypted()
		{
			return prepared && encryptionMode == 0;
		}

		public void SetEncrypted(bool value)
		{
			encryptionMode = (value ? 2 : 0);
		}

		public bool NeedsPassword()
		{
			if (!IsAesEncrypted())
			{
				return IsLegacyEncrypted();
			}
			return true;
		}

		public bool IsLegacyEncrypted()
		{
			// Mode 1 alone is not enough: an aesStrength outside 1 to 3, for example after an
			// unrecognized algorithm in ReadLegacyExtraData, makes this false.
			if (encryptionMode == 1 && (aesStrength == 1 || aesStrength == 2 || aesStrength == 3))
			{
				return true;
			}
			return false;
		}

		public void SetAesStrength(int value)
		{
			// The mode switches to 2 even when value is outside 1 to 3; aesStrength then keeps its
			// previous value.
			encryptionMode = 2;
			if (value == 1)
			{
				aesStrength = 1;
			}
			else if (value == 2)
			{
				aesStrength = 2;
			}
			else if (value == 3)
			{
				aesStrength = 3;
			}
		}

		public int GetAesStrength()
		{
			return aesStrength;
		}

		public bool IsStreamed()
		{
			return streamed;
		}

		public void SetStreamed(bool value)
		{
			streamed = value;
		}

		public byte[] GetPayload()
		{
			return payload;
		}

		public void SetPayload(byte[] value)
		{
			payload = value;
		}

		public void SetPasswordSalt(string value)
		{
			passwordSalt = value;
		}

		public void SetEncryptedPassword(string value)
		{
			encryptedPassword = value;
		}

		public byte[] DerivePasswordBytes()
		{
			// No password gives an empty array; otherwise an empty salt selects the one-argument
			// vf and a non-empty salt selects Qm.
			if (encryptedPassword.Equals(""))
			{
				return new byte[0];
			}
			if (passwordSalt.Equals(""))
			{
				return ByteUtility.vf(encryptedPassword);
			}
			return ByteUtility.Qm(encryptedPassword, passwordSalt);
		}

		public void SetCrc32(int value)
		{
			crc32 = value;
		}

		public int GetCrc32()
		{
			return crc32;
		}

		public byte[] GetExtraData()
		{
			return extraData;
		}

		public void SetExtraData(byte[] value)
		{
			extraData = value;
		}

		public void SetExternalAttributes(int value)
		{
			externalAttributes = value;
		}

		public long GetLocalHeaderPosition()
		{
			return LocalHeaderPosition;
		}

		public void SetLocalHeaderPosition(long value)
		{
			LocalHeaderPosition = value;
			// Positions above 4294967294 set the directory flag, which makes GetVersionToExtract
			// report 45; setting a lower position later does not clear it.
			if (LocalHeaderPosition > 4294967294L)
			{
				SetDirectory(true);
			}
		}

		public int GetDiskStart()
		{
			return diskStart;
		}

		public void SetDiskStart(int value)
		{
			diskStart = value;
		}

		public bool IsSplit()
		{
			return split;
		}

		public void SetSplit(bool value)
		{
			split = value;
		}

		public string GetComment()
		{
			return comment;
		}

		public void SetComment(string value)
		{
			comment = value;
		}

		public int GetVersionToExtract()
		{
			if (directory)
			{
				return 45;
			}
			return versionToExtract;
		}

		public void SetVersionToExtract(int value)
		{
			versionToExtract = value;
		}

		public void SetVersionNeeded(int value)
		{
			versionNeeded = value;
		}

		public void ReadAesExtraData(byte[] extra_data)
		{
			// Layout is exactly seven bytes: a 16-bit vendor version at 0, a 16-bit value at 2
			// that is read and discarded, strength at 4 and the compression method at 5.
			if (extra_data.Length != 7)
			{
				throw new IOException("AES: Unrecognized format for extra data.");
			}
			aesVendorVersion = ZipFile.ReadInt16(extra_data, 0);
			if (aesVendorVersion != 1 && aesVendorVersion != 2)
			{
				throw new IOException("AES: Unknown specification. [" + aesVendorVersion + "]");
			}
			ZipFile.ReadInt16(extra_data, 2);
			aesStrength = extra_data[4];
			// This overwrites compressionMethod with the inner method without setting
			// encryptionMode, so GetEffectiveMethod reports 99 only if the mode is already 2.
			SetCompressionMethod(ZipFile.ReadInt16(extra_data, 5));
		}

		public void ReadLegacyExtraData(byte[] extra_data)
		{
			int format = ZipFile.ReadInt16(extra_data, 0);
			int algorithm = ZipFile.ReadInt16(extra_data, 2);
			ZipFile.ReadInt16(extra_data, 4);
			ZipFile.ReadInt16(extra_data, 6);
			// Any format other than 2 leaves the encryption state untouched, even though all four
			// values were read.
			if (format != 2)
			{
				return;
			}
			encryptionMode = 1;
			if (algorithm == 26126)
			{
				aesStrength = 1;
			}
			else if (algorithm == 26127)
			{
				aesStrength = 2;
			}
			else if (algorithm == 26128)
			{
				aesStrength = 3;
			}
		}

		public void AppendAesExtraField()
		{
			byte[] aesExtraField = new byte[11]
			{
				1,
				153,
				7,
				0,
				2,
				0,
				65,
				69,
				(byte)aesStrength,
				(byte)(compressionMethod & 0xFF),
				(byte)(compressionMethod >> 8 & 0xFF)
			};
			// The 11-byte record is appended after the existing extraData, so calling this twice
			// adds two copies.
			byte[] array = new byte[extraData.Length + 11];
			ArrayHelper.b(extraData, 0, array, 0, extraData.Length);
			ArrayHelper.b(aesExtraField, 0, array, extraData.Length, 11);
			extraData = array;
		}

		public int GetDosDateTime()
		{
			if (dosTime != 0)
			{
				return dosTime;
			}
			// Used only when dosTime is 0; the DateTime is built from DosDateConverter.u applied
			// to modifiedTicks.
			DateTime dateTime = new DateTime(DosDateConverter.u(modifiedTicks));
			if (dateTime.Year < 1980)
			{
				return 0;
			}
			// Packs years since 1980 into bits 25-31, month into 21-24, day 16-20, hour 11-15,
			// minute 5-10 and halved seconds into 0-4; for 10:30:15 the fields are 10<<11, 30<<5
			// and 15>>1 = 7, so the odd second is lost.
			return (dateTime.Year - 1980 & 0x7F) << 25 | dateTime.Month << 21 | dateTime.Day << 16 | dateTime.Hour << 11 | dateTime.Minute << 5 | dateTime.Second >> 1;
		}

		public void SetModifiedNow()
		{
			dosTime = 0;
			modifiedTicks = DosDateConverter.c(DateTime.Now.Ticks);
		}

		public void SetModifiedTicks(long ticks)
		{
			dosTime = 0;
			modifiedTicks = ticks;
		}

		public void SetDosTime(int value)
		{
			dosTime = value;
		}

		public long GetModifiedTicks()
		{
			if (dosTime != 0)
			{
				return DosTimeToTicks(dosTime);
			}
			return modifiedTicks;
		}

		public long DosTimeToTicks(int dostime)
		{
			// Reverses the packing in GetDosDateTime; the 5-bit seconds field is doubled, so 31
			// gives 62, which the modulo below folds to 2.
			int seconds = 2 * (dostime & 0x1F);
			int minutes = dostime >> 5 & 0x3F;
			int hours = dostime >> 11 & 0x1F;
			int day = dostime >> 16 & 0x1F;
			int month = dostime >> 21 & 0xF;
			int year = (dostime >> 25 & 0x7F) + 1980;
			try
			{
				seconds %= 60;
				DateTime dateTime = new DateTime(year, month, day, hours, minutes, seconds);
				return DosDateConverter.c(dateTime.Ticks);
			}
			catch
			{
				// A zero month or day, or any other field DateTime rejects, lands here and falls
				// back to the stored modifiedTicks.
				return modifiedTicks;
			}
		}
	}
}
