namespace OAuthClient
{
	/// <summary>
	/// The states OAuthHandler (src/SharePoint_Online_List.cs) reads and compares by name: the state of the held access
	/// token (ComputeRefreshState: no lifetime or time stamp known, no token or a refresh pending, still valid, within the
	/// refresh margin, past its lifetime) and the source of the token values copied (CopyTokenValues: the connection's
	/// settings, the persisted OAuth settings, a token response).
	/// </summary>
	internal partial class OAuthHandler
	{
		internal enum TokenRefreshState
		{
			Unknown,
			Missing,
			Valid,
			ExpiringSoon,
			Expired
		}

		internal enum TokenSourceKind
		{
			Settings,
			Persisted,
			Response
		}
	}

	/// <summary>
	/// An AMQP message delivery as a session (ChannelState of src/ChannelState.cs) keeps it: its
	/// delivery id, which the session gives it when it is stored (u) and matches it by (x). The AMQP connection that makes
	/// and sends them (src/AmqpConnection.cs) is out; no other member is called.
	/// </summary>
	internal sealed class Delivery
	{
		private long id;

		public void u(long value) { this.id = value; }

		public long x() { return this.id; }
	}

	/// <summary>
	/// An AMQP link of a session, found by its handle (V). En tells the link of what holds it or lets it go on, as its
	/// callers give it: 1 its session's window (ChannelState.Tick when no frame is left: the session's available count
	/// tells which), true when the link was held and nothing holds it any more (the connection then tells the link is
	/// ready). Its session (Ef sets it, cR gives it) and alerts 2 and 3 (the socket that would block, written again) are
	/// src/AmqpConnection.cs' (out): they wait with it in src/Consumer.AmqpLink.cs, so until it builds no link has
	/// a session and En answers false.
	/// </summary>
	internal sealed partial class Consumer
	{
		private long handle;
		private ChannelState session;
		private int held;

		public long V() { return this.handle; }

		public bool En(int alert)
		{
			int before = this.held;
			if (alert == 1)
			{
				this.held = this.session != null && this.session.GetAvailable() <= 0 ? this.held | 1 : this.held & ~1;
			}
			else
			{
				this.Alert(alert);
			}
			return before != 0 && this.held == 0;
		}

		partial void Alert(int alert);
	}

	/// <summary>
	/// The two calls RefreshScheduler (src/SharePoint_Online_List.cs) makes on its owner, which SharePoint_Online_List.cs
	/// needs to compile: Shutdown (in Stop) and GetTimeout. The owner is what ChannelSwitcher.CreateChannel makes (abstract:
	/// no class of 090 implements it, so nothing in the build makes a RefreshScheduler; ChannelSwitcherTests' subclass
	/// does). In 087's twin (FailoverController.CreateChannel, RetryBackoff) that owner is ITimer (Start, Stop,
	/// ElapsedTicks); the first commit names it ChannelState, the AMQP session of src/ChannelState.cs
	/// (sealed, no clock), which only shares the name. Here Shutdown starts a clock kept beside the channel and GetTimeout
	/// gives its ticks, -1 for a channel never started; unlike the twin's Stop, the owner's Reset (ChannelState's own,
	/// called by Advance and ResetState) does not stop that clock.
	/// </summary>
	internal static class ChannelClock
	{
		private static readonly System.Runtime.CompilerServices.ConditionalWeakTable<ChannelState, System.Diagnostics.Stopwatch> clocks = new System.Runtime.CompilerServices.ConditionalWeakTable<ChannelState, System.Diagnostics.Stopwatch>();

		public static void Shutdown(this ChannelState channel) { clocks.AddOrUpdate(channel, System.Diagnostics.Stopwatch.StartNew()); }

		public static long GetTimeout(this ChannelState channel)
		{
			System.Diagnostics.Stopwatch clock;
			return clocks.TryGetValue(channel, out clock) ? clock.ElapsedTicks : -1L;
		}
	}

	/// <summary>
	/// The refresher of OAuth tokens as OAuthHandler calls it (ExchangeRefreshToken: the refresh token and its context
	/// given, the new token values back); RefreshTokenAccessor, the refresher the program sets, names it ReadRefreshToken.
	/// </summary>
	internal partial interface TokenAccessorBase
	{
		OAuthHandler.ITokenSource ExchangeRefreshToken(System.Collections.IDictionary values);
	}

	internal partial class RefreshTokenAccessor
	{
		public OAuthHandler.ITokenSource ExchangeRefreshToken(System.Collections.IDictionary values) { return this.ReadRefreshToken(values); }
	}

	/// <summary>
	/// OAuthHandler's names for what the connection holds, as its twin CredentialAwareConnection (src/OAuthClient_ErrorFactory.cs)
	/// calls them: GetTokenStore the token store that the program's factory gives for the connection's TokenStoreContext (087's
	/// ProviderConnection2; none without a factory: no default store is written), SetValue a connection property (q), GetLockTimeout the lease time in
	/// seconds (gS), GetBoolDbOption and GetOptionText an engine option as a flag or a text, GetTokenAccessor the refresher that
	/// the program set for the process (M).
	/// </summary>
	internal abstract partial class IConnection
	{
		public IDataValueProvider GetTokenStore()
		{
			return tokenStoreFactory == null ? null : tokenStoreFactory.GetTokenStore(this.GetConnectionProperty("TokenStoreContext"));
		}

		public void SetValue(string name, string value) { this.q(name, value); }

		public int GetLockTimeout() { return this.gS(); }

		public bool GetBoolDbOption(EvdeFen.Sql.DbOptions option) { return this.SH(option); }

		public string GetOptionText(EvdeFen.Sql.DbOptions option) { return this.GetDbOptionText(option, null); }

		public TokenAccessorBase GetTokenAccessor() { return tokenAccessor; }
	}

	/// <summary>A script of the connection by name (FindOperation), OAuthHandler's name.</summary>
	internal sealed partial class MetadataSource
	{
		public OperationDefinition FindScript(string name) { return this.FindOperation(name); }
	}

	internal static class OAuthHandlerNames
	{
		/// <summary>The number of entries (the persisted OAuth settings read back).</summary>
		public static int Count<TKey, TValue>(this VariableDictionary<TKey, TValue> values) { return values.Count; }
	}

	public static partial class StringUtil2
	{
		/// <summary>A monitor wait of some milliseconds on an object, its lock taken (ThreadWaiter.H, as 087's StringUtil2.c).</summary>
		public static void WaitOn(object monitor, int milliseconds, bool flag) { ThreadWaiter.H(monitor, milliseconds); }

		public static string ToLower(string text) { return nq(text); }

		/// <summary>A number of the text in the invariant culture, else the default.</summary>
		public static double ToDouble(string text, double defaultValue) { return ku(text, defaultValue); }
	}
}
