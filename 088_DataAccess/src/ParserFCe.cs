/*
 * Holds encryption providers chosen by name, and a bounded hand-off of row pages between a
 * producer and a reader. EncryptionProvider.Create maps an algorithm string to one of three
 * providers, each of which turns strings into ciphertext strings and back. PagePrefetcher keeps a
 * fixed ring of PageSlot objects. PushPage blocks until the slot for a page index is empty and on
 * the right round, while ReadPage takes a filled slot without waiting and frees it for the next
 * round. AtomicCounter numbers the reads and, in mode 2, the writes.
 */
using System;
using System.Data;
namespace DataAccess
{
	
	internal abstract class EncryptionProvider
	{
		public static byte[] DefaultSalt = new byte[] { 0, 0, 0, 0, 0, 0, 0, 0 };

		public abstract string GetAlgorithmName();

		public abstract string Encrypt(string p0);

		public abstract string Decrypt(string p0);

		public abstract void Reset();

		/// <summary>
		/// Names are compared exactly and case-sensitively. An unknown name returns null, and a
		/// null name throws before any check.
		/// </summary>
		public static EncryptionProvider Create(string algorithm, string key)
		{
			if (algorithm.Equals("AES256"))
			{
				return Aes256Provider.FromKeyMaterial(key);
			}
			if (algorithm.Equals("AES256PK"))
			{
				return Aes256PkProvider.FromLegacyKey(key);
			}
			if (algorithm.Equals("AES256PKNEW"))
			{
				return Aes256PkProvider.FromKeyOrLegacy(key);
			}
			if (algorithm.Equals("PASSWORD"))
			{
				return PasswordProvider.FromPassword(key);
			}
			return null;
		}
		/// <summary>
		/// The result is always size bytes long and starts zeroed. count is the smaller of the two
		/// lengths, so a 20-byte source with size 48 gives count 20.
		/// </summary>
		public static byte[] DeriveKey(string key, int size)
		{
			byte[] source = StringUtil.si(key);
			byte[] result = new byte[size];
			int count = ((source.Length > size) ? size : source.Length);
			Clock.Y(source, 0, result, 0, count);
			return result;
		}
	}
	internal sealed class Aes256Provider : EncryptionProvider
	{
		private readonly byte[] key;

		private readonly byte[] iv;

		private readonly CipherTransform cipher;

		private Aes256Provider(byte[] a, byte[] b)
		{
			cipher = new CipherTransform();
			cipher.E(1);
			cipher.b(3);
			key = a;
			iv = b;
		}
		public static Aes256Provider FromKeyMaterial(string a)
		{
			// The 48 derived bytes are sized to hold the 32 key bytes and the 16 IV bytes taken
			// below, with the IV starting at offset 32.
			byte[] material = DeriveKey(a, 48);
			byte[] keyBytes = new byte[32];
			byte[] ivBytes = new byte[16];
			Clock.Y(material, 0, keyBytes, 0, 32);
			Clock.Y(material, 32, ivBytes, 0, 16);
			return new Aes256Provider(keyBytes, ivBytes);
		}
		public override string GetAlgorithmName()
		{
			return "AES256";
		}
		public override string Encrypt(string a)
		{
			byte[] b = StringUtil.Yu(a, "utf-8");
			cipher.U(key);
			cipher.M(iv);
			cipher.R(b);
			return StringUtil.Mn(cipher.Y());
		}
		public override string Decrypt(string a)
		{
			byte[] b = StringUtil.Me(a);
			cipher.U(key);
			cipher.M(iv);
			cipher.R(b);
			cipher.p();
			return StringUtil.YC(cipher.Y(), "utf-8");
		}
		public override void Reset()
		{
		}
	}
	internal sealed class Aes256PkProvider : EncryptionProvider
	{
		private readonly byte[] key;

		private readonly BlobCipher cipher;

		private readonly bool isNew;

		private Aes256PkProvider(byte[] a, bool b)
		{
			cipher = new BlobCipher();
			key = a;
			isNew = b;
		}
		public static Aes256PkProvider FromLegacyKey(string a)
		{
			byte[] material = DeriveKey(a, 48);
			byte[] keyBytes = new byte[32];
			Clock.Y(material, 0, keyBytes, 0, 32);
			return new Aes256PkProvider(keyBytes, false);
		}
		/// <summary>
		/// If StringUtil.Me yields at least 32 bytes, the first 32 are used and the provider is
		/// marked new. A shorter result, null or any exception falls back to FromLegacyKey, and the
		/// provider then names itself AES256PK even though AES256PKNEW was asked for.
		/// </summary>
		public static Aes256PkProvider FromKeyOrLegacy(string a)
		{
			try
			{
				byte[] decoded = StringUtil.Me(a);
				if (decoded != null && decoded.Length >= 32)
				{
					byte[] keyBytes = new byte[32];
					Clock.Y(decoded, 0, keyBytes, 0, 32);
					return new Aes256PkProvider(keyBytes, true);
				}
			}
			catch (Exception)
			{
			}
			return FromLegacyKey(a);
		}
		public override string GetAlgorithmName()
		{
			if (!isNew)
			{
				return "AES256PK";
			}
			return "AES256PKNEW";
		}
		public override string Encrypt(string a)
		{
			byte[] plain = StringUtil.Yu(a, "utf-8");
			return StringUtil.Mn(cipher.Encrypt(key, plain));
		}
		public override string Decrypt(string a)
		{
			byte[] b = StringUtil.Me(a);
			return StringUtil.YC(cipher.Decrypt(key, b), "utf-8");
		}
		public override void Reset()
		{
		}
	}
	internal sealed class PasswordProvider : EncryptionProvider
	{
		private readonly string password;

		public PasswordProvider(string a)
		{
			password = a;
		}
		public static PasswordProvider FromPassword(string a)
		{
			return new PasswordProvider(a);
		}
		public override string GetAlgorithmName()
		{
			return "PASSWORD";
		}
		public override string Encrypt(string a)
		{
			return CryptoHashing.D(password, StringUtil.sM(a));
		}
		public override string Decrypt(string a)
		{
			return StringUtil.sx(CryptoHashing.V(password, a));
		}
		public override void Reset()
		{
		}
	}
	/// <summary>
	/// Page index p lives in slot p % slotCount during round p / slotCount. With 4 slots, page 6
	/// uses slot 2 in round 1, so it can only be stored after page 2 has been read from that slot.
	/// </summary>
	internal class PagePrefetcher : ITicket, IRowBatch
	{
		private int mode;

		private AtomicCounter readCounter;

		private AtomicCounter writeCounter;

		private int slotCount;

		private PageSlot[] slots;

		private ProviderConnection connection;
		public PagePrefetcher(int count, int pageMode, ProviderConnection logConnection)
		{
			mode = pageMode;
			slotCount = count;
			connection = logConnection;
			readCounter = new AtomicCounter(0);
			writeCounter = new AtomicCounter(0);
			slots = new PageSlot[slotCount];
			for (int i = 0; i < slotCount; i++)
			{
				slots[i] = new PageSlot(0);
			}
		}
		/// <summary>
		/// In mode 2 the caller's index is ignored, and pages are numbered in arrival order by
		/// writeCounter, starting at 0.
		/// </summary>
		public void AddBatch(int d, ItemList2<ConnectionProperties2> e)
		{
			if (mode == 2)
			{
				d = writeCounter.Next();
			}
			PushPage(d, e);
		}
		public ItemList2<ConnectionProperties2> GetPage(long d)
		{
			return ReadPage(d);
		}
		public void Cancel()
		{
			slots = null;
		}
		public int GetReadIndex()
		{
			return readCounter.GetValue();
		}
		/// <summary>
		/// Never waits: null means the page for the current read index has not been stored yet. On
		/// a hit it hands over the rows, moves the slot to the next round, advances the read index
		/// and wakes any pusher blocked on this slot.
		/// </summary>
		private ItemList2<ConnectionProperties2> ReadPage(long requestTime)
		{
			ItemList2<ConnectionProperties2> page = null;
			int pageIndex = readCounter.GetValue();
			int slotIndex = pageIndex % slotCount;
			int round = pageIndex / slotCount;
			PageSlot slot = slots[slotIndex];
			lock (slot)
			{
				if (slot.state.GetValue() != 1 || slot.sequence != round)
				{
					return null;
				}
				page = slot.rows;
				slot.sequence = round + 1;
				readCounter.Next();
				slot.state.SetValue(0);
				PulseAll(slot);
			}
			if (page != null)
			{
				long now = Clock.Y();
				if (connection != null)
				{
					connection.LogEvent(2, LogEntry2.ExecPage, "[Read] page [{0} {1}/{2}], rows[{3}], time [{4}].", pageIndex, slotIndex, round, slot.rows.tG(), now - requestTime);
				}
			}
			return page;
		}
		private void PushPage(int pageIndex, ItemList2<ConnectionProperties2> rows)
		{
			int slotIndex = pageIndex % slotCount;
			int round = pageIndex / slotCount;
			if (connection != null)
			{
				connection.LogEvent(2, LogEntry2.ExecPage, "[Download ] prepare push page [{0}, {1}/{2}], rows [{3}].", pageIndex, slotIndex, round, rows.tG());
			}
			PageSlot slot = slots[slotIndex];
			long started = Clock.Y();
			lock (slot)
			{
				// The wait runs in 20 ms steps, so a missed wake-up only delays the push. The slot
				// must be empty and on this page's round, which keeps a fast producer from
				// overwriting a page that has not been read.
				while (round != slot.sequence || slot.state.GetValue() != 0)
				{
					WaitOn(slot, 20);
				}
				slot.rows = rows;
				slot.state.SetValue(1);
			}
			long finished = Clock.Y();
			if (connection != null)
			{
				connection.LogEvent(2, LogEntry2.ExecPage, "[Download ] push page [{0}, {1}/{2}] rows [{3}] time [{4}].", pageIndex, slotIndex, round, rows.tG(), finished - started);
			}
		}
		/// <summary>
		/// An interrupt ends the wait early and is swallowed, so the caller's loop simply rechecks
		/// its condition.
		/// </summary>
		private void WaitOn(object d, int e)
		{
			try
			{
				System.Threading.Monitor.Wait(d, e);
			}
			catch (System.Threading.ThreadInterruptedException)
			{
			}
		}
		private void PulseAll(object d)
		{
			System.Threading.Monitor.PulseAll(d);
		}
	}
	/// <summary>
	/// state 0 means empty and 1 means the slot holds rows. sequence is the round the slot accepts
	/// next, and each read raises it by one.
	/// </summary>
	internal sealed class PageSlot
	{
		public int sequence;

		public AtomicCounter state;

		public ItemList2<ConnectionProperties2> rows;

		public PageSlot(int initialState)
		{
			sequence = 0;
			state = new AtomicCounter(initialState);
		}
	}
	internal sealed class AtomicCounter
	{
		private int value;
		public AtomicCounter(int a)
		{
			value = a;
		}
		public AtomicCounter() : this(0)
		{
		}
		public int GetValue()
		{
			return value;
		}
		/// <summary>
		/// Returns the value before the increment: from 0 it returns 0 and leaves 1.
		/// </summary>
		public int Next()
		{
			return System.Threading.Interlocked.Increment(ref value) - 1;
		}
		public void SetValue(int a)
		{
			System.Threading.Interlocked.Exchange(ref value, a);
		}
	}
}
