/*
 * Formats log lines and passes them to a background thread through a shared queue. LogEntry and
 * LogFormatted build each line from an optional prefix, an optional timestamp-and-level header and
 * the message text. They report the line to a progress listener when one is set and, unless mode
 * is 3, append it to the queue under its lock. Enqueue creates one sink, chosen by mode, the first
 * time it runs, and starts a thread running its Run method, replacing that thread once it has
 * ended. Lines that arrive while 25000 or more entries are queued are dropped and counted, and the
 * count is later logged as a single notice.
 */
using System;
using System.Threading;

namespace DataAccess {
internal sealed class FileLogger {
	private ObjectList queue = new ObjectList();

	private string loggerName;

	private string logTarget;

	/// <summary>
	/// Allowed categories from SetCategoryFilter; an empty array lets every category pass.
	/// </summary>
	private string[] categories;

	private int indentLevel;

	/// <summary>
	/// Counts messages discarded while the queue held 25000 or more entries; it goes back to zero
	/// once the drop notice is logged.
	/// </summary>
	private long droppedCount;

	private long fileSizeLimit;

	private int fileCount;

	private BackgroundSink sink;

	private Thread worker;

	private IProgressListener listener = null;

	private WriteLogProxy formatter = null;

	private string messagePrefix = null;

	private int mode = 0;

	private string logFileName;

	public FileLogger(string name, string target, int logMode) {
		loggerName = name;
		logTarget = target;
		categories = new string[0];
		fileSizeLimit = 0;
		indentLevel = 0;
		sink = null;
		worker = null;
		mode = logMode;
	}

	public int Indent() {
		return ++indentLevel;
	}

	public int Unindent() {
		return --indentLevel;
	}

	public void SetFileSizeLimit(long limit) {
		fileSizeLimit = limit;
	}

	public void SetFileCount(int count) {
		fileCount = count;
	}

	public void SetLogFileName(string fileName) {
		logFileName = fileName;
	}

	public void SetEventListener(IProgressListener eventListener) {
		listener = eventListener;
	}

	public void SetFormatter(WriteLogProxy proxy) {
		formatter = proxy;
	}

	public string GetLoggerName() {
		return loggerName;
	}

	public void SetMessagePrefix(string prefix) {
		messagePrefix = prefix;
	}

	/// <summary>
	/// Splits on ';', so "db;net" allows exactly those two categories; a null or empty filter
	/// clears the list.
	/// </summary>
	public void SetCategoryFilter(string filter) {
		if (! StringUtil.IsNullOrEmpty(filter)) {
			categories = StringUtil.Split(filter, ';');
		}
		else {
			categories = new string[0];
		}
	}

	public bool IsEnabled() {
		if (StringUtil.IsNullOrEmpty(logTarget)) {
			return false;
		}
		return true;
	}

	/// <summary>
	/// A non-empty target is required first; after that an empty filter passes any category,
	/// otherwise the category must be one of the split entries.
	/// </summary>
	public bool IsCategoryEnabled(string category) {
		if (! IsEnabled()) {
			return false;
		}
		if (categories.Length != 0 && ! StringUtil.Contains(categories, category)) {
			return false;
		}
		return true;
	}

	/// <summary>
	/// Spins until the worker thread has ended, and returns at once if no thread was ever started.
	/// </summary>
	public void JoinWorker() {
		if (worker != null) {
			while (worker.IsAlive) {
			}
		}
	}

	public void LogMessage(int level, string message) {
		LogEntry(level, message, null, true);
	}

	/// <summary>
	/// Builds, reports and queues a line through the same steps as LogEntry, including the drop
	/// handling at 25000 queued entries.
	/// </summary>
	public void LogFormatted(int level, string message, string[] args, string category, string context, bool addHeader) {
		if (message == null) {
			return;
		}
		string text = message;
		if (args != null && args.Length != 0) {
			text = StringUtil.Format(message, args);
		}
		TextBuffer line = new TextBuffer();
		if (! StringUtil.IsNullOrEmpty(messagePrefix)) {
			line.Append(messagePrefix);
		}
		// The header is added only when there is no listener and mode is not 4. Leading CR, LF and
		// tab characters stay in front of it, so "\n\tDone" at level 2 becomes "\n\t", the
		// timestamp, a tab, "2", a tab, then "Done".
		if (addHeader && listener == null && mode != 4) {
			string timestamp = DateTime.Now.ToString("yyyy-MM-dd'T'HH:mm:ss.fffzzzz");
			int start = 0;
			for (start = 0; start < text.Length; start++) {
				char ch = text[start];
				if (ch != '\r' && ch != '\n' && ch != '\t') {
					break;
				}
				line.Append(ch);
			}
			line.Append(timestamp).Append("\t").Append(level).Append("\t").Append(StringSlicer.Substring(text, start));
		}
		else {
			line.Append(text);
		}
		if (listener != null) {
			listener.ReportProgress(line.ToString(), level);
		}
		if (mode != 3) {
			// With 25000 or more entries already queued, the line is discarded and only counted.
			if (queue.Size() >= 25000) {
				droppedCount++;
				return;
			}
			// The drop count is zeroed before the nested LogMessage call, so that call queues the
			// notice without reporting it again. For example, three drops followed by an accepted
			// line queue "Dropped 3 messages ..." ahead of that line.
			if (droppedCount > 0) {
				string notice = "Dropped " + droppedCount + " messages due to exceeding the maximum log messages size.";
				droppedCount = 0;
				LogMessage(level, notice);
			}
			Enqueue(level, line.ToString());
		}
	}

	public void LogEntry(int level, string message, string[] args, bool addHeader) {
		if (message == null) {
			return;
		}
		string text = message;
		if (args != null && args.Length != 0) {
			text = StringUtil.Format(message, args);
		}
		TextBuffer line = new TextBuffer();
		if (! StringUtil.IsNullOrEmpty(messagePrefix)) {
			line.Append(messagePrefix);
		}
		if (addHeader && listener == null && mode != 4) {
			string timestamp = DateTime.Now.ToString("yyyy-MM-dd'T'HH:mm:ss.fffzzzz");
			int start = 0;
			for (start = 0; start < text.Length; start++) {
				char ch = text[start];
				if (ch != '\r' && ch != '\n' && ch != '\t') {
					break;
				}
				line.Append(ch);
			}
			line.Append(timestamp).Append("\t").Append(level).Append("\t").Append(StringSlicer.Substring(text, start));
		}
		else {
			line.Append(text);
		}
		if (listener != null) {
			listener.ReportProgress(line.ToString(), level);
		}
		if (mode != 3) {
			if (queue.Size() >= 25000) {
				droppedCount++;
				return;
			}
			if (droppedCount > 0) {
				string notice = "Dropped " + droppedCount + " messages due to exceeding the maximum log messages size.";
				droppedCount = 0;
				LogMessage(level, notice);
			}
			Enqueue(level, line.ToString());
		}
	}

	/// <summary>
	/// Stops the sink while holding the queue lock, so no Enqueue can add an entry or start a
	/// thread during the call.
	/// </summary>
	public void FlushWorker() {
		if (sink != null) {
			lock (queue) {
				sink.Stop();
			}
		}
	}

	/// <summary>
	/// Adds the entry, makes sure a worker runs, then wakes threads waiting on the queue;
	/// Monitor.PulseAll must be called while the lock is held, which is why it stays inside the
	/// block.
	/// </summary>
	private void Enqueue(int level, string text) {
		lock (queue) {
			queue.Add(new LogEntry(level, text));
			EnsureWorker();
			NotifyAll(queue);
		}
	}

	/// <summary>
	/// The sink is built only once and chosen by mode: 2 gives ConsoleSink, 5 gives CustomSink with
	/// the formatter, and any other value gives FileSink with the size limit and file count. Values
	/// set later through the setters are not passed to a sink that already exists.
	/// </summary>
	private void EnsureWorker() {
		if (sink == null) {
			if (mode == 2) {
				sink = new ConsoleSink(logFileName, logTarget, queue);
			}
			else if (mode == 5) {
				sink = new CustomSink(logFileName, logTarget, queue, formatter);
			}
			else {
				sink = new FileSink(logFileName, logTarget, fileSizeLimit, fileCount, queue);
			}
		}
		// A thread that has finished is replaced by a new one running the same sink.
		if (worker == null || ! worker.IsAlive) {
			worker = new Thread(sink.Run);
			worker.Start();
		}
	}

	private static void NotifyAll(object monitor) {
		Monitor.PulseAll(monitor);
	}
}
}
