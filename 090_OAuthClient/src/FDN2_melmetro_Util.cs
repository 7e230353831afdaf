/*
 * Supplies runtime helpers for a script engine: a feed reader, file services, item formatters,
 * profile loading, JSON escaping, shared flags and the alias and break keywords. FeedParser wraps
 * a ParseContext around itself and receives text through Parse. In LQ it flattens each RSS item or
 * Atom entry into an item and hands that item to the ExecutionContext2; a break or error from that
 * handler makes it skip every later item. DefaultScriptLoader refuses absolute non-file URIs and
 * forwards each call to a new LocalFileService, which resolves paths through the context before
 * using the disk. FeatureFlags keeps its switches in one static, locked bit set shared across the
 * process.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Security.Permissions;
using MelmeTro;
namespace OAuthClient
{
	sealed partial class ColumnKey
	{
		internal string Name;
		internal string Alias;
		internal string TableName;
		internal bool IsKey;
		internal string DataType;
		internal string Value;
		internal bool IsReadOnly;
		internal bool IsNullable;
		/// <summary>
		/// Index defaults to -1, which is distinct from any valid zero-based position.
		/// </summary>
		internal int Index = -1;
		public ColumnKey()
		{
		}
	}
	sealed partial class ParameterValue
	{
		/// <summary>
		/// Value starts as an empty string rather than null, so a new instance reads as "".
		/// </summary>
		internal string Value = "";
		public ParameterValue()
		{
		}
	}
	sealed partial class FileEntry
	{
		/// <summary>
		/// LocalFileService.Td fills these fields. Created, LastAccessed and LastWritten hold
		/// "s"-format timestamps, Attributes holds a readable flag summary, and Size is set only
		/// for files.
		/// </summary>
		public string Name;
		public string FullPath;
		public long Size;
		public long LastModified;
		public string Type;
		public string Created;
		public string LastAccessed;
		public string LastWritten;
		public string Attributes;
		public FileEntry()
		{
		}
	}
	namespace Mirorel { // the script engine's message table, beside ResponsePager.cs's of the same name
	/// <summary>
	/// Holds one shared instance whose table maps English message formats to alternate text. The
	/// placeholders keep their numbers even where the alternate text puts {1} before {0}, so the
	/// same arguments fill both versions.
	/// </summary>
	sealed class LocalizedMessages : ITextMatcher
	{
		public static LocalizedMessages Instance;
		private VariableDictionary<string, string> translations;
		static LocalizedMessages()
		{
			// The static constructor creates Instance before any static member is used, so
			// CreateException always has a matcher to pass on.
			LocalizedMessages.Instance = new LocalizedMessages();
		}
		protected internal LocalizedMessages()
		{
			this.translations = new VariableDictionary<string, string>();
			this.translations.S("The field {0} is required to have a value in order to execute {1}.", "{1} を実行するには、フィールド {0} に値が設定されている必要があります。");
			this.translations.S("The operation {0} expects one of the following as a value for the attribute {1}. The eligible values are: {2}.", "操作{0}は、属性{1}のために以下のいずれかを必要とします。有効値:{2}");
			this.translations.S("The operation {0} expects a single value for the attribute {1}. More than one value was provided.", "操作{0}は、属性{1}のために1つのみの値を必要とします。1つ以上の値が指定されました。");
			this.translations.S("At least one attribute matching {0} is required to call the operation {1}.", "操作{1}を呼び出すには、{0}に一致する最低1つの属性が必要です。");
		}
		/// <summary>
		/// Returns b unchanged unless a equals Messages.AlternateCulture. In that case b goes
		/// through translations.N, and the result replaces b only when StringUtil2.Tk(text2) is
		/// false.
		/// </summary>
		public string MatchText(string a, string b)
		{
			string text = b;
			bool flag = a.Equals(Messages.AlternateCulture);
			if (flag)
			{
				string text2 = this.translations.N(b);
				bool flag2 = !StringUtil2.Tk(text2);
				if (flag2)
				{
					text = text2;
				}
			}
			return text;
		}
		/// <summary>
		/// Passes the shared Instance as the text matcher to Messages.CreateException. a is an
		/// error code such as "mirorel:evaluation", b is the message format and c holds its
		/// arguments.
		/// </summary>
		public static MIRORELException CreateException(string a, string b, params object[] c)
		{
			return Messages.CreateException(LocalizedMessages.Instance, a, b, c);
		}
	}
	}
	sealed partial class FeatureFlags
	{
		/// <summary>
		/// Nodes, Headers and Items start as empty collections so that Clone can copy into them;
		/// Flag8 defaults to true and Limit to -1.
		/// </summary>
		public XmlNodeReader Nodes = new XmlNodeReader();
		public HeaderCollection Headers = new HeaderCollection();
		public string Text1;
		public bool Flag1;
		public IRunTypeResolver Mode;
		public string Text2;
		public string Text3;
		public string Text4;
		public string Text5;
		public byte[] Data;
		public bool Flag2;
		public bool Flag3;
		public string Text6;
		public string Text7;
		public bool Flag4;
		public string Text8;
		public bool Flag5;
		public bool Flag6;
		public ItemList2 Items = new ItemList2();
		public bool Flag8 = true;
		public int Limit = -1;
		public string Text9;
		public string Text10;
		public string Text11;
		public string Text12;
		public string Text13;
		public string Text14;
		public string Text15;
		public string Text16;
		public string Text17;
		public string Text18;
		public string Text19;
		public string Text20;
		public string Text21;
		public string Text22;
		public bool Flag7;
		/// <summary>
		/// syncRoot guards flagBits, a static bit set shared by every caller in the process. Flag
		/// numbers 0 to 63 each map to one bit.
		/// </summary>
		private static object syncRoot;
		private static long flagBits;
		/// <summary>
		/// Copies every instance field of a into a new object. Scalars and references are assigned
		/// directly, and Data goes through StreamFactory.H. The three collections are rebuilt by
		/// walking a's collections and passing each element, or for Headers each key with its
		/// value, into the copy's own fresh collections.
		/// </summary>
		public static FeatureFlags Clone(FeatureFlags a)
		{
			FeatureFlags copy = new FeatureFlags();
			copy.Text1 = a.Text1;
			copy.Flag1 = a.Flag1;
			copy.Mode = a.Mode;
			copy.Text2 = a.Text2;
			copy.Text3 = a.Text3;
			copy.Text4 = a.Text4;
			copy.Text5 = a.Text5;
			copy.Data = StreamFactory.H(a.Data);
			copy.Flag2 = a.Flag2;
			copy.Flag3 = a.Flag3;
			copy.Text6 = a.Text6;
			copy.Text7 = a.Text7;
			copy.Flag4 = a.Flag4;
			copy.Text8 = a.Text8;
			copy.Flag5 = a.Flag5;
			copy.Flag6 = a.Flag6;
			copy.Flag8 = a.Flag8;
			copy.Text9 = a.Text9;
			copy.Text10 = a.Text10;
			copy.Text11 = a.Text11;
			copy.Text12 = a.Text12;
			copy.Text13 = a.Text13;
			copy.Text14 = a.Text14;
			copy.Text15 = a.Text15;
			copy.Text16 = a.Text16;
			copy.Text17 = a.Text17;
			copy.Text18 = a.Text18;
			copy.Text19 = a.Text19;
			copy.Text20 = a.Text20;
			copy.Text21 = a.Text21;
			copy.Text22 = a.Text22;
			copy.Flag7 = a.Flag7;
			copy.Limit = a.Limit;
			for (int i = 0; i < a.Nodes.g(); i++)
			{
				copy.Nodes.k(a.Nodes.E(i));
			}
			AttributeEnumerator enumerator = a.Headers.E();
			while (enumerator.nwb())
			{
				object obj = enumerator.nwm();
				copy.Headers.t(obj, a.Headers.k(obj));
			}
			copy.Items.S((System.Collections.ICollection)a.Items);
			return copy;
		}
		/// <summary>
		/// Both statics are assigned here rather than in initializers, before the lock is taken.
		/// Because flagBits starts at 0, every flag begins opposite to its default: flags 0 and 1
		/// read false and all others read true. Flags 10, 2 and 3 are then turned off here.
		/// Exceptions from these calls are swallowed.
		/// </summary>
		static FeatureFlags()
		{
			FeatureFlags.syncRoot = new object();
			FeatureFlags.flagBits = 0L;
			lock (FeatureFlags.syncRoot)
			{
				try
				{
					FeatureFlags.SetFlag(10, false);
					FeatureFlags.SetFlag(2, false);
					FeatureFlags.SetFlag(3, false);
				}
				catch (Exception)
				{
				}
			}
		}
		/// <summary>
		/// A set bit means the flag equals its default, and d XOR the default decides which way the
		/// bit goes. For flag 2 (default off), SetFlag(2, true) gives true, so bit 2 is cleared.
		/// For flag 0 (default on), SetFlag(0, true) gives false, so bit 0 is set. Numbers 64 and
		/// above are ignored.
		/// </summary>
		public static void SetFlag(int a, bool d)
		{
			bool flag = a >= 64;
			if (!flag)
			{
				lock (FeatureFlags.syncRoot)
				{
					bool flag2;
					if ((flag2 = (d ^ FeatureFlags.IsDefaultOn(a))))
					{
						FeatureFlags.flagBits &= ~(1L << a);
					}
					else
					{
						FeatureFlags.flagBits |= 1L << a;
					}
				}
			}
		}
		public static bool IsFlagSet(int a)
		{
			// Reverses the encoding used by SetFlag: a clear bit reads as the opposite of the
			// default. With bit 2 clear, (true) XOR false gives true. Flag 70 always reads false.
			bool result = a < 64 && ((FeatureFlags.flagBits >> a & 1L) == 0L ^ FeatureFlags.IsDefaultOn(a));
			return result;
		}
		private static bool IsDefaultOn(int a)
		{
			// Only flags 0 and 1 default to on.
			return a < 64 && (a == 1 || a == 0);
		}
	}
	sealed partial class FeedParser : ScriptParserBase
	{
		/// <summary>
		/// Ln chooses rootElementName, itemElementName and Prefix from the first recognised
		/// element. feedType stays -1 until then, becomes 1 for "channel" and becomes 2 for "feed"
		/// or "entry".
		/// </summary>
		private string rootElementName;
		private ExecutionContext2 context;
		private ParseContext parser;
		/// <summary>
		/// Once stopped or errorCode is set, Parse and LQ skip all further items.
		/// </summary>
		private bool stopped;
		/// <summary>
		/// GG adds entries here, and LQ clears them for each item before the handler runs, so no
		/// entries carry over from one item to the next.
		/// </summary>
		private HeaderCollection evdefenValues = new HeaderCollection();
		private string errorCode;
		private string errorMessage;
		private string itemElementName;
		/// <summary>
		/// itemCount counts the items handed to the context. While maxItems is -1 there is no
		/// limit.
		/// </summary>
		private long itemCount;
		public string Prefix = "rss:";
		private int feedType = -1;
		private long maxItems = -1L;
		public bool Enabled = true;
		private XmlnsDeclaration namespaceDeclaration = new XmlnsDeclaration();
		/// <summary>
		/// Both constructors register this parser twice with a new ParseContext and call E(true) on
		/// it. The parameterless one leaves context null, but LQ calls this.context.cd() for every
		/// element, so LQ needs the other constructor.
		/// </summary>
		internal FeedParser()
		{
			this.context = null;
			this.parser = new ParseContext(this, this);
			this.parser.E(true);
		}
		internal FeedParser(ExecutionContext2 a)
		{
			this.context = a;
			this.parser = new ParseContext(this, this);
			this.parser.E(true);
		}
		/// <summary>
		/// Text reaches the ParseContext only while the item limit is not reached and no error or
		/// stop has been recorded. With maxItems at -1 the limit test is false.
		/// </summary>
		public void Parse(string a)
		{
			try
			{
				bool flag = this.maxItems != -1L && this.itemCount >= this.maxItems;
				if (!flag)
				{
					bool flag2 = this.errorCode != null || this.stopped;
					if (!flag2)
					{
						this.parser.S(a);
					}
				}
			}
			catch (ErrorCodeException ex)
			{
				// A parse failure becomes an mirorel:parse error, and later Parse calls do nothing.
				this.errorCode = "mirorel:parse";
				this.errorMessage = "Could not parse the incoming feed, error on line :" + this.parser.jph + " Error: " + ErrorCodeException.MessageOf(ex);
			}
		}
		/// <summary>
		/// Flattens element d and its descendants into attributes of item b, keyed by path. With an
		/// empty prefix a and no ':' in d.r(), the key is Prefix + d.c(), so Prefix "rss:" and c()
		/// "title" give "rss:title". When r() contains a ':', r() itself is the key, and its part
		/// before the colon is stored as metadata with d.j(). Children get key + "_" as their
		/// prefix, so a child "url" under "image" becomes "rss:image_url".
		/// </summary>
		private void AddElement(string a, Item b, ElementNode d)
		{
			try
			{
				// flag appends the element's own text and flag2 its attributes. flag3 stays true,
				// so children are always walked.
				bool flag = true;
				string text = "";
				bool flag2 = true;
				bool flag3 = true;
				string text2 = "";
				int num = d.r().IndexOf(':');
				bool flag4 = a.Equals("");
				if (flag4)
				{
					bool flag5 = num == -1;
					if (flag5)
					{
						text2 = this.Prefix + d.c();
					}
					else
					{
						text2 = d.r();
						string text3 = StringHelper.S(text2, 0, num);
						b.SetMetadata(text3, d.j());
					}
				}
				else
				{
					text2 = a + d.c();
				}
				string a2 = d.n.ToString();
				text = text2 + "_";
				// For Atom, atom:content_properties keeps neither its text nor its attributes. Its
				// children get an empty prefix, so they are keyed like top-level elements, for
				// example "atom:" plus their own name.
				bool flag7 = this.feedType == 2 && text2.Equals("atom:content_properties");
				if (flag7)
				{
					flag = false;
					flag2 = false;
					text = "";
				}
				// Every attribute is checked before any is written, so a suppressing attribute
				// hides the others whatever its position. In Atom, two cases drop the element's
				// text and attributes but not its children: atom:content with type
				// application/xml, and an attribute that StringHelper.i matches against "null"
				// with a value matched against "true".
				for (int i = 0; i < d.jpm.D(); i++)
				{
					ScriptAttribute attribute = (ScriptAttribute)d.jpm.q(i);
					string y = attribute.localName;
					string d2 = attribute.D;
					bool flag8 = this.feedType == 2 && text2.Equals("atom:content") && y.Equals("type") && d2.Equals("application/xml");
					if (flag8)
					{
						flag = false;
						flag2 = false;
					}
					else
					{
						bool flag9 = this.feedType == 2 && StringHelper.i(y, "null") && StringHelper.i(d2, "true");
						if (flag9)
						{
							flag = false;
							flag2 = false;
						}
					}
				}
				for (int j = 0; j < d.jpm.D(); j++)
				{
					ScriptAttribute attribute2 = (ScriptAttribute)d.jpm.q(j);
					string d3 = attribute2.localName;
					string d4 = attribute2.D;
					bool flag10 = flag2;
					if (flag10)
					{
						bool flag11 = d3 != null && d4 != null;
						if (flag11)
						{
							// Attributes are keyed as element key, '@', local name, for example
							// "atom:link@href". Pairs with a null name or value are skipped.
							b.AppendAttribute(text2 + "@" + d3, d4);
						}
					}
				}
				ItemList2 children = d.E();
				bool flag12 = children.D() > 0 & flag3;
				if (flag12)
				{
					for (int k = 0; k < children.D(); k++)
					{
						ElementNode d5 = (ElementNode)children.i(k);
						// Children are appended before the element's own text, so their attributes
						// come first on the item.
						this.AddElement(text, b, d5);
					}
				}
				bool flag13 = flag;
				if (flag13)
				{
					b.AppendAttribute(text2, a2);
				}
			}
			catch (MIRORELException)
			{
			}
		}
		public void nyA(string a)
		{
		}
		public void nys(string a)
		{
		}
		/// <summary>
		/// Handles the element node held in parser.d. For the item element, it flattens each child
		/// into the item from context.cd(), passes that item to context.EG, then removes all its
		/// attributes with "*". A BreakException2 from the handler sets stopped; any other
		/// MIRORELException records its code and message. Either outcome blocks later items. Other
		/// elements may set the feed's error fields, or they are added to the item from context.Z()
		/// when their H() parent's c() equals rootElementName.
		/// </summary>
		public void LQ(string a, string b, string d, bool e)
		{
			ElementNode d2 = this.parser.d;
			Item item = this.context.cd();
			string text = d2.c();
			string j = d2.j();
			// The Atom namespace is stored under the "atom" prefix on the item for every element,
			// before any name test.
			item.SetMetadata("atom", "http://www.w3.org/2005/Atom");
			bool flag = text.Equals(this.itemElementName);
			if (flag)
			{
				// Parse checks these conditions only before handing text over. These guards are
				// what skip later items within the same text after a stop, an error or a reached
				// limit.
				bool flag2 = this.maxItems != -1L && this.itemCount >= this.maxItems;
				if (flag2)
				{
					return;
				}
				bool flag3 = this.errorCode != null || this.stopped;
				if (flag3)
				{
					return;
				}
				this.itemCount += 1L;
				ItemList2 children = d2.E();
				for (int i = 0; i < children.D(); i++)
				{
					ElementNode d3 = (ElementNode)children.i(i);
					this.AddElement("", item, d3);
				}
				this.evdefenValues.Clear();
				try
				{
					this.context.EG(item);
				}
				catch (BreakException2)
				{
					this.stopped = true;
				}
				catch (MIRORELException ex)
				{
					this.errorCode = ex.GetCode();
					this.errorMessage = ex.GetMessage();
				}
				try
				{
					// Removing every attribute after the handler, even after an error, keeps one
					// item's fields from reaching the next item if context.cd() hands back the
					// same object.
					item.RemoveAttributes("*");
				}
				catch (MIRORELException)
				{
				}
			}
			else
			{
				// Error code and message elements in the MirorelOps namespace are read as the feed's
				// own error instead of as data.
				bool flag4 = StringHelper.i(text, "ecode") && StringHelper.i(j, "http://www.melmetro.com/ns?MirorelOps/v2/");
				if (flag4)
				{
					this.errorCode = d2.n.ToString();
				}
				else
				{
					bool flag5 = StringHelper.i(text, "emessage") && StringHelper.i(j, "http://www.melmetro.com/ns?MirorelOps/v2/");
					if (flag5)
					{
						this.errorMessage = d2.n.ToString();
					}
					else
					{
						// Direct children of the root element become feed-level data on the item
						// from context.Z(). An "info" child goes through AddOperationInfo instead
						// of the generic flattening.
						bool flag6 = d2.H() != null && d2.H().c().Equals(this.rootElementName);
						if (flag6)
						{
							Item infoItem = this.context.Z();
							bool flag7 = d2.r().Equals("info");
							if (flag7)
							{
								this.AddOperationInfo(infoItem, d2);
							}
							else
							{
								this.AddElement("", infoItem, d2);
							}
						}
					}
				}
			}
		}
		/// <summary>
		/// Each attribute of the info element is assigned as "info:operation@" + name. Each input,
		/// output or attr child contributes five values through AddAttributeValue, keyed like
		/// "info:input@name". Missing ones take defaults: "" for name, description and default,
		/// "string" for xs:type and "false" for key. Other children are ignored.
		/// </summary>
		private void AddOperationInfo(Item a, ElementNode b)
		{
			for (int i = 0; i < b.jpm.D(); i++)
			{
				ScriptAttribute attribute = (ScriptAttribute)b.jpm.q(i);
				string y = attribute.localName;
				string d = attribute.D;
				a.AssignAttribute("info:operation@" + y, d);
			}
			ItemList2 children = b.E();
			for (int j = 0; j < children.D(); j++)
			{
				ElementNode child = (ElementNode)children.i(j);
				bool flag = child.c().Equals("input") || child.c().Equals("output") || child.c().Equals("attr");
				if (flag)
				{
					HeaderCollection values = new HeaderCollection();
					string text = "info:" + child.c();
					this.CopyAttribute("name", child.jpm, "", values, text);
					this.CopyAttribute("description", child.jpm, "", values, text);
					this.CopyAttribute("default", child.jpm, "", values, text);
					this.CopyAttribute("xs:type", child.jpm, "string", values, text);
					this.CopyAttribute("key", child.jpm, "false", values, text);
					AttributeEnumerator enumerator = values.E();
					while (enumerator.nwb())
					{
						string text2 = (string)enumerator.nwm();
						string d2 = (string)values.k(text2);
						a.AddAttributeValue(text2, d2);
					}
				}
			}
		}
		/// <summary>
		/// Stores, under key g + "@" + a in e, the value of the first attribute in b whose local
		/// name equals a. The loop index ends equal to b.D() only when no match broke out of the
		/// loop, which selects the default d. For example, no "key" attribute gives "info:attr@key"
		/// = "false".
		/// </summary>
		private void CopyAttribute(string a, ItemList2 b, string d, HeaderCollection e, string g)
		{
			int j = 0;
			while (j < b.D())
			{
				ScriptAttribute attribute = (ScriptAttribute)b.i(j);
				bool flag = attribute.GetLocalName().Equals(a);
				if (flag)
				{
					e.t(g + "@" + a, attribute.GetValue());
					break;
				}
				j++;
			}
			bool flag2 = j >= b.D();
			if (flag2)
			{
				e.t(g + "@" + a, d);
			}
		}
		public void nyf(string a)
		{
		}
		public void Gs(int a, string b)
		{
		}
		public void Gf(string a, string[] b)
		{
		}
		public void nyG(string a)
		{
		}
		public void nyh(string a)
		{
		}
		public void nyX(string a)
		{
		}
		/// <summary>
		/// Only values for "EVDEFEN" are kept, keyed by the c() of the current parser node.
		/// </summary>
		public void GG(string a, string b)
		{
			bool flag = a.Equals("EVDEFEN");
			if (flag)
			{
				this.evdefenValues.t(this.parser.d.c(), b);
			}
		}
		/// <summary>
		/// Only the first call that sees "channel", "feed" or "entry" while feedType is -1 fixes
		/// the format; later names are ignored. "channel" selects "item" elements with the default
		/// "rss:" prefix. "feed" and "entry" select "entry" elements with prefix "atom:", and
		/// "entry" alone leaves the root name empty.
		/// </summary>
		public void Ln(string a, string b, string d, bool e)
		{
			bool flag = this.feedType == -1;
			if (flag)
			{
				bool flag2 = b.Equals("channel");
				if (flag2)
				{
					this.feedType = 1;
					this.itemElementName = "item";
					this.rootElementName = "channel";
				}
				else
				{
					bool flag3 = b.Equals("feed");
					if (flag3)
					{
						this.feedType = 2;
						this.itemElementName = "entry";
						this.rootElementName = "feed";
						this.Prefix = "atom:";
					}
					else
					{
						bool flag4 = b.Equals("entry");
						if (flag4)
						{
							this.feedType = 2;
							this.itemElementName = "entry";
							this.rootElementName = "";
							this.Prefix = "atom:";
						}
					}
				}
			}
		}
		public void Gh(string a, string b)
		{
		}
		/// <summary>
		/// Both getters return null until an error has been recorded.
		/// </summary>
		public string GetErrorCode()
		{
			return this.errorCode;
		}
		public string GetErrorMessage()
		{
			return this.errorMessage;
		}
	}
	/// <summary>
	/// Accepts name b in directory a when two tests hold. The joined path must pass Z(), the test
	/// Ge maps to "dir", and ResourceHelper.EqualsIgnoreCase(b, pattern) must hold. pattern
	/// defaults to "*".
	/// </summary>
	sealed class DirectoryFilter : INameFilter
	{
		private string pattern = "*";
		public DirectoryFilter()
		{
		}
		public DirectoryFilter(string a)
		{
			this.pattern = a;
		}
		public bool GX(PathSeparatorHolder a, string b)
		{
			PathSeparatorHolder file = new PathSeparatorHolder(a.l(), b);
			return file.Z() && ResourceHelper.EqualsIgnoreCase(b, this.pattern);
		}
	}
	/// <summary>
	/// Same as DirectoryFilter, except that the joined path must pass VU(), the test Ge maps to
	/// "file".
	/// </summary>
	sealed class FileFilter : INameFilter
	{
		private string pattern = "*";
		public FileFilter()
		{
		}
		public FileFilter(string a)
		{
			this.pattern = a;
		}
		public bool GX(PathSeparatorHolder a, string b)
		{
			PathSeparatorHolder file = new PathSeparatorHolder(a.l(), b);
			return file.VU() && ResourceHelper.EqualsIgnoreCase(b, this.pattern);
		}
	}
	/// <summary>
	/// Every member resolves a service from its first path argument and forwards the call
	/// unchanged. Members that exist only on IFileService cast the resolved service to that
	/// interface.
	/// </summary>
	sealed class DefaultScriptLoader : IFileService, MIRORELFileService
	{
		private ExecutionContext2 context;
		public DefaultScriptLoader(ExecutionContext2 a)
		{
			this.context = a;
		}
		public Stream Open(string a, string b, bool c)
		{
			return this.ResolveService(a).Open(a, b, c);
		}
		public Stream OpenWrite(string a, string b, bool c)
		{
			return this.ResolveService(a).OpenWrite(a, b, c);
		}
		/// <summary>
		/// Only a is resolved here, so the scheme of b is not checked.
		/// </summary>
		public void Move(string a, string b)
		{
			this.ResolveService(a).Move(a, b);
		}
		public void TI(string a, string b, string c)
		{
			((IFileService)this.ResolveService(a)).TI(a, b, c);
		}
		public void Delete(string a)
		{
			this.ResolveService(a).Delete(a);
		}
		/// <summary>
		/// Both paths are resolved, so a target with an absolute non-file URI throws
		/// NotSupportedException before any copy. The copy itself runs on the source's service.
		/// </summary>
		public void Te(string a, string b, string c)
		{
			IFileService sourceService = (IFileService)this.ResolveService(a);
			IFileService targetService = (IFileService)this.ResolveService(b);
			sourceService.Te(a, b, c);
		}
		public void GC(string a, string b)
		{
			((IFileService)this.ResolveService(a)).GC(a, b);
		}
		public void CreateDir(string a)
		{
			this.ResolveService(a).CreateDir(a);
		}
		public void Gp(string a, string b)
		{
			((IFileService)this.ResolveService(a)).Gp(a, b);
		}
		public string GetFileName(string a)
		{
			return this.ResolveService(a).GetFileName(a);
		}
		public long GetLastModified(string a)
		{
			return this.ResolveService(a).GetLastModified(a);
		}
		/// <summary>
		/// Strings that parse as absolute non-file URIs, such as an http address, throw
		/// NotSupportedException. Relative paths, file URIs and strings that fail to parse all get
		/// a new LocalFileService bound to context, one per call.
		/// </summary>
		private MIRORELFileService ResolveService(string a)
		{
			Uri uri = null;
			bool flag = Uri.TryCreate(a, UriKind.RelativeOrAbsolute, out uri);
			MIRORELFileService result;
			if (flag)
			{
				bool flag2 = uri.IsAbsoluteUri && !uri.IsFile;
				if (flag2)
				{
					throw new NotSupportedException("URI scheme not supported by File Service");
				}
				result = new LocalFileService(this.context);
			}
			else
			{
				result = new LocalFileService(this.context);
			}
			return result;
		}
		public FileEntry[] Td(string a, string b, string c)
		{
			return ((IFileService)this.ResolveService(a)).Td(a, b, c);
		}
		public bool GI(string a, string b)
		{
			return ((IFileService)this.ResolveService(a)).GI(a, b);
		}
		public string Ge(string a, string b)
		{
			return ((IFileService)this.ResolveService(a)).Ge(a, b);
		}
		public string nyC(string a)
		{
			return ((IFileService)this.ResolveService(a)).nyC(a);
		}
	}
	/// <summary>
	/// Every public member passes its paths through ResolvePath first.
	/// </summary>
	sealed class LocalFileService : IFileService, MIRORELFileService
	{
		internal ExecutionContext2 context;
		public LocalFileService(ExecutionContext2 a)
		{
			this.context = a;
		}
		/// <summary>
		/// Mode letters combine: 'r' adds read access and shares reads, 'w' adds write access and
		/// creates a missing file, '+' switches to append, and 'f' creates the parent directory
		/// first. For "rw" the file opens read-write with OpenOrCreate, and other handles may only
		/// read. With d true and 'w' present, the stream is truncated to zero length after opening.
		/// </summary>
		private Stream OpenFile(string a, string b, bool d)
		{
			FileAccess fileAccess = (FileAccess)0;
			FileShare fileShare = FileShare.None;
			FileMode fileMode = FileMode.Open;
			bool flag = b.IndexOf('r') >= 0;
			if (flag)
			{
				fileAccess |= FileAccess.Read;
				fileShare |= FileShare.Read;
			}
			bool flag2 = b.IndexOf('w') >= 0;
			if (flag2)
			{
				fileAccess |= FileAccess.Write;
				fileMode = FileMode.OpenOrCreate;
			}
			bool flag3 = b.IndexOf('+') >= 0;
			if (flag3)
			{
				fileMode = FileMode.Append;
			}
			bool flag4 = b.IndexOf('f') >= 0;
			if (flag4)
			{
				string text = new PathSeparatorHolder(this.ResolvePath(a)).V();
				this.CreateDir(text);
			}
			Stream stream = File.Open(this.ResolvePath(a), fileMode, fileAccess, fileShare);
			bool flag5 = d && b.IndexOf('w') >= 0;
			if (flag5)
			{
				stream.SetLength(0L);
			}
			return stream;
		}
		/// <summary>
		/// Throws MIRORELException when q() returns false for the resolved target. TI behaves the
		/// same way and ignores its third argument.
		/// </summary>
		public void Move(string a, string b)
		{
			PathSeparatorHolder file = new PathSeparatorHolder(this.ResolvePath(a));
			bool flag = !file.q(new PathSeparatorHolder(this.ResolvePath(b)));
			if (flag)
			{
				throw new MIRORELException("file:FileService", "The specified file could not be moved.");
			}
		}
		/// <summary>
		/// Throws when g() returns false for the resolved path. GC does the same and ignores b.
		/// </summary>
		public void Delete(string a)
		{
			PathSeparatorHolder file = new PathSeparatorHolder(this.ResolvePath(a));
			bool flag = !file.g();
			if (flag)
			{
				throw new MIRORELException("file:FileService", "The specified file could not be deleted.");
			}
		}
		public void CreateDir(string a)
		{
			PathSeparatorHolder file = new PathSeparatorHolder(this.ResolvePath(a));
			bool flag = !file.VV();
			if (flag)
			{
				throw new MIRORELException("file:FileService", "The specified directory could not be created.");
			}
		}
		public string GetFileName(string a)
		{
			PathSeparatorHolder file = new PathSeparatorHolder(this.ResolvePath(a));
			return file.j();
		}
		/// <summary>
		/// Throws when r() is false, the same r() result that GI returns; otherwise returns t().
		/// </summary>
		public long GetLastModified(string a)
		{
			PathSeparatorHolder file = new PathSeparatorHolder(this.ResolvePath(a));
			bool flag = !file.r();
			if (flag)
			{
				throw new MIRORELException("file:FileService", "The specified file does not exist.");
			}
			return file.t();
		}
		/// <summary>
		/// Overwriting is allowed only when d contains "f". A target that is an existing directory
		/// receives the file under the source's name, so copying C:\in\a.txt to C:\out gives
		/// C:\out\a.txt.
		/// </summary>
		public void Te(string a, string b, string d)
		{
			bool overwrite = true;
			bool flag = d.IndexOf("f") < 0;
			if (flag)
			{
				overwrite = false;
			}
			a = this.ResolvePath(a);
			b = this.ResolvePath(b);
			bool flag2 = Directory.Exists(b);
			if (flag2)
			{
				b = Path.Combine(b, Path.GetFileName(a));
			}
			// Copies the paths after they go through ResolvePath.
			File.Copy(a, b, overwrite);
		}
		/// <summary>
		/// Absolute URIs are turned into local paths through UriInfo.LocalPath, and the original
		/// string is kept if that throws. The result then goes through
		/// ResourceHelper.ResolveFilePath with context. A string that is not an absolute URI skips
		/// the URI step.
		/// </summary>
		public string ResolvePath(string a)
		{
			string text = a;
			Uri uri = null;
			bool flag = Uri.TryCreate(a, UriKind.Absolute, out uri);
			if (flag)
			{
				try
				{
					UriInfo uriInfo = new UriInfo(a);
					text = uriInfo.LocalPath();
				}
				catch (Exception)
				{
				}
			}
			return ResourceHelper.ResolveFilePath(this.context, text);
		}
		/// <summary>
		/// Open and OpenWrite both reach OpenFile, so the mode letters alone decide the access.
		/// </summary>
		public Stream Open(string a, string b, bool d)
		{
			return this.OpenFile(a, b, d);
		}
		public Stream OpenWrite(string a, string b, bool d)
		{
			return this.OpenFile(a, b, d);
		}
		public void TI(string a, string b, string d)
		{
			PathSeparatorHolder source = new PathSeparatorHolder(this.ResolvePath(a));
			PathSeparatorHolder target = new PathSeparatorHolder(this.ResolvePath(b));
			bool flag = !source.q(target);
			if (flag)
			{
				throw new MIRORELException("file:FileService", "The specified file could not be moved.");
			}
		}
		public void GC(string a, string b)
		{
			PathSeparatorHolder file = new PathSeparatorHolder(this.ResolvePath(a));
			bool flag = !file.g();
			if (flag)
			{
				throw new MIRORELException("file:FileService", "The specified file could not be deleted.");
			}
		}
		/// <summary>
		/// Does nothing when the path already passes Z(). Otherwise the parent path from V() must
		/// pass r(), unless b contains "f"; failing both throws with code "fileService: createDir",
		/// and a null parent counts as failing. CreateDir then runs and throws its own error if
		/// VV() fails.
		/// </summary>
		public void Gp(string a, string b)
		{
			PathSeparatorHolder file = new PathSeparatorHolder(this.ResolvePath(a));
			bool flag = file.Z();
			if (!flag)
			{
				string text = file.V();
				bool flag2 = false;
				bool flag3 = text != null;
				if (flag3)
				{
					flag2 = new PathSeparatorHolder(text).r();
				}
				bool flag4 = b.IndexOf("f") > -1;
				bool flag5 = !flag2 && !flag4;
				if (flag5)
				{
					string text2 = "The specified directory \"" + a + "\" could not be created.";
					throw new MIRORELException("fileService: createDir", text2);
				}
				this.CreateDir(a);
			}
		}
		/// <summary>
		/// d picks the listing. "file" and "dir" filter names against pattern b with FileFilter or
		/// DirectoryFilter, "all" or "" lists everything via Vj(), and any other value returns
		/// null. Each name is joined to the resolved directory to build its FileEntry.
		/// </summary>
		public FileEntry[] Td(string a, string b, string d)
		{
			PathSeparatorHolder directory = new PathSeparatorHolder(this.ResolvePath(a));
			string[] array = null;
			bool flag = d.Equals("file");
			if (flag)
			{
				array = directory.u(new FileFilter(b));
			}
			else
			{
				bool flag2 = d.Equals("dir");
				if (flag2)
				{
					array = directory.u(new DirectoryFilter(b));
				}
				else
				{
					bool flag3 = d.Equals("all") || d.Equals("");
					if (flag3)
					{
						array = directory.Vj();
					}
				}
			}
			bool flag4 = array == null;
			FileEntry[] result;
			if (flag4)
			{
				result = null;
			}
			else
			{
				FileEntry[] array2 = new FileEntry[array.Length];
				int i = 0;
				while (i < array.Length)
				{
					array2[i] = new FileEntry();
					array2[i].Name = array[i];
					PathSeparatorHolder entry = new PathSeparatorHolder(this.ResolvePath(a), array[i]);
					array2[i].LastModified = entry.t();
					array2[i].FullPath = entry.k();
					FileInfo fileInfo = new FileInfo(array2[i].FullPath);
					// The "s" pattern gives sortable yyyy-MM-ddTHH:mm:ss text of the local times
					// from FileInfo.
					array2[i].Created = fileInfo.CreationTime.ToString("s");
					array2[i].LastAccessed = fileInfo.LastAccessTime.ToString("s");
					array2[i].LastWritten = fileInfo.LastWriteTime.ToString("s");
					FileAttributes attributes = fileInfo.Attributes;
					bool flag5 = (attributes & FileAttributes.ReadOnly) == FileAttributes.ReadOnly;
					bool flag6 = (attributes & FileAttributes.Hidden) == FileAttributes.Hidden;
					bool flag7 = (attributes & FileAttributes.Archive) == FileAttributes.Archive;
					bool flag8 = (attributes & FileAttributes.System) == FileAttributes.System;
					// Produces text such as "IsReadOnly:False IsHidden:False IsArchive:True
					// IsSystem:False", since bool.ToString gives True or False.
					array2[i].Attributes = string.Concat(new string[]
					{
						"IsReadOnly:",
						flag5.ToString(),
						" IsHidden:",
						flag6.ToString(),
						" IsArchive:",
						flag7.ToString(),
						" IsSystem:",
						flag8.ToString()
					});
					// Size is set only for files; directories and unknown entries keep 0.
					bool flag9 = entry.VU();
					if (flag9)
					{
						array2[i].Type = "file";
						array2[i].Size = entry.P();
					}
					else
					{
						bool flag10 = entry.Z();
						if (flag10)
						{
							array2[i].Type = "dir";
						}
						else
						{
							array2[i].Type = "unknown";
						}
					}
					i++;
				}
				result = array2;
			}
			return result;
		}
		/// <summary>
		/// Ignores b and returns r() for the resolved path.
		/// </summary>
		public bool GI(string a, string b)
		{
			return new PathSeparatorHolder(this.ResolvePath(a)).r();
		}
		/// <summary>
		/// Maps VU() to "file", Z() to "dir" and anything else to "unknown"; Td uses the same
		/// mapping for its entries.
		/// </summary>
		public string Ge(string a, string b)
		{
			PathSeparatorHolder file = new PathSeparatorHolder(this.ResolvePath(a));
			bool flag = file.VU();
			string result;
			if (flag)
			{
				result = "file";
			}
			else
			{
				bool flag2 = file.Z();
				if (flag2)
				{
					result = "dir";
				}
				else
				{
					result = "unknown";
				}
			}
			return result;
		}
		/// <summary>
		/// When the resolved path passes VU(), returns the full directory path of the unresolved a;
		/// Path.GetFullPath completes a relative a against the process's current directory. Any
		/// other input comes back unchanged.
		/// </summary>
		public string nyC(string a)
		{
			PathSeparatorHolder file = new PathSeparatorHolder(this.ResolvePath(a));
			bool flag = file.VU();
			if (flag)
			{
				a = Path.GetDirectoryName(a);
				a = Path.GetFullPath(a);
			}
			return a;
		}
	}
	sealed class GlobalProfile
	{
		private string path;
		/// <summary>
		/// Both are public static and not readonly, so any code can replace them.
		/// </summary>
		public static string RegistryKey = "Software\\MelmeTro\\Profile";
		public static string ConfigFileName = "MelmeTro.config";
		public GlobalProfile(string a)
		{
			this.path = a;
		}
		/// <summary>
		/// Reads MelmeTroGlobalProfile child elements into a map keyed by lower-cased name; a missing
		/// or unreadable file gives an empty map.
		/// </summary>
		public HeaderCollection Load()
		{
			// values is created before any reading, so entries added before an exception stay in
			// the returned map. When StringUtil2.Tk(path) is true or r() fails, the map stays
			// empty.
			HeaderCollection values = null;
			BinaryInputStream input = null;
			try
			{
				bool flag = values == null;
				if (flag)
				{
					values = new HeaderCollection();
					bool flag2 = !StringUtil2.Tk(this.path);
					if (flag2)
					{
						bool flag3 = new PathSeparatorHolder(this.path).r();
						if (flag3)
						{
							ParseContext parser = new ParseContext(this, this);
							parser.E(true);
							input = new BinaryInputStream(this.path);
							MemoryBuffer buffer = new MemoryBuffer();
							// The whole file is read in 4096-byte chunks before parsing.
							byte[] array = new byte[4096];
							int count;
							while ((count = input.k(array)) > 0)
							{
								buffer.V(array, 0, count);
							}
							parser.S(StreamFactory.i(buffer.S()));
							parser.F("/MelmeTroGlobalProfile/");
							// The root path is selected again after each indexed child, so each
							// loop test starts from the root node. Keys are lower-cased here and
							// in GetValue, so names match regardless of case.
							for (int i = 1; i <= parser.d.l(); i++)
							{
								parser.F(string.Concat(new object[]
								{
									"/MelmeTroGlobalProfile/[",
									i,
									"]"
								}));
								string text = parser.su();
								string text2 = parser.sr();
								values.t(text.ToLower(), text2);
								parser.F("/MelmeTroGlobalProfile/");
							}
						}
					}
				}
			}
			catch (Exception)
			{
			}
			finally
			{
				bool flag4 = input != null;
				if (flag4)
				{
					try
					{
						input.nyK();
					}
					catch (Exception)
					{
					}
				}
			}
			return values;
		}
		/// <summary>
		/// Reloads the whole file on every call and lower-cases a before the lookup.
		/// </summary>
		public string GetValue(string a)
		{
			return (string)this.Load().k(a.ToLower());
		}
	}
	sealed partial class CallOptions
	{
		public string Text1;
		public string Text2;
		public string Text3;
		public string Text4;
		public string Text5;
		public string Text6;
		public string Text7;
		/// <summary>
		/// Number1, Number4, Number5 and Number6 start at -1 and Number3 at 60; the rest use the
		/// language defaults.
		/// </summary>
		public int Number1 = -1;
		public int Number2;
		public string Text8;
		public string Text9;
		public int Number3 = 60;
		public int Number4 = -1;
		public int Number5 = -1;
		public int Number6 = -1;
		public CallOptions()
		{
		}
	}
	sealed class HtmlFeedFormatter : MIRORELFeedFormatter
	{
		public string FeedEnd()
		{
			return "</body></html>";
		}
		public string FeedStart(MIRORELItem a, string[] b)
		{
			return "<html><body>";
		}
		/// <summary>
		/// Rows are sorted by attribute name with Array.Sort's default string comparer. Each row
		/// shows only the escaped value from GetAttr(name + "#1"), and a null value leaves the cell
		/// empty because string.Concat treats null as empty.
		/// </summary>
		public string FormatItem(MIRORELItem a)
		{
			string text = "<table>";
			string[] array = a.ListAttrs();
			Array.Sort<string>(array);
			for (int i = 0; i < array.Length; i++)
			{
				string attr = a.GetAttr(array[i] + "#1");
				text = string.Concat(new string[]
				{
					text,
					"<tr><td>",
					ResourceHelper.XmlEscape(array[i]),
					"</td><td>",
					(attr == null) ? null : ResourceHelper.XmlEscape(attr),
					"</td></tr>"
				});
			}
			text += "</table>";
			return text;
		}
		public string Info()
		{
			return "<mirorel:info title='[item.*]' descr='Formats the attributes of an item as a HTML table.'/>";
		}
	}
	sealed class AttributeValueFormatter : MIRORELFormatter
	{
		/// <summary>
		/// Exactly one non-null value is accepted: ["x"] returns "x", ["x","y"] fails as an array
		/// access, and [] or [null] fails as a missing attribute. The length check comes first, so
		/// ["x", null] reports the array error.
		/// </summary>
		public string Format(string[] a, string[] b)
		{
			bool flag = a.Length > 1;
			if (flag)
			{
				throw Mirorel.LocalizedMessages.CreateException("mirorel:evaluation", "An array was accessed as a value. Use name# to get the count, or name#1 to reference a value.", new object[0]);
			}
			bool flag2 = a.Length == 0 || a[0] == null;
			if (flag2)
			{
				throw Mirorel.LocalizedMessages.CreateException("mirorel:evaluation", "The value of the attribute could not be accessed: The attribute does not exist.", new object[0]);
			}
			return a[0];
		}
		public string Info()
		{
			return "<mirorel:info title='[item.attr]' descr='Gets the value of the attribute specified.'/>";
		}
	}
	sealed class HtmlItemFormatter : MIRORELItemFormatter
	{
		/// <summary>
		/// Names come from the record behind the ItemWrapper, so a must be an ItemWrapper. An
		/// attribute with more than one value gets a nested one-column table of escaped values.
		/// Otherwise the cell holds the escaped result of GetAttr, and it is empty when that result
		/// is null.
		/// </summary>
		public string FormatItem(MIRORELItem a, string[] b)
		{
			string text = "<table>";
			Item item = ((ItemWrapper)a).GetRecord();
			ItemList2 names = item.FindAttributes("*", false);
			string[] array = new string[names.D()];
			for (int i = 0; i < names.D(); i++)
			{
				array[i] = (string)names.i(i);
			}
			Array.Sort<string>(array);
			for (int j = 0; j < array.Length; j++)
			{
				string text2 = "";
				ItemList2 values = item.FindValues(array[j], false);
				bool flag = values != null && values.D() > 1;
				if (flag)
				{
					text2 += "<table>";
					for (int k = 0; k < values.D(); k++)
					{
						text2 = text2 + "<tr><td>" + ResourceHelper.XmlEscape((string)values.i(k)) + "</td></tr>";
					}
					text2 += "</table>";
				}
				else
				{
					text2 = a.GetAttr(ResourceHelper.XmlEscape(array[j]));
					if (text2 != null)
					{
						text2 = ResourceHelper.XmlEscape(text2);
					}
				}
				text = string.Concat(new string[]
				{
					text,
					"<tr><td>",
					ResourceHelper.XmlEscape(array[j]),
					"</td><td>",
					text2,
					"</td></tr>"
				});
			}
			text += "</table>";
			return text;
		}
		public string Info()
		{
			return "<mirorel:info title='[item.*]' descr='Formats the attributes of an item as a HTML table.'/>";
		}
	}
	class TextAccumulator
	{
		private TextBuilder2 builder = new TextBuilder2();
		public override string ToString()
		{
			return this.builder.ToString();
		}
	}
	sealed class LanguageService : MIRORELLanguageService
	{
		private ExecutionContext2 context;
		public LanguageService(ExecutionContext2 a)
		{
			this.context = a;
		}
		/// <summary>
		/// Output is skipped when context.cw() is null. Otherwise the text converted by
		/// StreamFactory.q goes to nyO, followed by a call to nyR.
		/// </summary>
		public void Write(string a)
		{
			bool flag = this.context.cw() != null;
			if (flag)
			{
				this.context.cw().nyO(StreamFactory.q(a));
				this.context.cw().nyR();
			}
		}
		/// <summary>
		/// Returns null when context.EE(a) gives null; otherwise it returns a writable ItemWrapper
		/// around the record.
		/// </summary>
		public MIRORELItem GetItem(string a)
		{
			MIRORELItem result = null;
			Item item = this.context.EE(a);
			bool flag = item != null;
			if (flag)
			{
				ItemWrapper wrapper = new ItemWrapper(item);
				wrapper.SetWritable(true);
				result = wrapper;
			}
			return result;
		}
		/// <summary>
		/// Both Format overloads return "" when the context yields no formatter for a.
		/// </summary>
		public string Format(string a, string[] b, string[] c)
		{
			string result = "";
			MIRORELFormatter miroRelFormatter = this.context.D(a);
			bool flag = miroRelFormatter != null;
			if (flag)
			{
				result = miroRelFormatter.Format(b, c);
			}
			return result;
		}
		public string Format(string a, MIRORELItem b, string[] c)
		{
			string result = "";
			MIRORELItemFormatter miroRelItemFormatter = this.context.P(a);
			bool flag = miroRelItemFormatter != null;
			if (flag)
			{
				result = miroRelItemFormatter.FormatItem(b, c);
			}
			return result;
		}
		/// <summary>
		/// Always throws MIRORELException with code "Not_Implemented" after calling context.i(a),
		/// so any exception from that call surfaces first.
		/// </summary>
		public string Format(string a, string b, string[] c)
		{
			this.context.i(a);
			throw new MIRORELException("Not_Implemented", "The formatting for a feed has not yet been implemented in the language service.");
		}
		/// <summary>
		/// b must be an ItemWrapper; any other MIRORELItem fails the cast with
		/// InvalidCastException.
		/// </summary>
		public void SetItem(string a, MIRORELItem b)
		{
			Item item = ((ItemWrapper)b).GetRecord();
			this.context.B(a).AddParent(item);
		}
		public void MirorelImport(string a, string b, string c)
		{
			this.context.k().KQ(a, b, c);
		}
	}
	sealed class LogService : MIRORELLogService
	{
		private ExecutionContext2 context;
		public LogService(ExecutionContext2 a)
		{
			this.context = a;
		}
		public void LogError(Exception a)
		{
			this.Log("error", a.Message);
		}
		public void LogError(string a)
		{
			this.Log("error", a);
		}
		/// <summary>
		/// A null jrm.P is passed on as "". Both LogError forms log at level "error", and the
		/// exception form logs only its Message.
		/// </summary>
		public void Log(string a, string b)
		{
			this.context.jrs.E((this.context.jrm.P == null) ? "" : this.context.jrm.P, a, b);
		}
	}
	sealed class JsonEscaper
	{
		/// <summary>
		/// A null input comes back as null; otherwise EscapeTo writes into a builder created with
		/// the input length.
		/// </summary>
		public static string Escape(string a)
		{
			string result;
			bool flag = a == null;
			if (flag)
			{
				result = a;
			}
			else
			{
				TextBuilder2 builder = new TextBuilder2(a.Length);
				JsonEscaper.EscapeTo(a, builder);
				result = builder.ToString();
			}
			return result;
		}
		/// <summary>
		/// Does nothing when either argument is null. Quote, backslash, slash, newline, carriage
		/// return, tab, backspace and form feed become two-character escapes, so a"b/c becomes
		/// a\"b\/c. Every other character, including other control characters, is copied unchanged.
		/// </summary>
		public static void EscapeTo(string a, TextBuilder2 b)
		{
			bool flag = a == null || b == null;
			if (!flag)
			{
				for (int i = 0; i < a.Length; i++)
				{
					char c = a[i];
					bool flag2 = c == '"';
					if (flag2)
					{
						b.nwd("\\\"");
					}
					else
					{
						bool flag3 = c == '\n';
						if (flag3)
						{
							b.nwd("\\n");
						}
						else
						{
							bool flag4 = c == '\r';
							if (flag4)
							{
								b.nwd("\\r");
							}
							else
							{
								bool flag5 = c == '\t';
								if (flag5)
								{
									b.nwd("\\t");
								}
								else
								{
									bool flag6 = c == '\b';
									if (flag6)
									{
										b.nwd("\\b");
									}
									else
									{
										bool flag7 = c == '\f';
										if (flag7)
										{
											b.nwd("\\f");
										}
										else
										{
											bool flag8 = c == '/';
											if (flag8)
											{
												b.nwd("\\/");
											}
											else
											{
												bool flag9 = c == '\\';
												if (flag9)
												{
													b.nwd("\\\\");
												}
												else
												{
													b.nwd(c);
												}
											}
										}
									}
								}
							}
						}
					}
				}
			}
		}
	}
	/// <summary>
	/// TargetName comes from FeedUrls.N() looked up by the element's c(). Each attribute of the
	/// element becomes a ValueExpression that Execute evaluates later.
	/// </summary>
	sealed class AliasKeyword : KeywordBase
	{
		private string name;
		private ElementNode element;
		protected internal VariableDictionary<string, ValueExpression> attributes = new VariableDictionary<string, ValueExpression>();
		protected internal string TargetName = "";
		internal static KeywordInfo Info = new KeywordInfo("alias", null, null, null, new string[0]);
		public AliasKeyword(ElementNode a)
		{
			this.element = a;
			this.name = AliasKeyword.Info.r(a);
			this.TargetName = (string)FeedUrls.N().k(this.element.c());
			try
			{
				AttributeEnumerator enumerator = a.jpm.j();
				while (enumerator.nwb())
				{
					ScriptAttribute attribute = (ScriptAttribute)enumerator.nwm();
					string k = attribute.GetLocalName();
					string e = attribute.GetValue();
					this.attributes.S(k, new ValueExpression(e, this.element));
				}
			}
			catch (MIRORELException ex)
			{
				// Parse failures are rethrown as ScriptException carrying the keyword name and
				// element.
				throw new ScriptException(this.name, "Unable to parse keyword: " + ex.GetMessage(), this.element);
			}
		}
		/// <summary>
		/// Y is called before Execute and W in finally, so W runs whether Execute returns or
		/// throws. A MIRORELException is first passed to c with this keyword, then rethrown
		/// unchanged.
		/// </summary>
		public void nyp(ExecutionContext2 a)
		{
			a.Ev(this.element.A);
			a.Y(this);
			try
			{
				AliasKeyword.Execute(this, a);
			}
			catch (MIRORELException e)
			{
				a.c(this, e);
				throw;
			}
			finally
			{
				a.W(this);
			}
		}
		/// <summary>
		/// Each attribute's expression is evaluated against b at run time and set on the item from
		/// b.c(). That item then gets b.x() as parent and is passed to F under TargetName.
		/// </summary>
		public static void Execute(AliasKeyword a, ExecutionContext2 b)
		{
			Item parent = b.x();
			Item item = b.c();
			AttributeEnumerator enumerator = StringUtil2.jc<string, ValueExpression>(a.attributes);
			while (enumerator.nwb())
			{
				string text = (string)enumerator.nwm();
				ValueExpression expression = a.attributes.N(text);
				item.SetAttribute(text, expression.B(b));
			}
			item.AddParent(parent);
			b.F(a.TargetName, item, (ICompilable)null, (Item)null, (Item)null);
		}
		public void nyI(CodeBuilderBase a)
		{
			bool flag = a is DefaultCodeBuilder;
			if (flag)
			{
				this.WriteCode((DefaultCodeBuilder)a);
			}
			else
			{
				a.ThrowNotSupported(this.nyT());
			}
		}
		public string nyT()
		{
			return this.name;
		}
		/// <summary>
		/// The array holds name and TargetName, then a name and expression-text pair per attribute,
		/// so two attributes need 2 * 2 + 2 = 6 slots. The emitted statement calls
		/// MIRORELAliasKeyWord.Exec with a constructor call built from nyT() and that array,
		/// followed by the current context.
		/// </summary>
		private void WriteCode(DefaultCodeBuilder a)
		{
			object[] array = new object[this.attributes.V() * 2 + 2];
			int num = 0;
			array[num++] = this.name;
			array[num++] = this.TargetName;
			AttributeEnumerator enumerator = StringUtil2.jc<string, ValueExpression>(this.attributes);
			while (enumerator.nwb())
			{
				string text = (string)enumerator.nwm();
				string val = this.attributes.N(text).ToString();
				array[num++] = text;
				array[num++] = val;
			}
			a.Write("MIRORELAliasKeyWord.Exec(");
			a.WriteConstructorCall("MIRORELAliasKeyWord", new object[]
			{
				this.nyT(),
				array
			}).Write(", ");
			a.WriteCurrentContext().Write(")").EndStatement();
		}
	}
	/// <summary>
	/// FeedParser.LQ catches this type and stops reading items.
	/// </summary>
	sealed class BreakException2 : ScriptException
	{
		public BreakException2(ElementNode a) : base("mirorel:break", "mirorel:break can only be used within a loop or call.", a)
		{
		}
	}
	sealed partial class BreakKeyword : KeywordBase
	{
		private string name;
		private ElementNode element;
		internal static KeywordInfo Info = new KeywordInfo("break", "mirorel:break", "api:break", "arc:break", new string[0]);
		public BreakKeyword(ElementNode a)
		{
			this.element = a;
			this.name = BreakKeyword.Info.r(a);
			// Any attribute on the element is rejected at construction.
			bool flag = a.jpm != null && a.jpm.D() != 0;
			if (flag)
			{
				throw new ScriptException(this.nyT(), this.nyT() + " should not have any attributes.", this.element);
			}
		}
		/// <summary>
		/// Always throws BreakException2; the finally block still calls W to pair with Y.
		/// </summary>
		public void nyp(ExecutionContext2 a)
		{
			a.Ev(this.element.A);
			a.Y(this);
			try
			{
				throw new BreakException2(this.element);
			}
			finally
			{
				a.W(this);
			}
		}
		public string nyT()
		{
			return this.name;
		}
		public void nyI(CodeBuilderBase a)
		{
			bool flag = a is DefaultCodeBuilder;
			if (flag)
			{
				this.WriteCode((DefaultCodeBuilder)a);
			}
			else
			{
				a.ThrowNotSupported(this.nyT());
			}
		}
		private void WriteCode(DefaultCodeBuilder a)
		{
			bool flag = this.element != null;
			if (flag)
			{
				a.WriteSourceComment(this.element).WriteIndent();
			}
			a.Write("throw new MIRORELBreakException(null)").EndStatement();
		}
	}
}
