/*
 * Builds one tree of JsonStringValue nodes around a cursor, current. OpenObject and OpenArray
 * create the first node or attach a new child to the cursor and move into it, and AddPair attaches
 * a leaf to the cursor. StepOut and StepBack move the cursor to current.H(), or mark the frame
 * closed when that is null. ToString serialises from the cursor through c, with optional blanking
 * of empty output.
 */
namespace OAuthClient
{
	internal sealed class NodeFrame
	{
		private JsonStringValue current;
		private string name = "";
		/// <summary>
		/// Set by the first open to ObjectKind or ArrayKind; changes to SingleKind when an array
		/// opens while current.H() is null and current is JsonTypes.F.
		/// </summary>
		private int kind = NodeFrame.ObjectKind;
		/// <summary>
		/// True before the first open, and again after stepping back while current.H() is null.
		/// </summary>
		private bool closed = true;
		private bool escapeValues = true;
		private bool omitEmpty = true;
		public static int ArrayKind = 0;
		public static int ObjectKind = 1;
		public static int SingleKind = 2;
		public NodeFrame(string frameName, bool escape, bool omit)
		{
			this.name = frameName;
			this.escapeValues = escape;
			this.omitEmpty = omit;
		}
		public string Name()
		{
			return this.name;
		}
		public bool IsClosed()
		{
			return this.closed;
		}
		/// <summary>
		/// When omitEmpty is set, output of exactly "[]" or "{}" becomes an empty string.
		/// </summary>
		public override string ToString()
		{
			TextBuilder builder = new TextBuilder();
			this.current.c("", builder, this.escapeValues);
			if (this.omitEmpty && builder.t() == 2)
			{
				if (builder.D(0) == '[' && builder.D(1) == ']')
				{
					return "";
				}
				if (builder.D(0) == '{' && builder.D(1) == '}')
				{
					return "";
				}
			}
			return builder.ToString();
		}
		public void Close()
		{
			this.current.r();
		}
		public void OpenObject(string key)
		{
			if (this.current == null)
			{
				this.current = new JsonStringValue(JsonTypes.F);
				this.kind = NodeFrame.ObjectKind;
			}
			else
			{
				JsonStringValue child = new JsonStringValue(JsonTypes.F);
				child.P(this.current);
				this.current.x(child);
				this.current = child;
			}
			this.current.E(key);
			this.closed = false;
		}
		/// <summary>
		/// StepOut and StepBack behave identically.
		/// </summary>
		public void StepOut()
		{
			if (this.current.H() != null)
			{
				this.current = this.current.H();
				return;
			}
			this.closed = true;
		}
		public void OpenArray(string key)
		{
			if (this.current == null)
			{
				this.current = new JsonStringValue(JsonTypes.r);
				this.kind = NodeFrame.ArrayKind;
			}
			else
			{
				if (this.current.H() == null && this.current.o() == JsonTypes.F)
				{
					this.kind = NodeFrame.SingleKind;
				}
				JsonStringValue child = new JsonStringValue(JsonTypes.r);
				child.P(this.current);
				this.current.x(child);
				this.current = child;
			}
			this.current.E(key);
			this.closed = false;
		}
		public void StepBack()
		{
			if (this.current.H() != null)
			{
				this.current = this.current.H();
				return;
			}
			this.closed = true;
		}
		public void AddPair(string t1, string t2)
		{
			JsonStringValue pair = new JsonStringValue(JsonTypes.Q, t1, t2);
			this.current.x(pair);
		}
	}
}
