/*
 * Keeps one RetryScheduler-wrapped channel per server endpoint. It moves the data access between
 * channels when operations fail or, in load-balance mode, after commits. Initialize must run
 * first: it reads the switching settings, builds the endpoint list with the main server first, and
 * creates the channels through the subclass's CreateChannel. OpenDefaultChannel then opens the
 * first channel. Later, HandleFailure and OnCommit ask the SwitchStrategy for another channel and
 * pass it to the subclass's ApplyChannel.
 */
using System;
using System.Data.Common;
using EvdeFen.Sql;

namespace DataAccess
{
	internal abstract class FailoverConnectionBase : IRefresher
	{
		protected internal IConnectionHost Connection;

		protected internal EvdeFen.Sql.IDataAccess DataAccess;

		private IDisposable2 disconnector;

		private RetryScheduler[] channels;

		private RetryScheduler currentChannel;

		private string switchMode;

		private SwitchStrategy switchStrategy;

		private bool replication;

		private int masterSize;

		/// <summary>
		/// Handles an unavailable notification: the strategy's count throws when no channel is
		/// available, and only in that case is the disconnector released.
		/// </summary>
		public void Refresh()
		{
			Log(3, "[Cluster] ", "Received an fireUnavailable event");
			if (disconnector != null)
			{
				try
				{
					switchStrategy.CountAvailableChannels(channels);
					return;
				}
				catch (Exception e)
				{
					Log(3, "[Cluster] ", "There is no available channels, error: " + StringUtil.GetErrorMessage(e));
					try
					{
						disconnector.Release();
					}
					catch (Exception e2)
					{
						Log(3, "[Cluster] ", "Failed to disconnect the DataConnection, error: " + StringUtil.GetErrorMessage(e2));
					}
				}
			}
		}

		public void Initialize()
		{
			// Unknown or missing SwitchMode values fall back to failover, and unknown strategies
			// fall back to sequence.
			string connectionProperty = Connection.GetConnectionProperty("SwitchMode");
			if (StringUtil.EqualsIgnoreCase(connectionProperty, "none"))
			{
				switchMode = "none";
			}
			else if (StringUtil.EqualsIgnoreCase(connectionProperty, "failover"))
			{
				switchMode = "failover";
			}
			else if (StringUtil.EqualsIgnoreCase(connectionProperty, "loadBalance"))
			{
				switchMode = "loadBalance";
			}
			else
			{
				switchMode = "failover";
			}
			string connectionProperty2 = Connection.GetConnectionProperty("SwitchStrategy");
			if (StringUtil.EqualsIgnoreCase(connectionProperty2, "sequence"))
			{
				switchStrategy = new SequentialSwitchStrategy();
			}
			else if (StringUtil.EqualsIgnoreCase(connectionProperty2, "random"))
			{
				switchStrategy = new RandomSwitchStrategy();
			}
			else if (StringUtil.EqualsIgnoreCase(connectionProperty2, "bestResponse"))
			{
				switchStrategy = new BestResponseSwitchStrategy();
			}
			else
			{
				switchStrategy = new SequentialSwitchStrategy();
			}
			string connectionProperty3 = Connection.GetConnectionProperty("Replication");
			if (StringUtil.EqualsIgnoreCase(connectionProperty3, "true"))
			{
				replication = true;
			}
			else if (StringUtil.EqualsIgnoreCase(connectionProperty3, "false"))
			{
				replication = false;
			}
			else
			{
				replication = false;
			}
			string connectionProperty4 = Connection.GetConnectionProperty("MasterSize");
			try
			{
				// A MasterSize that fails to parse falls back to 1.
				masterSize = StringUtil.ParseInt(connectionProperty4, 1);
			}
			catch (Exception)
			{
				masterSize = 1;
			}
			string text = null;
			string connectionProperty5 = Connection.GetConnectionProperty("host");
			if (!StringUtil.IsNullOrEmpty(connectionProperty5))
			{
				text = connectionProperty5;
			}
			// When both are set, server overrides host.
			string connectionProperty6 = Connection.GetConnectionProperty("server");
			if (!StringUtil.IsNullOrEmpty(connectionProperty6))
			{
				text = connectionProperty6;
			}
			if (StringUtil.IsNullOrEmpty(text))
			{
				throw new Exception("The server/host setting cannot be null");
			}
			string connectionProperty7 = Connection.GetConnectionProperty("port");
			if (StringUtil.IsNullOrEmpty(connectionProperty7))
			{
				throw new Exception("The port setting cannot be null");
			}
			// The port must parse as a non-negative number; -1 marks a parse failure.
			int num = StringUtil.ParseInt(connectionProperty7, -1);
			if (num < 0)
			{
				throw new Exception(StringUtil.Format("The port setting '{0}' is invalid.", connectionProperty7));
			}
			ItemList2<ServerEndpoint> endpoints = new ItemList2<ServerEndpoint>();
			// The main server is always at index 0, which OpenDefaultChannel opens first.
			endpoints.Add(new ServerEndpoint(text, num));
			string connectionProperty8 = Connection.GetConnectionProperty("AlternateServers");
			if (!StringUtil.IsNullOrEmpty(connectionProperty8))
			{
				// Alternate entries without their own port take the main port.
				AlternateServerParser parser = new AlternateServerParser(connectionProperty8, num);
				parser.ParseServers();
				ServerEndpoint[] array = parser.GetEndpoints();
				foreach (ServerEndpoint endpoint in array)
				{
					bool flag = false;
					for (int j = 0; j < endpoints.GetSize(); j++)
					{
						ServerEndpoint existing = endpoints.GetAt(j);
						// A duplicate has the same host, ignoring case, and the same port; the
						// first occurrence keeps its place.
						if (StringUtil.EqualsIgnoreCase(endpoint.Host, existing.Host) && endpoint.Port == existing.Port)
						{
							flag = true;
							break;
						}
					}
					if (!flag)
					{
						endpoints.Add(endpoint);
					}
				}
			}
			RetryScheduler[] schedulers = new RetryScheduler[endpoints.GetSize()];
			for (int k = 0; k < endpoints.GetSize(); k++)
			{
				schedulers[k] = new RetryScheduler(CreateChannel(endpoints.GetAt(k).Host, endpoints.GetAt(k).Port));
			}
			channels = schedulers;
		}

		public void HandleFailure(Exception exception, string method)
		{
			// Stored so that, if no channel is left, the strategy rethrows this exception instead
			// of a generic exhaustion error.
			switchStrategy.SetException(exception);
			RetryScheduler channel = currentChannel;
			if (!StringUtil.EqualsIgnoreCase(switchMode, "none"))
			{
				try
				{
					// Scheduling a retry takes the failed channel out of the available set until
					// its retry time passes.
					channel.ScheduleNextAttempt();
				}
				catch (Exception e2)
				{
					Connection.ReportMessage(StringUtil.FormatArgs("Failed to close current channel, error message: {0}", new string[] { StringUtil.GetErrorMessage(e2) }), 3);
				}
				Connection.ReportMessage(StringUtil.FormatArgs("Failed to execute method {0}, trying to do failover switch, error message: {1}", new string[] { method, StringUtil.GetErrorMessage(exception) }), 1);
				SwitchChannel(SelectNextChannel(currentChannel));
				return;
			}
			// In "none" mode no switching happens, and the failure goes back to the caller.
			throw exception;
		}

		public void OnCommit()
		{
			// Load-balance mode rotates channels after each successful commit.
			if (StringUtil.EqualsIgnoreCase(switchMode, "loadBalance"))
			{
				Connection.ReportMessage("Commit successfully, trying to do load balancing switch", 1);
				SwitchChannel(SelectNextChannel(currentChannel));
			}
		}

		private RetryScheduler SelectNextChannel(RetryScheduler current)
		{
			RetryScheduler selected = switchStrategy.SelectChannel(channels, current);
			// When the chosen channel is active, Pause is called on it. If that throws, the
			// channel is scheduled for a retry and the search recurses from it. With the
			// strategies here, this ends when Pause succeeds or the strategy throws because no
			// channel is available.
			if (selected.IsActive())
			{
				try
				{
					selected.Pause();
				}
				catch (Exception)
				{
					Connection.ReportMessage("Failed to open the selected transport channel, try to select another", 3);
					try
					{
						selected.ScheduleNextAttempt();
					}
					catch (Exception e)
					{
						Connection.ReportMessage(StringUtil.FormatArgs("Failed to close the selected channel, error message: {0}", new string[] { StringUtil.GetErrorMessage(e) }), 3);
					}
					selected = SelectNextChannel(selected);
				}
			}
			return selected;
		}

		public RetryScheduler GetCurrentChannel()
		{
			return currentChannel;
		}

		public void OpenDefaultChannel()
		{
			currentChannel = channels[0];
			try
			{
				currentChannel.Pause();
				// The first apply passes null as the previous owner because nothing was connected
				// yet.
				ApplyChannel(DataAccess, null, currentChannel.GetOwner());
			}
			catch (Exception exception)
			{
				Log(3, "[Cluster] ", "Failed to open the default transport channel");
				// Only a ContextualException or ConnectionRefusedException somewhere in the
				// inner-exception chain triggers failover; anything else is rethrown.
				Exception failoverException = FindFailoverException(exception);
				if (failoverException != null)
				{
					HandleFailure(failoverException, "initDefaultChannel");
				}
				else
				{
					throw;
				}
			}
			// Runs on whichever channel is current after any failover above.
			currentChannel.MarkAbandoned();
		}

		public void SwitchChannel(RetryScheduler channel)
		{
			// The previous owner is read before currentChannel changes, so ApplyChannel receives
			// both.
			IClock previous = currentChannel.GetOwner();
			currentChannel = channel;
			ApplyChannel(DataAccess, previous, channel.GetOwner());
		}

		public Exception FindFailoverException(Exception exception)
		{
			Exception result = null;
			// Walks from the outer exception inward and returns the first match, or null if there
			// is none.
			for (Exception ex = exception; ex != null; ex = ex.InnerException)
			{
				if (ex is ContextualException || ex is ConnectionRefusedException)
				{
					result = ex;
					break;
				}
			}
			return result;
		}

		public void CloseAllChannels()
		{
			for (int i = 0; i < channels.Length; i++)
			{
				// Only paused channels are resumed; a failure is logged and the loop moves on to
				// the next channel.
				if (!channels[i].IsPaused())
				{
					continue;
				}
				try
				{
					channels[i].Resume();
				}
				catch (Exception)
				{
					Log(3, "[Cluster] ", "Failed to close this transport channel");
				}
			}
		}

		private void Log(int level, string header, string msg)
		{
			// Messages are dropped when the connection has no logger.
			if (Connection.GetLogger() != null)
			{
				Connection.GetLogger().Log(level, LogEntry2.Blank.WithPayload(header), msg);
			}
		}

		/// <summary>
		/// Builds the transport for one endpoint; Initialize calls it once per endpoint.
		/// </summary>
		protected internal abstract IClock CreateChannel(string host, int port);

		/// <summary>
		/// Moves the data access from previous to next; previous is null on the first open.
		/// </summary>
		protected internal abstract void ApplyChannel(EvdeFen.Sql.IDataAccess dataAccess, IClock previous, IClock next);
	}
}
