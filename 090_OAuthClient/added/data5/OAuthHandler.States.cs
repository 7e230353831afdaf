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
	/// An AMQP message delivery as a session (ChannelState of src/System.Data.EvdeFen.REST.decompiled.cs) keeps it: its
	/// delivery id, which the session gives it when it is stored (u) and matches it by (x). The AMQP connection that makes
	/// and sends them (src/AmqpConnection.cs) is out; no other member is called yet.
	/// </summary>
	internal sealed class Delivery
	{
		private long id;

		public void u(long value) { this.id = value; }

		public long x() { return this.id; }
	}

	/// <summary>
	/// An AMQP link of a session, found by its handle (V), with the session it belongs to (Ef sets it, cR gives it, as
	/// src/AmqpConnection.cs, out, attaches and detaches a link). En tells the link of what holds it or lets it go on, as
	/// its callers give it: 1 its session's window (ChannelState.Tick when no frame is left, the connection's flow frame
	/// after the window is renewed: the session's available count tells which), 2 the socket that would block, 3 the
	/// socket written again, 0 the link's own flow; true when the link was held and nothing holds it any more (the
	/// connection then tells the link is ready). Its other link settings wait on src/AmqpConnection.cs (out).
	/// </summary>
	internal sealed class Consumer
	{
		private long handle;
		private ChannelState session;
		private int held;

		public long V() { return this.handle; }

		public void Ef(ChannelState value) { this.session = value; }

		public ChannelState cR() { return this.session; }

		public bool En(int alert)
		{
			int before = this.held;
			if (alert == 1)
			{
				this.held = this.session != null && this.session.GetAvailable() <= 0 ? this.held | 1 : this.held & ~1;
			}
			else if (alert == 2)
			{
				this.held |= 2;
			}
			else if (alert == 3)
			{
				this.held &= ~2;
			}
			return before != 0 && this.held == 0;
		}
	}

	/// <summary>
	/// The channel of a cluster endpoint as RefreshScheduler (src/SharePoint_Online_List.cs) drives it, 087's twin
	/// RetryBackoff reading the same three calls as ITimer's Start, Stop and ElapsedTicks: Shutdown (RefreshScheduler.Stop,
	/// when ChannelSwitcher opens the channel) starts the channel's clock, GetTimeout gives the ticks since it was last
	/// started, negative for a channel never started, which BestResponseSwitchStrategy keeps as the channel's time and
	/// reads as a failed one when negative. ChannelState (src/System.Data.EvdeFen.REST.decompiled.cs, sealed) holds no
	/// clock of its own, so the clocks stand beside it; its Reset is the third call and leaves the clock as it is.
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

		public static string ToLower(string text) { return text == null ? null : text.ToLowerInvariant(); }

		/// <summary>A number of the text in the invariant culture, else the default.</summary>
		public static double ToDouble(string text, double defaultValue)
		{
			double value;
			return double.TryParse(text, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out value) ? value : defaultValue;
		}
	}
}
