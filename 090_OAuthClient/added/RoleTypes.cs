using EvdeFen.Sql;

namespace OAuthClient
{
	// The types that the interfaces of OAuthClient.Interfaces.cs name in their signatures and that no part holds.
	// No caller in the build names a member of them.

	/// <summary>
	/// A stream of the components (a block of a stored stream, OpenBlock/StreamOpenAt): read a byte (-1 at the end), a
	/// buffer or a range (the count read), written whole or in part, under the names of ByteBufferStream, its first
	/// implementer in the build (MicVerifyingStream.cs's streams name the same reads ReadByte/Read/ReadRange; FileByteSink only writes).
	/// </summary>
	internal abstract partial class DataStream
	{
		public abstract int ReadNextByte();

		public abstract int ReadBuffer(byte[] data);

		public abstract int ReadBlock(byte[] data, int offset, int count);

		public abstract void WriteAll(byte[] data);

		public abstract void AppendBytes(byte[] data, int offset, int count);
	}

	internal interface IDataReceiver { }
	internal interface ConnectionContract { }
	internal interface DI { }
	internal interface DN { }
	internal interface DT { }
	internal interface DZ { }
	internal interface Dj { }
	internal interface GA { }
	internal interface Gs { }
	internal interface XL { }
	internal interface XN { }
	internal interface XoI { }
	internal interface bb { }
	internal interface hr { }
	internal interface sC { }
	internal interface De<TKey> { }

	/// <summary>The shrouded (encrypted) key bag of a PKCS#12 entry (BagEntry.CertificateBag).</summary>
	internal partial class ShroudedKeyBag { }

	/// <summary>The plain key bag of a PKCS#12 entry (BagEntry.KeyBag).</summary>
	internal partial class PlainKeyBag { }

	/// <summary>The log sink of the Kerberos exchange that KerberosLogger implements.</summary>
	internal interface IKerberosLogger { }

	/// <summary>The base of the reference-counted locks of ReferenceCache.</summary>
	internal abstract class RefCountedBase { }

	/// <summary>The base of the sessions that carry a request context (SharePointSession).</summary>
	internal class ContextHolder { }

	/// <summary>The base of the text writer handles (XmlWriterHandle).</summary>
	internal partial class TextSession { }
}

namespace OAuthClient
{
}
