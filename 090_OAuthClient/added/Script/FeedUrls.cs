using System;
using System.Collections;
using System.Threading;
using MelmeTro;

namespace OAuthClient
{
	/// <summary>
	/// The host of the script engine, as its 087 twin RequestHost: made once per process
	/// from a data folder and a script extension (BusContextBase), it makes the script contexts (F) with its log and
	/// event queue, fills a context's "_input" from request values (Apply) and holds the process-wide tables that the
	/// keywords read: the alias keywords by name (N), the feeds named for the log (m), database scripts (b), access
	/// checks (jrz) and logins (jry), and the persistent handlers per operation type (E, j, P).
	/// </summary>
	internal sealed class FeedUrls
	{
		private readonly string dataPath;
		private readonly string scriptExtension;
		private readonly EventQueue eventQueue;
		private readonly ErrorLogger errorLogger;

		public FeedUrls(string folder, string name)
		{
			this.dataPath = folder ?? "";
			this.scriptExtension = name;
			this.eventQueue = new EventQueue(this);
			this.errorLogger = new ErrorLogger(this.eventQueue);
		}

		/// <summary>The data folder of the host (GetApplicationName).</summary>
		public string E() { return this.dataPath; }

		/// <summary>
		/// A new script context (CreateRequest): its items go to the sink, it reads and writes the given streams,
		/// finds types through the settings first, logs to the host's log and queues its asynchronous calls on the
		/// host's event queue.
		/// </summary>
		public MIRORELContext F(ResultSink sink, BinaryValue input, BinaryValue output, ITypeSource settings, int mode)
		{
			ExecutionContext2 context = new ExecutionContext2(sink, null);
			context.O = input;
			context.jru = output;
			context.jrs = this.errorLogger;
			context.Queue = this.eventQueue;
			context.Settings = settings;
			context.jrm.Mode = new TypeResolver(new AssemblyTypes(), settings);
			context.jrm.B = this.dataPath;
			return new ScriptContext(context);
		}

		/// <summary>
		/// Puts the request values into the context's "_input" (PopulateInput): a text under its name, each text of a
		/// list under name#, a stream kept as the object "stream:name".
		/// </summary>
		public static void Apply(ExecutionContext2 context, HeaderCollection values)
		{
			Item input = context.x("_input");
			input.RemoveAttributes("*");
			foreach (DictionaryEntry entry in values)
			{
				string key = (string)entry.Key;
				if (entry.Value is string)
				{
					input.AppendAttribute(key, (string)entry.Value);
				}
				else if (entry.Value is IList)
				{
					foreach (object value in (IList)entry.Value)
					{
						input.AppendAttribute(key + "#", (string)value);
					}
				}
				else if (entry.Value is System.IO.Stream)
				{
					context.E("stream:" + key, entry.Value);
				}
			}
		}

		/// <summary>The alias keywords by name (GetSharedVariables).</summary>
		public static HeaderCollection N() { return aliases; }

		/// <summary>The index of the registered operation of the same type, -1 when none (IndexOfType).</summary>
		public static int E(MIRORELOperation operation)
		{
			int index = -1;
			for (int i = 0; i < types.Count; i++)
			{
				if (operation.GetType() == types[i].GetType())
				{
					index = i;
				}
			}
			return index;
		}

		/// <summary>The items kept for the operation type at the index, empty when none (GetHandlers).</summary>
		public static MIRORELItem[] j(int index)
		{
			MIRORELItem[] items = null;
			if (index != -1)
			{
				items = index < handlers.Count ? handlers[index] as MIRORELItem[] : null;
				if (items == null)
				{
					items = new MIRORELItem[0];
				}
			}
			return items;
		}

		/// <summary>Keeps the item for the operation type at the index (AddHandler).</summary>
		public static void P(MIRORELItem item, int index)
		{
			while (handlers.Count <= index)
			{
				handlers.Add(null);
			}
			handlers[index] = new MIRORELItem[] { item };
		}

		/// <summary>The feed that receives the log entries (the errors of queued events too); none when empty.</summary>
		public static string m = "";

		/// <summary>The feed that runs database:// scripts; none when empty.</summary>
		public static string b = "";

		/// <summary>The feed that checks a user's access (rights by user and address); none when empty.</summary>
		public static string jrz = "";

		/// <summary>The feed that checks a login; none when empty.</summary>
		public static string jry = "";

		private static readonly HeaderCollection aliases = new HeaderCollection();
		private static readonly ArrayList types = new ArrayList();
		private static readonly ArrayList handlers = new ArrayList();

		/// <summary>The types of the loaded assemblies by full name, the lookup that TypeResolver falls back on.</summary>
		private sealed class AssemblyTypes : ITypeLookup
		{
			public ResolvedType hA(string name, int kind)
			{
				foreach (System.Reflection.Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
				{
					Type type = assembly.GetType(name, false, true);
					if (type != null)
					{
						return new ResolvedType { E = type };
					}
				}
				return null;
			}
		}
	}

	/// <summary>The receiver of a host context's items (087's ItemCollector): a copy of each item goes to the callback in a writable wrapper; without a callback they are dropped.</summary>
	internal sealed class ResultSink : ICompilable
	{
		private readonly MIRORELCallback callback;

		public ResultSink(MIRORELCallback callback)
		{
			this.callback = callback;
		}

		public void fz(ExecutionContext2 context, Item item)
		{
			if (this.callback != null)
			{
				// The item is kept as a copy, since the run clears and reuses it (087's ItemCollector): in a read-only run
				// it is moved into its copy.
				Item copy;
				if (context.jrm.ReadOnly)
				{
					copy = Item.Duplicate(item, false);
					item.RemoveAttributes("*");
				}
				else
				{
					copy = new Item();
					copy.SetVectorBased(item.IsVectorBased());
					copy.MergeFrom(item, false);
				}
				ItemWrapper wrapper = new ItemWrapper(copy);
				wrapper.SetWritable(true);
				this.callback.FireItem(wrapper);
			}
		}
	}

	/// <summary>
	/// The host's event queue (087's EventQueue with its dispatcher): the feeds called asynchronously and the log
	/// entries sent to the log feed are queued and run one by one on a background thread, each in a new context of
	/// the host. A failed event is logged to the log feed (FeedUrls.m) unless it is that feed's own.
	/// </summary>
	internal sealed class EventQueue
	{
		private readonly FeedUrls host;
		private readonly Queue queue = new Queue();
		private Thread worker;

		public EventQueue(FeedUrls host)
		{
			this.host = host;
		}

		/// <summary>Queues a call of the feed with its input item; the feed's items go to the callback.</summary>
		public void t(string name, Item input, MIRORELCallback callback)
		{
			this.t(name, input, callback, null, null);
		}

		public void t(string name, Item input, MIRORELCallback callback, Item output, Item meta)
		{
			if (name == null || name.Length < 1)
			{
				return;
			}
			lock (this.queue)
			{
				this.queue.Enqueue(new object[] { name, input, callback, output, meta });
				if (this.worker == null || !this.worker.IsAlive)
				{
					this.worker = new Thread(this.Run);
					this.worker.IsBackground = true;
					this.worker.Start();
				}
				Monitor.PulseAll(this.queue);
			}
		}

		private void Run()
		{
			int idle = 0;
			while (idle < 20)
			{
				object[] pending = null;
				lock (this.queue)
				{
					if (this.queue.Count > 0)
					{
						pending = (object[])this.queue.Dequeue();
					}
					else
					{
						idle++;
						Monitor.Wait(this.queue, 100);
					}
				}
				if (pending != null)
				{
					idle = 0;
					this.Dispatch(pending);
				}
			}
		}

		private void Dispatch(object[] pending)
		{
			string name = (string)pending[0];
			try
			{
				ScriptContext context = (ScriptContext)this.host.F(new ResultSink((MIRORELCallback)pending[2]), null, null, null, 8);
				context.GetExecution().F(name, (Item)pending[1], null, (Item)pending[3], (Item)pending[4]);
			}
			catch (Exception ex)
			{
				if (!StringUtil2.Tk(FeedUrls.m) && !name.ToLower().Equals(FeedUrls.m.ToLower()))
				{
					Item error = new Item();
					error.AssignAttribute("message", "Exception caused when trying to execute the event " + name + ".\n" + ex.ToString());
					error.AssignAttribute("script", name);
					error.AssignAttribute("type", "error");
					error.AssignAttribute("timestamp", ErrorLogger.Timestamp());
					this.t(FeedUrls.m, error, null);
				}
			}
		}
	}

	internal sealed partial class ExecutionContext2
	{
		/// <summary>The event queue of the host that made the context (null for a context made apart from a host).</summary>
		internal EventQueue Queue;

		/// <summary>The type source of the host context.</summary>
		internal ITypeSource Settings;

		/// <summary>Calls the feed asynchronously: it is queued on the host's event queue and its items go to the callback.</summary>
		public void t(string name, Item input, MIRORELCallback callback, Item output, Item meta)
		{
			if (this.Queue == null)
			{
				throw new MIRORELException("mirorel:callasync", "The context has no event queue to call the operation " + name + " asynchronously.");
			}
			this.Queue.t(name, input, callback, output, meta);
		}
	}
}
