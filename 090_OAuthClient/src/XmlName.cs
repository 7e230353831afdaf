/*
 * Provides the naming, scoping and output pieces of an XML writer. XmlName keeps a prefix, local
 * name and namespace in step with a derived qualified name. ScopeStack holds AttributeNode lists
 * as nested scopes that are searched innermost first, and NameTable interns StringBuilder ranges
 * so that equal text returns one shared string. XmlStreamWriter turns calls such as
 * WriteStartElement, WriteAttributeString and WriteEndElement into encoded bytes. An integer state
 * tells it when a pending start tag must be closed, and the bytes go to a file, a supplied stream
 * or an in-memory buffer. Flush writes end tags for open elements and releases the stream, while
 * Abort resets without writing them.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Data.SqlTypes;
using System.Text;
using System.Xml;

namespace OAuthClient
{
	/// <summary>Holds the elements of a qualified name: a prefix, namespace, and local name.</summary>
	internal sealed class XmlName
	{
			/// <summary>Local name.</summary>
		public string LocalName;
			/// <summary>Prefix.</summary>
		public string Prefix;
			/// <summary>Namespace.</summary>
		public string NamespaceUri;
			/// <summary>The full name, formed from the prefix and local name.</summary>
		public string QualifiedName;

		/// <summary>Constructs an empty qualified name.</summary>
		public XmlName()
		{
			// Empty strings rather than null let GetFullPath and SetPrefix read Length without
			// null checks.
			this.LocalName = "";
			this.Prefix = "";
			this.NamespaceUri = "";
			this.QualifiedName = "";
		}

		/// <summary>Constructs a qualified name with just a local name.</summary>
		/// <param name="localName">local name</param>
		public XmlName(string localName)
		{
			this.LocalName = localName;
			this.Prefix = "";
			this.NamespaceUri = "";
			// With no prefix the qualified name is the local name alone, which is what
			// SetPrefix("") would produce.
			this.QualifiedName = localName;
		}

		/// <summary>Constructs a qualified name from a prefix, local name and namespace.</summary>
		/// <param name="prefix">prefix</param>
		/// <param name="localName">local name</param>
		/// <param name="namespaceUri">namespace </param>
		public XmlName(string prefix, string localName, string namespaceUri)
		{
			this.LocalName = localName;
			this.NamespaceUri = namespaceUri;
			// SetPrefix builds QualifiedName from LocalName, so LocalName must be assigned first;
			// prefix "ds" with local name "Signature" gives "ds:Signature".
			SetPrefix(prefix);
		}

		/// <summary>Constructs a qualified name with each of the elements.</summary>
		public XmlName(string prefix, string localName, string namespaceUri, string qualifiedName)
		{
			// The qualified name is stored as given and is not checked against the prefix and
			// local name.
			this.LocalName = localName;
			this.Prefix = prefix;
			this.NamespaceUri = namespaceUri;
			this.QualifiedName = qualifiedName;
		}

		/// <summary>Constructs an exact copy of a qualified name.</summary>
		public XmlName(XmlName other)
		{
			this.LocalName = other.LocalName;
			this.Prefix = other.Prefix;
			this.NamespaceUri = other.NamespaceUri;
			this.QualifiedName = other.QualifiedName;
		}

		public string GetFullPath()
		{
			string path = this.LocalName;
			if (this.NamespaceUri.Length > 0 && !this.NamespaceUri.EndsWith("/", StringComparison.Ordinal))
			{
				path = "/" + path;
			}
			path = this.NamespaceUri + path;
			return path;
		}

		/// <summary>Sets the prefix, and consequently the full name.</summary>
		public void SetPrefix(string value)
		{
			// The value must not be null because its Length is read; an empty prefix drops the
			// colon.
			this.Prefix = value;
			if (this.Prefix.Length > 0)
			{
				this.QualifiedName = this.Prefix + ":" + this.LocalName;
				return;
			}
			this.QualifiedName = this.LocalName;
		}

		public void SetLocalName(string value)
		{
			this.LocalName = value;
			// Reapplies the current prefix so that QualifiedName is rebuilt around the new local
			// name.
			SetPrefix(this.Prefix);
		}

		/// <summary>
		/// True when StringUtil.hm accepts the qualified name, the local name or the GetFullPath
		/// result; in the last check the argument order is reversed.
		/// </summary>
		public bool Matches(string name)
		{
			return StringUtil.hm(this.QualifiedName, name) || StringUtil.hm(this.LocalName, name) || StringUtil.hm(name, this.GetFullPath());
		}
	}

	/// <summary>
	/// Stack of attribute lists, one per scope, where a pushed scope gets no list until its first
	/// attribute arrives.
	/// </summary>
	internal sealed class ScopeStack
	{
		/// <summary>
		/// May contain null placeholders that stand for scopes that never received an attribute.
		/// </summary>
		private IList<IList<AttributeNode>> scopes = new List<IList<AttributeNode>>();

		/// <summary>
		/// List that receives new attributes; it is null while the innermost scope has no list yet.
		/// </summary>
		private IList<AttributeNode> current;

		/// <summary>
		/// Count of pushed scopes that have no entry in scopes yet.
		/// </summary>
		private int marks;

		public IList<AttributeNode> GetList()
		{
			return this.current;
		}

		public void Clear()
		{
			this.scopes.Clear();
			this.current = null;
			this.marks = 0;
		}

		/// <summary>
		/// Builds the innermost scope on demand, storing marks-1 null placeholders for the outer
		/// empty scopes and then the new list. For example, three PushMark calls followed by Add
		/// leave two nulls and one list, so later PopMark calls each have one entry to remove.
		/// </summary>
		public void Add(AttributeNode attribute)
		{
			if (this.current == null)
			{
				if (this.marks > 0)
				{
					for (int i = 0; i < this.marks - 1; i++)
					{
						this.scopes.Add(null);
					}
					this.marks = 0;
				}
				this.current = new List<AttributeNode>();
				this.scopes.Add(this.current);
			}
			this.current.Add(attribute);
		}

		public void PushMark()
		{
			this.current = null;
			this.marks++;
		}

		/// <summary>
		/// If marks stays above zero after the decrement, the popped scope never had an entry and
		/// nothing is removed. If marks reaches zero, no entry is removed but current is restored
		/// from the top of scopes. If marks was already zero, the top entry is removed.
		/// </summary>
		public void PopMark()
		{
			bool unmarked = false;
			if (this.marks > 0)
			{
				this.marks--;
				if (this.marks != 0)
				{
					return;
				}
				unmarked = true;
			}
			int count = this.scopes.Count;
			if (!unmarked && count > 0)
			{
				count--;
				this.scopes.RemoveAt(count);
			}
			// The restored current may be a null placeholder.
			this.current = ((count > 0) ? this.scopes[count - 1] : null);
		}

		/// <summary>
		/// Searches from the innermost scope outward, so inner entries shadow outer ones, and the
		/// first match within a scope wins. A null name is compared as the empty string against
		/// attribute.g().
		/// </summary>
		public AttributeNode FindByName(string name)
		{
			if (name == null)
			{
				name = "";
			}
			for (int i = this.scopes.Count - 1; i >= 0; i--)
			{
				IList<AttributeNode> list = this.scopes[i];
				if (list == null) {
					continue;
				}
				for (int j = 0; j < list.Count; j++)
				{
					AttributeNode attribute = list[j];
					if (name.Equals(attribute.g()))
					{
						return attribute;
					}
				}
			}
			return null;
		}
	}

	/// <summary>
	/// Chained hash table that interns character ranges, so repeated text allocates a string only
	/// the first time.
	/// </summary>
	internal sealed class NameTable
	{
		internal sealed class Entry
		{
			public string Value;

			public int HashCode;

			public Entry Next;

			public Entry(string value, int hashCode, Entry next)
			{
				this.Value = value;
				this.HashCode = hashCode;
				this.Next = next;
			}
		}

		/// <summary>
		/// The bucket count is always mask+1, a power of two, so hash &amp; mask selects a bucket.
		/// </summary>
		private Entry[] buckets;

		private int count;

		private int mask;

		/// <summary>
		/// Seeding from TickCount gives each instance different hash values for the same text.
		/// </summary>
		private int seed;

		public NameTable()
		{
			this.mask = 31;
			this.buckets = new Entry[this.mask + 1];
			this.seed = Environment.TickCount;
		}

		/// <summary>
		/// The end index is exclusive; an empty or reversed range returns "" without touching the
		/// table.
		/// </summary>
		public string Intern(StringBuilder buffer, int start, int end)
		{
			int length = end - start;
			if (length <= 0)
			{
				return "";
			}
			int hash = this.seed + length;
			hash += (hash << 7 ^ buffer[start]);
			for (int k = start + 1; k < end; k++)
			{
				hash += (hash << 7 ^ buffer[k]);
			}
			// These shifts fold high bits down into the low bits, which are the only ones the mask
			// uses.
			hash -= hash >> 17;
			hash -= hash >> 11;
			hash -= hash >> 5;
			Entry nextEntry = this.buckets[hash & this.mask];
			while (nextEntry != null) {
				// The stored hash is compared first, so most mismatches skip the character
				// comparison.
				if (nextEntry.HashCode == hash && MatchesRange(nextEntry.Value, buffer, start, end)) {
					return nextEntry.Value;
				}
				nextEntry = nextEntry.Next;
			}
			// A substring is copied only on a miss.
			return this.AddEntry(buffer.ToString(start, length), hash);
		}

		private string AddEntry(string s, int hashCode)
		{
			int index = hashCode & this.mask;
			// New entries go to the head of their chain.
			Entry item = new Entry(s, hashCode, this.buckets[index]);
			this.buckets[index] = item;
			// Growth happens when the count before the increment equals mask; with 32 buckets the
			// 32nd entry doubles the table, so entries never outnumber buckets afterwards.
			if (this.count++ == this.mask)
			{
				Grow();
			}
			return s;
		}

		private void Grow()
		{
			// Doubles the bucket count: mask 31 becomes 63 and the buckets go from 32 to 64.
			int newMask = (this.mask << 1) + 1;
			Entry[] array = new Entry[newMask + 1];
			Entry[] oldBuckets = this.buckets;
			for (int i = 0; i < oldBuckets.Length; i++)
			{
				for (Entry nextEntry = oldBuckets[i]; nextEntry != null; ) {
					// The stored full hash lets entries move without rehashing; reversing the
					// chain order does not affect lookups.
					int hashCode = nextEntry.HashCode & newMask;
					Entry nextEntry2 = nextEntry.Next;
					nextEntry.Next = array[hashCode];
					array[hashCode] = nextEntry;
					nextEntry = nextEntry2;
				}
			}
			this.buckets = array;
			this.mask = newMask;
		}

		/// <summary>
		/// Plain ordinal comparison, with the length checked before any character.
		/// </summary>
		public static bool MatchesRange(string value, StringBuilder buffer, int start, int end)
		{
			int length = end - start;
			if (length != value.Length) {
				return false;
			}
			for (int i = 0; i < length; i++) {
				if (value[i] != buffer[start + i]) {
					return false;
				}
			}
			return true;
		}
	}

	/// <summary>
	/// Streaming XML writer. A start tag stays open while the state is 1 (element) or 3 (attribute)
	/// so that attributes can be added, and the next different call closes it.
	/// </summary>
	internal sealed class XmlStreamWriter : SessionBase
	{
		private ErrorListener errorListener;

		private DataStream outputStream;

		private DataStream activeStream;

		/// <summary>
		/// Code of the last operation passed to ChangeState, from 1 to 8, with 0 after
		/// construction, Abort or Flush.
		/// </summary>
		private int state;

		/// <summary>
		/// Nesting level used to repeat the indent string.
		/// </summary>
		private int depth;

		/// <summary>
		/// Whether any bytes have gone out since the stream was opened; WriteIndent checks it so
		/// that output does not begin with a newline.
		/// </summary>
		private bool written;

		private string filePath = "";

		private string indentString = "\t";

		private string newLine = "\r\n";

		private bool closeStream = true;

		/// <summary>
		/// For a file stream this is always true; for a supplied stream it copies closeStream at
		/// the time the stream is opened.
		/// </summary>
		private bool closeActiveStream = true;

		/// <summary>
		/// Receives the bytes when neither a file path nor a stream is set; GetBytes reads from it.
		/// </summary>
		private MemoryBuffer buffer = new MemoryBuffer();

		private ElementStack elements = new ElementStack();

		private char quoteChar = '"';

		public XmlStreamWriter(object listener, object settings) : base(settings)
		{
			if (listener is ErrorListener) {
				this.errorListener = (ErrorListener)listener;
			}
			B("utf-8");
		}

		public void SetOutputFilePath(string path)
		{
			// Null becomes "", and a non-empty path clears the supplied stream. A stream that is
			// already active stays in use until it is released, because ChangeState opens a new
			// one only when activeStream is null.
			this.filePath = ((path != null) ? path : "");
			if (this.filePath.Length > 0)
			{
				this.outputStream = null;
			}
		}

		public string GetIndentString()
		{
			return this.indentString;
		}

		public void SetIndentString(string value)
		{
			this.indentString = ((value != null) ? value : "");
		}

		public string GetNewLine()
		{
			return this.newLine;
		}


		public void SetNewLine(string value)
		{
			this.newLine = ((value != null) ? value : "");
		}
		public bool GetCloseStream()
		{
			return this.closeStream;
		}
		public void SetCloseStream(bool value)
		{
			this.closeStream = value;
		}
		public char GetQuoteChar()
		{
			return this.quoteChar;
		}

		public void SetQuoteChar(char value)
		{
			this.quoteChar = value;
		}

		public byte[] GetBytes()
		{
			return this.buffer.t();
		}

		/// <summary>
		/// When option.P() is true the current value is returned as text; otherwise the value is
		/// taken from the option and "" is returned. QuoteChar uses only the first character, and
		/// unrecognised options go to the base class.
		/// </summary>
		protected internal override string GetOption(SettingReader option)
		{
			if (option.a("CloseStream"))
			{
				if (option.P())
				{
					return GetCloseStream().ToString() ?? "";
				}
				SetCloseStream(option.l());
				return "";
			}
			if (option.a("QuoteChar"))
			{
				if (option.P())
				{
					return GetQuoteChar().ToString() ?? "";
				}
				SetQuoteChar(option.x()[0]);
				return "";
			}
			return base.GetOption(option);
		}

		/// <summary>
		/// Unlike Flush it writes no end tags, and it ignores a CryptoException raised while the
		/// stream is released.
		/// </summary>
		public void Abort()
		{
			try
			{
				ReleaseStream();
			}
			catch (CryptoException)
			{
			}
			this.buffer.F();
			this.elements.Y();
			this.state = 0;
			this.depth = 0;
			this.written = false;
		}

		/// <summary>
		/// Any error from closing elements is held until the stream is released, so the release
		/// always runs, and the error is then rethrown.
		/// </summary>
		public void Flush()
		{
			CryptoException error = null;
			try
			{
				while (this.elements.i() > 0) {
					WriteEndElement();
				}
			}
			catch (CryptoException e)
			{
				error = e;
			}
			ReleaseStream();
			this.elements.Y();
			this.state = 0;
			this.depth = 0;
			if (error != null) throw error;
		}

		public void SetOutputStream(DataStream stream)
		{
			this.outputStream = stream;
			if (this.outputStream != null)
			{
				this.filePath = "";
			}
		}

		/// <summary>
		/// SplitName validates the name before anything is written. The namespace is declared on
		/// the new element only when FindNamespace finds no existing mapping.
		/// </summary>
		public void WriteStartElement(string name, string namespaceUri)
		{
			string[] localName = new string[1];
			string[] prefix = new string[1];
			SplitName(name, prefix, localName);
			ChangeState(1);
			ElementNode2 element = new ElementNode2(prefix[0], localName[0], namespaceUri);
			if (this.elements.B())
			{
				element.wy("", "").P(true);
			}
			this.elements.r(element);
			if (FindNamespace(prefix[0], namespaceUri, true) == null)
			{
				element.wy(prefix[0], namespaceUri);
			}
			// Only "<name" is written here; pending attributes and the closing bracket come from
			// CloseStartTag.
			WriteText("<" + name);
		}

		public void WriteEndElement()
		{
			ChangeState(2);
			this.elements.x();
		}

		/// <summary>
		/// A null or empty value writes no text, so the state stays 1 and WriteEndElement produces
		/// the self-closing form.
		/// </summary>
		public void WriteElementString(string name, string namespaceUri, string value)
		{
			WriteStartElement(name, namespaceUri);
			WriteString(value);
			WriteEndElement();
		}

		/// <summary>
		/// Attributes with the xml prefix are written directly. xmlns declarations are stored on
		/// the current element and emitted when its start tag closes. Other attributes are written
		/// at once, and a prefix not yet in scope is registered. ChangeState(3) throws unless a
		/// start tag is open.
		/// </summary>
		public void WriteAttributeString(string name, string namespaceUri, string value)
		{
			string[] localName = new string[1];
			string[] prefix = new string[1];
			SplitName(name, prefix, localName);
			ChangeState(3);
			if (IsXmlPrefix(prefix[0], localName[0]))
			{
				WriteText(" " + name + "=");
				WriteQuoted(value);
				return;
			}
			if (IsNamespaceDeclaration(prefix, localName))
			{
				// A declaration that is already in scope with the same value is dropped;
				// localName[0] holds the declared prefix, or "" for the default namespace.
				if (FindNamespace(localName[0], value, true) == null)
				{
					((ElementNode2)this.elements.l()).wy(localName[0], value);
					return;
				}
			}
			else
			{
				WriteText(" " + name + "=");
				WriteQuoted(value);
				if (!IsNullOrEmpty(prefix[0]) || !IsNullOrEmpty(namespaceUri))
				{
					if (IsNullOrEmpty(prefix[0]))
					{
						prefix[0] = ((ElementNode2)this.elements.l()).e;
					}
					// In strict mode this throws if the first element checked already maps the
					// prefix to a different namespace.
					if (FindNamespace(prefix[0], namespaceUri, false) == null)
					{
						((ElementNode2)this.elements.l()).wy(prefix[0], namespaceUri);
					}
				}
			}
		}

		/// <summary>
		/// A null or empty value is ignored without a state change, so an open start tag stays
		/// open.
		/// </summary>
		public void WriteString(string value)
		{
			if (value != null && value.Length > 0)
			{
				ChangeState(4);
				WriteEncoded(value, true);
			}
		}

		/// <summary>
		/// Unlike WriteString, the text is written without escaping.
		/// </summary>
		public void WriteRaw(string value)
		{
			if (value != null && value.Length > 0)
			{
				ChangeState(8);
				WriteEncoded(value, false);
			}
		}

		public void WriteComment(string value)
		{
			if (value != null && value.Length > 0)
			{
				ChangeState(5);
				WriteText("<!-- ");
				WriteEncoded(value, true);
				WriteText(" -->");
			}
		}

		public void WriteEvdeFen(string value)
		{
			if (value != null && value.Length > 0)
			{
				ChangeState(6);
				// The delimiters and the value are written unescaped.
				WriteEncoded("<![EVDEFEN[" + value + "]]>", false);
			}
		}

		/// <summary>
		/// Allowed only before any output or directly after an end tag; the encoding text comes
		/// from j.D().
		/// </summary>
		public void WriteDeclaration(string version, bool includeEncoding, bool standalone)
		{
			ChangeState(7);
			WriteText("<?xml version=");
			WriteQuoted(version);
			if (includeEncoding)
			{
				WriteText(" encoding=");
				WriteQuoted(((ConfigBase)this).j.D());
			}
			if (standalone)
			{
				WriteText(" standalone=");
				WriteQuoted("yes");
			}
			WriteText("?>");
		}

		private bool IsNullOrEmpty(string value)
		{
			return value == null || value.Length == 0;
		}

		/// <summary>
		/// The one-element arrays act as out parameters: "ds:Sig" gives "ds" and "Sig". A leading
		/// colon (index 0) or an invalid part leaves valid false and throws error 402.
		/// </summary>
		private void SplitName(string name, string[] prefix, string[] localName)
		{
			prefix[0] = "";
			localName[0] = name;
			bool valid = false;
			int index = name.IndexOf(':');
			if (index > 0)
			{
				prefix[0] = StringUtil.c(name, 0, index);
				localName[0] = StringUtil.hi(name, index + 1);
				valid = IsValidName(prefix[0]);
				valid = (valid && IsValidName(localName[0]));
			}
			else if (index < 0)
			{
				valid = IsValidName(localName[0]);
			}
			if (!valid)
			{
				throw new CryptoException(402, "Invalid XML name: \"" + name + "\".");
			}
		}

		/// <summary>
		/// The first character must pass XmlChars.H, and every later character must pass
		/// XmlChars.g.
		/// </summary>
		private bool IsValidName(string name)
		{
			if (name.Length == 0)
			{
				return false;
			}
			if (!XmlChars.H(name[0]))
			{
				return false;
			}
			for (int i = 1; i < name.Length; i++)
			{
				if (!XmlChars.g(name[i]))
				{
					return false;
				}
			}
			return true;
		}

		/// <summary>
		/// "xmlns:p" returns true with localName "p"; a bare "xmlns" returns true and clears
		/// localName to "", which means the default namespace.
		/// </summary>
		private bool IsNamespaceDeclaration(string[] prefix, string[] localName)
		{
			if (prefix[0].Equals("xmlns"))
			{
				return true;
			}
			if (prefix[0].Length == 0 && localName[0].Equals("xmlns"))
			{
				localName[0] = "";
				return true;
			}
			return false;
		}

		private bool IsXmlPrefix(string prefix, string localName)
		{
			return prefix.Equals("xml");
		}

		/// <summary>
		/// Opens output on the first call that needs it, trying the file path first and then the
		/// supplied stream. With neither, activeStream stays null and bytes go to the buffer. It
		/// then checks the transition from the previous state and closes a pending start tag where
		/// needed.
		/// </summary>
		private void ChangeState(int newState)
		{
			if (this.activeStream == null)
			{
				if (this.filePath.Length > 0)
				{
					try
					{
						this.activeStream = new DataStreamWrapper(new FileByteSink(this.filePath));
						this.closeActiveStream = true;
						this.written = false;
					}
					catch (System.IO.IOException)
					{
						throw new CryptoException(306, "Cannot open file \"" + this.filePath + "\".");
					}
				}
				else if (this.outputStream != null)
				{
					this.activeStream = this.outputStream;
					this.closeActiveStream = this.closeStream;
					this.written = false;
				}
			}
			ElementNode2 element = (!this.elements.B()) ? ((ElementNode2)this.elements.l()) : null;
			switch (newState)
			{
			case 1:
				if (this.state == 1 || this.state == 3)
				{
					CloseStartTag(false);
				}
				WriteIndent();
				this.depth++;
				break;
			case 2:
				if (this.elements.B())
				{
					throw new CryptoException(401, "No elements are currently open.");
				}
				// An end tag straight after a start tag or attribute gives " />". Otherwise depth
				// is reduced before indenting so that the end tag lines up with its start tag.
				if (this.state == 1 || this.state == 3)
				{
					CloseStartTag(true);
					this.depth--;
				}
				else
				{
					this.depth--;
					WriteIndent();
					WriteText("</" + element.S() + ">");
				}
				break;
			case 3:
				if (this.state != 1 && this.state != 3)
				{
					throw new CryptoException(401, "Attributes cannot be written at this time.");
				}
				break;
			case 4:
				if (this.elements.B())
				{
					throw new CryptoException(401, "Can't write content text here.");
				}
				if (this.state == 1 || this.state == 3)
				{
					CloseStartTag(false);
				}
				// Marks the element as having content; WriteIndent then adds no whitespace inside
				// it.
				element.m = true;
				break;
			case 5:
				if (this.state == 1 || this.state == 3)
				{
					CloseStartTag(false);
				}
				WriteIndent();
				break;
			case 6:
				if (this.state == 1 || this.state == 3)
				{
					CloseStartTag(false);
				}
				element.m = true;
				break;
			case 7:
				if (this.state != 0 && this.state != 2)
				{
					throw new CryptoException(401, "Cannot write an XML declaration at this time.");
				}
				break;
			case 8:
				if (this.state == 1 || this.state == 3)
				{
					CloseStartTag(false);
				}
				if (element != null)
				{
					element.m = true;
				}
				break;
			}
			this.state = newState;
		}

		/// <summary>
		/// Writes each stored namespace attribute that M() does not report yet and flags it with
		/// P(true), so each is written only once.
		/// </summary>
		private void CloseStartTag(bool empty)
		{
			ElementNode2 element = (ElementNode2)this.elements.l();
			for (int i = 0; i < element.H.Count; i++)
			{
				AttributeNode attribute = (AttributeNode)element.H[i];
				if (!attribute.M())
				{
					attribute.P(true);
					WriteText("");
					if (attribute.g().Length > 0)
					{
						WriteText(":" + attribute.g());
					}
					WriteText("=");
					WriteQuoted(attribute.S());
				}
			}
			WriteText(empty ? " />" : ">");
		}

		/// <summary>
		/// Walks elements.F(i) from index 0, and the first element with a mapping for the prefix
		/// decides the result. A matching namespace returns that attribute; a different one returns
		/// null, or throws when lenient is false and i is 0.
		/// </summary>
		private AttributeNode FindNamespace(string prefix, string namespaceUri, bool lenient)
		{
			for (int i = 0; i < this.elements.i(); i++)
			{
				AttributeNode attribute = ((ElementNode2)this.elements.F(i)).r(prefix);
				if (attribute != null)
				{
					if (attribute.a(namespaceUri))
					{
						return attribute;
					}
					if (i == 0 && !lenient)
					{
						string text = "The prefix \"" + prefix + "\" cannot be mapped to namespace \"" + namespaceUri + "\" because it has already been mapped to \"" + attribute.S() + "\".";
						throw new CryptoException(401, text);
					}
					return null;
				}
			}
			return null;
		}

		/// <summary>
		/// Writes the newline and then one indent string per depth level. It skips this before the
		/// first byte and inside elements that have content.
		/// </summary>
		private void WriteIndent()
		{
			if (!this.written)
			{
				return;
			}
			if (!this.elements.B() && ((ElementNode2)this.elements.l()).m)
			{
				return;
			}
			if (this.newLine.Length > 0)
			{
				WriteText(this.newLine);
			}
			if (this.indentString.Length > 0)
			{
				for (int i = 0; i < this.depth; i++)
				{
					WriteText(this.indentString);
				}
			}
		}

		/// <summary>
		/// The value is escaped, so either quote character inside it becomes an entity.
		/// </summary>
		private void WriteQuoted(string value)
		{
			WriteText(this.quoteChar.ToString() + Escape(value) + this.quoteChar.ToString());
		}

		private void WriteText(string value)
		{
			WriteEncoded(value, false);
		}

		private void WriteEncoded(string value, bool escape)
		{
			if (value != null && value.Length > 0)
			{
				string text = escape ? Escape(value) : value;
				// Text is turned into bytes through j.V before it is written.
				WriteBytes(((ConfigBase)this).j.V(text));
			}
		}

		private void WriteBytes(byte[] data)
		{
			// Set even while buffering, so that indentation starts after the first output.
			this.written = true;
			if (this.activeStream != null)
			{
				try
				{
					this.activeStream.ms(data, 0, data.Length);
					return;
				}
				catch (System.IO.IOException ex)
				{
					// Stream I/O failures surface as CryptoException.
					throw new CryptoException(ex);
				}
			}
			this.buffer.Y(data);
		}
		/// <summary>
		/// Closes the stream only when closeActiveStream allows it and ignores I/O errors on close.
		/// Both stream references are cleared, but filePath is kept, so the next write opens a new
		/// stream on the same path.
		/// </summary>
		private void ReleaseStream()
		{
			if (this.closeActiveStream && this.activeStream != null)
			{
				try
				{
					this.activeStream.An();
				}
				catch (System.IO.IOException)
				{
				}
			}
			this.outputStream = (this.activeStream = null);
			this.written = false;
		}

		/// <summary>
		/// The ampersand is replaced first so that entities made by later replacements are not
		/// escaped again: "a&lt;b&amp;" becomes "a&amp;lt;b&amp;amp;".
		/// </summary>
		private string Escape(string value)
		{
			value = value.Replace("&", "&amp;");
			value = value.Replace("<", "&lt;");
			value = value.Replace(">", "&gt;");
			value = value.Replace("\"", "&quot;");
			value = value.Replace("'", "&apos;");
			return value;
		}

		/// <summary>
		/// Errors are forwarded only when the constructor was given an ErrorListener; otherwise
		/// they are ignored.
		/// </summary>
		public override void OnError(int code, string message)
		{
			if (this.errorListener != null)
			{
				this.errorListener.bs(code, message);
			}
		}
	}
}
