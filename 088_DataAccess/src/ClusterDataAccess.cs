/*
 * Wraps the object held in c with cluster failover, which is driven by the failover field.
 * Connect, TestConnection and BeginTransaction loop on their call to c. When
 * failover.FindFailoverException finds a failover cause, failover.HandleFailure is told which
 * operation failed and the call runs again; any other error is rethrown. The state field moves
 * from disconnected to connected to ready, and inTransaction records whether a transaction is
 * open. RetryingInvocationHandler reads inTransaction and, when it is false, retries a call after
 * a failover.
 */
using EvdeFen.Sql;
using System;
using System.Data.Common;

namespace DataAccess
{
    internal class ClusterDataAccess : ClusterDataAccessBase, IRelationalDataAccess
    {
        /// <summary>
        /// The three states step in order: 0 before Connect, 1 once c.Connect has succeeded, 2 once
        /// the isolation level has also been read.
        /// </summary>
        private static readonly int StateDisconnected = 0;
        private static readonly int StateConnected = 1;
        private static readonly int StateReady = 2;
        private static readonly string LogModuleName = "[Cluster]";
        private FailoverConnectionBase failover;
        private int state;
        private bool inTransaction;
        private int isolationLevel;
        // IRelationalDataAccess members
		
        public IResultSet GetRelationalCatalogs(string table) 
        {
            // Returns null when c does not implement IRelationalDataAccess.
            if (c is IRelationalDataAccess) {
                return ((IRelationalDataAccess) c).GetRelationalCatalogs(table);
            }
            return null;
        }

        public IResultSet GetRelationalUsers(string table) 
        {
            if (c is IRelationalDataAccess) {
                return ((IRelationalDataAccess) c).GetRelationalUsers(table);
            }
            return null;
        }
        public void ChangeCatalog(string catalog)
        {
            if (c is IRelationalDataAccess) {
                ((IRelationalDataAccess) c).ChangeCatalog(catalog);
            }
        }

		/// <summary>
		/// Builds the retry handler over this object, c and R, and stores it in jav.
		/// </summary>
		public override void Initialize() {
			jav = new RetryingInvocationHandler(this, c, R);
		}

		public override void TestConnection() {
			// While connected, the probe goes through c with failover retries. While disconnected,
			// it connects and then disconnects in the finally, so the object is left disconnected
			// whether or not the probe succeeds.
			if (state != StateDisconnected) {
				while (true) {
					try {
						c.TestConnection();
						break;
					} catch (Exception exc) {
						Exception realExc = failover.FindFailoverException(exc);
						if (realExc != null) {
							failover.HandleFailure(realExc, "testConnection");
							OnChannelSwitched();
							continue;
						}
						throw;
					}
				}
			} else {
				try {
					Connect();
				} finally {
					Disconnect();
				}
			}
		}

		public override void Connect() {
			// failover must be set before Connect. It is initialized and its default channel
			// opened before the first attempt.
			if (failover == null) throw new ConnectionException(LogModuleName, "The instance of ClusterManager cannot be empty.");
			failover.Initialize();
			failover.OpenDefaultChannel();
			// state is kept across a failed attempt, so a retry does not reconnect once c.Connect
			// has succeeded. Example: c.Connect succeeds, GetIsolationLevel throws a failover
			// error and HandleFailure runs; the next pass starts in StateConnected and only reads
			// the isolation level again.
			while (state != StateReady) {
				try {
					if (state == StateDisconnected) {
						c.Connect();
						state = StateConnected;
					}
					isolationLevel = c.GetIsolationLevel();
					inTransaction = false;
					state = StateReady;
				} catch (Exception exc) {
					Exception realExc = failover.FindFailoverException(exc);
					if (realExc != null) {
						failover.HandleFailure(realExc, "connect");
						continue;
					}
					throw;
				}
			}
		}

		public override void Disconnect() {
			try {
				c.Disconnect();
			} catch (Exception exc) {
				LogMessage(1, "Failed to execute method disconnect, error message: {0}", new Object[]{StringUtil.sw(exc)});
				throw;
			} finally {
				state = StateDisconnected;
				failover.CloseAllChannels();
			}
		}

		public override void Reset() {
			c.Reset();
		}

		public override void BeginTransaction() {
			while (true) {
				try {
					c.BeginTransaction();
					inTransaction = true;
					break;
				} catch (Exception exc) {
					Exception realExc = failover.FindFailoverException(exc);
					if (realExc != null) {
						failover.HandleFailure(realExc, "beginTransaction");
						OnChannelSwitched();
						continue;
					}
					throw;
				}
			}
		}

		public override void CommitTransaction() {
			// A commit is not retried: a failure is logged at severity 5 and rethrown. Only after
			// a successful commit is inTransaction cleared, OnCommit called on failover and the
			// current channel marked abandoned.
			try {
				c.CommitTransaction();
			} catch (Exception exc) {
				LogMessage(5, "Failed to commit transaction, error message: {0}", new Object[]{StringUtil.sw(exc)});
				throw exc;
			}

			inTransaction = false;
			failover.OnCommit();
			OnChannelSwitched();
		}

		public override void RollbackTransaction() {
			// A rollback failure is logged and rethrown without a retry, and inTransaction stays
			// set in that case.
			try {
				c.RollbackTransaction();
			} catch (Exception exc) {
				LogMessage(5, "Failed to rollback transaction, error message: {0}", new Object[]{StringUtil.sw(exc)});
				throw exc;
			}
			inTransaction = false;
		}

		private void OnChannelSwitched() {
			// Loops until the current channel reports abandoned. Marking clears inTransaction
			// first. If marking fails with a failover cause, HandleFailure may change the current
			// channel, so the loop fetches it again; any other error is rethrown.
			while (true) {
				RetryScheduler channel = failover.GetCurrentChannel();
				if (channel.IsAbandoned()) {
					break;
				}

				try {
					inTransaction = false;
					channel.MarkAbandoned();
				} catch (Exception exc) {
					Exception realExc = failover.FindFailoverException(exc);
					if (realExc != null) {
						LogMessage(1, "Switch successfully, but failed to update the transaction status, error message: {0}", new Object[]{StringUtil.sw(realExc)});
						failover.HandleFailure(realExc, "onChannelSwitched");
						continue;
					}
					throw;
				}
				break;
			}
		}

		private void LogMessage(int severity, string fmt, params Object[] args) {
			if (R.GetLogger() != null) {
				R.GetLogger().Log(severity, LogEntry2.Blank.WithPayload(LogModuleName), fmt, args);
			}
		}

		internal sealed class RetryingInvocationHandler : InvocationHandlerBase {
			private ClusterDataAccess owner;
			private IDataAccess dataAccess;
			private IDataConnection connection;

			public RetryingInvocationHandler(ClusterDataAccess owner, IDataAccess dataAccess, IDataConnection connection) {
				this.owner = owner;
				this.dataAccess = dataAccess;
				this.connection = connection;
			}

			/// <summary>
			/// DynamicInvoke wraps an error from the target in a TargetInvocationException, which
			/// is why both rethrows use InnerException. While owner.inTransaction is set, no retry
			/// is made at all.
			/// </summary>
			public override object Invoke(Delegate delegate_, object[] objArray) {
				object objectResult = null;
				while (true) {
					try {
						objectResult = delegate_.DynamicInvoke(objArray);
						break;
					} catch (Exception innerException) {
						if (owner.inTransaction) {
							throw innerException.InnerException;
						}
						Exception exc = owner.failover.FindFailoverException(innerException);
						if (exc != null) {
							string methodName = delegate_.Method.Name;
							owner.failover.HandleFailure(exc, methodName);
							owner.OnChannelSwitched();
                            // For prepareQuery and executeQuery, the first argument is the
                            // statement the failed call used. It is closed, with a close error
                            // only logged at level 3, and replaced by a new statement for the same
                            // query from owner.CreateStatement before the retry. If that argument
                            // is not a statement, an exception naming the method is thrown
                            // instead.
                            if (StringUtil.Iq(methodName, "prepareQuery") || StringUtil.Iq(methodName, "executeQuery")) {
								if (objArray[0] is IDataStatement) {
									try {
										((IDataStatement) objArray[0]).Close();
									} catch (Exception exc2) {
										if (connection.GetLogger() != null) {
											connection.GetLogger().Log(3, LogEntry2.Blank.WithPayload(ClusterDataAccess.LogModuleName), "Failed to close current statement, error message: {0}", new object[]{StringUtil.sw(exc2)});
										}
									}
									objArray[0] = owner.CreateStatement(((IDataStatement) objArray[0]).GetQuery());
								} else {
									throw new Exception(StringUtil.Yh("Invalid method name: {0}", methodName));
								}
							}
							// The loop ends only on success or on an error that is not a failover
							// cause.
							continue;
						}
						throw innerException.InnerException;
					}
				}
				return objectResult;
			}
		}
    }
}
