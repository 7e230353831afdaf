using EvdeFen.Sql;

namespace OAuthClient
{
	// The types that the interfaces of OAuthClient.10.cs name in their signatures and that no part holds.
	// No caller in the build names a member of them yet: each gets the members its callers use when they come in.

	/// <summary>The date and time formats of a session (IDataSession.GetTimeFormat/GetTimeFormatAlt).</summary>
	internal class SessionSettings { }

	/// <summary>A block of a stored stream (OpenBlock/StreamOpenAt).</summary>
	internal class DataStream { }

	/// <summary>Makes the statements of a connection (IDataSession.GetSessionOptions).</summary>
	internal abstract class StatementFactory { }

	/// <summary>The cache session of a connection (IDataSession.OpenSession).</summary>
	internal class CacheConnection2 { }

	/// <summary>A provider statement ready to run on a connection.</summary>
	internal abstract class AdoStatement { }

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
}
