using System.Collections;
using System.Collections.Generic;

namespace DataAccess
{
	/// <summary>
	/// The state of a running script as its keywords use it (ElseNode, EnumerateNode, RssFeedProcessor, SetElement2,
	/// SelectElement, UnsetElement, ScriptElement, SettingsStore, MirorelIterator): the stacks of input, output and meta items
	/// that they push and pop in pairs, the items known by name, the calls and keywords being run with the line being run,
	/// the objects and services by name, the stream that the print keywords write to, and the receiver of the items given
	/// out. The twin is 090's ExecutionContext2 (090_OAuthClient/added/Script), keyword for keyword (090's EnumKeyword,
	/// SetKeywords and BlockKeyword push, pop and look up in the same places): xO/o/l() the input (ET/cn/x()), xd/a()/C()
	/// the output (ES/cE/cd()), xK/f() the meta item (Eu/cT), xy/h() a call (En/cc), p/C(keyword) a keyword entered and
	/// left (Y/W), D the keyword that an error went through (c), xj the line (Ev), E an item made on first use with the
	/// '_' names refused (B), xG an item made on first use (x(name)), xT and R an item or null (q), xb a free name (Ef), l(name) an item removed (unset),
	/// Y() a new item (c()), x(name, value)/xl(name) an object or service by name (E/EA), pY()/xa the stream written to
	/// (cw()/EL), xF an item given out to the innermost call that receives items, else to the context's receiver (EG),
	/// s the paths of the scripts being run (U: h enters, Xty leaves).
	/// </summary>
	internal partial class ExecutionContext
	{
		private readonly List<DataItem> inputs = new List<DataItem>();
		private readonly List<DataItem> outputs = new List<DataItem>();
		private readonly List<DataItem> metas = new List<DataItem>();
		private readonly List<object> calls = new List<object>();
		private readonly List<IQueryHandler> keywords = new List<IQueryHandler>();
		private readonly Dictionary<string, DataItem> items = new Dictionary<string, DataItem>();
		private readonly Hashtable objects = new Hashtable();
		private readonly IResultApplier receiver;
		private StreamWrapper writer;
		private int line = -1;
		private IQueryHandler failedKeyword;
		private int failedLine = -1;

		/// <summary>The paths of the scripts being run, the innermost last.</summary>
		internal readonly ScriptPaths s = new ScriptPaths();

		public ExecutionContext(IResultApplier receiver, DataItem input)
		{
			this.receiver = receiver;
			this.inputs.Add(input ?? new DataItem());
			this.outputs.Add(new DataItem());
			this.metas.Add(new DataItem());
			this.items["_input"] = this.inputs[0];
		}

		private static DataItem Top(List<DataItem> stack)
		{
			return stack.Count == 0 ? null : stack[stack.Count - 1];
		}

		/// <summary>A stack keeps its first entry: the run's own input, output and meta items are never popped.</summary>
		private static void Pop<T>(List<T> stack)
		{
			if (stack.Count > 1)
			{
				stack.RemoveAt(stack.Count - 1);
			}
		}

		public DataItem l() { return Top(this.inputs); }

		public void xO(DataItem item) { this.inputs.Add(item); }

		public void o() { Pop(this.inputs); }

		public DataItem C() { return Top(this.outputs); }

		public void xd(DataItem item) { this.outputs.Add(item); }

		public void a() { Pop(this.outputs); }

		public void xK(DataItem item) { this.metas.Add(item); }

		public void f() { Pop(this.metas); }

		public void xy(object call) { this.calls.Add(call); }

		public void h() { Pop(this.calls); }

		public void xj(int value) { this.line = value; }

		public void p(IQueryHandler keyword) { this.keywords.Add(keyword); }

		/// <summary>Leaves a keyword, and any keyword entered under it that an error left behind.</summary>
		public void C(IQueryHandler keyword)
		{
			int index = this.keywords.LastIndexOf(keyword);
			if (index >= 0)
			{
				this.keywords.RemoveRange(index, this.keywords.Count - index);
			}
		}

		/// <summary>Notes where an error stopped the script: the innermost keyword and the line it went through.</summary>
		public void D(IQueryHandler keyword, ProviderException error)
		{
			if (this.failedKeyword == null)
			{
				this.failedKeyword = keyword;
				this.failedLine = this.line;
			}
		}

		/// <summary>The item of a name, null when there is none.</summary>
		public DataItem xT(string name)
		{
			DataItem item;
			return name != null && this.items.TryGetValue(name, out item) ? item : null;
		}

		public DataItem R(string name) { return xT(name); }

		/// <summary>The item of a name, made empty on first use.</summary>
		public DataItem xG(string name)
		{
			DataItem item = xT(name);
			if (item == null)
			{
				item = new DataItem();
				this.items[name] = item;
			}
			return item;
		}

		/// <summary>The item of a name, made on first use; a new name that begins with '_' is refused (those are the run's own items).</summary>
		public DataItem E(string name)
		{
			if (xT(name) == null && name.StartsWith("_"))
			{
				throw new ProviderException("mirorel:create_item", "Item names starting with the character '_' are reserved for internal items. Such items cannot be created.  Item name \"" + name + "\".");
			}
			return xG(name);
		}

		public void l(string name) { this.items.Remove(name); }

		/// <summary>A name that no item has yet: the name itself, else the name with the first free number.</summary>
		public string xb(string name)
		{
			string free = name;
			for (int index = 1; xT(free) != null; index++)
			{
				free = name + index;
			}
			return free;
		}

		public DataItem Y() { return new DataItem(); }

		/// <summary>An object or service that the run keeps by name ("connection", "logger", "file.service", ...), null when absent.</summary>
		public object xl(string name) { return this.objects[name]; }

		public void x(string name, object value) { this.objects[name] = value; }

		public StreamWrapper pY() { return this.writer; }

		public void xa(StreamWrapper stream) { this.writer = stream; }

		/// <summary>Gives an item out: to the innermost call entered (xy) that receives items, else to the context's receiver.</summary>
		public void xF(DataItem item)
		{
			IResultApplier current = this.receiver;
			for (int index = this.calls.Count - 1; index >= 0; index--)
			{
				if (this.calls[index] is IResultApplier)
				{
					current = (IResultApplier)this.calls[index];
					break;
				}
			}
			if (current == null)
			{
				throw new ProviderException("mirorel:push", "Callback can't be null.");
			}
			current.ApplyResult(this, item);
		}

		/// <summary>The stack of script paths: h enters a script, Xty leaves it.</summary>
		internal sealed class ScriptPaths
		{
			private readonly List<string> paths = new List<string>();

			public void h(string path) { this.paths.Add(path); }

			public void Xty()
			{
				if (this.paths.Count > 0)
				{
					this.paths.RemoveAt(this.paths.Count - 1);
				}
			}
		}
	}
}
