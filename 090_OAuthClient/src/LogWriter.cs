/*
 * Gives callers a level-filtered handle onto a LogChannel held in a static table keyed by
 * upper-cased name, so handles opened with the same name share one channel and worker. Open
 * creates or reuses a channel and adds a reference. Release drops one and, at zero, flushes, waits
 * for the worker and removes the entry. Get looks up without counting. All three hold the lock on
 * the table.
 */
using System;

namespace OAuthClient
{
	/// <summary> This class represents a structured logger.</summary>
	internal class LogWriter
	{

        private LogChannel channel; // Logger
        private int maxLevel;

        /// <summary>
        /// The channel is null when the target resolves empty; every Write then returns without
        /// output.
        /// </summary>
        private LogWriter(LogChannel a, int b)
		{
			channel = a;
			maxLevel = b;
		}

        public void SetPath(string a)
		{
			this.channel.SetPath(a);
		}

        public void SetListener(IKeyValueSink a)
		{
			channel.SetListener(a);
		}

        public void SetMessageFilter(ICustomLogSink a)
        {
            channel.SetMessageFilter(a);
        }

        public string GetName()
		{
            return channel.GetName();
        }
		
		public int GetMaxLevel()
		{
			return maxLevel;
		}

        public void SetLinePrefix(string a)
		{
			channel.SetLinePrefix(a);
		}
		
		public void SetFilterList(string a)
		{
			channel.SetFilterList(a);
		}

        public static LogWriter Open(string a, string b, int d, string e, int i)
		{
			lock (channels)
			{
				LogChannel p = null;

				int q = GetSinkType(b);
				string s = ResolveTarget(b, q);
				if (s != null && s.Length > 0)
				{
					string t;
					if (a != null)
						t = a + b;
					else
						t = b;
					t = t.ToUpper();
					if (channels.ContainsKey(t))
                    {
						// A reused channel keeps the size limit and file count it was created
						// with; e and i are ignored.
						p = (LogChannel) channels.k(t);
						p.AddReference();
					}
					else
					{
						p = new LogChannel(t, s, q);
						p.SetSizeLimit(StringUtil2.q(e));
                        p.SetMaxFiles(i);
						p.AddReference();
						channels.t(t, p);
					}
				}
				
				return new LogWriter(p, d);
			}
		}
		
		/// <summary>
		/// Only file targets (type 1) go through PathSeparatorHolder; other targets are returned
		/// unchanged.
		/// </summary>
		private static string ResolveTarget(string a, int b)
        {
            string d = a;
            if (d != null && b == 1)
            {
                PathSeparatorHolder e = new PathSeparatorHolder(d);
                d = e.l();
            }
            return d;
        }
		
		/// <summary>
		/// Never adds a reference. When the name is unknown, the handle gets a new channel that is
		/// not stored in the table. The maximum level is 0.
		/// </summary>
		public static LogWriter Get(string a)
		{
			lock (channels)
			{
				LogChannel e = null;
				
				int i = GetSinkType(a);
				string l = ResolveTarget(a, i);
				if (l != null && l.Length > 0)
				{
					string n = l.ToUpper();
					if (channels.ContainsKey(n))
						e = (LogChannel) channels.k(n);
					else
						e = new LogChannel(n, l, i);
				}
				
				return new LogWriter(e, 0);
			}
        }
		
		/// <summary>
		/// Looks up a exactly as given, without upper-casing, so callers must pass the stored key.
		/// </summary>
		public static void Release(string a)
		{
			lock (channels)
            {
				if (!StringUtil2.Tk(a) && channels.ContainsKey(a))
				{
					LogChannel e = (LogChannel) channels.k(a);
					int i = e.ReleaseReference();
					// Flushing and waiting for the worker happen while the table lock is held, so
					// other Open, Get and Release calls wait until the worker thread ends.
					if (e != null && i == 0)
					{
						e.Flush();
						e.WaitForWorker();
                        
                        if (channels.ContainsKey(a))
							channels.Remove(a);
					}
				}
			}
		}
		
		public void Write(int a, string b)
		{
			Write(a, b, null, true);
		}

        public void WriteFiltered(int a, string b, string[] d, string e, string i)
        {
            Write(a, b, d, e, i, true);
        }
		
		public void Write(int a, string b, string[] d)
		{
			Write(a, b, d, true);
		}

        /// <summary>
        /// Level -1 bypasses the level check; any other level above maxLevel is dropped. For
        /// example, with maxLevel 2, level 3 is dropped while 2 and -1 go through. The type e must
        /// pass the channel's filter.
        /// </summary>
        public void Write(int a, string b, string[] d, string e, string i, bool l)
        {
            if(channel == null || !channel.Accepts(e))
            {
                return;
            }
			if (a != -1 && a > maxLevel)
				return;

            channel.WriteFiltered(a, b, d, e, i, l);
        }

        /// <summary>
        /// Unlike the filtered variant, this path checks only for a target and a non-null message,
        /// not the type filter.
        /// </summary>
        public void Write(int a, string b, string[] d, bool e)
        {
            if (channel == null || ! channel.HasTarget() || b == null)
				return;
			if (a != -1 && a > maxLevel)
				return;

            channel.WriteInternal(a, b, d, e);
        }
		
		/// <summary>
		/// Prefixes are tested with StringUtil2.Ef in a fixed order: sink event gives 3, stdout 2,
		/// custom 5. Anything else is a file target, 1.
		/// </summary>
		public static int GetSinkType(string a)
        {
            if(StringUtil2.Ef(a, "SINKEVENT://", true))
            {
                return 3;
            }
            if(StringUtil2.Ef(a, "STDOUT://", true))
            {
                return 2;
            }
			if(StringUtil2.Ef(a, "CUSTOM://", true))
			{
				return 5;
			}
			return 1;
        }

		private static HeaderCollection channels = new HeaderCollection();
	}
}
