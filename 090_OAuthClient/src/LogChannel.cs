/*
 * Serves as a named log destination shared by reference count among LogWriter handles. A write
 * builds one line: an optional prefix, then, when stamping is asked for with no listener and sink
 * type other than 4, a local timestamp, level and tabs. The line goes to the listener if one is
 * set and, unless the sink type is 3, is queued under a lock on items. Queuing creates a worker
 * chosen by sink type, starts a thread for it if none is alive, and pulses waiters. At most 25000
 * queued entries are allowed; extras are counted and reported later.
 */
using System;
using System.Threading;

namespace OAuthClient
{
    internal sealed class LogChannel
	{
		
		/// <summary>
		/// Shared with the worker, which drains it. Both sides lock on this list.
		/// </summary>
		private ItemList2 items; // Items.
		
		// Properties
        private string name;
		private string target; // File Path
		private string[] filterTypes; // Types
		
		private int refCount; // count
		/// <summary>
		/// Messages refused because the queue was full since the last report.
		/// </summary>
		private long droppedCount; // Dropped Messages
		private long sizeLimit; // File Size Limit
		
		private int maxFiles; // Backup File Limit
		private LogWorker worker;
		private Thread workerThread; // Worker thread that writes data to the file.
        private IKeyValueSink listener; // Listener
        private ICustomLogSink messageFilter;
        private string linePrefix;
        /// <summary>
        /// Values come from LogWriter.GetSinkType: 1 file, 2 stdout, 3 sink event, 5 custom. Value
        /// 4 only turns off stamping here.
        /// </summary>
        private int sinkType;
        private string location;

        /// <summary>
        /// Starts with no filter types, a size limit of 0, no references and no worker; the worker
        /// is created on the first queued entry.
        /// </summary>
        public LogChannel(string b, string e, int p)
		{
			items = new ItemList2();
			name = b;
			target = e;
			filterTypes = new string[0];
			sizeLimit = 0L;
			refCount = 0;
			worker = null;
			workerThread = null;
            sinkType = p;
        }

        public int AddReference()
		{
			return ++refCount;
		}
		
		public int ReleaseReference()
		{
			return --refCount;
		}
		
		public void SetSizeLimit(long b)
		{
			sizeLimit = b;
		}
		
		public void SetMaxFiles(int b)
		{
			maxFiles = b;
		}

        public void SetPath(string b)
		{
			location = b;
		}
		
		public void SetListener(IKeyValueSink b)
		{
			listener = b;
		}
		
		public void SetMessageFilter(ICustomLogSink b)
		{
			messageFilter = b;
		}

        public string GetName()
		{
			return name;
		}

        public void SetLinePrefix(string b)
		{
			linePrefix = b;
		}
		
		/// <summary>
		/// Without a usable list, the filter becomes empty, which lets every type through Accepts.
		/// </summary>
		public void SetFilterList(string b)
		{
			if (!StringUtil2.Tk(b))
			{
				filterTypes = StringUtil2.LP(b, ';');
			}
			else
			{
				filterTypes = new String[0];
			}
		}

        public bool HasTarget()
		{
			if (StringUtil2.Tk(target))
			{
				return false;
			}
			return true;
		}

        /// <summary>
        /// Refuses everything when there is no target. With a non-empty filter list, only types for
        /// which StringUtil2.ki returns true pass.
        /// </summary>
        public bool Accepts(string b)
		{
			if (!HasTarget())
			{
				return false;
			}
			if (filterTypes.Length != 0 && !StringUtil2.ki(filterTypes, b))
			{
				return false;
			}
			return true;
		}

        // Wait for the flush to finish.
        public void WaitForWorker()
		{
			if (workerThread != null)
			{
				do 
				{
				}
				while (workerThread.IsAlive);
			}
		}

        public void Write(int b, string e)
		{
			WriteInternal(b, e, null, true);
		}

        /// <summary>
        /// Formats and queues exactly like WriteInternal. When p is non-empty, the message is first
        /// passed through StringUtil2.ut.
        /// </summary>
        public void WriteFiltered(int b, string e, string[] p, string s, string w, bool z)
        {
            if (e == null) return;
            string aa = e;
            if (p != null && p.Length != 0)
            {
                aa = StringUtil2.ut(e, p);
            }
            TextBuilder2 ab = new TextBuilder2();
            if (!StringUtil2.Tk(linePrefix))
            {
                ab.nwd(linePrefix);
            }
            if (z && listener == null && sinkType != 4)
            {
                // Leading CR, LF and tab characters are moved in front of the timestamp, so
                // "\nStarted" becomes "\n", time, tab, level, tab, "Started".
                string str = DateTime.Now.ToString("yyyy-MM-dd'T'HH:mm:ss.fffzzzz");
                int lead = 0;
                for (; lead < aa.Length; lead++)
                {
                    char ch = aa[lead];
                    if (ch != '\r' && ch != '\n' && ch != '\t')
                        break;
                    ab.nwd(ch);
                }
                ab.nwd(str).nwd("\t").nwd(b).nwd("\t").nwd(StringHelper.S(aa, lead));
            }
            else
            {
                ab.nwd(aa);
            }
            if (listener != null)
            {
                listener.SetKeyValue(ab.ToString(), b);
            }
            // Sink-event channels stop here; they feed only the listener and never start a worker.
            if (sinkType == 3)
                return;

            if (items.D() >= 25000)
            {
                droppedCount++;
                return;
            }
            // The drop report is written through Write with the same level before the current
            // message. If the queue is still full, the report itself is dropped and counted as 1.
            if (droppedCount > 0L)
            {
                String e2 = "Dropped " + droppedCount + " messages due to exceeding the maximum log messages size.";
                droppedCount = 0L;
                Write(b, e2);
            }

            Enqueue(b, ab.ToString());
        }

        /// <summary>
        /// Same steps as WriteFiltered: optional StringUtil2.ut pass, prefix, optional stamp,
        /// listener, then the queue cap and the dropped-message report.
        /// </summary>
        public void WriteInternal(int b, string e, string[] p, bool z)
        {
            if (e == null) return;
            string aa = e;
            if (p != null && p.Length != 0)
            {
                aa = StringUtil2.ut(e, p);
            }
            TextBuilder2 ab = new TextBuilder2();
            if (!StringUtil2.Tk(linePrefix))
            {
                ab.nwd(linePrefix);
            }
            if (z && listener == null && sinkType != 4)
            {
                string str = DateTime.Now.ToString("yyyy-MM-dd'T'HH:mm:ss.fffzzzz");
                int lead = 0;
                for (; lead < aa.Length; lead++)
                {
                    char ch = aa[lead];
                    if (ch != '\r' && ch != '\n' && ch != '\t')
                        break;
                    ab.nwd(ch);
                }
                ab.nwd(str).nwd("\t").nwd(b).nwd("\t").nwd(StringHelper.S(aa, lead));
            }
            else
            {
                ab.nwd(aa);
            }
            if (listener != null)
            {
                listener.SetKeyValue(ab.ToString(), b);
            }
            if (sinkType == 3)
                return;

            if (items.D() >= 25000)
            {
                droppedCount++;
                return;
            }
            if (droppedCount > 0L)
            {
                String e2 = "Dropped " + droppedCount + " messages due to exceeding the maximum log messages size.";
                droppedCount = 0L;
                Write(b, e2);
            }

            Enqueue(b, ab.ToString());
        }

        /// <summary>
        /// Asks the worker to stop while holding the queue lock. The worker still writes the batch
        /// it takes after noticing the stop, then exits.
        /// </summary>
        public void Flush()
		{
			if (worker != null)
			{
                lock(items) {
                    worker.Stop();
                }
			}
		}

        private void Enqueue(int b, string e)
		{
            // Adding, starting the worker and PulseAll share one lock. PulseAll needs the caller
            // to own the monitor, and this ordering also means a waiting worker wakes only after
            // the entry is present.
            lock (items) {
                items.Add(new LogEntry(b, e));
                EnsureWorker();
                NotifyAll(items);
            }
		}

        private void EnsureWorker()
		{

			// Create the worker object and the worker event.
			if (worker == null)
			{
                // The worker object is built once per channel and reused. Type 2 writes to the
                // console, 5 to the custom sink, and anything else to files with the size and
                // file-count limits.
                if (sinkType == 2)
                    worker = new ConsoleLogWorker(location, target, items);
                else if (sinkType == 5)
                    worker = new CustomLogWorker(location, target, items, messageFilter);
                else
                    worker = new FileLogWorker(location, target, sizeLimit, maxFiles, items);

            }
            // Now create and start the flush thread.
            if (workerThread == null || !workerThread.IsAlive)
			{
				
				workerThread = new Thread(new ThreadStart(worker.Run));
				workerThread.Start();
			}
		}

        private static void NotifyAll(System.Object a)
		{
			System.Threading.Monitor.PulseAll(a);
		}

    } //class LogChannel
}
