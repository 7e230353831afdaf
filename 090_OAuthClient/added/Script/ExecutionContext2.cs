using System.Collections;
using System.Collections.Generic;
using MelmeTro;

namespace OAuthClient
{
	/// <summary>A receiver of the items that a feed, a call or an include gives out (ExecutionContext2.EG).</summary>
	internal interface ICompilable
	{
		void fz(ExecutionContext2 context, Item item);
	}

	/// <summary>
	/// The state of a running script: the stacks of input, output and meta items that the keywords push and pop,
	/// the items known by name (V, x(name)), the calls and keywords being run with the line being run, the
	/// services by name (EA) and the receiver of the items given out (q, EG).
	/// </summary>
	internal sealed partial class ExecutionContext2
	{
		private readonly List<Item> inputs = new List<Item>();
		private readonly List<Item> outputs = new List<Item>();
		private readonly List<Item> metas = new List<Item>();
		private readonly List<object> calls = new List<object>();
		private readonly List<KeywordBase> keywords = new List<KeywordBase>();
		private readonly HeaderCollection items = new HeaderCollection();
		private readonly Hashtable services = new Hashtable();
		private readonly Hashtable objects = new Hashtable();

		/// <summary>The paths of the scripts being run, the innermost last.</summary>
		internal readonly ScriptPaths U = new ScriptPaths();
		private ICompilable receiver;
		private int line = -1;
		private KeywordBase failedKeyword;
		private int failedLine = -1;

		public ExecutionContext2(ICompilable receiver, Item input)
		{
			this.receiver = receiver;
			this.inputs.Add(input ?? new Item("_input"));
			this.outputs.Add(new Item("_out"));
			this.metas.Add(new Item("_meta"));
			this.items.t("_input", this.inputs[0]);
			this.items.t("_mirorel", new SessionState(this));
		}

		private static Item Top(List<Item> stack)
		{
			return stack.Count == 0 ? null : stack[stack.Count - 1];
		}

		private static void Pop<T>(List<T> stack)
		{
			if (stack.Count > 1)
			{
				stack.RemoveAt(stack.Count - 1);
			}
		}

		/// <summary>The current input item.</summary>
		public Item x() { return Top(this.inputs); }

		/// <summary>The item of a name, made empty on first use.</summary>
		public Item x(string name)
		{
			Item item = this.ER(name);
			if (item == null)
			{
				item = new Item(name);
				this.items.t(name, item);
			}
			return item;
		}

		/// <summary>The item of a name, null when there is none.</summary>
		public Item ER(string name)
		{
			return name == null ? null : this.items.k(name) as Item;
		}

		/// <summary>A name that no item has yet: the name itself, else the name with the first free number.</summary>
		public string Ef(string name)
		{
			string free = name;
			for (int i = 1; this.ER(free) != null; i++)
			{
				free = name + i;
			}
			return free;
		}

		/// <summary>The items by name.</summary>
		public HeaderCollection V() { return this.items; }

		public void ET(Item item) { this.inputs.Add(item); }

		public void cn() { Pop(this.inputs); }

		/// <summary>The current output item.</summary>
		public Item cd() { return Top(this.outputs); }

		public void ES(Item item) { this.outputs.Add(item); }

		public void cE() { Pop(this.outputs); }

		/// <summary>The current meta item (the header of the output).</summary>
		public Item Z() { return Top(this.metas); }

		public void Eu(Item item) { this.metas.Add(item); }

		public void cT() { Pop(this.metas); }

		/// <summary>Enters a call (a call keyword, or a feed read into a list), and leaves it.</summary>
		public void En(object call) { this.calls.Add(call); }

		public void cc() { Pop(this.calls); }

		/// <summary>The line being run.</summary>
		public void Ev(int value) { this.line = value; }

		/// <summary>Enters a keyword, and leaves it.</summary>
		public void Y(KeywordBase keyword) { this.keywords.Add(keyword); }

		public void W(KeywordBase keyword)
		{
			int index = this.keywords.LastIndexOf(keyword);
			if (index >= 0)
			{
				this.keywords.RemoveRange(index, this.keywords.Count - index);
			}
		}

		/// <summary>Notes where an error stopped the script: the innermost keyword and line it went through.</summary>
		public void c(KeywordBase keyword, MIRORELException error)
		{
			if (this.failedKeyword == null)
			{
				this.failedKeyword = keyword;
				this.failedLine = this.line;
			}
		}

		/// <summary>A service by name, and its registration; unregistered, the context's own file, language and log services, as 087's RequestContext.GetService gives them.</summary>
		public object EA(string name)
		{
			switch (name)
			{
				case "file.service": return this.services[name] ?? new DefaultScriptLoader(this);
				case "language.service": return this.services[name] ?? new LanguageService(this);
				case "log.service": return this.services[name] ?? new LogService(this);
			}
			return this.services[name];
		}

		public void EA(string name, object service) { this.services[name] = service; }

		/// <summary>An object that the run keeps by name ("connection", "statestore", ...), null when absent, and its setting.</summary>
		public object EY(string name) { return this.objects[name]; }

		public void E(string name, object value) { this.objects[name] = value; }

		/// <summary>The receiver of the items given out: the innermost call entered (En) that receives items, else the context's own.</summary>
		public ICompilable q()
		{
			for (int i = this.calls.Count - 1; i >= 0; i--)
			{
				if (this.calls[i] is ICompilable)
				{
					return (ICompilable)this.calls[i];
				}
			}
			return this.receiver;
		}

		/// <summary>The stack of script paths: k enters a script, t leaves it, a is the current one (null outside any).</summary>
		internal sealed class ScriptPaths
		{
			private readonly List<string> paths = new List<string>();

			public void k(string path) { this.paths.Add(path); }

			public void t() { if (this.paths.Count > 0) { this.paths.RemoveAt(this.paths.Count - 1); } }

			public object a() { return this.paths.Count == 0 ? null : this.paths[this.paths.Count - 1]; }
		}

		/// <summary>Gives an item out to the current receiver (q).</summary>
		public void EG(Item item)
		{
			ICompilable current = this.q();
			if (current == null)
			{
				throw new MIRORELException("mirorel:push", "Callback can't be null.");
			}
			current.fz(this, item);
		}
	}
}
