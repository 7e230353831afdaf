/*
 * Background log dispatchers take entries from a shared, locked queue in batches and write them to
 * a size-rotated file, the console or a handler object reached by reflection, and file and console
 * writes are serialized on one static lock. A small expression language is tokenized, parsed with
 * an operator stack and an operand stack into a tree of value, string, unary and binary nodes, and
 * evaluated against @p parameters. Two option bits, text mode and raw mode, change how quotes and
 * values are handled. Around these sit helpers: an encoding lookup with fallbacks, a reflection
 * method binder, a least-recently-used cache, an int stack, a growable byte buffer that can decode
 * UTF-8 without splitting a character, and small date, platform and time-format holders.
 */
using System;
using System.Data;
using System.IO;
using System.Reflection;
using System.Text;
using System.Threading;
namespace SqlFunctions
{
	abstract partial class LogDispatcher
	{
		/// <summary>
		/// Stores the name, target and queue; the queue object is also the monitor Run waits on, so
		/// a pulse on it ends Run's 100 ms wait early.
		/// </summary>
		public LogDispatcher(string name, string target, ObjectList queue)
		{
			this.name = name;
			this.target = target;
			this.queue = queue;
			stopped = false;
		}
		/// <summary>
		/// Drains the queue on the calling thread. Each pass swaps the queue contents out under the
		/// lock and writes them outside it, so producers are not held up by sink I/O. Run clears
		/// stopped on entry, so a Stop issued before Run starts has no effect. It also returns by
		/// itself after 2 seconds with no entries: last batch at t=0, empty passes until t&gt;2000
		/// ms, then break. Any exception ends the loop silently, and the finally block closes the
		/// sink.
		/// </summary>
		public void Run()
		{
			stopped = false;
			// An empty target means there is nothing to write to, so the dispatcher reports itself
			// stopped without opening anything.
			if (StringUtil2.IsNullOrEmpty(target))
			{
				stopped = true;
				return;
			}
			try
			{
				Open();
				bool stopRequested = false;
				// Idle deadline in milliseconds, pushed forward after every non-empty batch.
				long deadline = NowMillis() + 2000L;
				while (true)
				{
					// A stop seen here is acted on only after this pass has drained and written
					// what is queued, so entries queued before Stop still reach the sink.
					if (stopped)
					{
						stopRequested = true;
					}
					ObjectList batch;
					lock (queue)
					{
						// Copying and clearing inside one lock hands each queued entry to exactly
						// one batch.
						batch = (ObjectList)queue.Clone();
						queue.Clear();
					}
					int count = batch.GetCount();
					if (NowMillis() > deadline && count == 0)
					{
						break;
					}
					for (int i = 0; i < count; i++)
					{
						LogEntry entry = (LogEntry)batch.Fetch(i);
						// The last flag lets a sink flush once per batch instead of once per line.
						Write(entry.GetLevel(), entry.GetMessage(), i == count - 1);
					}
					lock (queue)
					{
						// stopRequested was latched at the top of this pass, so returning here
						// happens only after that pass's writes; a Stop arriving mid-pass causes
						// one more full pass first. The return still runs the finally block.
						if (stopped & stopRequested)
						{
							return;
						}
						if (count == 0)
						{
							// Monitor.Wait releases the queue lock while waiting, so producers can
							// add entries during the wait.
							WaitOn(queue, 100);
						}
						else
						{
							deadline = NowMillis() + 2000L;
						}
					}
				}
			}
			catch (Exception)
			{
			}
			finally
			{
				try
				{
					// stopped is set here only when Close returns normally.
					Close();
					stopped = true;
				}
				catch (Exception)
				{
				}
			}
		}
		/// <summary>
		/// Only sets the flag; Run notices it on its next pass, up to one 100 ms wait later, and
		/// writes queued entries before returning.
		/// </summary>
		public void Stop()
		{
			stopped = true;
		}
		private static void WaitOn(object monitor, int timeout)
		{
			Monitor.Wait(monitor, timeout);
		}
		/// <summary>
		/// DateTime.Now ticks, with 10,000 ticks per millisecond, minus a fixed offset. Only
		/// differences between readings are used, so the offset does not affect the deadline logic.
		/// </summary>
		private static long NowMillis()
		{
			return (DateTime.Now.Ticks - 621355968000000000L) / 10000L;
		}
		/// <summary>
		/// Static, so file and console writes from every dispatcher instance are serialized by the
		/// same lock.
		/// </summary>
		protected internal static object SyncRoot = new object();
		protected internal string target;
		private ObjectList queue;
		private bool stopped;
		private string name;
		/// <summary>
		/// Sink hooks called by Run: Open once before the loop, Write for each entry, and Close
		/// from the finally block.
		/// </summary>
		protected internal abstract void Open();
		protected internal abstract void Write(int level, string message, bool last);
		protected internal abstract void Close();
	}

	/// <summary>
	/// Appends entries to the target file with size-based rotation. fileSize holds the on-disk size
	/// at the last flush and pendingBytes the bytes written since; their sum decides when to
	/// rotate.
	/// </summary>
	sealed class FileLogDispatcher : LogDispatcher
	{
		public FileLogDispatcher(string name, string target, long maxSize, int maxBackups, ObjectList queue) : base(name, target, queue)
		{
			this.maxSize = maxSize;
			// A backup limit of 1 is raised to 2. Zero or below turns pruning off in
			// RotateIfNeeded.
			this.maxBackups = ((maxBackups == 1) ? 2 : maxBackups);
			fileSize = 0L;
			pendingBytes = 0L;
		}
		/// <summary>
		/// A second Open while a writer exists does nothing. The file is opened for append, and its
		/// current size seeds fileSize, so content from earlier runs counts toward rotation.
		/// </summary>
		protected internal override void Open()
		{
			lock (SyncRoot)
			{
				if (writer == null)
				{
					writer = new StreamWriter(new FileStream(target, FileMode.Append), Encoding.UTF8);
					fileSize = new FileEntry(target).Size();
					pendingBytes = 0L;
				}
			}
		}
		/// <summary>
		/// Rotation is checked before each line, so a line that crosses maxSize still lands in the
		/// current file and the next line goes to a new one.
		/// </summary>
		protected internal override void Write(int level, string message, bool last)
		{
			lock (SyncRoot)
			{
				if (writer != null && message != null)
				{
					RotateIfNeeded();
					writer.WriteLine(message);
					// Counts only the message bytes from StringUtil2.GetBytes, not the line
					// terminator; the next flush re-reads the real size from disk.
					pendingBytes += StringUtil2.GetBytes(message).Length;
					// Flushes at the end of each batch or after more than 512,000 buffered bytes,
					// then takes fileSize from the disk again.
					if (last || pendingBytes > 512000L)
					{
						writer.Flush();
						pendingBytes = 0L;
						fileSize = new FileEntry(target).Size();
					}
				}
			}
		}
		/// <summary>
		/// Refreshes fileSize even when no writer was open and clears the writer, so a later Open
		/// creates a fresh one.
		/// </summary>
		protected internal override void Close()
		{
			lock (SyncRoot)
			{
				if (writer != null)
				{
					writer.Close();
				}
				fileSize = new FileEntry(target).Size();
				pendingBytes = 0L;
				writer = null;
			}
		}
		/// <summary>
		/// Write calls this with SyncRoot held; Close and Open take the same lock again, which
		/// works because Monitor locks are re-entrant. Example: maxSize 1000, fileSize 900 and
		/// pendingBytes 150 give 1050 &gt;= 1000, so old backups are pruned, the writer is closed,
		/// StringUtil2.RotateFile is applied to the path and a new writer is opened.
		/// </summary>
		protected internal void RotateIfNeeded()
		{
			// A maxSize of zero or less turns rotation off.
			if (maxSize <= 0L)
			{
				return;
			}
			if (pendingBytes + fileSize >= maxSize)
			{
				if (maxBackups > 0)
				{
					DeleteOldBackups();
				}
				Close();
				StringUtil2.RotateFile(target);
				Open();
			}
		}
		/// <summary>
		/// Lists the target's directory with the pattern from GetBackupPattern, orders the matches
		/// by last access time and deletes the oldest, keeping the count bounded before rotation
		/// adds another file.
		/// </summary>
		private void DeleteOldBackups()
		{
			string directory = StringUtil2.GetDirectoryName(target);
			string[] files = null;
			DateTime[] accessTimes = null;
			int count = 0;
			files = StringUtil2.ListFiles(directory, GetBackupPattern());
			if (files == null)
			{
				return;
			}
			count = files.Length;
			// Nothing is deleted while fewer than maxBackups files match.
			if (count < maxBackups)
			{
				return;
			}
			accessTimes = new DateTime[count];
			for (int i = 0; i < count; i++)
			{
				accessTimes[i] = File.GetLastAccessTime(files[i]);
			}
			// Insertion sort by access time, oldest first; file names move in step with their
			// times.
			for (int j = 1; j < count; j++)
			{
				for (int k = j; k > 0; k--)
				{
					if (accessTimes[k].CompareTo(accessTimes[k - 1]) >= 0)
					{
						break;
					}
					DateTime time = accessTimes[k];
					accessTimes[k] = accessTimes[k - 1];
					accessTimes[k - 1] = time;
					string file = files[k];
					files[k] = files[k - 1];
					files[k - 1] = file;
				}
			}
			// Deletes count - maxBackups + 1 files, oldest first. Example: 5 matches with
			// maxBackups 3 deletes indices 0, 1 and 2, leaving the 2 newest.
			for (int m = 0; m <= count - maxBackups; m++)
			{
				StringUtil2.DeleteFile(files[m]);
			}
		}
		/// <summary>
		/// Builds the pattern once and caches it: each dot in the target's file name gets a '*'
		/// before it, so app.log becomes app*.log and a.b.txt becomes a*.b*.txt.
		/// </summary>
		private string GetBackupPattern()
		{
			if (backupPattern == null)
			{
				string fileName = StringUtil2.GetFileName(target);
				TextBuilder builder = new TextBuilder();
				for (int i = 0; i < fileName.Length; i++)
				{
					if ('.' == fileName[i])
					{
						builder.Append("*.");
					}
					else
					{
						builder.Append(fileName[i]);
					}
				}
				backupPattern = builder.ToString();
			}
			return backupPattern;
		}
		private long maxSize;
		private int maxBackups;
		private long fileSize;
		private long pendingBytes;
		private string backupPattern;
		private TextWriter writer;
	}

	/// <summary>
	/// Writes each non-null message as a line to standard output under the shared SyncRoot lock;
	/// Open and Close have nothing to manage.
	/// </summary>
	sealed class ConsoleLogDispatcher : LogDispatcher
	{
		public ConsoleLogDispatcher(string name, string target, ObjectList queue) : base(name, target, queue)
		{
		}
		protected internal override void Write(int level, string message, bool last)
		{
			lock (SyncRoot)
			{
				if (message != null)
				{
					Console.WriteLine(message);
				}
			}
		}
		protected internal override void Close()
		{
		}
		protected internal override void Open()
		{
		}
	}

	/// <summary>
	/// Passes each entry's level and message to a CustomLogHandler. With a null handler, entries
	/// are dropped. Unlike the file and console sinks it does not take SyncRoot, and it passes null
	/// messages on.
	/// </summary>
	sealed class CustomLogDispatcher : LogDispatcher
	{
		public CustomLogDispatcher(string name, string target, ObjectList queue, CustomLogHandler handler) : base(name, target, queue)
		{
			int prefixLength = StringHelper.Substring(target, "CUSTOM://".Length).Length;
			this.handler = handler;
		}
		protected internal override void Write(int level, string message, bool last)
		{
			if (handler != null)
			{
				handler.WriteLog(level, message);
			}
		}
		protected internal override void Close()
		{
		}
		protected internal override void Open()
		{
		}
		private CustomLogHandler handler;
	}

	class LocalDateValue : DateValue
	{
		/// <summary>
		/// Captures the current local time.
		/// </summary>
		public LocalDateValue()
		{
			value = DateTime.Now;
		}
		public LocalDateValue(DateTime value)
		{
			this.value = value;
		}
		public override DateValue ToUtc()
		{
			return ConvertToUtc(null);
		}
		/// <summary>
		/// The zone argument is not used. ToUniversalTime converts from the machine's local zone,
		/// and a value whose Kind is already Utc comes back unchanged.
		/// </summary>
		public LocalDateValue ConvertToUtc(object zone)
		{
			return new LocalDateValue(value.ToUniversalTime());
		}
		/// <summary>
		/// DateTime.ToString uses the current thread culture, so culture-dependent patterns vary
		/// with it.
		/// </summary>
		public override string Format(string format)
		{
			return value.ToString(format);
		}
		private DateTime value;
	}

	/// <summary>
	/// Wraps any object that has a public WriteLog(int, string) method, found by reflection and
	/// kept in one binder slot. Binding happens in the constructor, so a target without that method
	/// fails at construction and not at the first log call.
	/// </summary>
	class CustomLogHandler : MethodBinder
	{
		public CustomLogHandler(object target) : base(target, 1)
		{
			// MethodBinder.Bind upper-cases the first letter, so writeLog looks up WriteLog.
			Bind(CustomLogHandler.WriteLogIndex, "writeLog", new Type[]
			{
				MethodBinder.IntType,
				MethodBinder.StringType
			});
		}
		public void WriteLog(int level, string message)
		{
			Invoke(CustomLogHandler.WriteLogIndex, new object[]
			{
				level,
				message
			});
		}
		/// <summary>
		/// Never assigned, so it keeps its default of 0, the only slot the base constructor
		/// allocates.
		/// </summary>
		private static readonly int WriteLogIndex;
	}

	class TextEncoding
	{
		public TextEncoding(string name)
		{
			this.encoding = TextEncoding.GetEncoding(name);
		}
		/// <summary>
		/// An integer name is treated as a code page number, such as 932; any other name is looked
		/// up by name, with null or empty meaning UTF-8. If that throws, the name is retried as a
		/// name, and if that fails too UTF-8 is returned.
		/// </summary>
		public static Encoding GetEncoding(string name)
		{
			Encoding encoding = null;
			try
			{
				if (!StringUtil2.IsNullOrEmpty(name) && StringUtil2.IsInteger(name))
				{
					encoding = System.Text.Encoding.GetEncoding(StringUtil2.ToInt(name, -1));
				}
				else
				{
					encoding = System.Text.Encoding.GetEncoding(StringUtil2.DefaultIfEmpty(name, "UTF-8"));
				}
			}
			catch (Exception)
			{
				try
				{
					encoding = System.Text.Encoding.GetEncoding(StringUtil2.DefaultIfEmpty(name, "UTF-8"));
				}
				catch (Exception)
				{
					encoding = System.Text.Encoding.UTF8;
				}
			}
			return encoding;
		}
		public override string ToString()
		{
			// EncodingName is the human-readable display name, not the web name.
			return this.encoding.EncodingName;
		}
		private Encoding encoding;
		/// <summary>
		/// Created once at type load; Default, Utf8 and Utf8Log are separate objects over the same
		/// encoding.
		/// </summary>
		public static TextEncoding Default = new TextEncoding("UTF-8");
		public static TextEncoding Utf8 = new TextEncoding("UTF-8");
		public static TextEncoding Utf8Log = new TextEncoding("UTF-8");
		public static TextEncoding Ascii = new TextEncoding("ASCII");
		public static TextEncoding ShiftJis = new TextEncoding("932");
	}
	abstract partial class ExpressionParser
	{
		/// <summary>
		/// Options 0: no quoted strings, and values are converted to numbers.
		/// </summary>
		public static ExpressionParser Parse(string expression)
		{
			return ExpressionParser.Parse(expression, 0);
		}
		/// <summary>
		/// Shunting-yard parse into a node tree. Operator codes carry the precedence group in their
		/// tens digit, and lower groups bind tighter: 1x unary, 2x **, 3x multiplicative, 4x
		/// additive, 5x relational, 6x equality and matching, 7x &amp;, 8x ^, 9x |, 10x &amp;&amp;,
		/// 11x ||. Codes 1 and 2 are brackets, and 100000 marks the bottom of the operator stack.
		/// Null or empty input returns null.
		/// </summary>
		public static ExpressionParser Parse(string expression, int options)
		{
			if (StringUtil2.IsNullOrEmpty(expression))
			{
				return null;
			}
			int lastOperator = -1;
			ObjectStack operands = new ObjectStack();
			ObjectStack operators = new ObjectStack();
			operators.Push(100000);
			ExpressionTokenizer tokenizer = new ExpressionTokenizer(expression, options);
			int op = 100000;
			int previousType = -1;
			try
			{
				while (tokenizer.HasMore())
				{
					string token = tokenizer.NextToken();
					int tokenType = tokenizer.GetTokenType();
					if (tokenType <= 1)
					{
						if (tokenType != 1)
						{
							throw new ExpressionException(tokenizer.GetPosition(), "Unknown token: " + token + ".");
						}
						op = ExpressionParser.GetOperatorCode(token, previousType, op);
						if (op > 10)
						{
							// Pending operators whose code is below limit, meaning the same or a
							// tighter group, are applied first, which makes operators
							// left-associative. Example: a - b + c gives limit 50 on '+', so the
							// pending '-' (42) is applied first. On '*' (31) the limit is 40, so a
							// pending '+' (41) waits and '*' binds first.
							int limit = (op / 10 + 1) * 10;
							// Prefix operators get limit 10, which no pending code above 10 is
							// below, so nothing is reduced before them.
							if (limit == 20)
							{
								limit = 10;
							}
							int top;
							while ((top = ExpressionParser.PopInt(operators)) > 10)
							{
								if (top >= limit)
								{
									break;
								}
								ExpressionParser.ApplyOperator(operands, top, options);
							}
							// The code that stopped the loop (a bracket, the bottom marker or a
							// looser operator) goes back before the new operator is pushed.
							operators.Push(top);
							operators.Push(op);
						}
						else if (op == 1)
						{
							operators.Push(op);
						}
						else if (op == 2)
						{
							int top;
							// Applies everything back to the matching '(' (code 1), which the loop
							// pops and discards. lastOperator follows each applied operator, so a
							// bracketed root such as (a < b) is remembered.
							while ((top = ExpressionParser.PopInt(operators)) > 10)
							{
								lastOperator = top;
								ExpressionParser.ApplyOperator(operands, top, options);
							}
						}
					}
					else if (tokenType == 2)
					{
						// Numbers, words and @p references become ValueNodes, and quoted text
						// becomes a StringNode. Each node's position is the tokenizer offset just
						// after its token.
						operands.Push(new ValueNode(tokenizer.GetPosition(), token, options));
					}
					else
					{
						if (tokenType != 3)
						{
							throw new ExpressionException(tokenizer.GetPosition(), "Unknown token: " + token + ".");
						}
						operands.Push(new StringNode(tokenizer.GetPosition(), token, options));
					}
					// Lets GetOperatorCode tell binary minus from unary minus on the next
					// operator.
					previousType = tokenizer.GetTokenType();
				}
				// The last operator applied here is the root of the tree, and Evaluate reads its
				// code to decide whether to print a boolean.
				while ((op = ExpressionParser.PopInt(operators)) < 100000)
				{
					lastOperator = op;
					ExpressionParser.ApplyOperator(operands, op, options);
				}
			}
			catch (ExpressionException ex)
			{
				// Errors raised with position -1 get the tokenizer's current offset.
				if (ex.GetPosition() == -1)
				{
					ex.SetPosition(tokenizer.GetPosition());
				}
				throw ex;
			}
			catch (Exception ex2)
			{
				// Any other exception is wrapped with the current offset.
				throw new ExpressionException(tokenizer.GetPosition(), StringUtil2.GetMessage(ex2));
			}
			// Exactly one tree must remain; (1)(2) leaves two operands with no operator between
			// them and is rejected.
			if (operands.GetCount() != 1)
			{
				throw new ExpressionException(-1, "Invalid expression");
			}
			ExpressionParser result = (ExpressionParser)operands.Pop();
			result.lastOperator = lastOperator;
			return result;
		}
		public string Evaluate(string[] parameters)
		{
			object value = this.Compute(parameters);
			// '#Error!' is the marker nodes return for an operation they cannot compute; here it
			// becomes an ExpressionException.
			if (value.Equals("#Error!"))
			{
				throw new ExpressionException(this.GetPosition(), "Unable to evaluate the expr. Index: " + this.GetPosition() + ".");
			}
			// In text mode a non-number is returned as its ToString; a bool from '!' on the words
			// true or false prints as True or False.
			if (IsTextMode() && !ExpressionParser.IsNumber(value))
			{
				return value.ToString();
			}
			double number = ExpressionParser.ToNumber(value);
			// When the root is a comparison, !, &&, ||, =~ or =#, the number prints as a boolean:
			// above 0 is true, otherwise false. Example: 2 < 3 computes 1 and prints true, while 2
			// + 3 goes through FormatNumber.
			if (ExpressionParser.IsNumber(value) && (this.lastOperator == 51 || this.lastOperator == 52 || this.lastOperator == 53 || this.lastOperator == 54 || this.lastOperator == 61 || this.lastOperator == 62 || this.lastOperator == 101 || this.lastOperator == 111 || this.lastOperator == 12 || this.lastOperator == 63 || this.lastOperator == 64))
			{
				if (!(number > 0.0))
				{
					return "false";
				}
				return "true";
			}
			return StringUtil2.FormatNumber(number);
		}
		protected internal bool IsTextMode()
		{
			// Bit 1 of options: the tokenizer reads quoted strings, and binary operators on
			// non-numbers use text rules.
			return (options & 1) == 1;
		}
		protected internal bool IsRawMode()
		{
			// Bit 2 of options: values keep their literal text instead of being converted to
			// double. BinaryOperatorNode sets it on the operands of =~ and =#.
			return (options & 2) == 2;
		}
		private static int PopInt(ObjectStack stack)
		{
			return (int)stack.Pop();
		}
		/// <summary>
		/// Must stay in step with GetOperatorText and with the tens-digit precedence groups Parse
		/// derives. An unknown token throws with position -1, which Parse fills in.
		/// </summary>
		private static int GetOperatorCode(string token, int previousType, int previousOperator)
		{
			if (token.Equals("("))
			{
				return 1;
			}
			if (token.Equals(")"))
			{
				return 2;
			}
			if (token.Equals("-") || token.Equals("−"))
			{
				// A minus that follows a value (token type 2) or a closing bracket is subtraction (42).
				// After another operator, an opening bracket, or at the start, it is unary negation
				// (11). Previous operator code 100000 marks the start.
				if (previousType == 2 || previousOperator == 2)
				{
					return 42;
				}
				return 11;
			}
			else
			{
				if (token.Equals("!"))
				{
					return 12;
				}
				if (token.Equals("~"))
				{
					return 13;
				}
				if (token.Equals("**"))
				{
					return 21;
				}
				if (token.Equals("*"))
				{
					return 31;
				}
				if (token.Equals("/"))
				{
					return 32;
				}
				if (token.Equals("%"))
				{
					return 33;
				}
				if (token.Equals("\\"))
				{
					return 34;
				}
				if (token.Equals("+"))
				{
					return 41;
				}
				if (token.Equals("<"))
				{
					return 51;
				}
				if (token.Equals("<="))
				{
					return 52;
				}
				if (token.Equals(">="))
				{
					return 53;
				}
				if (token.Equals(">"))
				{
					return 54;
				}
				if (token.Equals("=="))
				{
					return 61;
				}
				if (token.Equals("!="))
				{
					return 62;
				}
				if (token.Equals("=~"))
				{
					return 63;
				}
				if (token.Equals("=#"))
				{
					return 64;
				}
				if (token.Equals("&"))
				{
					return 71;
				}
				if (token.Equals("^"))
				{
					return 81;
				}
				if (token.Equals("|"))
				{
					return 91;
				}
				if (token.Equals("&&"))
				{
					return 101;
				}
				if (token.Equals("||"))
				{
					return 111;
				}
				throw new ExpressionException(-1, "Cannot parse operator: " + token + ".");
			}
		}
		/// <summary>
		/// Reverse of GetOperatorCode, used for error messages; both minus codes print as '-'.
		/// </summary>
		private static string GetOperatorText(int op)
		{
			switch (op)
			{
			case 1:
				return "(";
			case 2:
				return ")";
			case 11:
				return "-";
			case 12:
				return "!";
			case 13:
				return "~";
			case 21:
				return "**";
			case 31:
				return "*";
			case 32:
				return "/";
			case 33:
				return "%";
			case 34:
				return "\\";
			case 41:
				return "+";
			case 42:
				return "-";
			case 51:
				return "<";
			case 52:
				return "<=";
			case 53:
				return ">=";
			case 54:
				return ">";
			case 61:
				return "==";
			case 62:
				return "!=";
			case 63:
				return "=~";
			case 64:
				return "=#";
			case 71:
				return "&";
			case 81:
				return "^";
			case 91:
				return "|";
			case 101:
				return "&&";
			case 111:
				return "||";
			default:
				throw new ExpressionException(-1, "Unknown operator index.");
			}
		}
		/// <summary>
		/// The first pop is the most recent operand, which is the right-hand side; the second pop
		/// is the left. BinaryOperatorNode takes them in that order. Codes 11 to 13 take one
		/// operand.
		/// </summary>
		private static void ApplyOperator(ObjectStack operands, int op, int options)
		{
			if (operands.GetCount() < 1)
			{
				throw new ExpressionException(-1, "Missing operands for " + ExpressionParser.GetOperatorText(op) + ".");
			}
			ExpressionParser operand = (ExpressionParser)operands.Pop();
			if (op == 11 || op == 12 || op == 13)
			{
				operands.Push(new UnaryNode(op, operand, options));
				return;
			}
			if (operands.GetCount() < 1)
			{
				throw new ExpressionException(-1, "Missing operands for " + ExpressionParser.GetOperatorText(op) + ".");
			}
			ExpressionParser other = (ExpressionParser)operands.Pop();
			operands.Push(new BinaryOperatorNode(op, operand, other, options));
		}
		protected internal static bool IsNumber(object value)
		{
			// Numbers inside the tree are boxed double or int; int comes from comparison, logic
			// and bitwise results.
			return value is double || value is int;
		}
		protected internal static double ToNumber(object value)
		{
			// Non-numbers give NaN instead of throwing.
			if (value is double)
			{
				return (double)value;
			}
			if (value is int)
			{
				return System.Convert.ToDouble(value);
			}
			return double.NaN;
		}
		public abstract int GetPosition();
		/// <summary>
		/// Returns a boxed double or int, a string, a bool, or the '#Error!' marker.
		/// </summary>
		protected internal abstract object Compute(string[] parameters);
		protected internal ExpressionParser(int options)
		{
			this.options = options;
		}
		/// <summary>
		/// Root operator code, set by Parse on the returned node only; -1 for a lone value.
		/// </summary>
		internal int lastOperator = -1;
		protected internal int options;
	}

	sealed class ValueNode : ExpressionParser
	{
		public ValueNode(int position, string text, int options) : base(options)
		{
			this.position = position;
			this.text = text;
		}
		protected internal override object Compute(string[] parameters)
		{
			try
			{
				if (this.text.StartsWith("@p"))
				{
					int index = StringUtil2.ToInt(StringHelper.Substring(this.text, 2), -1) - 1;
					if (parameters != null && parameters.Length > index && index > -1)
					{
						string parameter = parameters[index];
						try
						{
							if (!StringUtil2.IsNullOrEmpty(parameter) && !this.IsRawMode() && !ValueNode.IsQuoted(parameter))
							{
								return StringUtil2.ParseDouble(parameter, 0.0);
							}
						}
						catch (Exception)
						{
						}
						return ValueNode.Unquote(parameter);
					}
				}
				// Raw mode returns the literal text. Otherwise the text is converted with default
				// 0.0, and a conversion exception is rethrown with this node's position.
				if (this.IsRawMode())
				{
					return this.text;
				}
				return StringUtil2.ToDouble(this.text, 0.0);
			}
			catch (Exception ex)
			{
				throw new ExpressionException(this.position, "Unable to convert the value [" + this.text + "] to a double.", ex);
			}
		}
		public override int GetPosition()
		{
			return this.position;
		}
		private static bool IsQuoted(string value)
		{
			// True only for at least two characters that start and end with the same quote kind,
			// so a lone quote character does not count.
			return !StringUtil2.IsNullOrEmpty(value) && ((value.StartsWith("'") && value.EndsWith("'") && value.Length >= 2) || (value.StartsWith("\"") && value.EndsWith("\"") && value.Length >= 2));
		}
		private static string Unquote(string value)
		{
			if (ValueNode.IsQuoted(value))
			{
				// Drops the first and last characters, so 'abc' in single quotes becomes abc.
				return StringHelper.Substring(value, 1, value.Length - 1);
			}
			return value;
		}
		private string text;
		internal int position;
	}

	/// <summary>
	/// Holds the content of a quoted token, already without quotes and escapes, and always computes
	/// to that text.
	/// </summary>
	sealed class StringNode : ExpressionParser
	{
		public StringNode(int position, string text, int options) : base(options)
		{
			this.position = position;
			this.text = text;
		}
		protected internal override object Compute(string[] parameters)
		{
			return this.text;
		}
		public override int GetPosition()
		{
			return this.position;
		}
		private string text;
		internal int position;
	}

	sealed class UnaryNode : ExpressionParser
	{
		public UnaryNode(int op, ExpressionParser operand, int options) : base(options)
		{
			this.op = op;
			this.operand = operand;
		}
		/// <summary>
		/// '-' negates. '!' gives int 1 for values at or below 0 and 0 above, so !(-3) is 1. '~'
		/// complements the value truncated to int: ~5.7 is ~5, which is -6.
		/// </summary>
		protected internal override object Compute(string[] parameters)
		{
			object value = this.operand.Compute(parameters);
			if (ExpressionParser.IsNumber(value))
			{
				double number = ExpressionParser.ToNumber(value);
				switch (this.op)
				{
				case 11:
					return 0.0 - number;
				case 12:
					if (number > 0.0)
					{
						return 0;
					}
					return 1;
				case 13:
					return ~(int)number;
				}
			}
			else if (this.op == 12 && this.IsTextMode() && value != null)
			{
				if (StringUtil2.EqualsIgnoreCase((string)value, "true"))
				{
					return false;
				}
				if (StringUtil2.EqualsIgnoreCase((string)value, "false"))
				{
					return true;
				}
			}
			return "#Error!";
		}
		public override int GetPosition()
		{
			return this.operand.GetPosition();
		}
		private int op;
		private ExpressionParser operand;
	}

	sealed class BinaryOperatorNode : ExpressionParser
	{
		/// <summary>
		/// Right comes before left, matching the pop order in ApplyOperator.
		/// </summary>
		public BinaryOperatorNode(int op, ExpressionParser right, ExpressionParser left, int options) : base(options)
		{
			this.right = right;
			this.left = left;
			this.op = op;
		}
		protected internal override object Compute(string[] parameters)
		{
			// Matching needs both sides as text, so the raw bit is set on the child nodes before
			// they compute; it stays set on them for later evaluations.
			if (this.op == 63 || this.op == 64)
			{
				this.right.options |= 2;
				this.left.options |= 2;
			}
			object rightValue = this.right.Compute(parameters);
			object leftValue = this.left.Compute(parameters);
			// If either side is not numeric, text mode formats numbers with
			// StringUtil2.FormatNumber and applies text rules; outside text mode the result is
			// '#Error!'.
			if (!ExpressionParser.IsNumber(rightValue) || !ExpressionParser.IsNumber(leftValue))
			{
				if (!this.IsTextMode())
				{
					return "#Error!";
				}
				string rightText = ExpressionParser.IsNumber(rightValue) ? StringUtil2.FormatNumber(ExpressionParser.ToNumber(rightValue)) : rightValue.ToString();
				string leftText = ExpressionParser.IsNumber(leftValue) ? StringUtil2.FormatNumber(ExpressionParser.ToNumber(leftValue)) : leftValue.ToString();
				return this.CompareText(rightText, leftText);
			}
			return this.Calculate(ExpressionParser.ToNumber(rightValue), ExpressionParser.ToNumber(leftValue));
		}
		/// <summary>
		/// '+' joins left then right. Relational operators use string.CompareTo, which compares by
		/// the current culture, so '10' &lt; '9' gives 1. '==' and '!=' use exact equality. Results
		/// are int 1 or 0, and other operators give '#Error!'.
		/// </summary>
		private object CompareText(string right, string left)
		{
			switch (this.op)
			{
			case 41:
				return left + right;
			case 51:
				if (left.CompareTo(right) >= 0)
				{
					return 0;
				}
				return 1;
			case 52:
				if (left.CompareTo(right) > 0)
				{
					return 0;
				}
				return 1;
			case 53:
				if (left.CompareTo(right) < 0)
				{
					return 0;
				}
				return 1;
			case 54:
				if (left.CompareTo(right) > 0)
				{
					return 1;
				}
				return 0;
			case 61:
				if (left.Equals(right))
				{
					return 1;
				}
				return 0;
			case 62:
				if (left.Equals(right))
				{
					return 0;
				}
				return 1;
			case 63:
				// Left is the value and right is the glob pattern.
				return GlobMatcher.IsMatch(left, right) ? 1 : 0;
			case 64:
				// Right is the regex pattern and a match anywhere in left counts; a new Regex is
				// built on each evaluation.
				return new System.Text.RegularExpressions.Regex(right).Match(left).Success ? 1 : 0;
			case 101:
				// StringUtil2.ToBool with default false decides; if it throws, a non-empty string
				// counts as true.
				try
				{
					if (!StringUtil2.ToBool(left, false) || !StringUtil2.ToBool(right, false))
					{
						return 0;
					}
				}
				catch (Exception)
				{
					if (StringUtil2.IsNullOrEmpty(left) || StringUtil2.IsNullOrEmpty(right))
					{
						return 0;
					}
				}
				return 1;
			case 111:
				try
				{
					if (!StringUtil2.ToBool(left, false) && !StringUtil2.ToBool(right, false))
					{
						return 0;
					}
				}
				catch (Exception)
				{
					if (StringUtil2.IsNullOrEmpty(left) && StringUtil2.IsNullOrEmpty(right))
					{
						return 0;
					}
				}
				return 1;
			default:
				return "#Error!";
			}
		}
		/// <summary>
		/// Left and right are in source order. The backslash operator divides and truncates toward
		/// zero, so 7 and 2 give 3 and -7 and 2 give -3. &amp;, ^ and | truncate both sides to int
		/// first. &amp;&amp; and || treat values above 0 as true. Division by zero follows double
		/// rules and gives infinity or NaN instead of throwing.
		/// </summary>
		private object Calculate(double right, double left)
		{
			switch (this.op)
			{
			case 21:
				return Math.Pow(left, right);
			case 31:
				return left * right;
			case 32:
				return left / right;
			case 33:
				return left % right;
			case 34:
				return (int)(left / right);
			case 41:
				return left + right;
			case 42:
				return left - right;
			case 51:
				return (left < right) ? 1 : 0;
			case 52:
				return (left <= right) ? 1 : 0;
			case 53:
				return (left >= right) ? 1 : 0;
			case 54:
				return (left > right) ? 1 : 0;
			case 61:
				return (left == right) ? 1 : 0;
			case 62:
				return (left == right) ? 0 : 1;
			case 71:
			{
				int rightInt = (int)right;
				return (int)left & rightInt;
			}
			case 81:
			{
				int rightInt = (int)right;
				return (int)left ^ rightInt;
			}
			case 91:
			{
				int rightInt = (int)right;
				return (int)left | rightInt;
			}
			case 101:
				return (left > 0.0 && right > 0.0) ? 1 : 0;
			case 111:
				return (left > 0.0 || right > 0.0) ? 1 : 0;
			default:
				return "#Error!";
			}
		}
		public override int GetPosition()
		{
			// A binary node reports its left operand's position.
			return this.left.GetPosition();
		}
		private int op;
		private ExpressionParser right;
		private ExpressionParser left;
	}

	/// <summary>
	/// Reads one token per NextToken call from the trimmed text. Afterwards GetTokenType gives 1
	/// for an operator, 2 for a value, 3 for a quoted string or -1 if nothing was recognized, and
	/// GetPosition gives the offset just past the token.
	/// </summary>
	sealed class ExpressionTokenizer
	{
		public ExpressionTokenizer(string text, int options)
		{
			this.text = StringUtil2.TrimText(text);
			this.position = 0;
			this.tokenType = -1;
			this.options = options;
		}
		public bool HasMore()
		{
			return !StringUtil2.IsNullOrEmpty(this.text) && this.position < this.text.Length;
		}
		public string NextToken()
		{
			if (!this.HasMore())
			{
				return null;
			}
			// Whitespace is skipped without ending a token, so 1 2 reads as the single value 12.
			this.tokenType = -1;
			TextBuilder builder = new TextBuilder();
			int quote = 0;
			for (; this.position < this.text.Length; this.position++)
			{
				char c = this.text[this.position];
				// In text mode quotes come first: state 1 or 2 means inside single or double
				// quotes, and 3 or 4 means just after a backslash in them, so the next character,
				// even a quote, is taken literally.
				if ((this.options & 1) != 0)
				{
					if (quote == 0)
					{
						if (c == '\'')
						{
							quote = 1;
						}
						else if (c == '"')
						{
							quote = 2;
						}
						if (quote != 0)
						{
							continue;
						}
					}
					else
					{
						if (c == '\\' && quote != 3 && quote != 4)
						{
							quote = ((quote == 1) ? 3 : 4);
							continue;
						}
						// The closing quote is consumed and ends the token, which is type 3 unless
						// value characters came before the opening quote. In that case they join,
						// so ab'cd' yields abcd as one type 2 token.
						if ((quote == 1 && c == '\'') || (quote == 2 && c == '"'))
						{
							this.position++;
							if (this.tokenType == -1)
							{
								this.tokenType = 3;
							}
							return builder.ToString();
						}
						if (quote == 3)
						{
							quote = 1;
						}
						if (quote == 4)
						{
							quote = 2;
						}
						builder.Append(c);
						continue;
					}
				}
				if (!char.IsWhiteSpace(c))
				{
					// Digits, dots and '@' build a value; a leading dot gets a 0 first, so .5
					// becomes 0.5.
					if (char.IsDigit(c) || c == '.' || c == '@')
					{
						if (this.tokenType == -1)
						{
							this.tokenType = 2;
						}
						if (this.tokenType == 2)
						{
							if (c == '.' && builder.GetLength() == 0)
							{
								builder.Append('0');
							}
							builder.Append(c);
						}
						else if (this.tokenType == 1)
						{
							return builder.ToString();
						}
					}
					else if (char.IsLetter(c))
					{
						if (this.tokenType == -1)
						{
							this.tokenType = 2;
						}
						// Letters inside a value extend it, which keeps @p1 one token.
						if (builder.GetLength() > 0)
						{
							builder.Append(c);
						}
						else
						{
							// At the start of a token, text beginning with true or false in any
							// case becomes 1 or 0. Only the prefix is checked, so falsey yields 0
							// and then y.
							if (this.TryReadWord("true"))
							{
								return "1";
							}
							if (this.TryReadWord("false"))
							{
								return "0";
							}
							builder.Append(c);
						}
					}
					else
					{
						// Any other character starts an operator, and one more character may be
						// taken to form !=, **, &&, <=, ==, =~, =#, >= or ||. A '=' that forms
						// none of these throws.
						if (this.tokenType == -1)
						{
							this.tokenType = 1;
						}
						if (this.tokenType == 1)
						{
							builder.Append(c);
							switch (c)
							{
							case '!':
								this.TryAppendNext(builder, '=');
								break;
							case '*':
								this.TryAppendNext(builder, '*');
								break;
							case '&':
								this.TryAppendNext(builder, '&');
								break;
							case '<':
								this.TryAppendNext(builder, '=');
								break;
							case '=':
								if (!this.TryAppendNext(builder, '=') && !this.TryAppendNext(builder, '~') && !this.TryAppendNext(builder, '#'))
								{
									throw new ExpressionException(this.position + 1, "Unknown operator.");
								}
								break;
							case '>':
								this.TryAppendNext(builder, '=');
								break;
							case '|':
								this.TryAppendNext(builder, '|');
								break;
							}
							// Moves past the operator's last character.
							this.position++;
							return builder.ToString();
						}
						// An operator character after a value ends the value without being
						// consumed, so the next call reads it.
						if (this.tokenType == 2)
						{
							return builder.ToString();
						}
					}
				}
			}
			// At the end of the text, whatever was collected is returned. An unclosed quote leaves
			// type -1, which Parse rejects as an unknown token.
			return builder.ToString();
		}
		public int GetPosition()
		{
			return this.position;
		}
		public int GetTokenType()
		{
			return this.tokenType;
		}
		private bool TryReadWord(string word)
		{
			int length = word.Length;
			// Compares the next characters with word, ignoring case, and moves past them on a
			// match.
			if (this.text.Length >= this.position + length && StringHelper.Substring(this.text, this.position, this.position + length).ToLower().Equals(word.ToLower()))
			{
				this.position += length;
				return true;
			}
			return false;
		}
		private bool TryAppendNext(TextBuilder builder, char expected)
		{
			// Looks one character past the current one and consumes it only when it matches.
			if (this.position + 1 < this.text.Length && this.text[this.position + 1] == expected)
			{
				builder.Append(expected);
				this.position++;
				return true;
			}
			return false;
		}
		private string text;
		private int position;
		private int tokenType;
		private int options;
	}

	partial class ExpressionException : Exception
	{
		/// <summary>
		/// Position is an offset into the trimmed expression, or -1 until Parse fills it in.
		/// </summary>
		public ExpressionException(int position, string message) : base(message)
		{
			this.position = position;
		}
		public ExpressionException(int position, string message, Exception inner) : base(message, inner)
		{
			this.position = position;
		}
		public int GetPosition()
		{
			return this.position;
		}
		public void SetPosition(int position)
		{
			this.position = position;
		}
		private int position;
	}

	/// <summary>
	/// Array-backed int stack that doubles its array when full; Clear keeps the array.
	/// </summary>
	class IntStack3
	{
		public IntStack3() : this(64)
		{
		}
		public IntStack3(int capacity)
		{
			this.items = new int[capacity];
			this.capacity = capacity;
			this.count = 0;
		}
		private void Grow()
		{
			int[] array = new int[this.capacity * 2];
			SystemHelpers.CopyArray(this.items, 0, array, 0, this.count);
			this.items = array;
			this.capacity *= 2;
		}
		public void Push(int value)
		{
			if (this.count == this.capacity)
			{
				this.Grow();
			}
			this.items[this.count] = value;
			this.count++;
		}
		public int Pop()
		{
			// No empty check, so callers must test IsEmpty before Pop or Peek.
			this.count--;
			return this.items[this.count];
		}
		public int Peek()
		{
			return this.items[this.count - 1];
		}
		public int GetCount()
		{
			return this.count;
		}
		public bool IsEmpty()
		{
			return this.count == 0;
		}
		public void Clear()
		{
			this.count = 0;
		}
		private int[] items;
		private int capacity;
		private int count;
	}

	partial class BoundedCache<TKey, TValue>
	{
		/// <summary>
		/// Defaults to 20 entries.
		/// </summary>
		public BoundedCache() : this(20)
		{
		}
		/// <summary>
		/// Least-recently-used cache kept as two parallel lists, most recent first. Index i in keys
		/// matches index i in values, and both lists change together under the lock on keys.
		/// </summary>
		public BoundedCache(int capacity)
		{
			this.capacity = capacity;
			this.keys = new TypedList<TKey>(capacity);
			this.values = new TypedList<TValue>(capacity);
		}
		public bool ContainsKey(TKey key)
		{
			bool result;
			lock (this.keys)
			{
				result = this.keys.Contains(key);
			}
			return result;
		}
		/// <summary>
		/// A missing key throws. A hit moves the entry to the front, so reads count as use.
		/// </summary>
		public TValue Get(TKey key)
		{
			TValue result;
			lock (this.keys)
			{
				int index = this.keys.IndexOf(key);
				if (index < 0)
				{
					throw new ProviderException("LRUCache", "Invalid key.");
				}
				TValue value = this.values.ItemAt(index);
				this.keys.TakeAt(index);
				this.values.TakeAt(index);
				this.keys.InsertAt(key, 0);
				this.values.InsertAt(value, 0);
				result = value;
			}
			return result;
		}
		/// <summary>
		/// An existing key is removed and reinserted at the front with the new value. A new key
		/// arriving when the cache is full evicts the last entry. Example: capacity 2 holding [b,
		/// a]; putting c gives [c, b].
		/// </summary>
		public void Put(TKey key, TValue value)
		{
			lock (this.keys)
			{
				int index = this.keys.IndexOf(key);
				if (index >= 0)
				{
					this.keys.TakeAt(index);
					this.values.TakeAt(index);
				}
				else if (this.keys.GetCount() == this.capacity)
				{
					this.keys.TakeAt(this.keys.GetCount() - 1);
					this.values.TakeAt(this.values.GetCount() - 1);
				}
				this.keys.InsertAt(key, 0);
				this.values.InsertAt(value, 0);
			}
		}
		/// <summary>
		/// result is a one-slot output array. The unlocked check is a quick miss, and the check is
		/// repeated under the lock so an eviction by Put in between cannot make Get throw. The
		/// nested ContainsKey and Get calls lock keys again, which Monitor allows on the same
		/// thread.
		/// </summary>
		public bool TryGet(TKey key, TValue[] result)
		{
			if (result == null || result.Length < 1)
			{
				throw new ProviderException("LRUCache", "No space to return value.");
			}
			if (!this.ContainsKey(key))
			{
				return false;
			}
			lock (this.keys)
			{
				if (!this.ContainsKey(key))
				{
					return false;
				}
				result[0] = this.Get(key);
			}
			return true;
		}
		private int capacity;
		private TypedList<TKey> keys;
		private TypedList<TValue> values;
	}

	class PlatformInfo
	{
		/// <summary>
		/// Linux is reported as Unix and OSX as Mac; any other OS gives an empty string.
		/// </summary>
		public static string GetPlatformName()
		{
			if (System.Runtime.InteropServices.RuntimeInformation.IsOSPlatform(System.Runtime.InteropServices.OSPlatform.Windows))
			{
				return "Windows";
			}
			if (System.Runtime.InteropServices.RuntimeInformation.IsOSPlatform(System.Runtime.InteropServices.OSPlatform.Linux))
			{
				return "Unix";
			}
			if (System.Runtime.InteropServices.RuntimeInformation.IsOSPlatform(System.Runtime.InteropServices.OSPlatform.OSX))
			{
				return "Mac";
			}
			return "";
		}
	}

	partial class MethodBinder
	{
		public static Type StringType = typeof(string);

		public static Type IntType = typeof(int);

		/// <summary>
		/// Holds methodCount MethodInfo slots; Bind fills them by index and Invoke uses them.
		/// </summary>
		public MethodBinder(object target, int methodCount)
		{
			this.target = target;
			this.methods = new MethodInfo[methodCount];
		}
		/// <summary>
		/// Upper-cases the first letter, then asks the target's runtime type for a public method
		/// with exactly these parameter types; a missing method throws at bind time.
		/// </summary>
		public void Bind(int index, string methodName, params Type[] parameterTypes)
		{
			if (methodName.Length > 0)
			{
				methodName = char.ToUpper(methodName[0]).ToString() + methodName.Substring(1);
			}
			MethodInfo method = this.target.GetType().GetMethod(methodName, parameterTypes);
			if (method == null)
			{
				throw new Exception("Unable to find the method '" + methodName + "'.");
			}
			this.methods[index] = method;
		}
		protected internal object Invoke(int index, params object[] arguments)
		{
			// Bind must have filled the slot first. Exceptions thrown by the target method arrive
			// wrapped in TargetInvocationException.
			return this.methods[index].Invoke(this.target, arguments);
		}
		private object target;
		private MethodInfo[] methods;
	}

	class TimeFormatRegistry
	{
		public TimeFormatRegistry() : this(new TimeFormatOptions())
		{
		}
		/// <summary>
		/// Starts with an empty format table and name list; the parameterless form passes default
		/// TimeFormatOptions.
		/// </summary>
		public TimeFormatRegistry(TimeFormatOptions options)
		{
			this.formats = new TypedHashtable<string, TimeFormat>();
			this.names = new ItemList<string>();
			this.options = options;
		}
		private TypedHashtable<string, TimeFormat> formats;
		private ItemList<string> names;
		private TimeFormatOptions options;
	}

	/// <summary>
	/// Every flag defaults to true, and both pattern fields default to empty.
	/// </summary>
	class TimeFormatOptions
	{
		public bool Flag1 = true;

		public bool Flag2 = true;

		public bool Flag3 = true;

		public bool Flag4 = true;

		public bool Flag5 = true;

		public bool Flag6 = true;

		public bool Flag7 = true;

		public bool Flag8 = true;

		public string Pattern = "";

		public string[] Patterns = new string[0];
	}

	class TimeFormat
	{
		public override bool Equals(object other)
		{
			// The other object must be a TimeFormat, because the cast throws otherwise; equality
			// compares text.
			return other != null && ((TimeFormat)other).GetText().Equals(this.text);
		}
		public string GetText()
		{
			return this.text;
		}
		private string text;
		/// <summary>
		/// Matches H:M:S with hour 0 to 23, minute and second 0 to 59 with optional leading zeros,
		/// and up to 8 fractional digits: 7:05:09.25 matches and 24:00:00 does not.
		/// </summary>
		private static RegexPattern2 TimePattern = new RegexPattern2("^(2[0-3]|[01]?[0-9]):([0-5]?[0-9]):([0-5]?[0-9])(\\.[0-9]{1,8})?$", 1);
	}

	/// <summary>
	/// Growable byte buffer whose first length bytes are in use.
	/// </summary>
	class ByteWriter
	{
		public ByteWriter()
		{
			this.buffer = new byte[256];
			// -1 tells Reset to keep whatever array is current.
			this.initialCapacity = -1;
		}
		public ByteWriter(string text) : this(StringUtil2.GetBytes(text))
		{
		}
		public ByteWriter(byte[] bytes) : this(bytes, 0, bytes.Length)
		{
		}
		public ByteWriter(byte[] bytes, int offset, int count)
		{
			this.buffer = new byte[256];
			this.initialCapacity = -1;
			this.SetBytes(bytes, offset, count);
		}
		public ByteWriter(int capacity)
		{
			this.buffer = new byte[capacity];
			// Remembered so Reset can shrink back to this size after growth.
			this.initialCapacity = capacity;
		}
		public ByteWriter SetEncoding(string encoding)
		{
			this.encoding = encoding;
			return this;
		}
		public void Reset()
		{
			this.length = 0;
			if (this.initialCapacity != -1 && this.buffer.Length != this.initialCapacity)
			{
				this.buffer = new byte[this.initialCapacity];
			}
		}
		/// <summary>
		/// Replaces the content. It copies into the current array only when that array is strictly
		/// larger than count; otherwise the array is replaced by a clamped copy from CopyRange.
		/// </summary>
		public ByteWriter SetBytes(byte[] bytes, int offset, int count)
		{
			if (this.buffer.Length > count)
			{
				SystemHelpers.CopyArray(bytes, offset, this.buffer, 0, count);
			}
			else
			{
				this.buffer = ByteWriter.CopyRange(bytes, offset, count);
			}
			this.length = count;
			return this;
		}
		public ByteWriter Append(byte[] bytes)
		{
			return this.Append(bytes, 0, bytes.Length);
		}
		/// <summary>
		/// end is exclusive, so Append(b, 2, 5) copies 3 bytes.
		/// </summary>
		public ByteWriter Append(byte[] bytes, int start, int end)
		{
			if (bytes != null)
			{
				int count = end - start;
				this.EnsureCapacity(count);
				SystemHelpers.CopyArray(bytes, start, this.buffer, this.length, count);
				this.length += count;
			}
			return this;
		}
		public ByteWriter Append(byte value)
		{
			this.EnsureCapacity(1);
			this.buffer[this.length++] = value;
			return this;
		}
		/// <summary>
		/// Removes bytes from start up to end by shifting the tail left; an out-of-range or empty
		/// range is ignored. Example: length 10 with Remove(2, 5) leaves length 7.
		/// </summary>
		public ByteWriter Remove(int start, int end)
		{
			if (0 <= start && start < end && end <= this.length)
			{
				SystemHelpers.CopyArray(this.buffer, end, this.buffer, start, this.length - end);
				this.length -= end - start;
			}
			return this;
		}
		/// <summary>
		/// Grows to the required size plus a quarter: length 256 needing 300 gets a 375-byte array.
		/// </summary>
		private void EnsureCapacity(int extra)
		{
			int required = this.length + extra;
			if (this.buffer.Length < required)
			{
				byte[] array = new byte[required + required / 4];
				SystemHelpers.CopyArray(this.buffer, 0, array, 0, this.length);
				this.buffer = array;
				if (this.collectOnGrow)
				{
					System.GC.Collect();
				}
			}
		}
		public byte[] ToArray()
		{
			byte[] array = new byte[this.length];
			SystemHelpers.CopyArray(this.buffer, 0, array, 0, this.length);
			return array;
		}
		public int GetLength()
		{
			return this.length;
		}
		/// <summary>
		/// Clamps instead of throwing: offset into 0..Length and count to what remains after
		/// offset. Null input returns the shared Empty array. Example: 10 bytes, offset 8 and count
		/// 5 copy 2.
		/// </summary>
		public static byte[] CopyRange(byte[] bytes, int offset, int count)
		{
			if (bytes == null)
			{
				return ByteWriter.Empty;
			}
			if (offset < 0)
			{
				offset = 0;
			}
			else if (offset > bytes.Length)
			{
				offset = bytes.Length;
			}
			if (count < 0)
			{
				count = 0;
			}
			if (offset + count > bytes.Length)
			{
				count = bytes.Length - offset;
			}
			return ByteWriter.CopyBytes(bytes, offset, count);
		}
		private static byte[] CopyBytes(byte[] bytes, int offset, int count)
		{
			byte[] array = new byte[count];
			SystemHelpers.CopyArray(bytes, offset, array, 0, count);
			return array;
		}
		/// <summary>
		/// Decodes the buffer as UTF-8 and removes what it decoded, but keeps a trailing multi-byte
		/// sequence that is not yet complete, so a later Append can finish it. It walks back from
		/// the last byte over continuation bytes to the nearest lead byte. Mask i, counted from 1,
		/// marks a lead byte that needs i continuation bytes.
		/// </summary>
		public string ReadUtf8()
		{
			int index = 0;
			int pending = 0;
			if (this.length == 0)
			{
				return "";
			}
			while (index < this.length)
			{
				byte current = this.buffer[this.length - 1 - index];
				if ((current & 128) == 0)
				{
					break;
				}
				bool found = false;
				for (int i = ByteWriter.LeadMasks.Length; i > 0; i--)
				{
					if ((current & ByteWriter.LeadMasks[i - 1]) == ByteWriter.LeadMasks[i - 1])
					{
						// index is the number of continuation bytes seen after the lead; it must
						// equal i for the sequence to be complete. Example: the buffer ends E2 82;
						// E2 & 224 == 224 gives i = 2 at index 1, so pending = 2 and both bytes
						// stay. With E2 82 AC, index is 2 and nothing is held back.
						pending = ((i - index == 0) ? 0 : (index + 1));
						found = true;
						break;
					}
				}
				if (found)
				{
					break;
				}
				index++;
			}
			string result = StringUtil2.DecodeBytes(this.buffer, 0, this.length - pending, "utf-8");
			this.Remove(0, this.length - pending);
			return result;
		}
		public string GetString()
		{
			// Decodes all used bytes with the encoding from SetEncoding, utf-8 by default, without
			// removing them.
			return StringUtil2.DecodeBytes(this.buffer, 0, this.length, this.encoding);
		}
		public static byte[] Empty = new byte[0];
		private static byte[] LeadMasks = new byte[]
		{
			192,
			224,
			240,
			248,
			252
		};
		private byte[] buffer;
		private int length;
		private int initialCapacity;
		private bool collectOnGrow;
		private string encoding = "utf-8";
	}

	class Clock
	{
		/// <summary>
		/// Virtual so a subclass can supply the time; the base returns the stored current field.
		/// </summary>
		public virtual DateTime GetCurrent()
		{
			return this.current;
		}
		private DateTime current;
		private static ClockToken Token = new ClockToken();
	}

	sealed class ClockToken
	{
	}
}
