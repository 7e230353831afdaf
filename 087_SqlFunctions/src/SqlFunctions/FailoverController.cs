using System;

namespace SqlFunctions
{
    /// <summary>
    /// Picks which server channel a data access uses. On a failed call it switches channels unless
    /// SwitchMode is "none", and after a commit it switches only in "loadBalance" mode.
    /// </summary>
    internal abstract class FailoverController
    {
        protected internal IDataContext Connection;
      protected internal EvdeFen.Sql.IDataAccess DataAccess;

        private RetryBackoff[] channels;

        private RetryBackoff currentChannel;

        private string switchMode;

        private SwitchStrategy strategy;

        private bool replication;

        private int masterSize;

        protected internal abstract ITimer CreateChannel(string host, int port);

        protected internal abstract void OnChannelChanged(EvdeFen.Sql.IDataAccess dataAccess, ITimer previous, ITimer current);

        /// <summary>
        /// Reads the switch settings and builds one channel per distinct endpoint. The main server
        /// always takes index 0, which is what OpenDefaultChannel opens.
        /// </summary>
        public void Initialize()
        {
            string mode = Connection.GetConnectionProperty("SwitchMode");
            bool isNone = StringUtil2.EqualsIgnoreCase(mode, "none");
            if (isNone)
            {
                switchMode = "none";
            }
            else
            {
                bool isFailover = StringUtil2.EqualsIgnoreCase(mode, "failover");
                if (isFailover)
                {
                    switchMode = "failover";
                }
                else
                {
                    bool isLoadBalance = StringUtil2.EqualsIgnoreCase(mode, "loadBalance");
                    if (isLoadBalance)
                    {
                        switchMode = "loadBalance";
                    }
                    else
                    {
                        // Any SwitchMode other than none or loadBalance, including a missing one,
                        // falls back to failover.
                        switchMode = "failover";
                    }
                }
            }
            {
                string strategyName = Connection.GetConnectionProperty("SwitchStrategy");
                bool isSequence = StringUtil2.EqualsIgnoreCase(strategyName, "sequence");
                if (isSequence)
                {
                    this.strategy = new SequentialSwitchStrategy();
                }
                else
                {
                    bool isRandom = StringUtil2.EqualsIgnoreCase(strategyName, "random");
                    if (isRandom)
                    {
                        this.strategy = new RandomSwitchStrategy();
                    }
                    else
                    {
                        bool isBestResponse = StringUtil2.EqualsIgnoreCase(strategyName, "bestResponse");
                        if (isBestResponse)
                        {
                            this.strategy = new BestResponseSwitchStrategy();
                        }
                        else
                        {
                            // An unrecognised or missing SwitchStrategy falls back to sequential
                            // selection.
                            this.strategy = new SequentialSwitchStrategy();
                        }
                    }
                }
            }
            {
                string replicationValue = Connection.GetConnectionProperty("Replication");
                bool isTrue = StringUtil2.EqualsIgnoreCase(replicationValue, "true");
                if (isTrue)
                {
                    this.replication = true;
                }
                else
                {
                    bool isFalse = StringUtil2.EqualsIgnoreCase(replicationValue, "false");
                    if (isFalse)
                    {
                        this.replication = false;
                    }
                    else
                    {
                        this.replication = false;
                    }
                }
            }
            {
                string masterSizeValue = Connection.GetConnectionProperty("MasterSize");
                // A MasterSize that cannot be parsed is treated as 1 rather than failing
                // initialization.
                try
                {
                    this.masterSize = StringUtil2.ToInt(masterSizeValue, 1);
                }
                catch (Exception)
                {
                    this.masterSize = 1;
                }
            }
        string server = null;
        string hostValue = Connection.GetConnectionProperty("host");
            bool hasHost = !StringUtil2.IsNullOrEmpty(hostValue);
            if (hasHost)
            {
                server = hostValue;
            }
            // When both "host" and "server" are set, "server" wins because it is read second.
            string serverValue = Connection.GetConnectionProperty("server");
            bool hasServer = !StringUtil2.IsNullOrEmpty(serverValue);
            if (hasServer)
            {
                server = serverValue;
            }
            bool missingServer = StringUtil2.IsNullOrEmpty(server);
            if (missingServer)
            {
                throw new Exception("The server/host setting cannot be null");
            }
            string portValue = Connection.GetConnectionProperty("port");
            bool missingPort = StringUtil2.IsNullOrEmpty(portValue);
            if (missingPort)
            {
                throw new Exception("The port setting cannot be null");
            }
            // ToInt gives -1 on bad input, so a non-numeric port fails the port < 0 check below.
            int port = StringUtil2.ToInt(portValue, -1);
            bool invalidPort = port < 0;
            if (invalidPort)
            {
                throw new Exception(StringUtil2.Format("The port setting '{0}' is invalid.", portValue));
            }
            ItemList<ServerEndpoint> endpoints = new ItemList<ServerEndpoint>();
            endpoints.Add(new ServerEndpoint(server, port));
            string alternateServers = Connection.GetConnectionProperty("AlternateServers");
            bool hasAlternates = !StringUtil2.IsNullOrEmpty(alternateServers);
            if (hasAlternates)
            {
                // Alternate entries without their own port inherit the main server's port.
                ServerListParser parser = new ServerListParser(alternateServers, port);
                parser.Parse();
                ServerEndpoint[] array = parser.GetEndpoints();
                foreach (ServerEndpoint endpoint in array)
                {
                    bool exists = false;
                    for (int i = 0; i < endpoints.GetCount(); i++)
                    {
                        ServerEndpoint known = endpoints.GetAt(i);
                        // Duplicates compare host without regard to case and port exactly. For
                        // example "DB1:5000" and "db1:5000" give one channel.
                        bool same = StringUtil2.EqualsIgnoreCase(endpoint.Host, known.Host) && endpoint.Port == known.Port;
                        if (same)
                        {
                            exists = true;
                            break;
                        }
                    }
                    bool isNew = !exists;
                    if (isNew)
                    {
                        endpoints.Add(endpoint);
                    }
                }
            }
            this.channels = new RetryBackoff[endpoints.GetCount()];
            for (int j = 0; j < endpoints.GetCount(); j++)
            {
                this.channels[j] = new RetryBackoff(this.CreateChannel(endpoints.GetAt(j).Host, endpoints.GetAt(j).Port));
            }
        }

        /// <summary>
        /// Records the error so strategies can rethrow it when no channel is left. With switching
        /// disabled the original error is rethrown unchanged.
        /// </summary>
        public void HandleFailure(Exception error, string method)
        {
            this.strategy.SetLastException(error);
            RetryBackoff current = this.currentChannel;
            bool canSwitch = !StringUtil2.EqualsIgnoreCase(this.switchMode, "none");
            if (canSwitch)
            {
                try
                {
                    // The failed channel is scheduled for retry before the next one is picked. A
                    // failure doing so is only logged, so the switch still happens.
                    current.ScheduleNext();
                }
                catch (Exception closeError)
                {
                    this.Connection.WriteMetaLog(StringUtil2.FormatArray("Failed to close current channel, error message: {0}", new string[]
                    {
                        StringUtil2.GetMessage(closeError)
                    }), 3);
                }
                this.Connection.WriteMetaLog(StringUtil2.FormatArray("Failed to execute method {0}, trying to do failover switch, error message: {1}", new string[]
                {
                    method,
                    StringUtil2.GetMessage(error)
                }), 1);
                // Passes the channel as it was on entry, so the strategy can move past the failed
                // one.
                this.SwitchChannel(this.SelectNextChannel(this.currentChannel));
            }
            else
            {
                throw error;
            }
        }

        public void OnCommit()
        {
            bool isLoadBalance = StringUtil2.EqualsIgnoreCase(this.switchMode, "loadBalance");
            if (isLoadBalance)
            {
                this.Connection.WriteMetaLog("Commit successfully, trying to do load balancing switch", 1);
                this.SwitchChannel(this.SelectNextChannel(this.currentChannel));
            }
        }

    /// <summary>
    /// Opens the strategy's pick when it is active. If opening throws, it schedules that channel
    /// and recurses with it as the new current one. The recursion ends when CountAvailable throws
    /// because no channel is left.
    /// </summary>
    private RetryBackoff SelectNextChannel(RetryBackoff current)
    {
      RetryBackoff selected = this.strategy.SelectChannel(this.channels, current);
      if (selected.IsActive())
      {
        try
        {
          selected.Suspend();
        }
        catch (Exception)
        {
          this.Connection.WriteMetaLog("Failed to open the selected transport channel, try to select another", 3);
          try
          {
            selected.ScheduleNext();
          }
          catch (Exception closeError)
          {
            this.Connection.WriteMetaLog(StringUtil2.FormatArray("Failed to close the selected channel, error message: {0}", new string[1]
            {
              StringUtil2.GetMessage(closeError)
            }), 3);
          }
          selected = this.SelectNextChannel(selected);
        }
      }
      return selected;
    }

        public RetryBackoff GetCurrentChannel()
        {
            return this.currentChannel;
        }

    /// <summary>
    /// Channel 0 is always the main server. A failure that has a switch cause moves to an
    /// alternate. Any other failure propagates.
    /// </summary>
    public void OpenDefaultChannel()
    {
      this.currentChannel = this.channels[0];
      try
      {
        this.currentChannel.Suspend();
        this.OnChannelChanged(this.DataAccess, (ITimer) null, this.currentChannel.GetSource());
      }
      catch (Exception ex)
      {
        this.Log(3, "[Cluster] ", "Failed to open the default transport channel");
        Exception cause = this.FindSwitchCause(ex);
        if (cause != null)
        {
          this.HandleFailure(cause, "initDefaultChannel");
        }
        else
        {
          throw;
        }
      }
      // Runs against whichever channel is current after any failover above, not always channel 0.
      this.currentChannel.MarkAborted();
    }

        public void SwitchChannel(RetryBackoff channel)
        {
            ITimer previous = this.currentChannel.GetSource();
            this.currentChannel = channel;
            this.OnChannelChanged(this.DataAccess, previous, channel.GetSource());
        }

        /// <summary>
        /// Walks the InnerException chain and returns the first ContextualException or
        /// HttpStatusException. It returns null when neither type is in the chain, and the caller
        /// then rethrows.
        /// </summary>
        public Exception FindSwitchCause(Exception error)
        {
            Exception result = null;
            for (Exception ex = error; ex != null; ex = ex.InnerException)
            {
                bool isSwitchCause = ex is ContextualException || ex is HttpStatusException;
                if (isSwitchCause)
                {
                    result = ex;
                    break;
                }
            }
            return result;
        }

        /// <summary>
        /// Only waiting channels are resumed. A failure on one channel is logged so the rest are
        /// still processed.
        /// </summary>
        public void CloseChannels()
        {
            RetryBackoff[] array = this.channels;
            for (int i = 0; i < array.Length; i++)
            {
                RetryBackoff channel = array[i];
                bool isWaiting = channel.IsWaiting();
                if (isWaiting)
                {
                    try
                    {
                        channel.Resume();
                    }
                    catch (Exception)
                    {
                        this.Log(3, "[Cluster] ", "Failed to close this transport channel");
                    }
                }
            }
        }

        /// <summary>
        /// Logging is skipped without error when the connection has no logger.
        /// </summary>
        private void Log(int level, string prefix, string message)
        {
            bool hasLogger = this.Connection.GetLogger() != null;
            if (hasLogger)
            {
                this.Connection.GetLogger().Log(level, prefix, message);
            }
        }
    }
}
