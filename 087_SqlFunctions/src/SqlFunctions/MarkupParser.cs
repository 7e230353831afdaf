using System;
using System.Text;

namespace SqlFunctions {
	///<summary>
	///The XMLParser class allows you to parse XML documents.
	///</summary>
	internal sealed partial class MarkupParser : ChannelBase {

		/// <summary>
		/// Captures the attribute name in group 1 and the value in group 3. Group 2 holds an
		/// optional quote, which the closing quote must match.
		/// </summary>
		private static PatternMatcher attributePattern = new PatternMatcher("(\\w*)=(\"|')?((?:(?<=')[^']*)|(?:(?<=\")[^\"]*)|[\\w]*)\\2?");
		/// <summary>
		/// Character class table: 1 = whitespace, 2 = name start character, 4 = name character.
		/// </summary>
		public static byte[] CharClassTable = new byte[65536];

		/// <summary>
		/// The table holds bit flags per UTF-16 code unit: 1 means whitespace, 2 means name start,
		/// and 4 means name character. A name-start character always gets 6, so it is also a name
		/// character.
		/// </summary>
		static MarkupParser(){
			CharClassTable[32] |= 1;
			CharClassTable[9] |= 1;
			CharClassTable[10] |= 1;
			CharClassTable[13] |= 1;
			CharClassTable[12] |= 1;
			CharClassTable[58] |= 6; //:
			CharClassTable[95] |= 6; //_
			int I;
			for(I = 65; I <= 90; I++) CharClassTable[I] |= 6; //letters A-Z
			for(I = 97; I <= 122; I++) CharClassTable[I] |= 6; //letters a-z

			//some unicode letter ranges
			for(I = 192; I <= 214; I++) CharClassTable[I] |= 6;
			for(I = 216; I <= 246; I++) CharClassTable[I] |= 6;
			for(I = 248; I <= 767; I++) CharClassTable[I] |= 6;
			for(I = 880; I <= 893; I++) CharClassTable[I] |= 6;
			for(I = 895; I <= 8191; I++) CharClassTable[I] |= 6;
			for(I = 8204; I <= 8205; I++) CharClassTable[I] |= 6;
			for(I = 8304; I <= 8591; I++) CharClassTable[I] |= 6;
			for(I = 11264; I <= 12271; I++) CharClassTable[I] |= 6;
			for(I = 12289; I <= 55295; I++) CharClassTable[I] |= 6;
			for(I = 63744; I <= 64975; I++) CharClassTable[I] |= 6;
			for(I = 65008; I <= 65533; I++) CharClassTable[I] |= 6;

			// These characters may appear inside names but may not begin them.
			CharClassTable[45] |= 4; //name character -
			CharClassTable[46] |= 4; //name character .
			CharClassTable[183] |= 4; //name character center dot

			for(I = 48; I <= 57; I++) CharClassTable[I] |= 4; //numbers 0-9

			//unicode stuff
			for(I = 768; I <= 879; I++) CharClassTable[I] |= 4;
			for(I = 8255; I <= 8256; I++) CharClassTable[I] |= 4;
		}

		private int state;
		private StringPool namePool;
		private string elementName;
		private string attributeName;
		protected internal System.Text.StringBuilder TextBuffer;
		private bool namespaceMode;
		private bool buildDom;
		private bool allowReservedCharacters;
		private bool htmlComments;
		protected internal PathSegmentList OpenElements;
		private LayeredList namespaceScopes;
		protected internal PathSegmentList NamespaceDecls;
		protected internal PathSegmentList AttributeList;
		protected internal ElementNode DocumentRoot;
		protected internal ElementNode CurrentNode;
		private ElementNode cachedNode;
		private string cachedXPath;
		private bool inScript;
		private bool errorOnEmptyAttr;
		private int position;
		private int rawStart;
		private int rawEnd;
		private int trimmedOffset;
		private int textStart;
		private int textEnd;
		private int tokenStart;
		private int tokenEnd;
		private int entityStart;
		private int entityEnd;
		private bool hasEntityValue;
		private int elementOffset;
		private ParseHandler handler;

		///<summary>
		///The character class table this parser uses; copied on first change.
		///</summary>
		private byte[] charClasses = CharClassTable;
		///<summary>
		///When true, the parsed text is kept in the buffer (CacheContent).
		///</summary>
		private bool cacheContent = true;
		///<summary>
		///When true, an unescaped less-than sign in content is reported as an error.
		///</summary>
		private bool validateLessThanSign = true;
		///<summary>
		///When true, declared namespaces are recorded in the namespace list.
		///</summary>
		private bool recordNamespaces = true;
		private string lastXPath = "";
		private bool resolveXPathOnSet = true;
		/// <summary>
		/// 0 = no prefixes
		/// 1 = ignore bad attribute prefixes
		/// 2 = ignore bad element/end-element prefixes
		/// 3 = ignore bad attribute and element/end-element prefixes (default)
		/// </summary>
		private int prefixOptions = 3;
		private bool trackNewlines = true;
		private BlobWriter entityBuffer = new BlobWriter();
		///<summary>
		///When true, pending exceptions are checked after each chunk of data is parsed.
		///</summary>
		private bool checkPendingException = true;
		///<summary>
		///When true, element names are reported with their prefixes when namespaces are not processed.
		///</summary>
		private bool keepRawNames = true;
		///<summary>
		///The encoding specified in the process instruction (&lt;?xml ... encoding='...').
		///</summary>
		private string encoding = "";
		private System.Collections.Generic.Stack<RouteEntry> tagStack = new System.Collections.Generic.Stack<RouteEntry>();

		#region constructor

		/// <summary>
		/// Create a new parser and assign delegate methods.
		/// </summary>
		/// <param name="target">Target</param>
		/// <param name="context">Context</param>
		public MarkupParser(object target, object context)
			: base(context) {
				if(target is ParseHandler) {
					this.handler = (ParseHandler) target;
				}
				this.Initialize();
			}

		#endregion

		#region reset

		/// <summary>
		/// Reset the object to an uninitialized state.
		/// </summary>
		/// <param name="preserveSettings">Preserve custom property values</param>
		public override void Reset(bool preserveSettings) {
			this.OpenElements = null;
			this.namespaceScopes = null;
			this.AttributeList = null;
			this.NamespaceDecls = null;
			this.namePool = null;
			this.DocumentRoot = null;
			this.CurrentNode = null;
			this.TextBuffer = null;

			base.Reset(preserveSettings);
		}
		#endregion

		#region get / set property methods


		/// <summary>
		/// Get the value of a property.
		/// </summary>
		/// <param name="property">Property</param>
		/// <returns>Property value</returns>
		protected internal override string AccessSetting(ConfigItem property) {
			if(property.e("IgnoreBadAttributePrefixes")) {
				if(property.f())
					return this.GetIgnoreBadAttributePrefixes().ToString() ?? "";
				if(property != null)
					this.SetIgnoreBadAttributePrefixes(property.b());
				return "";
			}

			if(property.e("IgnoreBadElementPrefixes")) {
				if(property.f())
					return this.GetIgnoreBadElementPrefixes().ToString() ?? "";
				if(property != null)
					this.SetIgnoreBadElementPrefixes(property.b());
				return "";
			}

			if(property.e("CacheContent")) {
				if(property.f())
					return this.GetCacheContent().ToString() ?? "";
				if(property != null)
					this.SetCacheContent(property.b());
				return "";
			}


			if(property.e("DisableEvalEntityEvent")) {
				if(property.f())
					return this.GetEntityEvalDisabled().ToString() ?? "";
				if(property != null)
					this.SetEntityEvalDisabled(property.b());
				return "";
			}
			if(property.e("HTMLComments")) {
				if(property.f())
					return this.htmlComments.ToString() ?? "";
				if(property != null)
					this.htmlComments = property.b();
				return "";
			}
			if(property.e("ResolveXPathOnSet")) {
				if(property.f())
					return this.resolveXPathOnSet.ToString() ?? "";
				if(property != null)
					this.resolveXPathOnSet = property.b();
				return "";
			}

			if(property.e("CustomNamespace")) {
				if(property.f())
					return "";
				if(property != null)
					this.AddCustomNamespace(property.u());
				return "";
			}
			if(property.e("PreserveWhitespace")) {
				if(property.f())
					return this.preserveWhitespace.ToString() ?? "";
				if(property != null)
					this.preserveWhitespace = property.b();
				return "";
			}
			if(property.e("ErrorOnEmptyAttr")) {
				if(property.f())
					return this.errorOnEmptyAttr.ToString() ?? "";
				if(property != null)
					this.errorOnEmptyAttr = property.b();
				return "";
			}
			if(property.e("HasXPath")) {
				if(property.f() == false) {
					return this.NodeExists(property.u()).ToString() ?? "";
				}
			}
			if(property.e("CheckPendingException")) {
				if(property.f())
					return this.checkPendingException.ToString() ?? "";
				if(property != null)
					this.checkPendingException = property.b();
				return "";
			}

			if(property.e("XContents")) {
				if(property.f()) {
					return this.GetXContents();
				}
			}
			if(property.e("RawText")) {
				if(property.f()) {
					return this.TakeRawValue();
				}
			}
			if(property.e("AllowLeadingDigit")) {
				if(property.f())
					return this.GetAllowLeadingDigit().ToString() ?? "";
				if(property != null)
					this.SetAllowLeadingDigit(property.b());
				return "";
			}
			if(property.e("StringProcessingOptions")) {
				if(property.f()) {
					return this.GetStringOptions() + "";
				}
				else {
					this.SetStringOptions(property.z());
					return "";
				}
			}
			/*
			returns the offset of the start of the last element tag;
			when the content is not cached, the offset of the text
			already removed from the buffer is added
			*/
			if(property.e("CurrentElementOffset")) {
				if(property.f()) {
					// Without caching, the removed prefix is added back, so the offset stays
					// relative to the whole document.
					if(!cacheContent)
						return (this.trimmedOffset + this.elementOffset) + "";
					return this.elementOffset + "";
				}
			}
			#region properties not yet supported with a column

			if(property.e("ValidateLessThanSign")) {
				if(property.f())
					return this.validateLessThanSign.ToString() ?? "";
				if(property != null)
					this.validateLessThanSign = property.b();
				return "";
			}
			if(property.e("AllowReservedCharacters")) {
				if(property.f()) {
					if(this.allowReservedCharacters)
						return "True";
					return "False";
				}
				if(property != null)
					this.allowReservedCharacters = property.b();
				return "";
			}
			if(property.e("TreatEntityAsText")) {
				if(property.f())
					return this.GetTreatEntityAsText().ToString() ?? "";
				if(property != null) {
					this.SetTreatEntityAsText(property.b());
				}
				return "";
			}
			#endregion
			return base.AccessSetting(property);
		}

		/// <summary>
		/// Get the value of the PreserveWhitespace property.
		/// When true, whitespace in an XML document is preserved (i.e., not trimmed).
		/// </summary>
		/// <returns></returns>
		protected internal bool GetPreserveWhitespace() {
			return this.preserveWhitespace;
		}

		/// <summary>
		/// Set the value of the PreserveWhitespace property.
		/// </summary>
		/// <param name="value"></param>
		protected internal void SetPreserveWhitespace(bool value) {
			this.preserveWhitespace = value;
		}

		private bool preserveWhitespace;

		/// <summary>
		/// Get the value of the TreatEntityAsText property
		/// When TreatEntityAsText is true, the parser does not resolve
		/// entities like &amp;lt; in text or attribute values and
		/// treats them as plain text.
		/// </summary>
		/// <returns></returns>
		protected internal bool GetTreatEntityAsText() {return this.treatEntityAsText; }

		/// <summary>
		/// Set the value of the TreatEntityAsText property
		/// </summary>
		/// <param name="value"></param>
		protected internal void SetTreatEntityAsText(bool value) {this.treatEntityAsText = value; }

		private bool treatEntityAsText;
		/// <summary>
		/// Get whether element names keep their prefixes when namespaces are not processed.
		/// </summary>
		/// <returns></returns>
		protected internal bool GetKeepRawNames() {
			return this.keepRawNames;
		}

		/// <summary>
		/// Set whether element names keep their prefixes when namespaces are not processed.
		/// </summary>
		/// <param name="value"></param>
		protected internal void SetKeepRawNames(bool value) {
			this.keepRawNames = value;
		}

		/// <summary>
		/// Get the value of the DisableEvalEntityEvent property.
		/// </summary>
		/// <returns></returns>
		protected internal bool GetEntityEvalDisabled() {
			return this.entityEvalDisabled;
		}

		/// <summary>
		/// Set the value of the DisableEvalEntityEvent property.
		/// </summary>
		/// <param name="value"></param>
		protected internal void SetEntityEvalDisabled(bool value) {
			this.entityEvalDisabled = value;
		}

		private bool entityEvalDisabled;
		/// <summary>
		/// Get whether attributes are reported raw instead of being collected.
		/// </summary>
		/// <returns></returns>
		protected internal bool GetRawMode() {
			return this.rawMode;
		}

		/// <summary>
		/// Set whether attributes are reported raw instead of being collected.
		/// </summary>
		/// <param name="value"></param>
		protected internal void SetRawMode(bool value) {
			this.rawMode = value;
		}

		private bool rawMode;
		/// <summary>
		/// Get the value of the StringProcessingOptions property.
		/// 
		/// Determines how the parser processes strings in an XML document.
		/// A value of 1 makes the parser decode the predefined and
		/// numeric entities.
		/// </summary>
		/// <returns></returns>
		protected internal int GetStringOptions() {
			return this.stringOptions;
		}

		/// <summary>
		/// Set the value of the StringProcessingOptions property.
		/// </summary>
		/// <param name="value"></param>
		protected internal void SetStringOptions(int value) {
			this.stringOptions = value;
		}

		private int stringOptions;


		/// <summary>
		/// Set the value of the CustomNamespace property.
		/// 
		/// Custom namespaces are in the form prefix:uri, where prefix matches
		/// are qualified namespace and uri is the full namespace URI.
		/// </summary>
		/// <param name="value"></param>
		public void AddCustomNamespace(string value) {
			int i = value.IndexOf(":", StringComparison.Ordinal);

			if(i > -1) {
				string nsPre = ByteUtility.RR(value, 0, i);
				string nsURI = ByteUtility.Qs(value, i + 1);

				NamespaceEntry ns = new NamespaceEntry(nsURI, nsPre);

				if(this.recordNamespaces) {
					this.NamespaceDecls.Add(ns);
				}

				// While elements are open, entries on the tag stack that have this prefix and an
				// empty URI get the URI. Otherwise the namespace is added to the current scope.
				if(this.tagStack.Count > 0) {
					System.Collections.IEnumerator myEnumerator = (System.Collections.IEnumerator) this.tagStack.GetEnumerator();
					while(myEnumerator.MoveNext()) {
						RouteEntry ebTag = (RouteEntry) myEnumerator.Current;
						//apply custom namespace if not already done
						if(ebTag.Tag.Equals(nsPre) && ebTag.Prefix.Equals("")) {
							ebTag.Prefix = nsURI;
						}
					}
				} else {
					//add to element stack
					this.namespaceScopes.AddItem(ns);
				}
			}
		}
		/// <summary>
		/// Get the value of the ResolveXPathOnSet property.
		/// </summary>
		/// <returns></returns>
		public bool GetResolveXPathOnSet() {
			return this.resolveXPathOnSet;
		}

		/// <summary>
		/// Set the value of the ResolveXPathOnSet property.
		/// When true, selecting an element stores its resolved XPath
		/// instead of the path that was passed in.
		/// </summary>
		/// <param name="value"></param>
		public void SetResolveXPathOnSet(bool value) {
			this.resolveXPathOnSet = value;
		}
		/// <summary>
		/// Set the value of the IgnoreBadAttributePrefixes property.
		/// </summary>
		/// <param name="value"></param>
		public void SetIgnoreBadAttributePrefixes(bool value) {
			// Bit 1 controls attribute prefixes and bit 2 controls element prefixes. The default
			// value 3 ignores both.
			this.prefixOptions = value ? this.prefixOptions | (int) 0x0001 : this.prefixOptions & ~( (int) 0x0001 );
		}

		/// <summary>
		/// Get the value of the IgnoreBadAttributePrefixes property.
		/// </summary>
		/// <returns></returns>
		public bool GetIgnoreBadAttributePrefixes() {
			return (this.prefixOptions & 0x0001) != 0;
		}

		/// <summary>
		/// Set the value of the IgnoreBadElementPrefixes property.
		/// </summary>
		/// <param name="value"></param>
		public void SetIgnoreBadElementPrefixes(bool value) {
			this.prefixOptions = value ? this.prefixOptions | (int) 0x0002 : this.prefixOptions & ~( (int) 0x0002 );
		}

		/// <summary>
		/// Get the value of the IgnoreBadElementPrefixes property.
		/// </summary>
		/// <returns></returns>
		public bool GetIgnoreBadElementPrefixes() {
			return (this.prefixOptions & 0x0002) != 0;
		}
		#endregion

		#region Get XML String methods
		/// <summary>
		/// Get the unparsed raw text.
		/// </summary>
		/// <returns></returns>
		public string TakeRawValue() {
			return this.TextBuffer.ToString(this.rawStart, this.rawEnd - this.rawStart);
		}

		/// <summary>
		/// Return the pending text content.
		/// </summary>
		/// <returns></returns>
		public string TakeValue() {
			return this.TextBuffer.ToString(this.textStart, this.textEnd - this.textStart);
		}
		/// <summary>
		/// Return the text of the current token.
		/// </summary>
		/// <returns></returns>
		public string TakeName() {
			return this.TextBuffer.ToString(this.tokenStart, this.tokenEnd - this.tokenStart);
		}

		/// <summary>
		/// Return the value of the current token, including resolved entities.
		/// </summary>
		/// <returns></returns>
		public string TakeTextValue() {
			// When the value contained entities, the part after the last entity is appended before
			// the buffer is read. The slice is empty when the value ended on an entity.
			if(this.hasEntityValue) {
				if(this.tokenStart < this.tokenEnd)
					this.entityBuffer.NJ(this.TextBuffer.ToString(this.tokenStart, this.tokenEnd - this.tokenStart));
				return this.entityBuffer.e();
			}
			if(this.tokenEnd > this.tokenStart)
				return this.TextBuffer.ToString(this.tokenStart, this.tokenEnd - this.tokenStart);
			else
				return "";
		}

		/// <summary>
		/// Get the substring
		/// </summary>
		/// <param name="startIndex">Starting index</param>
		/// <param name="endIndex">Ending Index</param>
		/// <returns></returns>
		public string Slice(int startIndex, int endIndex) {
			return this.TextBuffer.ToString(startIndex, endIndex - startIndex);
		}

		#endregion

		#region other-methods

		private void Initialize() {
			this.OpenElements = new PathSegmentList();
			this.namespaceScopes = new LayeredList();
			this.AttributeList = new PathSegmentList();
			this.NamespaceDecls = new PathSegmentList();
			this.InitializeState();
		}

		/// <summary>
		/// This is where initialization code goes, used at constructor time
		/// and when the reader state is reset
		/// </summary>
		private void InitializeState() {
			this.state = 0;
			this.inScript = false;
			this.elementName = "";
			this.attributeName = "";
			this.position = 0;
			this.elementOffset = 0;
			this.rawStart = 0;
			this.rawEnd = 0;
			this.trimmedOffset = 0;
			this.textStart = 0;
			this.textEnd = 0;
			this.tokenStart = 0;
			this.tokenEnd = 0;
			this.entityStart = 0;
			this.entityEnd = 0;
			this.OpenElements.Clear();
			this.namespaceScopes.ResetAll();
			this.DocumentRoot = null;
			this.CurrentNode = null;
			this.AttributeList.Clear();
			this.NamespaceDecls.Clear();
			this.namePool = new StringPool();
			this.TextBuffer = new System.Text.StringBuilder();
			// Each reset starts again with utf-8 as the assumed encoding.
			this.b("utf-8");
		}
		/// <summary>
		/// Retrieve the value of the attribute (name) for the current element.
		/// If the attribute does not exist, "" returns.
		/// </summary>
		/// <param name="name">Attribute name</param>
		/// <returns></returns>
		internal string GetAttributeValue(string name) {
			for(int I = 0; I < this.AttributeList.Y(); I++) {
				AttributeNode b = (AttributeNode) this.AttributeList.k(I);
				if(b.n().Equals(name)) {
					return b.P();
				}
			}
			// With ErrorOnEmptyAttr on, a missing attribute throws error 107 instead of returning
			// "".
			if(this.errorOnEmptyAttr) {
				throw new CngException(107, "Attribute does not exist.");
			}
			return "";
		}
		/// <summary>
		/// Alias of GetAttributeValue.
		/// </summary>
		public string GetAttribute(string A) { return this.GetAttributeValue(A); }

		/// <summary>
		/// Add data to the parse document being worked on.
		/// </summary>
		/// <param name="t">The string to add to the parse document</param>
		public void AppendText(string t) {
			this.AppendTextRaw(t);
		}

		/// <summary>
		/// Add characters to the parse document being worked on.
		/// </summary>
		/// <param name="t">The char[] to add</param>
		/// <param name="u">The starting offset in char[]</param>
		/// <param name="ak">The number of characters to add after offset</param>
		public void AppendChars(char[] t, int u, int ak) {
			this.AppendCharBuffer(t, u, ak);
		}

		/// <summary>
		/// Resets the variables in the parser.
		/// </summary>
		public void ResetDocument() {
			this.ResetReaderState();
		}


		/// <summary>
		/// Check to see if the XPath exists.
		/// </summary>
		/// <param name="t"></param>
		/// <returns></returns>
		public bool HasNode(string t) {
			return this.NodeExists(t);
		}

		/// <summary>
		/// Attempt to select the given element by XPath
		/// __note:__ if the element does not exist, no error is thrown
		/// but the selection failed
		/// </summary>
		/// <param name="t">The path to the element.</param>
		/// <returns></returns>
		public bool TrySelect(string t) {
			if(t == null || t.Equals("") || t.Equals("."))
				return false;
			var u = this.DocumentRoot;
			if(u != null) {
				return this.SelectNode(t);
			}
			return false;
		}
		/// <summary>
		/// Set the value of the CacheContent property.
		/// </summary>
		/// <param name="value">True to keep the parsed text in the buffer</param>
		public void SetCacheContent(bool value) {
			this.cacheContent = value;
		}

		/// <summary>
		/// Get the value of the CacheContent property.
		/// </summary>
		/// <returns></returns>
		public bool GetCacheContent() {
			return this.cacheContent;
		}

		/// <summary>
		/// Retrieve the entire list of attributes of the current element.
		/// </summary>
		/// <returns></returns>
		public PathSegmentList GetAttributeList() {
			return this.AttributeList;
		}

		/// <summary>
		/// Add an attribute to the current attribute list.
		/// </summary>
		internal void AddAttribute(string t, string u, string ak, string am) {
			this.AttributeList.Add(new AttributeNode(t, u, ak, am));
		}
		/// <summary>
		/// Get the children of the current element.
		/// </summary>
		/// <returns></returns>
		public PathSegmentList GetNodeChildren() {
			if(this.CurrentNode == null)
				return new PathSegmentList();
			else
				return this.CurrentNode.c();
		}

		/// <summary>
		/// Get a list of all the namespaces.
		/// </summary>
		/// <returns></returns>
		public PathSegmentList GetNamespaceDecls() {
			return this.NamespaceDecls;
		}

		/// <summary>
		/// Get the extra characters allowed in names.
		/// </summary>
		/// <returns></returns>
		public string GetExtraNameChars() {
			if(this.extraNameChars != null)
				return this.extraNameChars;
			else
				return "";
		}
		private string extraNameChars;

		/// <summary>
		/// Set extra characters allowed in names, such as extra special characters.
		/// </summary>
		/// <param name="characters"></param>
		public void SetExtraNameChars(string characters) {
			if(characters == null || characters.Length == 0) {
				return;
			}
			this.CopyCharClasses();
			for(int I = 0; I < characters.Length; I++) {
				// The value 6 marks a character as both a name-start and a name character.
				this.charClasses[(int) characters[I]] |= 6;
			}
			this.extraNameChars = characters;
		}

		/// <summary>
		/// Get the extra whitespace characters.
		/// </summary>
		/// <returns></returns>
		public string GetExtraWhitespaceChars() {
			if(this.extraWhitespaceChars != null)
				return this.extraWhitespaceChars;
			else
				return "";
		}
		private string extraWhitespaceChars;

		/// <summary>
		/// Set white space characters.
		/// </summary>
		/// <param name="characters"></param>
		public void SetExtraWhitespaceChars(string characters) {
			if(characters == null || characters.Length == 0) {
				return;
			}
			this.CopyCharClasses();
			for(int I = 0; I < characters.Length; I++) {
				this.charClasses[(int) characters[I]] |= 1;
			}
			this.extraWhitespaceChars = characters;
		}

		/// <summary>
		/// Get the value of AllowLeadingDigit
		/// </summary>
		/// <returns></returns>
		public bool GetAllowLeadingDigit() {
			return this.allowLeadingDigit;
		}
		private bool allowLeadingDigit;

		/// <summary>
		/// Set the value of AllowLeadingDigit
		/// </summary>
		/// <param name="value"></param>
		public void SetAllowLeadingDigit(bool value) {
			if(value == true) {
				this.CopyCharClasses();
				// Digits gain the name-start bit. Setting this to false afterwards does not remove
				// it from the copied table.
				for(int I = '0'; I < '9' + 1; I++) {
					this.charClasses[I] |= 2;
				}
			}
			this.allowLeadingDigit = value;
		}


		/// <summary>
		/// Get whether newlines in text content are reported separately.
		/// </summary>
		/// <returns></returns>
		public bool GetTrackNewlines() {
			return this.trackNewlines;
		}

		/// <summary>
		/// Set whether newlines in text content are reported separately.
		/// </summary>
		/// <param name="value"></param>
		public void SetTrackNewlines(bool value) {
			this.trackNewlines = value;
		}

		/// <summary>
		/// Set whether the DOM tree is built.
		/// </summary>
		/// <param name="value">true to build the DOM tree</param>
		public void SetBuildDom(bool value) {
			// Building the DOM forces namespace processing and content caching, because node
			// offsets index into the full buffer. Turning it off also stops caching.
			this.buildDom = value;
			if(value == true) {
				this.namespaceMode = true;
				this.cacheContent = true;
			} else {
				this.cacheContent = false;
			}
		}
		/// <summary>
		/// Set whether namespaces and element balance are processed.
		/// </summary>
		/// <param name="value">true to process namespaces and check balance,
		/// false to parse leniently.</param>
		public void SetNamespaceMode(bool value) {
			this.namespaceMode = value;
		}
		/// <summary>
		/// Get the current read position in the buffer.
		/// </summary>
		/// <returns>The current read position.</returns>
		public int GetReadPosition() {
			return this.position;
		}

		/// <summary>
		/// Add data to the parse document being worked on and parse it.
		/// </summary>
		/// <param name="data">the string to add to the parse document</param>
		public void AppendTextRaw(string data) {
			this.cachedXPath = "";
			if(this.cacheContent) {

				this.TextBuffer.Append(data);
			} else {
				// When content is not cached, already handled text is removed before the new data
				// is appended. The buffer then holds only what is still pending, plus the new
				// chunk.
				this.TrimBuffer();
				this.TextBuffer.Append(data);
			}
			int n = data.Length;
			// Parsing runs up to the old position plus the added length. The trim may have lowered
			// position, so the target is computed after it and not from the old buffer length.
			this.Advance(this.position + n);
		}

		/// <summary>
		/// Add characters to the parse document being worked on and parse them.
		/// </summary>
		/// <param name="data">The char[] to add</param>
		/// <param name="offset">The starting offset in char[]</param>
		/// <param name="length">The number of characters to add after offset</param>
		public void AppendCharBuffer(char[] data, int offset, int length) {
			if(data == null || offset < 0) {
				return;
			}
			this.cachedXPath = "";
			// A length that runs past the end of the array is clipped to the characters that are
			// actually available. A negative offset or a null array is ignored earlier without any
			// error.
			if(offset + length > data.Length) {
				length = data.Length - offset;
			}
			if(this.cacheContent) {
				this.TextBuffer.Append(data, offset, length);
			} else {
				this.TrimBuffer();
				this.TextBuffer.Append(data, offset, length);
			}
			this.cachedXPath = "";
			// As in AppendTextRaw, the target offset is taken after TrimBuffer, so it stays
			// relative to the shortened buffer.
			this.Advance(this.position + length);
		}
		/// <summary>
		/// Flushes pending text and resets the variables in the parser.
		/// </summary>
		public void ResetReaderState() {
			// In a text state with no pending range, the text runs up to the current position, so
			// trailing text is flushed before the reset.
			if(this.textStart >= this.textEnd) {
				if(this.state == 8 || this.state == 0 || this.state == 14) {
					this.textEnd = this.position;
				}
			}
			this.FlushText(0);
			this.InitializeState();
			this.lastXPath = "";
			this.cachedXPath = "";
			this.cachedNode = null;
			this.f((Exception) null);
		}

		/// <summary>
		/// Get the complete text (including tags) of the current element.
		/// </summary>
		/// <returns></returns>
		public string GetCachedContent() {
			if(this.CurrentNode == null || !this.cacheContent) {
				return "";
			}
			return this.SubstringAt(this.CurrentNode.t, this.CurrentNode.J);
		}

		/// <summary>
		/// Get the inner content of the current element.
		/// </summary>
		/// <returns></returns>
		public string GetXContents() {
			if(this.CurrentNode == null || !this.cacheContent) {
				return "";
			}
			return this.SubstringAt(this.CurrentNode.Y, this.CurrentNode.bsr);
		}

		/// <summary>
		/// Gets the substring of the parse document from startIndex to endIndex.
		/// </summary>
		/// <param name="startIndex"></param>
		/// <param name="endIndex"></param>
		/// <returns></returns>
		public string SubstringAt(int startIndex, int endIndex) {
			return this.TextBuffer.ToString(startIndex, endIndex - startIndex);
		}

		/// <summary>
		/// Get the name of the current element.
		/// </summary>
		/// <returns></returns>
		public string GetCurrentNodeName() {
			if(this.CurrentNode == null) {
				return "";
			}
			return this.CurrentNode.L();
		}
		/// <summary>
		/// Gets the text of the current element.
		/// </summary>
		/// <returns></returns>
		public string GetCurrentNodeText() {
			if(this.CurrentNode == null) {
				return "";
			}
			return this.CurrentNode.O();
		}
		/// <summary>
		/// Gets the name of the parent of the current element.
		/// </summary>
		/// <returns></returns>
		public string GetParentNodeName() {
			if(this.CurrentNode == null || this.CurrentNode.k() == null) {
				return "";
			}
			return this.CurrentNode.k().L();
		}

		/// <summary>
		/// Gets the depth of the current element.
		/// </summary>
		/// <returns></returns>
		public int GetCurrentNodeDepth() {
			if(this.CurrentNode == null) {
				return 0;
			}
			return this.CurrentNode.w();
		}
		/// <summary>
		/// Gets the namespace of the current element.
		/// </summary>
		/// <returns></returns>
		public string GetCurrentNodeNamespace() {
			if(this.CurrentNode == null) {
				return "";
			}
			return this.CurrentNode.T();
		}
		/// <summary>
		/// Gets the text content collected for the current element.
		/// </summary>
		/// <returns></returns>
		public string GetCurrentNodeContent() {
			if(this.CurrentNode == null) {
				return "";
			}
			return this.CurrentNode.j.ToString();
		}
		/// <summary>
		/// Gets the last selected xpath.
		/// </summary>
		/// <returns></returns>
		public string GetLastValue() {
			return this.lastXPath;
		}

		/// <summary>
		/// Check to see if this xpath exists.
		/// </summary>
		/// <param name="t"></param>
		/// <returns></returns>
		public bool NodeExists(string t) {
			if(t == null || t.Equals("") || t.Equals(".")) {
				return false;
			}
			var u = this.DocumentRoot;
			if(u != null) {
				return this.FindNode(t) != null;
			}
			return false;
		}

		/// <summary>
		/// Get a reference to an element based on its XPath.
		/// </summary>
		/// <param name="t"></param>
		/// <returns></returns>
		public ElementNode FindNode(string t) {
			// The cache is used only for absolute paths. A relative path depends on the current
			// node and is always resolved again.
			if(t.Equals(this.cachedXPath) && this.cachedXPath.StartsWith("/", StringComparison.Ordinal)) {
				return this.cachedNode;
			}
			this.cachedXPath = t;
			bool u = false;
			if(t.StartsWith("/", StringComparison.Ordinal)) {
				u = true;
				t = ByteUtility.Qs(t, 1);
			}
			ElementNode ak = null;
			// A relative path starts from the current node, or from the root when there is no
			// current node.
			if(u || this.CurrentNode == null) {
				ak = this.DocumentRoot;
			} else {
				ak = this.CurrentNode;
			}
			PathTokenizer am = new PathTokenizer(t, "/");
			if(am.T() && ak != null)
				ak = ak.a(am, u);
			this.cachedNode = ak;
			return ak;
		}
		/// <summary>
		/// Verify the validity of an xpath.
		/// </summary>
		/// <param name="t"></param>
		public void ValidateXPath(string t) {
			if(t == null || t.Equals("") || t.Equals(".")) {
				return;
			}
			if(!this.SelectNode(t)) {
				throw new CngException(207, "Invalid XPath.");
			}
		}

		/// <summary>
		/// Set the current element to be the element specified by the xpath.
		/// </summary>
		/// <param name="t"></param>
		/// <returns></returns>
		public bool SelectNode(string t) {
			if(t == null || t.Equals("") || t.Equals(".")) {
				return false;
			}
			ElementNode u = this.DocumentRoot;
			if((u) == null) {
				// Path lookups require a built tree, and otherwise raise error 210.
				throw new CngException(210, "DOM tree unavailable (set BuildDOM to true and reparse).");
			}
			u = this.FindNode(t);
			if(u != null) {
				this.CurrentNode = u;
				// Selecting a node also switches the attribute and namespace lists to those stored
				// on that node.
				this.AttributeList = this.CurrentNode.x;
				this.NamespaceDecls = this.CurrentNode.bsq;
				if(this.resolveXPathOnSet) {
					t = u.X();
				}
				this.lastXPath = t;
			}
			return u != null;
		}
		/// <summary>
		/// Lenient when namespaces are off or reserved characters are allowed. Strict character
		/// checks apply only in the other case.
		/// </summary>
		private bool IsLenient() {
			return !this.namespaceMode || this.allowReservedCharacters;
		}
		/// <summary>
		/// Add resolved entity text to the TextEvent stream.
		/// </summary>
		/// <param name="t"></param>
		private void EmitEntityText(string t) {
			if(t.Length <= 0)
				return;
			this.NotifyText(t);
			if(this.buildDom) {
				if(this.CurrentNode != null) {
					this.CurrentNode.j += t;
				}
			}
			// Both ranges are marked as consumed, so the entity text is not reported again by the
			// next flush.
			this.rawStart = this.rawEnd;
			this.textStart = this.textEnd;
		}

		/// <summary>
		/// Sends the pending text content to the handler.
		/// 0 = normal text content, 1 = text after an end tag,
		/// 2 = text followed by whitespace before a tag,
		/// 3 = text followed by whitespace before a newline.
		/// </summary>
		/// <param name="t"></param>
		private void FlushText(int t) {
			// When no text is pending, only textStart moves forward. This does not happen in state
			// 8 unless whitespace is preserved, so whitespace after a tag stays available for the
			// next flush.
			if(this.textStart >= this.textEnd) {
				if(this.preserveWhitespace || this.state != 8) {
					this.textStart = this.position;
				}
				return;
			}
			string u;
			int ak;
			switch(t) {
			case 0: //handle normal text content
				u = this.TakeValue();
				this.NotifyText(u);
				if(this.buildDom) {
					if(this.CurrentNode != null) {
						this.CurrentNode.j += u;
					}
				}
				break;
			case 1://handle text content after an End Element tag
				this.NotifyTextRun(this.TakeValue());
				break;
			case 2: //handle whitespace prepending text content
				ak = this.textEnd;
				if(!this.preserveWhitespace) {
					// Mode 2 splits trailing whitespace off the text. Without PreserveWhitespace,
					// "ab  " is reported as "ab" through the text event and "  " through the
					// text-run event.
					while(ak > this.textStart && ( this.charClasses[(int) this.TextBuffer[ak - 1]] & 0X0001 ) != 0) {
						ak--;
					}
				}
				if(ak > this.textStart) {
					u = this.TextBuffer.ToString(this.textStart, ak - this.textStart);
					this.NotifyText(u);
					if(this.buildDom) {
						if(this.CurrentNode != null) {
							this.CurrentNode.j += u;
						}
					}
				}
				if(ak < this.textEnd) {
					this.NotifyTextRun(this.TextBuffer.ToString(ak, this.textEnd - ak));
				}
				break;
			case 3: //handle whitespace after text content
				ak = this.textEnd;
				while(ak > this.textStart && ( this.charClasses[(int) this.TextBuffer[ak - 1]] & 0X0001 ) != 0) {
					ak--;
				}
				if(ak > this.textStart) {
					u = this.TextBuffer.ToString(this.textStart, ak - this.textStart);
					this.NotifyText(u);
					this.rawStart = this.rawEnd;
					if(this.buildDom) {
						if(this.CurrentNode != null) {
							this.CurrentNode.j += u;
						}
					}
				}
				// Mode 3 returns early. textStart stays at the trimmed whitespace, so that
				// whitespace is carried into the next text run.
				this.textStart = ak;
				return;
			}
			this.rawStart = this.rawEnd;
			this.textStart = this.textEnd;
		}

		private void DecodeEntity(System.Text.StringBuilder sb, int sI, int eI, BlobWriter data) {
			int len = eI - sI;
			if(len == 2 && sb[sI] == 'l' && sb[sI + 1] == 't') {
				data.NJ('<');
				return;
			} else if(len == 2 && sb[sI] == 'g' && sb[sI + 1] == 't') {
				data.NJ('>');
				return;
			} else if(len == 3 && sb[sI] == 'a' && sb[sI + 1] == 'm' && sb[sI + 2] == 'p') {
				data.NJ('&');
				return;
			} else if(len == 4 && sb[sI] == 'a' && sb[sI + 1] == 'p' && sb[sI + 2] == 'o' && sb[sI + 3] == 's') {
				data.NJ('\'');
				return;
			} else if(len == 4 && sb[sI] == 'q' && sb[sI + 1] == 'u' && sb[sI + 2] == 'o' && sb[sI + 3] == 't') {
				data.NJ('"');
				return;
			} else if(len > 0 && sb[sI] == '#') {
				try {
					if(sb[sI + 1] == 'x') {
						data.NJ((char) ByteUtility.vu(sb.ToString(sI + 2, eI - ( sI + 2 ))));
					} else {
						data.NJ((char) Int32.Parse(sb.ToString(sI + 1, eI - ( sI + 1 ))));
					}
				} catch(Exception) {
				}
			}
		}

		private string ResolveEntity(char t) {
			var u = new BlobWriter(16);
			if(this.buildDom || this.stringOptions == 1) {
				// decode the entity if it has an alias
				this.DecodeEntity(this.TextBuffer, this.entityStart, this.entityEnd, u);
			}
			// When no predefined or numeric entity was decoded, the original text is kept as
			// "&name", followed by ';' if that ended the entity.
			if(u.b() == 0) {
				var ak = this.Slice(this.entityStart, this.entityEnd);
				// In strict mode, text after '&' that the ByteUtility.vp check matches raises
				// error 204.
				if(!this.IsLenient()) {
					if(ByteUtility.vp(ak)) {
						throw new CngException(204, "Unescaped character " + this.TextBuffer[this.entityStart - 1] + " in the XML");
					}
				}
				u.NJ('&');
				u.NJ((ak));
				if(t == ';') {
					u.NJ(t);
				}
			}
			// The handler may still replace the value, whether it was decoded or kept as written.
			if(!this.entityEvalDisabled) {
				var ak = this.Slice(this.entityStart, this.entityEnd);
				this.ExpandEntity(ak, u);
			}
			return u.e();
		}

		private void EndElementName() {
			this.elementName = this.namePool.Intern(this.TextBuffer, this.tokenStart, this.tokenEnd);
			this.tokenStart = this.position;
			this.attributeName = "";
			if(this.namespaceMode) {
				this.namespaceScopes.BeginScope();
				this.OpenElements.T(this.elementName);
			}
		}

		private void EndAttributeName() {
			this.attributeName = this.namePool.Intern(this.TextBuffer, this.tokenStart, this.tokenEnd);
			this.tokenStart = this.position;
		}

		private void EndAttribute() {
			// An attribute whose name starts with "xmlns" declares a namespace and is not added to
			// the attribute list. A plain "xmlns" declares the default prefix "".
			if(this.namespaceMode && this.attributeName.StartsWith("xmlns", StringComparison.Ordinal)) {
				string ns = "";
				int i1 = this.attributeName.IndexOf(":", StringComparison.Ordinal);
				if(i1 > 0) {
					ns = ByteUtility.Qs(this.attributeName, i1 + 1);
				}

				//namespace and prefix in our object model
				string URI = this.TakeName();
				NamespaceEntry n = new NamespaceEntry(URI, ns);
				if(this.recordNamespaces) {
					this.NamespaceDecls.Add(n);
				}
				this.namespaceScopes.AddItem(n);
				// Attributes read earlier in the same tag that use the newly declared prefix are
				// updated with the URI, so the order of attributes does not matter.
				for(int i = 0; i < this.AttributeList.Y(); i++) {
					AttributeNode a = (AttributeNode) this.AttributeList.s(i);
					if(a != null && ns.Equals(a.s())) {
						//applying custom namespace...
						a.j(URI);
					}
				}

				this.NotifyPrefixMapping(ns, URI);
			} else if(this.rawMode) {
				this.NotifyAttributeRaw(this.attributeName, this.TakeTextValue());
			} else {
				RouteEntry aTag;
				try {
					aTag = this.ResolveAttributeName(this.attributeName);
				}
				catch(CngException) {
					aTag = new RouteEntry(this.attributeName);
				}
				this.AddAttribute(aTag.Key, aTag.Prefix, aTag.Tag, this.TakeTextValue());
			}
			this.attributeName = "";
			this.tokenStart = this.position;
			// The entity flag is cleared so the next attribute does not reuse the text built for
			// this one.
			this.hasEntityValue = false;
		}


		///<summary>
		///Handles an empty element tag: the start event is sent, followed by the end event.
		///</summary>
		private void HandleEmptyElement() {
			this.HandleStartElement(true);
			this.HandleEndElement(true);
		}

		/// <summary>
		/// This is where all element start tags are handled.
		/// </summary>
		/// <param name="t"></param>
		private void HandleStartElement(bool t) {
			// SCRIPT is matched by name with ByteUtility.QK, and from then on markup inside is
			// read as text.
			if(this.elementName.Length == 6 && ByteUtility.QK("SCRIPT", this.elementName)) {
				this.inScript = true;
			}
			if(this.buildDom || this.namespaceMode) {
				RouteEntry aTag;

				if(this.namespaceMode) {
					aTag = this.ResolveTag(this.elementName, true);
				} else {
					aTag = new RouteEntry(this.keepRawNames ? this.elementName : this.StripPrefix(this.elementName));
				}

				this.NotifyStartElement(aTag.Prefix, aTag.Key, this.elementName, t);

				if(this.buildDom) {
					this.CurrentNode = new ElementNode(this.CurrentNode, aTag, this.AttributeList, this.NamespaceDecls, this.elementOffset, this.position);
					if(this.CurrentNode.k() == null) {
						this.DocumentRoot = this.CurrentNode;
					} else {
						this.CurrentNode.k().n(this.CurrentNode);
					}

					// A new node may now match a cached path that failed earlier, so a cached miss
					// is dropped.
					if(this.cachedNode == null && this.cachedXPath != null && this.cachedXPath.Length > 0) {
						this.cachedXPath = "";
					}
				}
			} else {
				this.NotifyStartElement("", this.keepRawNames ? this.elementName : this.StripPrefix(this.elementName), this.elementName, t);
			}
			this.rawStart = this.rawEnd;
		}

		/// <summary>
		/// This is where the end tags get handled.
		/// </summary>
		private void HandleEndElement(bool t) {
			this.FlushText(0);
			string u = t ? this.elementName : this.namePool.Intern(this.TextBuffer, this.tokenStart, this.tokenEnd);
			if(this.inScript && ByteUtility.QK(u, "SCRIPT")) {
				this.inScript = false;
			}
			if(this.buildDom || this.namespaceMode) {
				RouteEntry aTag;
				if(this.namespaceMode) {
					aTag = this.ResolveTag(u, false);
				} else {
					aTag = new RouteEntry(this.keepRawNames ? u : this.StripPrefix(u));
				}
				ElementNode processedEle = null;
				if(this.buildDom && this.CurrentNode != null) {
					this.CurrentNode.J = this.position;
					if(t) {
						// For an empty element the inner content is zero-length, so the inner end
						// equals the inner start.
						this.CurrentNode.bsr = this.CurrentNode.Y;
					} else {
						this.CurrentNode.bsr = this.elementOffset;
					}
					// With PreserveWhitespace on, an element that has no collected text but only
					// whitespace between its tags gets that whitespace as its text.
					if(this.preserveWhitespace && this.CurrentNode.u().Length == 0 && this.CurrentNode.bsr > this.CurrentNode.Y) {
						bool t1 = true;
						for(int tI = this.CurrentNode.Y; t1 && tI < this.CurrentNode.bsr; tI++) {
							if(( this.charClasses[(int) this.TextBuffer[tI]] & 0X0001 ) == 0) {
								t1 = false;
							}
						}
						string txt = this.SubstringAt(this.CurrentNode.Y, this.CurrentNode.bsr);
						if(t1) {
							this.CurrentNode.m(txt);
						}
					}
				}
				// The parent is taken before the end event is raised. After the event, the current
				// node returns to the parent.
				processedEle = this.CurrentNode == null ? null : this.CurrentNode.k();
				this.NotifyEndElement(aTag.Prefix, aTag.Key, u, t);
				if(this.buildDom && processedEle != null)
					this.CurrentNode = processedEle;
				if(this.namespaceMode) {
					// Each end tag must match the innermost open element name. Otherwise error 201
					// is raised, after the end event has already been sent.
					if(this.OpenElements.e() || !u.Equals(this.OpenElements.v())) {
						throw new CngException(201, "Unbalanced element tag: " + u);
					}
					this.OpenElements.d(this.OpenElements.Y() - 1);
					// Prefixes declared on the closing element are reported as going out of scope
					// before their scope is removed.
					System.Collections.Generic.List<NamespaceEntry> pendingNs = this.namespaceScopes.GetCurrentList();
					if(pendingNs != null) {
						NamespaceEntry n = null;
						for(int I = 0; I < pendingNs.Count; I++) {
							n = pendingNs[I];
							this.NotifyNamespaceEnd(n.X());
						}
					}
					this.namespaceScopes.EndScope();
				}
			} else {
				this.NotifyEndElement("", this.keepRawNames ? u : this.StripPrefix(u), u, t);
			}
			this.tokenStart = this.position;
			this.rawStart = this.rawEnd;
		}
		/// <summary>
		/// This is where comment tags get handled
		/// </summary>
		private void HandleComment() {
			this.FlushText(0);
			this.EmitCommentText(this.TakeName());
			this.rawStart = this.rawEnd;
		}

		/// <summary>
		/// This is where process instructions are handled. Their attributes
		/// are collected and the encoding is remembered.
		/// </summary>
		private void HandleProcessingInstruction() {
			this.FlushText(0);
			string u;
			if(this.tokenStart < this.tokenEnd)
				u = this.Slice(this.tokenStart, this.tokenEnd);
			else
				u = "";
			int ak = u.IndexOf(" ", StringComparison.Ordinal);
			if(ak > -1) {
				string q = ByteUtility.Qs(u, ak + 1);
				PatternMatch am = attributePattern.P(q);
				if(am.P()) {
					do {
						string aq = am.P(1); //attribute name
						string au = am.P(3); //attribute value
						// The encoding value is recorded, and all pairs are also collected as
						// attributes or reported raw.
						if(ByteUtility.QK(aq, "encoding")) {
							this.encoding = au;
						}
						if(this.rawMode) {
							this.NotifyAttributeRaw(aq, au);
						} else {
							this.AttributeList.Add(new AttributeNode(aq, "", "", au));
						}
					} while(am.w());
				}
			}
			this.NotifyProcessingInstruction(u);
			// The pairs from the processing instruction are cleared after the event, so the next
			// element does not inherit them.
			if(!this.rawMode) {
				this.AttributeList.Clear();
			}
			this.rawStart = this.rawEnd;
			this.tokenStart = this.position;
		}

		/// <summary>
		/// This is where &lt;!...&gt; markup declarations are handled.
		/// </summary>
		private void HandleDocType() {
			this.FlushText(0);
			this.EmitDocType(this.TakeName());
			this.rawStart = this.rawEnd;
		}

		private void HandleDeclaration() {
			string u = this.TakeName();
			string ak = "";
			if(this.textEnd > this.textStart) {
				ak = this.TakeValue();
			}
			this.EmitDeclaration(u.Trim(), ak);
			if(this.buildDom) {
				// Only a declaration with this exact name adds its value to the current node's
				// text.
				if(u.Equals("EVDEFEN") && this.CurrentNode != null) {
					this.CurrentNode.j += ak;
				}
			}
			this.rawStart = this.rawEnd;
			this.textStart = this.position;
			this.tokenStart = this.position;
		}

		/// <summary>
		/// This handles all of the element tag name resolution.  By having this
		/// extra method, the other methods can call the tag resolution less
		/// often.
		/// </summary>
		/// <param name="t"></param>
		/// <param name="u"></param>
		/// <returns></returns>
		private RouteEntry ResolveTag(string t, bool u) {
			RouteEntry ak = null;
			if(u) {
				ak = this.ResolveElementName(t);
				this.tagStack.Push(ak);
			} else {
				try {
					ak = this.tagStack.Peek();
				}
				catch(Exception e) {
					// Peek on an empty stack throws InvalidOperationException. That case is
					// reported as an unbalanced end tag.
					throw new CngException(201, "Unbalanced element tag: " + t);
				}
				// An end tag reuses the resolution pushed by its start tag when the raw names
				// match. A mismatched name is resolved again and the stack is left unchanged.
				if(ak.Source.Equals(t)) {
					this.tagStack.Pop();
				} else {
					ak = this.ResolveElementName(t);
				}
			}
			return ak;
		}

		/// <summary>
		/// Name resolution function.
		/// </summary>
		/// <param name="t"></param>
		/// <returns></returns>
		private RouteEntry ResolveElementName(string t) {
			string H = t;
			int i = H.IndexOf(':');
			string k, I;
			if(i > 0) {
				k = ByteUtility.Qs(H, i + 1);
				I = ByteUtility.RR(H, 0, i);
			} else {
				k = H;
				I = "";
			}
			// A name without a prefix is looked up under "". A missing default namespace therefore
			// follows the same IgnoreBadElementPrefixes rule as a missing prefix.
			string J = this.ResolveElementNamespace(I);
			return new RouteEntry(I, k, J, t);
		}
		/// <summary>
		/// Resolve the element's namespace.
		/// </summary>
		/// <param name="t"></param>
		/// <returns></returns>
		private string ResolveElementNamespace(string t) {
			NamespaceEntry m = this.namespaceScopes.FindByKey(t);
			if(m == null) {
				string errorMsg = "Unknown element prefix (can't find namespace).";
				// When bad element prefixes are ignored, the error is only reported to the handler
				// and the namespace becomes "".
				if(this.GetIgnoreBadElementPrefixes()) {
					this.RaiseError(202, errorMsg);
					return "";
				}
				throw new CngException(202, errorMsg);
			}
			return m.X();
		}

		/// <summary>
		/// Resolve the attribute's namespace.
		/// </summary>
		/// <param name="t"></param>
		/// <returns></returns>
		private string ResolveAttributeNamespace(string t) {
			if(t == null || t.Length == 0) {
				return "";
			}
			NamespaceEntry m = this.namespaceScopes.FindByKey(t);
			if(m == null) {
				string errorMsg = "Unknown attribute prefix (can't find namespace).";
				if(this.GetIgnoreBadAttributePrefixes()) {
					this.RaiseError(203, errorMsg);
					return "";
				}
				throw new CngException(203, errorMsg);
			}
			return m.X();
		}
		/// <summary>
		/// Remove the namespace prefix from a tag name.
		/// </summary>
		/// <param name="t"></param>
		/// <returns></returns>
		private string StripPrefix(string t) {
			int i = t.IndexOf(':');
			if(i > 0) {
				string tmp = ByteUtility.Qs(t, i + 1);
				return tmp;
			}
			return t;
		}

		/// <summary>
		/// Remove already processed text from the buffer when content is not cached.
		/// </summary>
		private void TrimBuffer() {
			// While the parser is outside a tag and pending text begins before rawStart, only the
			// text before textStart is dropped. The pending text survives the trim and can still
			// be flushed, and rawStart moves to textStart so the shift below uses the same amount.
			if(this.state == 0 && this.textStart < this.rawStart) {
				this.TextBuffer.Remove(0, this.textStart);
				this.rawStart = this.textStart;
				this.trimmedOffset += this.textStart;
			} else if(this.rawStart > 0) {
				// The removal is capped at the buffer length, so StringBuilder.Remove never gets a
				// count larger than the buffer.
				int n = this.rawStart < this.TextBuffer.Length ? this.rawStart : this.TextBuffer.Length;
				this.TextBuffer.Remove(0, n);
				this.trimmedOffset += n;
			}
			// Every offset that indexes the buffer is shifted down by the trimmed amount, so they
			// all stay valid against the shortened buffer. An offset that falls before rawStart is
			// clamped to zero rather than going negative. For example, with rawStart 40 and
			// position 55, position becomes 15 and rawStart is reset to 0.
			if(this.rawStart > 0) {
				this.tokenStart = this.tokenStart < this.rawStart ? 0 : this.tokenStart - this.rawStart;
				this.tokenEnd = this.tokenEnd < this.rawStart ? 0 : this.tokenEnd - this.rawStart;
				this.textStart = this.textStart < this.rawStart ? 0 : this.textStart - this.rawStart;
				this.textEnd = this.textEnd < this.rawStart ? 0 : this.textEnd - this.rawStart;
				this.rawEnd = this.rawEnd < this.rawStart ? 0 : this.rawEnd - this.rawStart;
				this.position = this.position < this.rawStart ? 0 : this.position - this.rawStart;
				this.elementOffset = this.elementOffset < this.rawStart ? 0 : this.elementOffset - this.rawStart;
				this.entityStart = this.entityStart < this.rawStart ? 0 : this.entityStart - this.rawStart;
				this.entityEnd = this.entityEnd < this.rawStart ? 0 : this.entityEnd - this.rawStart;
				// Only an open node whose inner end (bsr) is still zero gets its start offset
				// shifted. Its whitespace-only content is measured from Y once the end tag
				// arrives, so Y must follow the trimmed buffer.
				if(this.preserveWhitespace && this.buildDom && this.CurrentNode != null && this.CurrentNode.bsr == 0 && this.CurrentNode.Y >= this.rawStart) {
					this.CurrentNode.Y -= this.rawStart;
				}
				this.rawStart = 0;
			}
		}
		/// <summary>
		/// Splits an attribute name into prefix and local name and resolves its namespace.
		/// </summary>
		/// <param name="t"></param>
		/// <returns></returns>

		private RouteEntry ResolveAttributeName(string t) {
			string uri = t;
			string localName = "";
			string prefix = "";
			int loc = t.IndexOf(':');
			if(loc > 0) {
				prefix = ByteUtility.RR(t, 0, loc);
				if(prefix.Equals("xml")) {
					localName = "http://www.w3.org/XML/1998/namespace";
				}
				uri = ByteUtility.Qs(t, loc + 1);
			}
			// The namespace is looked up from the prefix. Attributes without a prefix always get
			// "" as their namespace.
			if(!prefix.Equals("xml")) {
				localName = this.ResolveAttributeNamespace(prefix);
			}
			return new RouteEntry(prefix, uri, localName, t);
		}
		/// <summary>
		/// Parses the buffer up to the given offset.
		/// </summary>
		/// <param name="t"></param>
		private void Advance(int t) {
			this.ParseTo(t);
			if(this.checkPendingException) {
				this.T();
			}
		}
		/// <summary>
		/// Runs the parser state machine over the buffer up to the given offset.
		/// </summary>
		/// <param name="t"></param>
		private void ParseTo(int t) {
			while(true) {
				if(this.position == t)
					return;
				// The state machine reads one character per step and may return in the middle of
				// any construct when the chunk ends. The state field together with the offsets
				// carries all context into the next call, so each state must leave them resumable.
				char u = this.TextBuffer[this.position++];
				switch(this.state) {
				case 8: // after a tag
				case 0: //outside-tag
					// State 8 follows a tag. Leading whitespace is skipped, and the text run that
					// came after the tag is flushed with mode 1, but only if a tag follows or
					// whitespace is not preserved.
					if(this.state == 8) {
						while((this.charClasses[(int) u] & 0X0001) != 0) {
							if(this.position == t) {
								return;
							}
							u = this.TextBuffer[this.position++];
						}
						if(u == '<' || !this.preserveWhitespace) {
							this.rawEnd = this.position - 1;
							this.textEnd = this.position - 1;
							this.tokenStart = this.position - 1;
							//Handle the pending text event input since there would be no others needing to be handled.
							this.FlushText(1);
						}
						this.state = 0;
					}
					while(true) {
						// The text before '&' is closed at the ampersand, and entityStart points
						// just past it. State 14 then collects the entity name up to the first
						// character that is not a name character and not '#'.
						if(u == '&' && !this.treatEntityAsText) {
							this.textEnd = this.position - 1;
							this.entityStart = this.position;
							this.state = 14;
							break;
						}
						if(u == '<') { //start of a new event
							this.rawEnd = this.position - 1;
							this.textEnd = this.position - 1;
							this.tokenStart = this.position;
							// Mode 2 splits trailing whitespace off the pending text and reports
							// it through the text-run event, so indentation before a tag is kept
							// apart from the content.
							this.FlushText(2);
							this.state = 2;
							// In raw mode attributes are reported as they are read, so no new list
							// is needed. In the other mode each tag starts with a fresh list, so
							// the previous element keeps its own list.
							if(!this.rawMode) {
								//start a new scratch table of attributes
								this.AttributeList = new PathSegmentList();
							}
							break;
						}
						// With newline tracking on, each newline flushes the text seen so far. The
						// trailing whitespace of that line goes through mode 3, and textStart
						// stays at the first trimmed whitespace character.
						if(u == '\n' && this.trackNewlines) {
							this.rawEnd = this.position;
							this.textEnd = this.position;
							this.FlushText(3);
						}
						if(this.position == t) {
							return;
						}
						u = this.TextBuffer[this.position++];
					}
					break;
				case 14: // Entity in non-attribute values
					while(true) {
						// An entity ends at the first character that is neither a name character
						// nor '#'. That character may be ';' or something else, for example "&amp
						// " in loose markup.
						if((this.charClasses[(int) u] & 0X0004) == 0 && u != '#') {
							this.rawEnd = this.position;
							this.entityEnd = this.position - 1;
							// The text before the entity is flushed first, so handlers receive the
							// text and the entity's expansion in document order.
							this.FlushText(0);
							string ak = this.ResolveEntity(u);

							this.textEnd = this.position;
							this.EmitEntityText(ak);
							this.state = 0;
							// When the entity was not closed by ';', the terminator belongs to the
							// following text and is read again. textStart is moved back by one so
							// the terminator is included in the next text run.
							if(u != ';') {
								--this.textStart;
								--this.position;
							}
							break;
						}
						if(this.position == t) {
							return;
						}
						u = this.TextBuffer[this.position++];
					}
					break;
				case 15: // Entity in unquoted attribute values
					while(true) {
						if((this.charClasses[(int) u] & 0X0004) == 0 && u != '#') {
							this.rawEnd = this.position;
							this.entityEnd = this.position - 1;
							string ak = this.ResolveEntity(u);

							// In an unquoted value, the text read before the entity is added to
							// entityBuffer before the expansion. TakeTextValue later appends only
							// the part that comes after the last entity.
							if(this.tokenEnd > this.tokenStart)
								this.entityBuffer.NJ(this.Slice(this.tokenStart, this.tokenEnd));
							this.entityBuffer.NJ(ak);
							this.state = 7;
							if(u == ';') {
								this.tokenStart = this.position;
							} else {
								// A terminator other than ';' is handed back to state 7, which
								// handles it as part of the value or as its end.
								this.position--;
							}
							break;
						}
						if(this.position == t) {
							return;
						}
						u = this.TextBuffer[this.position++];
					}
					break;
				case 16: // Entity in single quoted attribute values
					while(true) {
						if((this.charClasses[(int) u] & 0X0004) == 0 && u != '#') {
							this.rawEnd = this.position;
							this.entityEnd = this.position - 1;
							string ak = this.ResolveEntity(u);

							this.entityBuffer.NJ(this.Slice(this.tokenStart, this.tokenEnd));
							this.entityBuffer.NJ(ak);
							// The value is rebuilt in entityBuffer. Setting tokenStart and
							// tokenEnd to entityEnd empties the pending slice, so the text already
							// copied is not copied again. After ';' the next slice starts past the
							// semicolon.
							this.tokenStart = this.tokenEnd = this.entityEnd;
							this.state = 11;
							if(u == ';') {
								this.tokenStart = this.position;
							} else {
								this.position--;
							}
							break;
						}
						if(this.position == t) {
							return;
						}
						u = this.TextBuffer[this.position++];
					}
					break;
				case 17: // Entity in double quoted attribute values
					while(true) {
						if((this.charClasses[(int) u] & 0X0004) == 0 && u != '#') {
							this.rawEnd = this.position;
							this.entityEnd = this.position - 1;
							string ak = this.ResolveEntity(u);

							this.entityBuffer.NJ(this.Slice(this.tokenStart, this.tokenEnd));
							this.entityBuffer.NJ(ak);
							this.tokenStart = this.tokenEnd = this.entityEnd;
							this.state = 12;
							if(u == ';') {
								this.tokenStart = this.position;
							} else {
								this.position--;
							}
							break;
						}
						if(this.position == t) {
							return;
						}
						u = this.TextBuffer[this.position++];
					}
					break;
				case 21: // <?
					while(true) {
						// The text of a processing instruction ends at "?>". tokenEnd excludes
						// both characters, and the handler parses the attribute-like pairs inside
						// it.
						if(u == '>' && this.TextBuffer[this.position - 2] == '?') {
							this.rawEnd = this.position;
							this.tokenEnd = this.position - 2;
							this.HandleProcessingInstruction();
							this.state = 8;
							break;
						}
						if(this.position == t) {
							return;
						}
						u = this.TextBuffer[this.position++];
					}
					break;
				case 19: // <!-
					if(u == '-') {
						this.tokenStart = this.position;
						this.state = 20;
					} else {
						this.state = 23;
					}
					break;
				case 20: // <!-- comment body
					while(true) {
						if(u == '-') {
							this.state = 30;
							break;
						}
						if(this.position == t) {
							return;
						}
						u = this.TextBuffer[this.position++];
					}
					break;
				case 30: // <!-- ... -
					if(u == '-')
						this.state = 31;
					else
						this.state = 20;
					break;
				case 31: // <!-- ... --
					// In HTML-comment mode, "--" inside a comment is allowed. A third '-' returns
					// to state 19 to look for another pair, and whitespace after "--" reports the
					// comment text read so far without leaving the comment.
					if(this.htmlComments) {
						if(u == '-') {
							this.state = 19;
							break;
						}
						if(char.IsWhiteSpace(u)) {
							if(this.TextBuffer[this.position - 3] == '-' && this.TextBuffer[this.position - 2] == '-') {
								this.rawEnd = this.position;
								this.tokenEnd = this.position - 3;
								this.HandleComment();
							}
							break;
						}
					}
					// Outside HTML-comment mode, "--" must be followed directly by '>'. Anything
					// else raises error 204.
					if(u != '>') {
						// error, invalid XML
						throw new CngException(204, "Invalid XML: extra characters in comment declaration.");
					}
					this.rawEnd = this.position;
					// The three characters "-->" are dropped from the comment text.
					this.tokenEnd = this.position - 3;
					this.HandleComment();
					this.textStart = this.position;
					this.state = 8;
					break;
				case 22: // <!
					if(u == '-') {
						this.state = 19;
					} else if(u == '>') {
						this.textStart = this.position;
						this.state = 8;
					} else if(u == '[') {
						this.tokenStart = this.position;
						this.state = 25;
					} else {
						this.state = 23;
					}
					break;
				case 25: // <![
					while(true) {
						if(u == '[') {
							this.state = 24;
							this.textStart = this.position;
							this.tokenEnd = this.position - 1;
							break;
						}
						// A "<![" section that closes with "]>" before a second '[' is reported as
						// a declaration that carries only a name.
						if(u == '>' && this.TextBuffer[this.position - 2] == ']') {
							this.rawEnd = this.position;
							this.tokenEnd = this.position - 2;
							this.HandleDeclaration();
							this.state = 0;
							break;
						}
						if(this.position == t) {
							return;
						}
						u = this.TextBuffer[this.position++];
					}
					break;
				case 24: // <![EVDEFEN[
					while(true) {
						// A bracketed section ends only at "]]>". textEnd drops those three
						// characters, and the text becomes the declaration value passed to
						// HandleDeclaration.
						if(u == '>' && this.TextBuffer[this.position - 2] == ']' && this.TextBuffer[this.position - 3] == ']') {
							this.rawEnd = this.position;
							this.textEnd = this.position - 3;
							this.HandleDeclaration();
							this.state = 0;
							break;
						}
						if(this.position == t) {
							return;
						}
						u = this.TextBuffer[this.position++];
					}
					break;
				case 23: // <!... markup declaration
					while(true) {
						if(u == '>') {
							this.rawEnd = this.position;
							this.tokenEnd = this.position - 1;
							this.HandleDocType();
							this.state = 8;
							break;
						}
						if(u == '[') {
							this.state = 28;
							break;
						}
						if(u == '"') {
							this.state = 27;
							break;
						}
						if(u == '\'') {
							this.state = 26;
							break;
						}
						if(this.position == t) {
							return;
						}
						u = this.TextBuffer[this.position++];
					}
					break;
				case 28: // <!... [
					while(true) {
						if(u == ']') {
							this.state = 23;
							break;
						}
						if(this.position == t) {
							return;
						}
						u = this.TextBuffer[this.position++];
					}
					break;
				case 26: // ''
					while(true) {
						if(u == '\'') {
							this.state = 23;
							break;
						}
						if(this.position == t) {
							return;
						}
						u = this.TextBuffer[this.position++];
					}
					break;
				case 27: // ""
					while(true) {
						if(u == '"') {
							this.state = 23;
							break;
						}
						if(this.position == t) {
							return;
						}
						u = this.TextBuffer[this.position++];
					}
					break;
				case 2: // <
				case 1: // tag name
					if(this.state == 2) {
						// elementOffset points at the '<'. position is already one past the
						// character after '<', so the offset is position minus 2.
						this.elementOffset = this.position - 2;
						//if next character is not an acceptable beginning tag character
						if((this.charClasses[(int) u] & 0X0002) == 0 && u != '/' && u != '?' && u != '!') {
							//we are processing text
							this.textStart = this.position - 2;
							this.state = 0;
							--this.position;
							if(!this.IsLenient() && this.validateLessThanSign && this.TextBuffer[this.position - 1] == '<') {
								throw new CngException(204, "Unescaped character < in the XML");
							}
							break;
						}
						//we are processing some type of tag
						this.state = 1;
					}
					while((this.charClasses[(int) u] & 0X0004) != 0) {
						if(this.position == t) {
							return;
						}
						u = this.TextBuffer[this.position++];
					}
					this.rawEnd = this.position;
					if(u == '!') {
						this.tokenStart = this.position;
						this.FlushText(0);
						this.state = 22;
						break;
					}
					if(u == '?') {
						this.tokenStart = this.position;
						this.FlushText(0);
						this.state = 21;
						break;
					}
					// '/' counts as the start of an end tag only directly after '<'. A '/' later
					// on is handled as the empty-element marker.
					if(u == '/' && this.TextBuffer[this.position - 2] == '<') {
						this.state = 13;
						this.tokenStart = this.position;
						break;
					}
					// Inside a SCRIPT element only end tags are recognised. Any other '<name' is
					// handed back as text, with textStart moved back by one to include it.
					if(this.inScript) {
						this.textStart--;
						this.state = 0;
						this.position--;
						break;
					}
					this.tokenEnd = this.position - 1;
					this.EndElementName();
					if(u == '>') {
						this.textStart = this.position;
						// "<name/>" with no attributes is detected by looking at the character
						// before '>'.
						if(this.TextBuffer[this.position - 2] == '/') {
							this.HandleEmptyElement();
						} else {
							this.HandleStartElement(false);
						}
						this.state = 8;
					} else {
						this.state = 3;
					}
					break;
				case 3: // <...
					// '/' is skipped together with whitespace, so "<a />" reaches the '>' case.
					// The slash check there then marks the element as empty.
					while((this.charClasses[(int) u] & 0X0001) != 0 || u == '/') {
						this.textStart = this.position;
						if(this.position == t) {
							return;
						}
						u = this.TextBuffer[this.position++];
					}
					switch(u) {
					case '>':
						this.rawEnd = this.position;
						this.textStart = this.position;
						if(this.TextBuffer[this.position - 2] == '/') {
							this.HandleEmptyElement();
						} else {
							this.HandleStartElement(false);
						}
						this.state = 8;
						break;
					default:
						// In strict mode an attribute name must begin with a name-start character.
						// In lenient mode any character begins one.
						if(!this.IsLenient() && (this.charClasses[(int) u] & 2) == 0) {
							throw new CngException(204, "Invalid character " + u + " used as the Attribute Name");
						}
						this.tokenStart = this.position - 1;
						this.state = 4;
						break;
					}
					break;
				case 4: // <...foo
					while(true) {
						bool z = ( this.charClasses[(int) u] & 0X0001 ) != 0;
						bool x = u == '>';
						bool y = u == '=';
						bool w = u == '/';
						// An attribute name ends at whitespace, '>', '=' or '/'. A name without
						// '=' is finished at once as an attribute with an empty value.
						if(z | x | y | w) {
							this.tokenEnd = this.position - 1;
							this.EndAttributeName();
							if(z) {
								this.state = 5;
								// whitespace
								this.tokenStart = this.position;
								break;
							}
							if(y) {
								this.state = 6;
								// equals
								break;
							}
							this.tokenEnd = this.position - 1;
							this.EndAttribute();
							if(x) {
								this.textStart = this.position;
								if(this.TextBuffer[this.position - 2] == '/') {
									this.HandleEmptyElement();
								} else {
									this.HandleStartElement(false);
								}
								this.state = 8;
							} else {
								this.state = 5;
							}
							break;
						}
						if(!this.IsLenient() && (this.charClasses[(int) u] & 4) == 0) {
							throw new CngException(204, "Invalid character " + u + " used as the Attribute Name");
						}
						if(this.position == t) {
							return;
						}
						u = this.TextBuffer[this.position++];
					}
					break;
				case 5: // in a tag, looking for attributes
					while((this.charClasses[(int) u] & 0X0001) != 0) {
						if(this.position == t) {
							return;
						}
						u = this.TextBuffer[this.position++];
					}
					this.tokenStart = this.position - 1;
					switch(u) {
					case '=':
						this.state = 6;
						break;
					case '>':
						this.rawEnd = this.position;
						this.tokenEnd = this.position - 1;
						this.EndAttribute();
						if(this.TextBuffer[this.position - 2] == '/') {
							this.HandleEmptyElement();
						} else {
							this.HandleStartElement(false);
						}
						this.state = 8;
						break;
					// A new name after a bare attribute name closes the first one as a valueless
					// attribute, and parsing returns to the name state.
					default: // expecting '=' but we allow other values
						this.tokenEnd = this.position - 1;
						this.EndAttribute();
						this.tokenStart = this.position - 1;
						this.state = 4;
						break;
					}
					break;
				case 6: //<...foo bar=
					while((this.charClasses[(int) u] & 0X0001) != 0) {
						if(this.position == t) {
							return;
						}
						u = this.TextBuffer[this.position++];
					}
					switch(u) {
					case '>':
						// In namespace mode, '=' directly followed by '>' is rejected. In lenient
						// mode the attribute is kept with an empty value.
						if(this.namespaceMode) {
							throw new CngException(204, "Invalid XML markup.");
						}
						this.rawEnd = this.position;
						this.tokenEnd = this.position - 1;
						this.EndAttribute();
						if(this.TextBuffer[this.position - 2] == '/') {
							this.HandleEmptyElement();
						} else {
							this.HandleStartElement(false);
						}
						this.state = 8;
						break;
					case '\'':
						this.state = 11;
						this.tokenStart = this.position;
						break;
					case '"':
						this.state = 12;
						this.tokenStart = this.position;
						break;
					// A value that starts with '&' begins an entity at once. entityBuffer is
					// cleared, and the value is collected there instead of as a plain slice.
					case '&':
						this.state = 15;
						this.entityStart = this.position;
						this.hasEntityValue = true;
						this.entityBuffer.T(0);
						break;
					default:
						this.tokenStart = this.position - 1;
						this.state = 7;
						break;
					}
					break;
				case 7: // <...foo bar=test
					//unquoted attribute values may contain entities
					while(true) {
						bool w = u == '>';
						if(u == '&') {
							if(!this.hasEntityValue) {
								this.hasEntityValue = true;
								this.entityBuffer.T(0);
							}
							this.tokenEnd = this.position - 1;
							this.state = 15;
							this.entityStart = this.position;
							break;
						}
						if(( this.charClasses[(int) u] & 0X0001 ) != 0 || w) {
							this.tokenEnd = this.position - 1;
							// With "x=a/>" the slash belongs to the empty-element marker and not
							// to the value, so tokenEnd stops one character earlier.
							bool v = this.TextBuffer[this.position - 2] == '/';
							if(w && v) {
								this.tokenEnd = this.position - 2;
							}
							this.rawEnd = this.position;
							this.EndAttribute();
							if(w) {
								this.textStart = this.position;
								if(v) {
									this.HandleEmptyElement();
								} else {
									this.HandleStartElement(false);
								}
								this.state = 8;
							} else {
								this.state = 3;
							}
							break;
						}
						if(this.position == t) {
							return;
						}
						u = this.TextBuffer[this.position++];
					}
					break;
				case 11: // <...foo bar='something'
					while(true) {
						if(u == '&' && !this.treatEntityAsText) {
							if(!this.hasEntityValue) {
								this.hasEntityValue = true;
								this.entityBuffer.T(0);
							}
							this.tokenEnd = this.position - 1;
							//mark the start of the ampersand
							this.entityStart = this.position;
							//start an entity read process
							this.state = 16;
							break;
						}
						if(u == '\'') {
							this.tokenEnd = this.position - 1;
							this.EndAttribute();
							this.state = 3;
							break;
						}
						if(this.position == t) {
							return;
						}
						u = this.TextBuffer[this.position++];
					}
					break;
				case 12: // <..foo bar="something"
					while(true) {
						if(u == '"') {
							this.tokenEnd = this.position - 1;
							this.EndAttribute();
							this.state = 3;
							break;
						}
						if(u == '&' && !this.treatEntityAsText) {
							//if entities are allowed in data
							if(!this.hasEntityValue) {
								this.hasEntityValue = true;
								this.entityBuffer.T(0);
							}
							this.tokenEnd = this.position - 1;

							//mark the start of the ampersand
							this.entityStart = this.position;
							//start an entity read process
							this.state = 17;
							break;
						}
						if(this.position == t) {
							return;
						}
						u = this.TextBuffer[this.position++];
					}
					break;
				case 13: // </
				case 29: // </name
					if(this.state == 13) {
						// "</" followed by a character that is not a name-start character is taken
						// as text. This keeps "</ " and similar sequences from ending an element
						// in loose markup.
						if(this.TextBuffer[this.position - 2] == '/' && ( this.charClasses[(int) u] & 0X0002 ) == 0) {
							this.textStart--;
							this.state = 0;
							--this.position;
							break;
						}

						while((this.charClasses[(int) u] & 0X0004) != 0) {
							if(this.position == t) {
								return;
							}
							u = this.TextBuffer[this.position++];
						}
						this.state = 29;
						this.tokenEnd = this.position - 1;
					}
					// Whitespace after the end-tag name is skipped in state 29 until '>' or
					// another character is found.
					if((this.charClasses[(int) u] & 0X0001) != 0) { // whitespace
						break;
					}
					this.rawEnd = this.position;
					this.HandleEndElement(false);
					// Anything other than '>' after the name goes to state 18. In namespace mode
					// that state raises an error, and in lenient mode it skips ahead to '>'.
					this.state = u == '>' ? 8 : 18;
					break;
				case 18: // </...
					if(this.namespaceMode) {
						throw new CngException(204, "Invalid XML markup.");
					}
					if(u == '>') {
						this.state = 0;
					}
					break;
				}
			}
		}

		/// <summary>
		/// Copies the shared character class table before it is modified.
		/// </summary>
		private void CopyCharClasses() {
			// The shared static table is copied only once per parser. Later changes go into this
			// instance's copy, so other parsers are not affected.
			if(this.charClasses == CharClassTable) {
				this.charClasses = new byte[CharClassTable.Length];
				ArrayHelper.b(CharClassTable, 0, this.charClasses, 0, CharClassTable.Length);
			}
		}


		#endregion
		#region events

		/// <summary>
		/// Raises the text event.
		/// </summary>
		/// <param name="t">The text content</param>
		public void NotifyText(string t) {
			if(this.handler != null) {
				this.handler.KE(t);
			}
		}

		/// <summary>
		/// Raises the namespace prefix mapping event.
		/// </summary>
		/// <param name="t">The namespace prefix</param>
		/// <param name="u">The namespace URI</param>
		public void NotifyPrefixMapping(string t, string u) {
			if(this.handler != null) {
				this.handler.NamespaceDeclaration(t, u);
			}
		}

		/// <summary>
		/// Raises the end of namespace scope event.
		/// </summary>
		/// <param name="t">The namespace prefix to remove</param>
		public void NotifyNamespaceEnd(string t) {
			if(this.handler != null) {
				this.handler.KV(t);
			}
		}

		/// <summary>
		/// Raises the end text event for text that follows an end tag.
		/// </summary>
		/// <param name="t">The text content</param>
		public void NotifyTextRun(string t) {
			if(this.handler != null) {
				this.handler.KA(t);
			}
		}
		/// <summary>
		/// Raises the entity event so the handler can replace the resolved value.
		/// </summary>
		public void ExpandEntity(string t, BlobWriter u) {
			if(this.handler != null) {
				// The handler gets the current value in a one-element array. Whatever is left in
				// element 0 replaces the value.
				string[] ak = new string[]{u.e()};
				this.handler.hZ(t, ak);
				u.T(0);
				u.NJ(ak[0]);
			}
		}

		/// <summary>
		/// Raises the start element event.
		/// </summary>
		/// <param name="t">The namespace URI</param>
		/// <param name="u">The local name</param>
		/// <param name="ak">The raw name</param>
		/// <param name="am">True for an empty element</param>
		public void NotifyStartElement(string t, string u, string ak, bool am) {
			if(this.handler != null) {
				this.handler.StartTag(t, u, ak, am);
			}
		}
		/// <summary>
		/// Raises the end element event.
		/// </summary>
		/// <param name="t">The namespace URI</param>
		/// <param name="u">The local name</param>
		/// <param name="ak">The raw name</param>
		/// <param name="am">True for an empty element</param>
		public void NotifyEndElement(string t, string u, string ak, bool am) {
			if(this.handler != null) {
				this.handler.EndTag(t, u, ak, am);
			}
		}

		/// <summary>
		/// Receives a raw attribute; no event is raised.
		/// </summary>
		public void NotifyAttributeRaw(string t, string u) {
		}

		/// <summary>
		/// Raises the process instruction event.
		/// </summary>
		/// <param name="t">The process instruction text</param>
		public void NotifyProcessingInstruction(string t) {
			if(this.handler != null) {
				this.handler.KZ(t);
			}
		}
		/// <summary>
		/// Raises the comment event.
		/// </summary>
		/// <param name="t">The comment text</param>
		public void EmitCommentText(string t) {
			if(this.handler != null) {
				this.handler.DR(t);
			}
		}
		/// <summary>
		/// Raises the declaration event, e.g. for EVDEFEN sections.
		/// </summary>
		public void EmitDeclaration(string t, string u) {
			if(this.handler != null) {
				this.handler.Declaration(t, u);
			}
		}
		/// <summary>
		/// Raises the markup declaration event for &lt;!...&gt; tags.
		/// </summary>
		/// <param name="t">The declaration text</param>
		public void EmitDocType(string t) {
			if(this.handler != null) {
				this.handler.DJ(t);
			}
		}
		/// <summary>
		/// Raises the error event.
		/// </summary>
		public override void RaiseError(int t, string u) {
			if(this.handler != null) {
				this.handler.hK(t, u);
			}
		}
		#endregion
	}
}
