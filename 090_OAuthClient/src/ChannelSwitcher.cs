/*
 * Keeps a set of server channels and switches the active one after failures or commits, according
 * to connection properties. Each channel is a RefreshScheduler wrapping the ChannelState that a
 * subclass builds in CreateChannel. LoadSettings must run first: it reads the switch mode,
 * strategy and server list and builds the channel array. InitializeDefaultChannel then opens
 * channel 0. HandleFailure and OnCommit ask the SwitchStrategy for a channel. SwitchToChannel
 * stores it and reports the previous and new states through OnChannelChanged.
 */
using System;
using EvdeFen.Sql;
using MelmeTro;

namespace OAuthClient
{
	internal abstract class ChannelSwitcher : ClusterBase {
		protected internal IDataSession Connection;

		protected internal IDataAccess DataAccess;

		private IOperationStarter operationStarter;

		private RefreshScheduler[] channels;

		private RefreshScheduler currentChannel;

		/// <summary>
		/// Holds "none", "failover" or "loadBalance"; a missing or unrecognised SwitchMode becomes
		/// "failover".
		/// </summary>
		private String switchMode;

		private SwitchStrategy strategy;

		private Boolean replication;

		private Int32 masterSize;

		protected internal abstract ChannelState CreateChannel(String host, Int32 port);

		protected internal abstract void OnChannelChanged(IDataAccess dataAccess, ChannelState previous, ChannelState current);

		/// <summary>
		/// Does nothing when no operation starter is set. PrepareChannels throws when no channel is
		/// stopped or ready, and only then is StartOperationNow called. Failures at each step are
		/// logged at level 3 instead of propagating.
		/// </summary>
		public void OnUnavailable() {
			WriteLog(3, "[Cluster] ", "Received an fireUnavailable event");
			if (operationStarter != null) {
				try {
					strategy.PrepareChannels(channels);
				}
				catch (System.Exception ex) {
					WriteLog(3, "[Cluster] ", "There is no available channels, error: " + StringUtil2.wZ(ex));
					try {
						operationStarter.StartOperationNow();
					}
					catch (System.Exception ex1) {
						WriteLog(3, "[Cluster] ", "Failed to disconnect the DataConnection, error: " + StringUtil2.wZ(ex1));
					}
				}
			}
		}

		public void LoadSettings() {
			String str = Connection.GetConnectionProperty("SwitchMode");
			// Each setting is matched against fixed words with StringUtil2.kC, and anything else
			// falls to the final branch's default.
			if (StringUtil2.kC(str, "none")) {
				switchMode = "none";
			}
			else if (StringUtil2.kC(str, "failover")) {
				switchMode = "failover";
			}
			else if (StringUtil2.kC(str, "loadBalance")) {
				switchMode = "loadBalance";
			}
			else {
				switchMode = "failover";
			}

			String str1 = Connection.GetConnectionProperty("SwitchStrategy");
			if (StringUtil2.kC(str1, "sequence")) {
				strategy = new SequenceSwitchStrategy();
			}
			else if (StringUtil2.kC(str1, "random")) {
				strategy = new RandomSwitchStrategy();
			}
			else if (StringUtil2.kC(str1, "bestResponse")) {
				strategy = new BestResponseSwitchStrategy();
			}
			else {
				strategy = new SequenceSwitchStrategy();
			}

			String str2 = Connection.GetConnectionProperty("Replication");
			if (StringUtil2.kC(str2, "true")) {
				replication = true;
			}
			else if (StringUtil2.kC(str2, "false")) {
				replication = false;
			}
			else {
				replication = false;
			}

			String str3 = Connection.GetConnectionProperty("MasterSize");
			try {
				// StringUtil2.kW is given 1 as its fallback, and any exception also leaves
				// masterSize at 1.
				masterSize = StringUtil2.kW(str3, 1);
			}
			catch (System.Exception) {
				masterSize = 1;
			}

			String str4 = null;
			String str5 = Connection.GetConnectionProperty("host");
			if (!StringUtil2.Tk(str5)) {
				str4 = str5;
			}

			// "server" is read after "host", so it wins when both are set.
			String str6 = Connection.GetConnectionProperty("server");
			if (!StringUtil2.Tk(str6)) {
				str4 = str6;
			}

			if (StringUtil2.Tk(str4)) {
				throw new System.Exception("The server/host setting cannot be null");
			}

			String str7 = Connection.GetConnectionProperty("port");
			if (StringUtil2.Tk(str7)) {
				throw new System.Exception("The port setting cannot be null");
			}
			// kW falls back to -1, so an unparsable port fails the check below just like a
			// negative one.
			Int32 port = StringUtil2.kW(str7, -1);
			if (port < 0) {
				throw new System.Exception(StringUtil2.ui("The port setting '{0}' is invalid.", str7));
			}

			// The host/server endpoint is always first, so channel 0 is the primary. An alternate
			// matching an earlier host and port is skipped. With host "a", port 5000 and
			// AlternateServers "a:5000,b", the list becomes a:5000 then b:5000.
			ItemList<ServerEndpoint> endpoints = new ItemList<ServerEndpoint>();
			endpoints.Add(new ServerEndpoint(str4, port));
			String str8 = Connection.GetConnectionProperty("AlternateServers");
			if (!StringUtil2.Tk(str8)) {
				AlternateServerParser parser = new AlternateServerParser(str8, port);
				parser.ParseEndpoints();
				foreach (ServerEndpoint endpoint in parser.GetEndpoints()) {
					Boolean flag = false;
					for (Int32 j = 0; j < endpoints.yC(); j++) {
						ServerEndpoint existing = endpoints.bf(j);
						if (StringUtil2.kC(endpoint.Host, existing.Host) && endpoint.Port == existing.Port) {
							flag = true;
							break;
						}
					}
					if (!flag) {
						endpoints.Add(endpoint);
					}
				}
			}

			RefreshScheduler[] channelArray = new RefreshScheduler[endpoints.yC()];
			for (Int32 j = 0; j < endpoints.yC(); j++) {
				// One RefreshScheduler per endpoint, in the same order as the endpoint list.
				channelArray[j] = new RefreshScheduler(CreateChannel(endpoints.bf(j).Host, endpoints.bf(j).Port));
			}
			channels = channelArray;
		}

		/// <summary>
		/// The error is handed to the strategy first, so PrepareChannels can rethrow it if no
		/// channel is usable. In mode "none" the error is thrown again. Otherwise the current
		/// channel is advanced, with a close failure only logged, and the next channel is chosen
		/// starting from the current one.
		/// </summary>
		public void HandleFailure(System.Exception error, String method) {
			strategy.SetError(error);
			RefreshScheduler channel = currentChannel;
			if (!StringUtil2.kC(switchMode, "none")) {
				try {
					channel.Advance();
				}
				catch (System.Exception ex) {
					Connection.bU(StringUtil2.ut("Failed to close current channel, error message: {0}", new String[] { StringUtil2.wZ(ex) }), 3);
				}
				Connection.bU(StringUtil2.ut("Failed to execute method {0}, trying to do failover switch, error message: {1}", new String[] { method, StringUtil2.wZ(error) }), 1);
				SwitchToChannel(SelectChannel(currentChannel));
				return;
			}
			throw error;
		}

		public void OnCommit() {
			// Only load-balance mode moves to another channel after a successful commit.
			if (StringUtil2.kC(switchMode, "loadBalance")) {
				Connection.bU("Commit successfully, trying to do load balancing switch", 1);
				SwitchToChannel(SelectChannel(currentChannel));
			}
		}

		/// <summary>
		/// A ready channel returned by the strategy gets Stop called. If that throws, the channel
		/// is advanced and selection repeats starting from it. This continues until Stop succeeds
		/// on a channel, a non-ready channel is returned, or the strategy throws.
		/// </summary>
		private RefreshScheduler SelectChannel(RefreshScheduler current) {
			RefreshScheduler channel = strategy.SelectChannel(channels, current);
			if (channel.IsReady()) {
				try {
					channel.Stop();
				}
				catch (System.Exception) {
					Connection.bU("Failed to open the selected transport channel, try to select another", 3);
					try {
						channel.Advance();
					}
					catch (System.Exception ex) {
						Connection.bU(StringUtil2.ut("Failed to close the selected channel, error message: {0}", new String[] { StringUtil2.wZ(ex) }), 3);
					}
					channel = SelectChannel(channel);
				}
			}
			return channel;
		}

		public RefreshScheduler GetCurrentChannel() {
			return currentChannel;
		}

		/// <summary>
		/// Requires LoadSettings to have filled channels. If opening channel 0 fails with a
		/// transport error, HandleFailure switches away from it. Any other error is rethrown with
		/// its original stack.
		/// </summary>
		public void InitializeDefaultChannel() {
			currentChannel = channels[0];
			try {
				currentChannel.Stop();
				OnChannelChanged(DataAccess, null, currentChannel.GetOwner());
			}
			catch (System.Exception ex) {
				WriteLog(3, "[Cluster] ", "Failed to open the default transport channel");
				System.Exception e = FindTransportError(ex);
				if (e != null) {
					HandleFailure(e, "initDefaultChannel");
				}
				else {
					throw;
				}
			}
			// Runs on whichever channel is current after any failover, not necessarily channel 0.
			currentChannel.Disable();
		}

		public void SwitchToChannel(RefreshScheduler channel) {
			// Needs currentChannel to be set already, so this method cannot run before
			// InitializeDefaultChannel.
			ChannelState previous = currentChannel.GetOwner();
			currentChannel = channel;
			OnChannelChanged(DataAccess, previous, channel.GetOwner());
		}

		/// <summary>
		/// Walks the InnerException chain and returns the first ContextualException or
		/// AdapterException, or null when the chain has neither.
		/// </summary>
		public System.Exception FindTransportError(System.Exception error) {
			Exception exception = null;
			Exception exception1 = error;
			while (exception1 != null) {
				if (exception1 is ContextualException || exception1 is AdapterException) {
					exception = exception1;
					break;
				}
				else {
					exception1 = exception1.InnerException;
				}
			}
			return exception;
		}

		public void CloseAllChannels() {
			RefreshScheduler[] channelArray = channels;
			for (Int32 j = 0; j < channelArray.Length; j++) {
				RefreshScheduler channel = channelArray[j];
				// Only stopped channels are reset; a failure is logged and the loop goes on to the
				// rest.
				if (channel.IsStopped()) {
					try {
						channel.ResetState();
					}
					catch (System.Exception) {
						WriteLog(3, "[Cluster] ", "Failed to close this transport channel");
					}
				}
			}
		}

		private void WriteLog(Int32 level, String category, String message) {
			// Messages are dropped when the connection has no logger.
			if (Connection.GetLogger() != null) {
				Connection.GetLogger().Log(level, LogCategory.Unspecified.WithMessage(category), message, Array.Empty<Object>());
			}
		}
	}
}
