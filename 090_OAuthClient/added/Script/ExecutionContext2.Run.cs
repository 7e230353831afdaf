using MelmeTro;

namespace OAuthClient
{
	/// <summary>
	/// The run-time side of a script context, as its twin in 087 (RequestContext,
	/// whose members bear readable names): the options of the run (jrm), the streams read and written (O, jru),
	/// the items kept by key (X), the session, the log (jrs), the sub-contexts of includes and feed calls (D,
	/// CreateChild), the formatters, operations and compiled scripts found by name (OperationLoader) and the call
	/// options of the calls being run (E, c). The long names (Options, Engine, Writer, Session, Variables, ...) are
	/// ItemIterator's names of the same members.
	/// </summary>
	internal sealed partial class ExecutionContext2
	{
		/// <summary>The options of the run.</summary>
		internal FeatureFlags jrm = new FeatureFlags();
		internal FeatureFlags Options { get { return this.jrm; } set { this.jrm = value; } }

		/// <summary>What the run keeps by key (the feeds kept in memory under their rsbcache:// keys).</summary>
		internal HeaderCollection X = new HeaderCollection();

		/// <summary>The items by name (V).</summary>
		internal HeaderCollection r { get { return this.items; } }
		internal HeaderCollection Variables { get { return this.items; } }

		/// <summary>The stream the run reads, and the stream it writes to (null when it writes nothing).</summary>
		internal BinaryValue O;
		internal BinaryValue jru;
		internal BinaryValue Engine { get { return this.O; } }
		internal BinaryValue Writer { get { return this.jru; } }

		/// <summary>The session of the run, shared with its sub-contexts.</summary>
		internal object jrp;
		internal object Session { get { return this.jrp; } set { this.jrp = value; } }

		/// <summary>The log of the run.</summary>
		internal ErrorLogger jrs = new ErrorLogger(null);

		private readonly HeaderCollection parameters = new HeaderCollection();

		/// <summary>The sources the run holds by name (a script's text or bytes given with the run instead of a file).</summary>
		internal HeaderCollection Sources = new HeaderCollection();

		/// <summary>The text held under the name, null when none.</summary>
		public string u(string name)
		{
			object source = this.Sources.k(name);
			if (source is byte[])
			{
				return StreamFactory.i((byte[])source);
			}
			if (source is System.IO.Stream)
			{
				using (System.IO.MemoryStream copy = new System.IO.MemoryStream())
				{
					((System.IO.Stream)source).CopyTo(copy);
					return StreamFactory.i(copy.ToArray());
				}
			}
			return source == null ? null : source.ToString();
		}

		/// <summary>The bytes held under the name as a stream, null when none.</summary>
		public BinaryValue S(string name)
		{
			object source = this.Sources.k(name);
			if (source is byte[])
			{
				return new System.IO.MemoryStream((byte[])source);
			}
			if (source is System.IO.Stream)
			{
				return (System.IO.Stream)source;
			}
			return source == null ? null : new System.IO.MemoryStream(StreamFactory.q(source.ToString()));
		}

		/// <summary>The stream written to.</summary>
		public BinaryValue cw() { return this.jru; }
		public BinaryValue Y() { return this.jru; }

		/// <summary>Sets the stream written to.</summary>
		public void EL(BinaryValue stream) { this.jru = stream; }

		/// <summary>The item of a name, made on first use; a new name that begins with '_' is refused (those are the run's own items) unless the global flag 0 allows it.</summary>
		public Item B(string name)
		{
			Item item = this.ER(name);
			if (item == null)
			{
				if (!FeatureFlags.IsFlagSet(0) && name.StartsWith("_"))
				{
					throw new MIRORELException("mirorel:create_item", "Item names starting with the character '_' are reserved for internal items. Such items cannot be created.  Item name \"" + name + "\".");
				}
				item = this.x(name);
			}
			return item;
		}

		/// <summary>The item of a name, null when there is none.</summary>
		public Item q(string name) { return this.ER(name); }

		/// <summary>The item of a name as it is written, null when there is none.</summary>
		public Item EE(string name) { return this.items[name] as Item; }

		/// <summary>The first meta item (the header of the run's output).</summary>
		public Item j() { return this.metas[0]; }

		/// <summary>A new empty item.</summary>
		public Item NewItem() { return new Item(); }
		public Item c() { return new Item(); }

		/// <summary>The current output item.</summary>
		public Item NewOutputItem() { return this.cd(); }

		public void PushInput(Item item) { this.ET(item); }

		public void PopInput() { this.cn(); }

		/// <summary>Gives an item out to the current receiver.</summary>
		public void PushOutput(Item item) { this.EG(item); }

		/// <summary>Gives an item out to the context's own receiver, past the calls entered.</summary>
		public void EM(Item item)
		{
			if (this.receiver == null)
			{
				throw new MIRORELException("mirorel:push", "Callback can't be null.");
			}
			this.receiver.fz(this, item);
		}

		/// <summary>Keeps an object by name.</summary>
		public void SetValue(string name, object value) { this.E(name, value); }

		/// <summary>Makes the input item of the run ("_input") if it has none.</summary>
		public void cU() { this.x("_input"); }

		/// <summary>A sub-context that gives its items to the receiver and reads and writes the given streams.</summary>
		public ExecutionContext2 D(ICompilable receiver, BinaryValue input, BinaryValue output)
		{
			return this.CreateChild(receiver, input, output, null);
		}

		/// <summary>A sub-context: the streams given, the meta item merged into its own, the objects, services and log of this one.</summary>
		public ExecutionContext2 CreateChild(ICompilable receiver, BinaryValue input, BinaryValue output, Item meta)
		{
			if (receiver == null)
			{
				throw new MIRORELException("newCleanContext", "Callback can't be null.");
			}
			ExecutionContext2 child = new ExecutionContext2(receiver, null);
			child.O = input;
			child.jru = output;
			child.jrs = this.jrs;
			child.Queue = this.Queue;
			child.Settings = this.Settings;
			if (meta != null)
			{
				child.Z().MergeFrom(meta, true);
			}
			foreach (System.Collections.DictionaryEntry entry in this.objects)
			{
				child.objects[entry.Key] = entry.Value;
			}
			foreach (System.Collections.DictionaryEntry entry in this.services)
			{
				child.services[entry.Key] = entry.Value;
			}
			return child;
		}

		/// <summary>The formatter, item formatter, feed formatter, operation and compiled script of a name.</summary>
		public MIRORELFormatter D(string name) { return new OperationLoader().LoadFormatter(name, this); }

		public MIRORELItemFormatter P(string name) { return new OperationLoader().LoadItemFormatter(name, this); }

		public MIRORELFeedFormatter i(string name) { return new OperationLoader().LoadFeedFormatter(name, this); }

		public MIRORELOperation EJ(string name) { return new OperationLoader().LoadOperation(name, this); }

		public IScriptHandler Ec(string name) { return new OperationLoader().LoadCompiledScript(name, this); }

		/// <summary>The types known to the run, by name (the options' registry).</summary>
		public IRunTypeResolver k() { return this.jrm.Mode; }

		/// <summary>The options of the run, as the resource lookups read them.</summary>
		public FeatureFlags cI() { return this.jrm; }

		/// <summary>The options of a call being run, kept under its operation (without its query string) until the call ends.</summary>
		public void E(CallOptions options) { this.parameters.t(ResourceHelper.StripQuery(options.n), options); }

		public void c(CallOptions options) { this.parameters.Remove(ResourceHelper.StripQuery(options.n)); }

		/// <summary>Runs the operation of a name, or an operation, with the items given (null: the current ones).</summary>
		public void F(string name, Item input, ICompilable receiver, Item output, Item meta)
		{
			this.Run(ResourceHelper.ResolveRequestHandler(this, (string)this.U.a(), name), input, receiver, output, meta);
		}

		public void CallByName(string name, Item input, ICompilable receiver, Item output, Item meta) { this.F(name, input, receiver, output, meta); }

		public void CallOperation(MIRORELOperation operation, Item input, ICompilable receiver, Item output, Item meta)
		{
			this.Run(new OperationCall(operation), input, receiver, output, meta);
		}

		public void D(MIRORELOperation operation, Item input, ICompilable receiver, Item output, Item meta) { this.CallOperation(operation, input, receiver, output, meta); }

		/// <summary>
		/// Runs a feed collector (with its input item, or empty without values) and gives back the items it kept
		/// after the first, the header; without values the header's attributes are merged into the given one.
		/// </summary>
		public ItemList2 E(FeedDeduplicator collector, Item input, Item values, Item header)
		{
			ItemList2 result = new ItemList2();
			collector.currentMode = FeedDeduplicator.ModeDefault;
			try
			{
				collector.useLocalContext = input != null;
				if (input != null)
				{
					this.ET(input);
				}
				if (values == null)
				{
					collector.ProcessEmpty(this);
				}
				else
				{
					collector.ProcessFeed(this, values);
				}
				ItemList2 entries = collector.GetItems();
				if (entries != null)
				{
					if (entries.Count > 1 && values == null && header != null)
					{
						header.MergeFrom((Item)entries[0], true);
					}
					for (int k = 1; k < entries.Count; k++)
					{
						result.Add(entries[k]);
					}
				}
			}
			finally
			{
				if (input != null)
				{
					this.cn();
				}
			}
			return result;
		}

		private void Run(OperationHandler handler, Item input, ICompilable receiver, Item output, Item meta)
		{
			if (input != null) { this.ET(input); }
			if (output != null) { this.ES(output); }
			if (meta != null) { this.Eu(meta); }
			if (receiver != null) { this.En(receiver); }
			try
			{
				handler.Gd(this, true);
			}
			finally
			{
				if (input != null) { this.cn(); }
				if (output != null) { this.cE(); }
				if (meta != null) { this.cT(); }
				if (receiver != null) { this.cc(); }
			}
		}
	}
}
