/*
 * Tokenizes XML, or looser HTML-like markup, that can arrive in several chunks, using a
 * character-by-character state machine. It turns markup into callbacks and, when SetBuildDom(true)
 * is in effect, into a tree of EdiDocumentNode objects that path lookups can then navigate. Input
 * enters through AppendString, AppendChars, ParseStream or ParseFile, each of which adds to
 * InputBuffer and then calls Advance. Scan resumes at position in whatever parseState the previous
 * chunk left, so a tag or an entity may be split across chunks. The offset fields all index into
 * InputBuffer, and CompactBuffer shifts them when content caching is off. FinishParsing or
 * ValidateEndState should follow the last chunk so that trailing text is flushed and the end state
 * is checked.
 */
using System;
using System.IO;
using System.Text;
using System.Collections.Generic;
using System.Collections;

namespace DataAccess {
  internal partial class XmlTextParser : EmptyBytes {

    /// <summary>
    /// Matches name=value pairs inside a processing instruction. The value may be single-quoted,
    /// double-quoted or a bare word, and group 3 holds it without its quotes.
    /// </summary>
    private static PatternMatcher pseudoAttributePattern;
    /// <summary>
    /// Shared table with one entry per UTF-16 code unit. Bit 1 marks whitespace, bit 2 marks a name
    /// start and bit 4 marks a name character. A value of 6 therefore means the character can both
    /// start and continue a name.
    /// </summary>
    public static byte[] CharClasses;

    /// <summary>
    /// Current state of the Scan state machine. Only 0 (text) and 8 (just after a tag) are accepted
    /// as valid end states by ValidateEndState.
    /// </summary>
    private int parseState;
    private NameCache nameCache;
    private string elementName;
    private string attributeName;
    /// <summary>
    /// Holds the text received so far. When cacheContent is false, the consumed prefix is removed
    /// by CompactBuffer before each append.
    /// </summary>
    protected internal System.Text.StringBuilder InputBuffer;
    private bool trackElements;
    private bool buildDom;
    private bool allowReservedChars;
    private bool markupFound;
    private bool htmlComments;
    /// <summary>
    /// Names of the start tags that are still open, in order. It is filled only when trackElements
    /// is set, and EndElement compares each end tag against its last entry.
    /// </summary>
    protected internal ObjectList3 OpenElements;
    private NamespaceScope namespaceScope;
    protected internal ObjectList3 NamespaceTable;
    protected internal ObjectList3 Attributes;
    protected internal EdiDocumentNode DomRoot;
    protected internal EdiDocumentNode domCursor;
    private string extraNameStartChars;
    private string extraWhitespaceChars;
    private EdiDocumentNode lastFoundNode;
    private string lastFindPath;
    private bool inScript;
    private bool preserveWhitespace;
    private bool errorOnEmptyAttr;
    /// <summary>
    /// Index in InputBuffer of the next character Scan will read. Several states step it back by
    /// one so that the same character is read again in a different state.
    /// </summary>
    private int position;
    /// <summary>
    /// tokenStart and tokenEnd bound the raw markup of the most recent token, which GetTokenText
    /// returns. Handlers move tokenStart up to tokenEnd once the token has been reported.
    /// </summary>
    private int tokenStart;
    private int tokenEnd;
    /// <summary>
    /// Running count of characters removed by CompactBuffer. Adding it to a buffer index gives the
    /// index within the whole input.
    /// </summary>
    private int bufferOffset;
    /// <summary>
    /// textStart and textEnd bound character data that is still waiting to be flushed as a text or
    /// whitespace event.
    /// </summary>
    private int textStart;
    private int textEnd;
    /// <summary>
    /// valueStart and valueEnd are reused for each name or value being scanned: the element name,
    /// the attribute name, the attribute value, the comment body, the processing-instruction body
    /// and the marked-section keyword.
    /// </summary>
    private int valueStart;
    private int valueEnd;
    /// <summary>
    /// entityStart and entityEnd bound an entity name without its '&amp;' and without its
    /// terminator.
    /// </summary>
    private int entityStart;
    private int entityEnd;
    /// <summary>
    /// Set once an attribute value contains an entity. From then on the value is assembled in
    /// valueBuilder instead of being sliced directly from InputBuffer.
    /// </summary>
    private bool valueHasEntities;
    /// <summary>
    /// Index of the '&lt;' that opened the current tag. It serves as the DOM element offset and as
    /// the rewind point when a '&lt;' turns out not to start markup.
    /// </summary>
    private int elementOffset;
    private IEdiWriter handler;
    private bool allowLeadingDigit;
    private bool treatEntityAsText;
    private bool disableEntityEvents;
    private bool emitAttributeEvents;
    private int stringProcessingMode;

    /// <summary>
    /// Starts out as the shared CharClasses array. EnsureOwnCharClasses replaces it with a private
    /// copy before any per-instance change, so that one parser's changes never affect the others.
    /// </summary>
    private byte[] charClasses = CharClasses;
    private bool cacheContent = true;
    private bool validateLessThan = true;
    private bool collectNamespaces = true;
    private string lastXPath = "";
    private bool resolveXPathOnSet = true;
    /// <summary>
    /// Bit 1 ignores unknown attribute prefixes and bit 2 ignores unknown element prefixes. The
    /// default of 3 ignores both, which means errors are reported through RaiseError instead of
    /// being thrown.
    /// </summary>
    private int prefixFlags = 3;
    private bool reportNewlines = true;
    /// <summary>
    /// Collects an attribute value that contains entities. The literal runs and the resolved entity
    /// texts are appended to it in order.
    /// </summary>
    private TextBuffer2 valueBuilder = new TextBuffer2();
    private bool checkPendingException = true;
    protected internal bool useRawNames = true;
    private string detectedEncoding = "";
    /// <summary>
    /// Holds the split names of the open elements when trackElements is set. ResolveElementName
    /// pops it, and AddNamespace can fill in a namespace on an entry that still lacks one.
    /// </summary>
    private System.Collections.Generic.Stack<ElementName> elementStack = new System.Collections.Generic.Stack<ElementName>();

    /// <summary>
    /// Builds the character-class table once per process. Whitespace is space, tab, LF, CR and form
    /// feed. Name-start characters are ':', '_', the ASCII letters and the Unicode ranges of the
    /// XML NameStartChar production.
    /// </summary>
    static XmlTextParser() {
      pseudoAttributePattern = new PatternMatcher("(\\w*)=(\"|')?((?:(?<=')[^']*)|(?:(?<=\")[^\"]*)|[\\w]*)\\2?");
      CharClasses = new byte[65536];
      CharClasses[32] |= 1;
      CharClasses[9] |= 1;
      CharClasses[10] |= 1;
      CharClasses[13] |= 1;
      CharClasses[12] |= 1;
      // Flag value 6 marks both bits, because every name-start character may also appear later in
      // a name.
      CharClasses[58] |= 6;
      CharClasses[95] |= 6;
      MarkRange(65, 90, 6);
      MarkRange(97, 122, 6);
      MarkRange(192, 214, 6);
      MarkRange(216, 246, 6);
      MarkRange(248, 767, 6);
      MarkRange(880, 893, 6);
      MarkRange(895, 8191, 6);
      MarkRange(8204, 8205, 6);
      MarkRange(8304, 8591, 6);
      MarkRange(11264, 12271, 6);
      MarkRange(12289, 55295, 6);
      MarkRange(63744, 64975, 6);
      MarkRange(65008, 65533, 6);
      // These characters get only bit 4: '-', '.', the middle dot, the digits and the combining
      // ranges. They can continue a name but cannot start one unless SetAllowLeadingDigit adds bit
      // 2 for the digits.
      CharClasses[45] |= 4;
      CharClasses[46] |= 4;
      CharClasses[183] |= 4;
      MarkRange(48, 57, 4);
      MarkRange(768, 879, 4);
      MarkRange(8255, 8256, 4);
    }

    /// <summary>
    /// ORs the flags into every entry from first to last, both ends included. Bits that are already
    /// set are kept.
    /// </summary>
    private static void MarkRange(int first, int last, byte flags) {
      for (int i = first; i <= last; i++) {
        CharClasses[i] |= flags;
      }
    }

    /// <summary>
    /// Both static tests read the shared table. Characters added through SetExtraNameStartChars on
    /// one instance are therefore not seen here.
    /// </summary>
    internal static bool IsNameStart(char ch) {
      return (CharClasses[ch] & 2) != 0;
    }

    internal static bool IsNameChar(char ch) {
      return (CharClasses[ch] & 4) != 0;
    }

    /// <summary>
    /// The handler is kept only when refObj implements IEdiWriter; otherwise every On* method does
    /// nothing. InitInstanceFields then creates the lists and resets the parsing state.
    /// </summary>
    public XmlTextParser(object refObj, object refObj2) : base(refObj2)
    {
      if(refObj is IEdiWriter) {
	    this.handler = (IEdiWriter)refObj;
      }
      
      InitInstanceFields();
    }
		
    /// <summary>
    /// Drops the references to all lists, the DOM and the buffer before the base reset runs.
    /// </summary>
    public override void Reset(bool cleanupGCList)
    {
      OpenElements = null;
      namespaceScope = null;
      Attributes = null;
      NamespaceTable = null;
      nameCache = null;
      DomRoot = null;
      domCursor = null;
      InputBuffer = null;
      
      base.Reset(cleanupGCList);
    }
		
    public void SetDomRoot(EdiDocumentNode newRoot)
    {
      DomRoot = newRoot;
    }

    ///<summary> 
    /// For internal use only 
    ///</summary>
    protected internal virtual string ReadProperty(SettingRequest option) {
      // Each option name gets or sets a single setting. When option.S() is true the current value
      // is returned as text. Otherwise the value from option.b(), option.T() or option.J() is
      // stored and the method falls through to return "". Names that are not matched here go to
      // base.Qj.
      if(option.a("IgnoreBadAttributePrefixes")) {
        if(option.S())
          return GetIgnoreBadAttributePrefixes().ToString();
        else
          SetIgnoreBadAttributePrefixes(option.b());
      } else if(option.a("IgnoreBadElementPrefixes")) {
        if(option.S())
          return GetIgnoreBadElementPrefixes().ToString();
        else
          SetIgnoreBadElementPrefixes(option.b());
      } else if(option.a("CacheContent")) {
        if(option.S())
          return GetCacheContent().ToString();
        else
          SetCacheContent(option.b());
      } else if(option.a("DisableEvalEntityEvent")) {
        if(option.S())
          return GetDisableEntityEvents().ToString();
        else
          SetDisableEntityEvents(option.b());
      } else if(option.a("HTMLComments")) {
        if(option.S())
          return htmlComments.ToString();
        else
          htmlComments = option.b();
      } else if(option.a("ResolveXPathOnSet")) {
        if(option.S())
          return resolveXPathOnSet.ToString();
        else
          resolveXPathOnSet = option.b();
      } else if(option.a("CustomNamespace")) {
        if(option.S())
          return "";
        else
          AddNamespace(option.T());
      } else if(option.a("PreserveWhitespace")) {
        if(option.S())
          return preserveWhitespace.ToString();
        else
          preserveWhitespace = option.b();
      } else if(option.a("ErrorOnEmptyAttr")) {
        if(option.S())
          return errorOnEmptyAttr.ToString();
        else
          errorOnEmptyAttr = option.b();
      } else if(option.a("HasXPath") && !option.S()) {
        return HasPath(option.T()).ToString();
      } else if(option.a("CheckPendingException")) {
        if(option.S())
          return checkPendingException.ToString();
        else
          checkPendingException = option.b();
      } else if(option.a("AllowLeadingDigit")) {
        if(option.S())
          return GetAllowLeadingDigit().ToString();
        else
          SetAllowLeadingDigit(option.b());
      } else if(option.a("XContents") && option.S()) {
        return GetDomContent();
      } else if(option.a("RawText") && option.S()) {
        return GetTokenText();
      } else if(option.a("StringProcessingOptions")) {
        if(option.S())
          return (GetStringProcessingMode()).ToString();
        else
          SetStringProcessingMode(option.J());
      } else if(option.a("CurrentElementOffset") && option.S()) {
        // Without caching, elementOffset is relative to the compacted buffer, so bufferOffset is
        // added back to give a position in the whole input. For example, with 500 characters
        // dropped and an element at buffer index 20, the result is 520.
        if(!cacheContent) {
          return (bufferOffset + elementOffset).ToString();
        }
        else {
          return elementOffset.ToString();
        }
      } else if(option.a("ValidateLessThanSign")) {
        if(option.S())
          return validateLessThan.ToString();
        else
          validateLessThan = option.b();
      } else if(option.a("AllowReservedCharacters")) {
        if(option.S())
          return (allowReservedChars ? "True" : "False");
        else
          allowReservedChars = option.b();
      } else if(option.a("TreatEntityAsText")) {
        if(option.S())
          return GetTreatEntityAsText().ToString();
        else
          SetTreatEntityAsText(option.b());
      } else
        return base.Qj(option);
      
      // Setter branches return an empty string.
      return "";
    }

    ///<summary> 
    /// For internal use only.
    ///</summary>
    protected internal bool GetPreserveWhitespace() {
      return preserveWhitespace;
    }
    protected internal void SetPreserveWhitespace(bool value) {
      preserveWhitespace = value;
    }

    ///<summary> 
    /// For internal use only.
    ///</summary>
    protected internal bool GetTreatEntityAsText() {
      return treatEntityAsText;
    }
    protected internal void SetTreatEntityAsText(bool value) {
      treatEntityAsText = value;
    }

    ///<summary> 
    /// For internal use only.
    ///</summary>
    protected internal bool GetUseRawNames() {
      return useRawNames;
    }
    protected internal void SetUseRawNames(bool value) {
      useRawNames = value;
    }

    ///<summary> 
    /// For internal use only.
    ///</summary>
    protected internal bool GetDisableEntityEvents() {
      return disableEntityEvents;
    }
    protected internal void SetDisableEntityEvents(bool value) {
      disableEntityEvents = value;
    }
   
    ///<summary> 
    /// For internal use only.
    ///</summary>
    protected internal bool GetEmitAttributeEvents() {
      return emitAttributeEvents;
    }
    protected internal void SetEmitAttributeEvents(bool value) {
      emitAttributeEvents = value;
    }

    ///<summary> 
    /// For internal use only.
    ///</summary>
    protected internal int GetStringProcessingMode() {
      return stringProcessingMode;
    }
    protected internal void SetStringProcessingMode(int value) {
      stringProcessingMode = value;
    }
    
    /// <summary>
    /// Text without a ':' is ignored. pos is the first ':', so for "p:urn:x" the prefix is the text
    /// before it and the rest, including any further colons, becomes the uri.
    /// </summary>
    public void AddNamespace(string aURI) {
      int pos = aURI.IndexOf(":", StringComparison.Ordinal);
      if (pos > -1) {
        string prefix = StringUtil2.o(aURI, 0, pos);
        string uri = StringUtil2.GO(aURI, pos + 1);
        NamespaceBinding ns = new NamespaceBinding(uri, prefix);
        if (collectNamespaces)
          NamespaceTable.Add(ns);

        // While elements are open, the binding fills in the namespace of any stacked name with
        // that prefix and an empty K, and the method returns without adding the binding to
        // namespaceScope.
        if (elementStack.Count > 0) {
          System.Collections.IEnumerator ie =
            (System.Collections.IEnumerator)elementStack.GetEnumerator();
          while (ie.MoveNext()) {
            ElementName node = (ElementName)ie.Current;
            if ((node.L.Equals(prefix)) && (node.K.Equals(""))) {
              node.K = uri;
            }
          }
          return;
        }
        namespaceScope.T(ns);
      }
    }

    public bool GetResolveXPathOnSet() {
      return resolveXPathOnSet;
    }

    public void SetResolveXPathOnSet(bool value) {
      resolveXPathOnSet = value;
    }
  
    public void OnPrologText(string tags) {
            
    }
    
    /// <summary>
    /// Setting ORs the bit in and clearing ANDs with its complement, so the other prefix bit is
    /// left unchanged.
    /// </summary>
    public void SetIgnoreBadAttributePrefixes(bool ignore) {
      prefixFlags = ( ignore ? prefixFlags|1 : prefixFlags&~1 );
    }
    
    public bool GetIgnoreBadAttributePrefixes() {
      return (prefixFlags & 1) != 0;
    }
    
    public void SetIgnoreBadElementPrefixes(bool ignore) {
      prefixFlags = ( ignore ? prefixFlags|2 : prefixFlags&~2 );
    }
    
    public bool GetIgnoreBadElementPrefixes() {
      return (prefixFlags & 2) != 0;
    }

  
    ///<summary> 
    /// Determines whether namespace declarations will
    /// be registered in the namespace table of the parser instance.
    ///</summary>
    public void SetCollectNamespaces(bool value) {
      collectNamespaces = value;
    }

    /// <summary>
    /// Raw markup of the last token. After CompactBuffer these indices refer to the compacted
    /// buffer.
    /// </summary>
    public string GetTokenText() {
      return InputBuffer.ToString(tokenStart, tokenEnd - tokenStart);
    }
    
    public string GetSegmentText() {
      return InputBuffer.ToString(textStart, textEnd - textStart);
    }

    public string GetTextValue() {
      return InputBuffer.ToString(valueStart, valueEnd - valueStart);
    }

    /// <summary>
    /// With entities, only the tail after the last entity is still in InputBuffer. It is appended
    /// to valueBuilder, and the assembled text is returned. Without entities, the value is sliced
    /// directly, and an empty or inverted range gives "".
    /// </summary>
    public string GetValueText() {
      if(valueHasEntities) {
       if(valueStart < valueEnd) {
        valueBuilder.Py(InputBuffer.ToString(valueStart, valueEnd - valueStart));
       }
       return valueBuilder.S();
      }
      else {
       if(valueEnd > valueStart) {
         return InputBuffer.ToString(valueStart, valueEnd - valueStart);
       }
       return "";
      }
    }

    ///<summary> 
    /// Returns raw substring of current input buffer, from a 
    /// specified start index to a specified end index.
    ///</summary>
    public string GetSubstring(int start, int end) {
      return InputBuffer.ToString(start, end - start);
    }

    /// <summary>
    /// The lists must exist before CollectEntities runs, because that method clears them.
    /// </summary>
    private void InitInstanceFields() {
	  OpenElements = new ObjectList3();
	  namespaceScope = new NamespaceScope();
	  Attributes = new ObjectList3();
	  NamespaceTable = new ObjectList3();
      CollectEntities();
    }
    
    ///<summary>
    /// Resets the parsing state and the input buffer.
    ///</summary>
    private void CollectEntities() {
	  // Brings every offset back to zero, clears the element, namespace and attribute lists, and
	  // starts a fresh name cache and input buffer. The DOM is dropped as well, so a DOM must be
	  // read before this runs through FinishParsing.
	  parseState = 0;
	  inScript = false;
	  elementName = "";
	  attributeName = "";
	  position = 0;
	  elementOffset = 0;
	  tokenStart = 0;
	  tokenEnd = 0;
	  bufferOffset = 0;
	  textStart = 0;
	  textEnd = 0;
	  valueStart = 0;
	  valueEnd = 0;
	  entityStart = 0;
	  entityEnd = 0;
	  OpenElements.Clear();
	  namespaceScope.w();
	  DomRoot = null;
	  domCursor = null;
	  Attributes.Clear();
	  NamespaceTable.Clear();
	  elementStack.Clear();
	  nameCache = new NameCache();
	  InputBuffer = new System.Text.StringBuilder();
      a("utf-8");
    }
    
    /// <summary>
    /// Linear search over the current Attributes list, returning the first attribute whose C()
    /// equals name. A missing attribute gives "" unless ErrorOnEmptyAttr is set, in which case
    /// error 107 is thrown.
    /// </summary>
    internal string FindAttributeValue(string name) {
	  int i;
	  HtmlAttribute attr;

	  for (i=0; i < Attributes.Count; i++) {
		attr = (HtmlAttribute)Attributes[i];
		if (attr.C().Equals(name)) {
		  return attr.f();
		}
	  }
	
	  if(errorOnEmptyAttr)
	    throw new EdiException(107, "Attribute does not exist.");
	 
	  return "";
    }
    
    /// <summary>
    /// Requires a DOM and a current cursor. Moving up from the root leaves the cursor null;
    /// otherwise the parent is passed the child through q before becoming the cursor.
    /// </summary>
    public void MoveDomCursor(bool moveUp) {
      if (buildDom == false || domCursor == null)
	    throw new EdiException(210, "BuildDOM must have been enabled when parsing the file");

      if (moveUp) {
        if (domCursor.b() == null) {
		  domCursor = null;
		} else {
		  EdiDocumentNode newvar;
		  newvar = domCursor.b();
		  newvar.q(domCursor);
		  domCursor = newvar;
	    }
      }
     else {
       domCursor.a();
     }
	  // The cursor has changed, so the cached FindNode result is dropped.
	  lastFoundNode = null;
	  lastFindPath = "";
    }
    
    public string GetAttributeValue(string name) {
      return FindAttributeValue(name);
    }
    
    public virtual void FinishDocument() {
	  ValidateEndState(true);
    }
    
    public virtual void FeedString(string text) {
	  AppendString(text);
    }
    
    public void FeedChars(char[] chars, int start, int len) {
	  AppendChars(chars, start, len);
    }

    /// <summary>
    /// Reads up to four leading bytes to detect a byte order mark or an encoding. It then pushes
    /// the start of the input, up to the first '&gt;', into the parser as text, so the XML
    /// declaration is parsed before the remaining stream is read through a reader.
    /// </summary>
    private void DetectEncoding(DataStream stream) {
	  bool utf16 = false;
      ByteBuilder tb;

      detectedEncoding = "";
      tb = new ByteBuilder();

	  // Bytes are masked to 0..255 so they can be compared with the BOM byte values.
	  uint b1  = (uint)(stream.ud() & 0xff);
	  uint b2  = (uint)(stream.ud() & 0xff);
	  uint b3  = (uint)(stream.ud() & 0xff);
	
	  // First three bytes might be BOM -- check them
	  if (b1 == 0xEF && b2 == 0xBB && b3 == 0xBF) {
        detectedEncoding = "UTF-8";
        return;
      } 

      // The fourth byte is read only when the first three are not a UTF-8 BOM. It is needed to
      // tell the UTF-32 marks apart from the UTF-16 marks.
      uint b4 = (uint)(stream.ud() & 0xff);
      

	  if (b1 == 0x00 && b2 == 0x00 && b3 == 0xFE && b4 ==0xFF) {
	    detectedEncoding = "UTF-32BE";
      } else if (b1 == 0xFF && b2 == 0xFE && b3 == 0x00 && b4 == 0x00) {
	    detectedEncoding = "UTF-32LE";
	  } else if (b1 ==0xFE && b2 == 0xFF ) {
	    detectedEncoding = "UTF-16BE";
	    utf16 = true;
	  } else if (b1 == 0xFF && b2 == 0xFE) {
	    detectedEncoding = "UTF-16LE";
	    utf16 = true;
      } 
	
	  // No BOM, check first four bytes for stream type
	  if (!StringUtil2.TQ(detectedEncoding)) {
	    if (!utf16) {
	      return;
        }
        tb.C(new byte[]{(byte)b3, (byte)b4});
      } else {
        // 0x3c and 0x3f are '<' and '?'. Zero bytes placed between or before them indicate the
        // UTF-16 byte order; anything else is treated as UTF-8. The four bytes are kept as data.
        if (b1 == 0x00 && b2 == 0x3c && b3 == 0x00 && b4 ==0x3f) {
          detectedEncoding = "UTF-16BE";
        } else if (b1 == 0x3c && b2 == 0x00 && b3 == 0x3f && b4 == 0x00) {
          detectedEncoding = "UTF-16LE";
        } else {
          detectedEncoding = "UTF-8";
        }
        tb.C(new byte[]{(byte)b1, (byte)b2, (byte)b3, (byte)b4});
	  }
	  

	  // Collects bytes up to and including the first byte 62, '>', or until stream.uP() is no
	  // longer above zero.
	  byte c = 0;
      do {
        c = (byte)(stream.ud() & 0xff);
        tb.f(c);
      } while (c != 62 && stream.uP() > 0);


      string str = StringUtil2.Gq(tb.g(), detectedEncoding);

      //end when we get to an XML tag.
      while (!str.EndsWith(">", StringComparison.Ordinal) && stream.uP() > 0) {
          tb.f((byte)(stream.ud() & 0xff));
          str = StringUtil2.Gq(tb.g(), detectedEncoding);
      }
      
      AppendString(str);
    }
    
    ///<summary> 
    /// Parse event based XML from the given input stream.
    ///</summary>
    public void ParseStream(DataStream p) {
        // The declaration is read and parsed first, then the rest of the stream is read in chunks
        // of 4096 characters through a reader created with the current encoding. IOException is
        // rethrown as error 305.
        try {
	      DetectEncoding(p);
	      a(detectedEncoding);
	      System.IO.StreamReader br;

	      br = ArrayUtil.a(p, LX());

	      char[] src = new char[4096];
	      int numChars = 0;
	      while ((numChars = br.Read(src, 0, src.Length)) > 0) {
		    AppendChars(src, 0, numChars);
          }
	    } catch (System.IO.IOException e) {
          throw new EdiException(e, 305, EdiException.J(e));
	    }
    }
    
    /// <summary>
    /// Unlike ParseStream, this inlines the append-and-advance step in chunks of 10000 characters.
    /// At the end it selects the root when a DOM was built. It does not call ValidateEndState.
    /// </summary>
    public virtual void ParseFile(string file) {
	  DataStream js = null;
	  System.IO.TextReader reader = null;
      lastFindPath = "";

      try {
		 js = new FileReadStream2(file);
		 DetectEncoding(js);
		 a(detectedEncoding);

         reader = DictionaryUtil.i(new BufferedWriter(js), LX());

		 char[] src = new char[10000];
		 int numChars = 0;
		 while ((numChars = reader.Read(src, 0, src.Length)) > 0) {
		   // Without caching, the consumed prefix is dropped before each append, so memory stays
		   // bounded by the unparsed tail.
		   if(cacheContent) {
		     InputBuffer.Append(src, 0, numChars);
		   } else {
		     CompactBuffer();
		     InputBuffer.Append(src, 0, numChars);
		   }
           Advance(position + numChars);
		   if(checkPendingException) {
		     base.J();
		   }
		 }
		 
		 // Puts the cursor on the root, so that relative paths work straight after parsing.
		 if(DomRoot != null) {
		   ValidatePath("/");
		 }
		 
      } catch (System.IO.IOException e) {
	    throw new EdiException(e, 303, "Could not parse XML file: " + EdiException.J(e));
      } finally {
		if(reader != null) {
		  try {
		    reader.Close();
          } catch(System.IO.IOException) {}
		}
        if(reader == null && js != null) {
		  try {
            js.uZ();
		  }
		  catch(Exception) {}
        }
      }
    }
    
    public virtual void Finish() {
	  FinishParsing(); 
    }
    
    public void LoadFile(string file) {
      XmlLoader parser = new XmlLoader();
      parser.Y(this, file);
    }

    ///<summary> 
    /// For internal use only
    ///</summary>
    public void LoadStream(DataStream stream) {
      XmlLoader parser = new XmlLoader();
	  parser.Y(this, stream, false);
    }
    
    public virtual bool ContainsPath(string xPath) {
      return HasPath(xPath);
    }
   
    /// <summary>
    /// Same as SelectPath, except that a missing DOM gives false instead of error 210.
    /// </summary>
    public bool TrySelectPath(string xPath) {
      if(xPath == null || xPath.Equals("") || xPath.Equals(".")) {
	    return false;
      }
      if(DomRoot == null) {
        return false;
      }
      return SelectPath(xPath);
    }
    
    public void SetCacheContent(bool state) {
      this.cacheContent = state;
    }

    ///<summary> 
    /// For internal use only 
    ///</summary> 
    public bool GetCacheContent() {
      return this.cacheContent;
    }

    public ObjectList3 GetAttributes() {
      return Attributes;
    }

    internal void AddAttribute(string prefix, string att, string aVal, string uri) {
      Attributes.Add(new HtmlAttribute(prefix, att, aVal, uri));
    }

    /// <summary>
    /// With no cursor a new empty list is returned, so callers never receive null.
    /// </summary>
    public ObjectList3 GetSelectedNodes() {
      if(domCursor == null)
            return new ObjectList3();
      return domCursor.S();
    }
    
    public NamespaceBinding GetNamespace(int index) {
      CheckNamespaceIndex(index);
      return (NamespaceBinding)NamespaceTable[index];
    }

    ///<summary>
    /// Method for internal use
    ///</summary>
    internal void CheckNamespaceIndex(int index) { 
      if (index < 0 || index >= NamespaceTable.Count) { 
        throw new EdiException(202, "Invalid NamespaceIndex."); 
      }
    }

    public ObjectList3 GetNamespaces() {
      return NamespaceTable;
    }
    
    public int GetNamespaceCount() {
      return NamespaceTable.Count;
    }

    public string GetExtraNameStartChars() {
      if (extraNameStartChars != null) {
        return extraNameStartChars;
      }
      return "";
    }
    
    /// <summary>
    /// Each character gets both name bits in the private copy of the table. Null or empty input
    /// changes nothing and keeps the earlier string.
    /// </summary>
    public void SetExtraNameStartChars(string chars)
    {
	  if (chars == null || chars.Length == 0)
	    return;
	  EnsureOwnCharClasses();
	  for (int i=0; i < chars.Length; i++) {
	    charClasses[chars[i]] |= 6;
      }
	  extraNameStartChars = chars;
    }

    public string GetExtraWhitespaceChars() {
      if (extraWhitespaceChars != null) {
        return extraWhitespaceChars;
      }
      return "";
    }
    
    /// <summary>
    /// Extra whitespace characters are then skipped or trimmed wherever bit 1 is tested, including
    /// in text trimming and between attributes.
    /// </summary>
    public void SetExtraWhitespaceChars(string chars)
    {
	  if (chars == null || chars.Length == 0)
	    return;
	  EnsureOwnCharClasses();
	  for (int i=0; i < chars.Length; i++) {
	    charClasses[chars[i]] |= 1;
      }
	  extraWhitespaceChars = chars;
    }

    public bool GetAllowLeadingDigit() {
      return allowLeadingDigit;
    }
    
    /// <summary>
    /// Digits are marked as name starts only for true, in this parser's own copy of the table.
    /// </summary>
    public void SetAllowLeadingDigit(bool chars) {
      if (chars) {
        EnsureOwnCharClasses();
        for (int i=48; i < 58; i++) {
          charClasses[i] |= 2;
        }
      }
      allowLeadingDigit = chars;
    }

    public bool GetReportNewlines() {
      return reportNewlines;
    }

    public void SetReportNewlines(bool value) {
      reportNewlines = value;
    }

    /// <summary>
    /// Building a DOM needs element tracking and the whole input kept in the buffer, because node
    /// offsets point into it. Turning the DOM off also turns caching off but leaves trackElements
    /// as it was.
    /// </summary>
    public void SetBuildDom(bool value) {
      buildDom = value;
      if (value) {
        trackElements = true;
        this.cacheContent = true;
        return;
      }
      this.cacheContent = false;
    }

    public void SetTrackElements(bool value) {
      trackElements = value;
    }

    public int GetPosition() {
      return position;
    }

    public void ParseFragment(string text, bool requireMarkup) {
      ParseFragmentCore(text, requireMarkup, true);
    }

    /// <summary>
    /// With reset set, any previous state is flushed and cleared first. The fragment is then parsed
    /// as a complete document with a DOM, checked, and the cursor is placed on its root.
    /// </summary>
    public void ParseFragmentCore(string text, bool requireMarkup, bool reset) {
      if (reset) {
        FinishParsing();
      }
      SetBuildDom(true);
      AppendString(text);
      ValidateEndState(requireMarkup);
      ValidatePath("/");
    }

    /// <summary>
    /// The cached find path is cleared because new input may add nodes. Scan then runs only over
    /// the newly appended characters.
    /// </summary>
    public virtual void AppendString(string text) {
      lastFindPath = "";
      if (cacheContent) {
        InputBuffer.Append(text);
      } else {
        CompactBuffer();
        InputBuffer.Append(text);
      }
      int len = text.Length;
      Advance(position + len);
    }

    /// <summary>
    /// A null array or a negative start is ignored. A length that runs past the array is cut, for
    /// example start 8 and len 5 on a 10-element array gives len 2.
    /// </summary>
    public virtual void AppendChars(char[] chars, int start, int len) {
      if (chars == null || start < 0) {
        return;
      }
      lastFindPath = "";
      if (start + len > chars.Length) {
        len = chars.Length - start;
      }
      if (cacheContent) {
        InputBuffer.Append(chars, start, len);
      } else {
        CompactBuffer();
        InputBuffer.Append(chars, start, len);
      }
      lastFindPath = "";
      Advance(position + len);
    }

    /// <summary>
    /// Text left pending in a text or entity state is flushed up to position before everything is
    /// reset. Unlike ValidateEndState, no balance or end-state check is made.
    /// </summary>
    public virtual void FinishParsing() {
      if (textStart >= textEnd) {
        if (parseState == 8 || parseState == 0 || parseState == 14) {
          textEnd = position;
        }
      }
      FlushText(0);
      CollectEntities();
      lastXPath = "";
      lastFindPath = "";
      lastFoundNode = null;
      vQ(null);
      markupFound = false;
    }

    /// <summary>
    /// tokenEnd and textEnd are moved to the end of the input, so that a final text run is trimmed
    /// and reported by FlushText(2).
    /// </summary>
    internal void ValidateEndState(bool requireMarkup) {
      tokenEnd = position;
	  if (textStart >= textEnd) {
        if (parseState == 8 || parseState == 0 || parseState == 14) {
          textEnd = position;
        }
      }

	  FlushText(2);
      // The checks run in order: unbalanced elements (206), a DOM requested but no root (210), a
      // scanner stopped mid-token (205), then no markup at all when tracking (205). markupFound is
      // cleared only when all of them pass.
      if(trackElements && OpenElements.Count > 0) {
	    throw new EdiException(206, "Document contains unbalanced elements."); 
	  }
	  if(buildDom) {
	    if(requireMarkup && domCursor == null) {
	      throw new EdiException(210, "DOM tree unavailable: no XML markup was found in input text.");
	    }
	  }
	  if(parseState != 0 && parseState != 8)
	    throw new EdiException(205, "Invalid end state for parser.");
    
      if (trackElements && !markupFound) {
	    throw new EdiException(205, "no XML markup was found in input text.");	
      }
      markupFound = false;
    }
    
    /// <summary>
    /// The node range from dqi to i. EndElement sets i just past the end tag. Without caching, the
    /// buffer no longer matches the node offsets, so "" is returned.
    /// </summary>
    public string GetDomValue() {
      if(domCursor == null || !cacheContent) {
	    return "";
      }
      return GetBufferRange(domCursor.dqi, domCursor.i);
    }

    ///<summary> 
    /// Returns the raw string of the content of current
    /// element container before it was broken into substrings.
    ///</summary>
    public string GetDomContent() {
      if(domCursor == null  || (!cacheContent)) {
	    return "";
      }
      return GetBufferRange(domCursor.dqj, domCursor.dqk);
    }

    ///<summary> 
    /// For internal use. Returns the input buffer text between two offsets.
    ///</summary>
    public string GetBufferRange(int start, int end) {
      return InputBuffer.ToString(start, end - start);
    }
    
    public string GetDomName() {
      if(domCursor == null) {
	    return "";
      }
      return domCursor.C();
    }

    public string GetDomNamespace() {
      if(domCursor == null) {
	    return "";
      }
      return domCursor.x();
    }

    public string GetDomParentName() {
      if(domCursor == null || domCursor.b() == null) {
	    return "";
      }
      return domCursor.b().C();
    }

    public int GetDomDepth() {
      if(domCursor == null) {
	    return 0;
      }
      return domCursor.l();
    }

    public string GetDomLocalName() {
      if(domCursor == null) {
	    return "";
      }
      return domCursor.w();
    }

    public string GetDomText() {
      if(domCursor == null) {
	    return "";
      }
      return domCursor.z();
    }

    public string GetLastXPath() {
      return lastXPath;
    }
    
    /// <summary>
    /// Unlike SelectPath, this never moves the cursor and never throws for a missing DOM.
    /// </summary>
    public bool HasPath(string xPath) {
      
      if(xPath == null || xPath.Equals("") || xPath.Equals(".")) {
	    return false;
      }
      if(DomRoot == null) {
	    return false;
      }
      return (FindNode(xPath) != null);
    } 

    public EdiDocumentNode GetDomCursor() {
      return domCursor;
    }
    
    /// <summary>
    /// Only absolute paths are served from the one-entry cache, because a relative path depends on
    /// the cursor. A leading '/' starts from DomRoot; otherwise the lookup starts from the cursor,
    /// or from the root when there is no cursor.
    /// </summary>
    public EdiDocumentNode FindNode(string xPath) {
      if(xPath.Equals(lastFindPath) && lastFindPath.StartsWith("/", StringComparison.Ordinal)) {
        return lastFoundNode;
      }
      lastFindPath = xPath;
      bool abs = false;
      if (xPath.StartsWith("/", StringComparison.Ordinal)) {
	    abs = true;
	    xPath = StringUtil2.GO(xPath, 1);
      }
      EdiDocumentNode tmpRoot = null;
      if((abs == true) || (domCursor == null)) {
        tmpRoot = DomRoot;
      } else {
	    tmpRoot = domCursor;       
      }
      
      // The remaining path is split on '/'. The node lookup runs only when tok.f() holds and a
      // start node exists, so for "/" alone the start node itself is returned.
      TokenReader tok = new TokenReader(xPath, "/");
      if(tok.f() && (tmpRoot != null))
        tmpRoot = tmpRoot.S(tok, abs);
      
      lastFoundNode = tmpRoot;
      return tmpRoot;
    }
    
    public virtual void ValidatePath(string xPath) {
      if(xPath == null || xPath.Equals("") || xPath.Equals(".")) {
	    return;
      }
      if(!SelectPath(xPath)) {
	    throw new EdiException(207, "Invalid XPath.");
      }
    }
    
    /// <summary>
    /// On success the cursor moves to the node, and Attributes and NamespaceTable are switched to
    /// that node's lists, so later attribute and namespace reads refer to it. lastXPath records
    /// either the path as given or node.g(), depending on resolveXPathOnSet.
    /// </summary>
    public bool SelectPath(string xPath) {      
      EdiDocumentNode node = null;
      
      if(xPath == null || xPath.Equals("") || xPath.Equals(".")) {
	    return false;
      }

      if(DomRoot == null) {
        throw new EdiException(210, "DOM tree unavailable (set BuildDOM to true and reparse).");
      }
    
      node = FindNode(xPath);      
      if(node != null) {
        domCursor = node;
        
        Attributes = domCursor.L;
        NamespaceTable = domCursor.dqg;
        if(resolveXPathOnSet)
          xPath = node.g();
        lastXPath = xPath;
      }
      return (node != null);
    }

    /// <summary>
    /// val.l() runs first, and any exception is swallowed, leaving val as it was after that call.
    /// When the path exists, the cursor stays on it afterwards.
    /// </summary>
    public void CopyAttributeValue(string xpath, string attr, ByteBuffer2 val) {
      try {
        val.l();
        if(this.HasPath(xpath)) {
	      ValidatePath(xpath);
          val.M(FindAttributeValue(attr));
        }
      } catch (Exception) {}
    }

    public void CopyNodeValue(string xpath, ByteBuffer2 val) {
      try {
        val.l();
        if(this.HasPath(xpath)) {
	      ValidatePath(xpath);
          val.M(this.GetDomText());
        }
      } catch (Exception) {}
    }

    ///<summary> 
    /// For internal use
    ///</summary>
    protected internal bool IsExtraWhitespace(char ch) {
      // Reads this instance's table, so it is true for the built-in whitespace and for any extra
      // whitespace characters.
      return (charClasses[ch] & 1) != 0;
    }

    ///<summary>
    /// For internal use
    ///</summary>
    private bool IsLenient() {
      // Strict checking applies only when elements are tracked and reserved characters are not
      // allowed. In every other case, stray '<', bad name characters and unknown entities pass
      // through.
      return (!trackElements || allowReservedChars);
    }

    /// <summary>
    /// Emits a resolved entity as text and then marks both the token and the text as consumed.
    /// </summary>
    private void EmitText(string str) {
      if (str.Length <= 0)
	    return;

      OnText(str);
      if (buildDom && domCursor != null) {
        domCursor.vl(str);
      }
      tokenStart = tokenEnd;
      textStart = textEnd;
    }
    
    /// <summary>
    /// Reports the pending text textStart..textEnd. Mode 0 reports it as text, mode 1 as
    /// whitespace, mode 2 as text with the trailing whitespace reported separately, and mode 3 as
    /// text with the trailing whitespace left pending.
    /// </summary>
    private void FlushText(int mode) {
      // With nothing pending, textStart moves to position, except in state 8 without
      // preserveWhitespace. There the whitespace after a tag must stay pending until state 8
      // decides whether it is significant.
      if (textStart >= textEnd) {
        if (preserveWhitespace || parseState != 8)
          textStart = position;
        return;
      }
      string str;
      int end;
      switch(mode) {
      case 0: 
	    str = GetSegmentText();
	    OnText(str);
	    if (buildDom && domCursor != null) {
          domCursor.vl(str);
        }
        break;
      
      case 1: 
	    OnWhitespace(GetSegmentText());
        break;
      
	  // Trailing whitespace is trimmed unless preserveWhitespace is set. For example, pending "ab
	  // \n" is reported as text "ab" and whitespace " \n".
	  case 2:
		end = textEnd;
        if(!preserveWhitespace) {
          while (end > textStart && (charClasses[InputBuffer[end-1]] & 1) != 0) {
            end--;
          }
        }
	    if(end > textStart) { 
	      str = InputBuffer.ToString(textStart, end - textStart);
	      OnText(str);
	      if(buildDom && domCursor != null) {
	        domCursor.vl(str);
	      }
	    }

	    if(end < textEnd) {
	      OnWhitespace(InputBuffer.ToString(end, textEnd - end));
	    }
	    break;
      // At a newline, "ab  \n" sends "ab" and sets textStart to the first trailing space. The
      // whitespace then joins the next text run instead of being reported alone.
      case 3:
         end = textEnd;
         while (end > textStart && (charClasses[InputBuffer[end-1]] & 1) != 0) { 
           end--;
         }
	     if(end > textStart) { 
	       str = InputBuffer.ToString(textStart, end - textStart);
	       OnText(str);
	       tokenStart = tokenEnd;
	       if(buildDom && domCursor != null) {
	         domCursor.vl(str);
	       }
	     }
	     textStart = end;
	     return;
     }
     
     tokenStart = tokenEnd;
     textStart = textEnd;
    }

    /// <summary>
    /// Appends the character for one of the five predefined entities, or for a numeric reference.
    /// Hexadecimal references start with "#x" and decimal ones with "#", so "#65" gives 'A'.
    /// Unknown names and bad numbers append nothing, and callers treat that empty result as
    /// unresolved.
    /// </summary>
    private void DecodeEntity(System.Text.StringBuilder buffer, int start, int end, TextBuffer2 result) {
      int len = end - start;
      if (len == 2 && buffer[start] == 'l' && buffer[start + 1] == 't') {
        result.Py('<');
        return;
      }
      if (len == 2 && buffer[start] == 'g' && buffer[start + 1] == 't') {
        result.Py('>');
        return;
      }
      if (len == 3 && buffer[start] == 'a' && buffer[start + 1] == 'm' && buffer[start + 2] == 'p') {
        result.Py('&');
        return;
      }
      if (len == 4 && buffer[start] == 'a' && buffer[start + 1] == 'p' && buffer[start + 2] == 'o' && buffer[start + 3] == 's') {
        result.Py('\'');
        return;
      }
      if (len == 4 && buffer[start] == 'q' && buffer[start + 1] == 'u' && buffer[start + 2] == 'o' && buffer[start + 3] == 't') {
        result.Py('"');
        return;
      }
      if (len > 0 && buffer[start] == '#') {
        try {
          if (buffer[start + 1] == 'x') {
            result.Py((char)StringUtil2.xv(buffer.ToString(start + 2, end - (start + 2))));
          } else {
            result.Py((char)int.Parse(buffer.ToString(start + 1, end - (start + 1))));
          }
        } catch (Exception) {
        }
      }
    }

    /// <summary>
    /// Decoding happens only when a DOM is built or StringProcessingOptions is 1. Otherwise the
    /// entity stays literal: "&amp;amp;" gives "&amp;amp;", and "&amp;amp" ended by a space gives
    /// "&amp;amp".
    /// </summary>
    private string ResolveEntity(char terminator) {
      TextBuffer2 result = new TextBuffer2(16);
      if (buildDom || stringProcessingMode == 1) {
        DecodeEntity(InputBuffer, entityStart, entityEnd, result);
      }
      if (result.a() == 0) {
        string name = GetSubstring(entityStart, entityEnd);
        // In strict mode a name for which StringUtil2.TQ holds raises error 204, quoting the
        // character before the name, which is the '&'.
        if (!IsLenient() && StringUtil2.TQ(name)) {
          throw new EdiException(204, "Unescaped character " + InputBuffer[entityStart - 1].ToString() + " in the XML");
        }
        result.Py('&');
        result.Py(name);
        if (terminator == ';') {
          result.Py(terminator);
        }
      }
      // The handler may replace the text through OnEntity unless entity events are disabled.
      if (!disableEntityEvents) {
        string entityName = GetSubstring(entityStart, entityEnd);
        OnEntity(entityName, result);
      }
      return result.S();
    }

    /// <summary>
    /// The element name is cached from valueStart..valueEnd. valueStart is then moved past it so
    /// attribute scanning starts fresh. When tracking, a namespace scope level is entered through
    /// namespaceScope.a() before the name is recorded as open.
    /// </summary>
    private void StartElementName() {
      elementName = nameCache.Y(InputBuffer, valueStart, valueEnd);
      valueStart = position;
      attributeName = "";
      if (trackElements) {
        namespaceScope.a();
        OpenElements.Add(elementName);
      }
    }

    private void EndAttributeName() {
      attributeName = nameCache.Y(InputBuffer, valueStart, valueEnd);
      valueStart = position;
    }

    /// <summary>
    /// Handles a finished attribute in one of three ways: as a namespace declaration, as an
    /// attribute event, or as an entry in Attributes. It then clears the value state for the next
    /// attribute.
    /// </summary>
    private void EndAttribute() {
      // An attribute starting with "xmlns" declares a namespace when elements are tracked. Plain
      // "xmlns" gives the empty prefix, and "xmlns:p" gives prefix "p".
      if (trackElements && attributeName.StartsWith("xmlns", StringComparison.Ordinal)) {
        string prefix = "";
        int pos = attributeName.IndexOf(":", StringComparison.Ordinal);
        if (pos > 0) {
          prefix = StringUtil2.GO(attributeName, pos + 1);
        }
        string uri = GetTextValue();
        NamespaceBinding ns = new NamespaceBinding(uri, prefix);
        if (collectNamespaces) {
          NamespaceTable.Add(ns);
        }
        namespaceScope.T(ns);
        // Attributes collected earlier in the same tag with this prefix get the uri through x.
        // This is needed because the declaration may come after them in the tag.
        for (int i = 0; i < Attributes.Count; i++) {
          HtmlAttribute attr = (HtmlAttribute)Attributes[i];
          if (attr != null && prefix.Length > 0 && prefix.Equals(attr.V())) {
            attr.x(uri);
          }
        }
        OnNamespaceDeclaration(prefix, uri);
      } else if (emitAttributeEvents) {
        OnAttributeParsed(attributeName, GetValueText());
      } else {
        // An unknown prefix in strict mode throws from LookupAttributeNamespace. The throw is
        // caught here, and the attribute is kept under its whole name instead.
        ElementName name;
        try {
          name = SplitAttributeName(attributeName);
        } catch (EdiException) {
          name = new ElementName(attributeName);
        }
        AddAttribute(name.drw, name.K, name.L, GetValueText());
      }
      attributeName = "";
      valueStart = position;
      valueHasEntities = false;
    }

    /// <summary>
    /// A self-closing tag sends a start event and an end event straight after each other, both with
    /// isEmptyElement set.
    /// </summary>
    private void EmptyElement() {
      StartElement(true);
      EndElement(true);
    }

    /// <summary>
    /// Entering an element named SCRIPT, as tested by StringUtil2.Gd, turns on script mode. In
    /// script mode, '&lt;' followed by a name is treated as text.
    /// </summary>
    private void StartElement(bool isEmptyElement) {
      if (elementName.Length == 6 && StringUtil2.Gd("SCRIPT", elementName)) {
        inScript = true;
      }
      if (buildDom || trackElements) {
        ElementName name;
        if (trackElements) {
          name = ResolveElementName(elementName, true);
        } else {
          name = new ElementName(useRawNames ? elementName : StripPrefix(elementName));
        }
        OnStartElement(name.K, name.drw, elementName, isEmptyElement);
        if (buildDom) {
          // The new node takes the current cursor as its parent and keeps the current attribute
          // and namespace lists, the offset of its '<' and the position just after its '>'. A node
          // without a parent becomes DomRoot.
          domCursor = new EdiDocumentNode(domCursor, name, Attributes, NamespaceTable, elementOffset, position);
          if (domCursor.b() == null) {
            DomRoot = domCursor;
          } else {
            domCursor.b().h(domCursor);
          }
          // When the cached lookup found nothing, its path is cleared, because the new node might
          // now match it.
          if (lastFoundNode == null && lastFindPath != null && lastFindPath.Length > 0) {
            lastFindPath = "";
          }
        }
      } else {
        OnStartElement("", useRawNames ? elementName : StripPrefix(elementName), elementName, isEmptyElement);
      }
      tokenStart = tokenEnd;
    }

    /// <summary>
    /// Ends the current element. It closes the DOM node's offsets, sends the end event, moves the
    /// cursor to the parent, and when tracking it checks balance and ends the element's namespace
    /// scope.
    /// </summary>
    private void EndElement(bool isEmptyElement) {
      // Text before the end tag is flushed first, so it reaches the element before that element is
      // closed.
      FlushText(0);
      // For "<a/>" the name comes from the start tag. For "</a>" it is read from
      // valueStart..valueEnd, which state 13 set to the name.
      string tag = isEmptyElement ? elementName : nameCache.Y(InputBuffer, valueStart, valueEnd);
      if (inScript && StringUtil2.Gd(tag, "SCRIPT")) {
        inScript = false;
      }
      if (buildDom || trackElements) {
        ElementName name;
        if (trackElements) {
          name = ResolveElementName(tag, false);
        } else {
          name = new ElementName(useRawNames ? tag : StripPrefix(tag));
        }
        EdiDocumentNode parent;
        if (buildDom && domCursor != null) {
          // dqk is set to the '<' of the end tag, so the content range from dqj to dqk excludes
          // both tags. An empty element has an empty range.
          domCursor.i = position;
          if (isEmptyElement) {
            domCursor.dqk = domCursor.dqj;
          } else {
            domCursor.dqk = elementOffset;
          }
          // With preserveWhitespace, an element whose content is only whitespace is given that
          // whitespace through vn.
          if (preserveWhitespace && domCursor.z().Length == 0 && domCursor.dqk > domCursor.dqj) {
            bool allWhitespace = true;
            string content;
            for (int i = domCursor.dqj; allWhitespace && i < domCursor.dqk; i++) {
              if ((charClasses[InputBuffer[i]] & 1) == 0) {
                allWhitespace = false;
              }
            }
            content = GetBufferRange(domCursor.dqj, domCursor.dqk);
            if (allWhitespace) {
              domCursor.vn(content);
            }
          }
        }
        // The parent is read before the event. The cursor moves only when a parent exists, so
        // after the root closes the cursor stays on the root.
        parent = domCursor == null ? null : domCursor.b();
        OnEndElement(name.K, name.drw, tag, isEmptyElement);
        if (buildDom && parent != null) {
          domCursor = parent;
        }
        if (trackElements) {
          // The end tag must match the last open name exactly, otherwise error 201 is thrown. For
          // "<a><b></a>", "a" is compared with "b".
          if (OpenElements.i() || !tag.Equals(CollectionHelper.f(OpenElements))) {
            throw new EdiException(201, "Unbalanced element tag: " + tag);
          }
          OpenElements.RemoveAt(OpenElements.Count - 1);
          // One namespace-end event is sent for each binding returned by namespaceScope.i() before
          // the level is left.
          IList<NamespaceBinding> scoped = namespaceScope.i();
          if (scoped != null) {
            NamespaceBinding ns = null;
            for (int k = 0; k < scoped.Count; k++) {
              ns = scoped[k];
              OnNamespaceEnd(ns.x());
            }
          }
          namespaceScope.D();
        }
      } else {
        OnEndElement("", useRawNames ? tag : StripPrefix(tag), tag, isEmptyElement);
      }
      valueStart = position;
      tokenStart = tokenEnd;
    }

    private void EndComment() {
      FlushText(0);
      OnComment(GetTextValue());
      tokenStart = tokenEnd;
    }

    /// <summary>
    /// The body between "&lt;?" and "?&gt;" is split at its first space. Pairs after that space are
    /// read as pseudo-attributes. For body 'xml version="1.0" encoding="utf-8"', detectedEncoding
    /// becomes "utf-8".
    /// </summary>
    private void EndProcessingInstruction() {
      FlushText(0);
      string text;
      if (valueStart < valueEnd) {
        text = GetSubstring(valueStart, valueEnd);
      } else {
        text = "";
      }
      int pos = text.IndexOf(" ", StringComparison.Ordinal);
      if (pos > -1) {
        string rest = StringUtil2.GO(text, pos + 1);
        EntryInfo match = pseudoAttributePattern.FindMatches(rest);
        if (match.f()) {
          do {
            string name = match.V(1);
            string value = match.V(3);
            if (StringUtil2.Gd(name, "encoding")) {
              detectedEncoding = value;
            }
            if (emitAttributeEvents) {
              OnAttributeParsed(name, value);
            } else {
              Attributes.Add(new HtmlAttribute(name, "", "", value));
            }
          } while (match.V());
        }
      }
      OnXmlDeclaration(text);
      // Unless attribute events are on, the pseudo-attributes are cleared after the declaration
      // event, so they never mix with element attributes.
      if (!emitAttributeEvents) {
        Attributes.Clear();
      }
      tokenStart = tokenEnd;
      valueStart = position;
    }

    private void EndDoctype() {
      FlushText(0);
      OnDoctype(GetTextValue());
      tokenStart = tokenEnd;
    }

    /// <summary>
    /// For "&lt;![K[abc]]&gt;" the keyword is "K" (from valueStart..valueEnd) and the text is "abc"
    /// (from textStart..textEnd). "&lt;![K]&gt;" gives empty text. The text becomes DOM text only
    /// when the untrimmed keyword equals "EVDEFEN".
    /// </summary>
    private void EndMarkedSection() {
      string keyword = GetTextValue();
      string text = "";
      if (textEnd > textStart) {
        text = GetSegmentText();
      }
      OnEvdeFenSection(keyword.Trim(), text);
      if (buildDom && keyword.Equals("EVDEFEN") && domCursor != null) {
        domCursor.vl(text);
      }
      tokenStart = tokenEnd;
      textStart = position;
      valueStart = position;
    }

    /// <summary>
    /// Start tags are split and pushed. End tags reuse the top entry when its V equals the tag;
    /// otherwise the tag is split again and nothing is popped. Peek on an empty stack throws, and
    /// that is reported as error 201.
    /// </summary>
    private ElementName ResolveElementName(string tag, bool isStart) {
      ElementName name = null;
      if (isStart) {
        name = SplitElementName(tag);
        elementStack.Push(name);
      } else {
        try {
          name = elementStack.Peek();
        } catch (Exception) {
          throw new EdiException(201, "Unbalanced element tag: " + tag);
        }
        if (name.V.Equals(tag)) {
          elementStack.Pop();
        } else {
          name = SplitElementName(tag);
        }
      }
      return name;
    }

    /// <summary>
    /// The prefix comes before the first ':'. A leading ':' or no colon at all gives the empty
    /// prefix. The empty prefix is looked up as well, so the default namespace applies to
    /// unprefixed elements.
    /// </summary>
    private ElementName SplitElementName(string tag) {
      string qname = tag;
      int pos = qname.IndexOf(':');
      string local, prefix;
      if (pos > 0) {
        local = StringUtil2.GO(qname, pos + 1);
        prefix = StringUtil2.o(qname, 0, pos);
      } else {
        local = qname;
        prefix = "";
      }
      string uri = LookupElementNamespace(prefix);
      return new ElementName(prefix, local, uri, tag);
    }

    /// <summary>
    /// Without a binding, error 202 is thrown, or, when element prefixes are ignored, it is
    /// reported through RaiseError and the uri is empty.
    /// </summary>
    private string LookupElementNamespace(string prefix) {
      NamespaceBinding ns = namespaceScope.E(prefix);
      if (ns == null) {
        string message = "Unknown element prefix (can't find namespace).";
        if (!GetIgnoreBadElementPrefixes()) {
          throw new EdiException(202, message);
        }
        RaiseError(202, message);
        return "";
      }
      return ns.x();
    }

    /// <summary>
    /// An unprefixed attribute has no namespace, so the lookup is skipped for it, unlike elements.
    /// </summary>
    private string LookupAttributeNamespace(string prefix) {
      if (prefix == null || prefix.Length == 0) {
        return "";
      }
      NamespaceBinding ns = namespaceScope.E(prefix);
      if (ns == null) {
        string message = "Unknown attribute prefix (can't find namespace).";
        if (!GetIgnoreBadAttributePrefixes()) {
          throw new EdiException(203, message);
        }
        RaiseError(203, message);
        return "";
      }
      return ns.x();
    }

    private string StripPrefix(string tag) {
      int pos = tag.IndexOf(':');
      if (pos > 0) {
        return StringUtil2.GO(tag, pos + 1);
      }
      return tag;
    }

    /// <summary>
    /// Removes the consumed prefix of InputBuffer before more input is appended and shifts every
    /// stored index to match. In state 0 pending text is kept: with textStart 40 and tokenStart
    /// 100, only 40 characters are dropped and text becomes index 0.
    /// </summary>
    private void CompactBuffer() {
      if (parseState == 0 && textStart < tokenStart) {
        InputBuffer.Remove(0, textStart);
        tokenStart = textStart;
        bufferOffset += textStart;
      } else if (tokenStart > 0) {
        int count = tokenStart < InputBuffer.Length ? tokenStart : InputBuffer.Length;
        InputBuffer.Remove(0, count);
        bufferOffset += count;
      }
      // Indices below the cut are clamped to 0. bufferOffset keeps the removed count, so absolute
      // offsets can still be rebuilt.
      if (tokenStart > 0) {
        valueStart = valueStart < tokenStart ? 0 : valueStart - tokenStart;
        valueEnd = valueEnd < tokenStart ? 0 : valueEnd - tokenStart;
        textStart = textStart < tokenStart ? 0 : textStart - tokenStart;
        textEnd = textEnd < tokenStart ? 0 : textEnd - tokenStart;
        tokenEnd = tokenEnd < tokenStart ? 0 : tokenEnd - tokenStart;
        position = position < tokenStart ? 0 : position - tokenStart;
        elementOffset = elementOffset < tokenStart ? 0 : elementOffset - tokenStart;
        entityStart = entityStart < tokenStart ? 0 : entityStart - tokenStart;
        entityEnd = entityEnd < tokenStart ? 0 : entityEnd - tokenStart;
        // An open DOM node, whose dqk is still 0, keeps its content start valid when whitespace is
        // preserved.
        if (preserveWhitespace && buildDom && domCursor != null && domCursor.dqk == 0 && domCursor.dqj >= tokenStart) {
          domCursor.dqj -= tokenStart;
        }
        tokenStart = 0;
      }
    }

    private ElementName SplitAttributeName(string qname) {
      string local = qname;
      string uri = "";
      string prefix = "";
      int pos = qname.IndexOf(':');
      if (pos > 0) {
        prefix = StringUtil2.o(qname, 0, pos);
        // The xml prefix is bound to its fixed namespace without a lookup, because it never needs
        // to be declared.
        if (prefix.Equals("xml")) {
          uri = "http://www.w3.org/XML/1998/namespace";
        }
        local = StringUtil2.GO(qname, pos + 1);
      }
      if (uri.Length == 0) {
        uri = LookupAttributeNamespace(prefix);
      }
      return new ElementName(prefix, local, uri, qname);
    }

    /// <summary>
    /// Scans up to end, then runs the base check through base.J() when checkPendingException is
    /// set.
    /// </summary>
    private void Advance(int end) {
      Scan(end);
      if (checkPendingException) {
        base.J();
      }
    }

    /// <summary>
    /// Consumes InputBuffer from position up to end, one character per iteration. Every state works
    /// only on ch and on characters already in the buffer, so stopping at the end of a chunk and
    /// resuming later gives the same result.
    /// </summary>
    private void Scan(int end) {
      while (position != end) {
        char ch = InputBuffer[position];
        position++;
        switch (parseState) {
        // Text state. '&' starts an entity, '<' ends the text and starts a tag, and with
        // reportNewlines a newline flushes completed text early.
        case 0:
          if (ch == '&') {
            if (!treatEntityAsText) {
              textEnd = position - 1;
              entityStart = position;
              parseState = 14;
            }
          } else if (ch == '<') {
            // The text before '<' is flushed with trailing-whitespace trimming. A new attribute
            // list is created for the coming tag so the previous element's list is not changed.
            tokenEnd = position - 1;
            textEnd = position - 1;
            valueStart = position;
            FlushText(2);
            parseState = 2;
            markupFound = true;
            if (!emitAttributeEvents) {
              Attributes = new ObjectList3();
            }
          } else if (ch == '\n') {
            if (reportNewlines) {
              tokenEnd = position;
              textEnd = position;
              FlushText(3);
            }
          }
          break;

        // Reads a tag name. The first character after '<' was pushed back by state 2, so it is
        // read again here. Name characters are skipped, and the first other character decides
        // between a declaration, a processing instruction, an end tag, script text and an element.
        case 1:
          if ((charClasses[ch] & 4) != 0) {
            break;
          }
          tokenEnd = position;
          if (ch == '!') {
            valueStart = position;
            FlushText(0);
            parseState = 22;
            break;
          }
          if (ch == '?') {
            valueStart = position;
            FlushText(0);
            parseState = 21;
            break;
          }
          // '/' right after '<' begins an end tag. A '/' after a name, as in "<a/>", falls through
          // and ends the name instead.
          if (ch == '/' && InputBuffer[position - 2] == '<') {
            parseState = 13;
            valueStart = position;
            break;
          }
          // Inside a script element a '<' followed by a name is not markup: textStart moves back to
          // the '<' and position steps back so the characters are rescanned as text in state 0.
          if (inScript) {
            textStart = elementOffset;
            parseState = 0;
            position--;
            break;
          }
          valueEnd = position - 1;
          StartElementName();
          if (ch == '>') {
            textStart = position;
            if (InputBuffer[position - 2] == '/') {
              EmptyElement();
            } else {
              StartElement(false);
            }
            parseState = 8;
            break;
          }
          parseState = 3;
          break;

        // Just after '<'. A character that cannot start a name and is not '/', '?' or '!' means
        // the '<' was text, so as in "a < b" the text is rewound to the '<' and scanning continues
        // in state 0.
        case 2:
          elementOffset = position - 2;
          if ((charClasses[ch] & 2) == 0 && ch != '/' && ch != '?' && ch != '!') {
            textStart = position - 2;
            parseState = 0;
            position--;
            // After the step back, position-1 is the '<' itself, so strict mode with
            // ValidateLessThanSign rejects the stray '<'.
            if (!IsLenient() && validateLessThan && InputBuffer[position - 1] == '<') {
              throw new EdiException(204, "Unescaped character < in the XML");
            }
            break;
          }
          parseState = 1;
          position--;
          break;

        // Between attributes. Whitespace and '/' are skipped, and '>' ends the start tag,
        // self-closing when the character before it is '/'. Any other character starts an
        // attribute name.
        case 3:
          if ((charClasses[ch] & 1) != 0 || ch == '/') {
            textStart = position;
            break;
          }
          if (ch == '>') {
            tokenEnd = position;
            textStart = position;
            if (InputBuffer[position - 2] == '/') {
              EmptyElement();
            } else {
              StartElement(false);
            }
            parseState = 8;
            break;
          }
          if (!IsLenient() && (charClasses[ch] & 2) == 0) {
            throw new EdiException(204, "Invalid character " + ch.ToString() + " used as the Attribute Name");
          }
          valueStart = position - 1;
          parseState = 4;
          break;

        // Inside an attribute name. Whitespace, '>', '=' or '/' ends it. Only '=' leads to a
        // value, and '>' or '/' store the attribute with an empty value.
        case 4: {
          bool isSpace = (charClasses[ch] & 1) != 0;
          bool isClose = ch == '>';
          bool isEquals = ch == '=';
          bool isSlash = ch == '/';
          if (isSpace || isClose || isEquals || isSlash) {
            valueEnd = position - 1;
            EndAttributeName();
            if (isSpace) {
              parseState = 5;
              valueStart = position;
              break;
            }
            if (isEquals) {
              parseState = 6;
              break;
            }
            valueEnd = position - 1;
            EndAttribute();
            if (isClose) {
              textStart = position;
              if (InputBuffer[position - 2] == '/') {
                EmptyElement();
              } else {
                StartElement(false);
              }
              parseState = 8;
              break;
            }
            parseState = 5;
            break;
          }
          if (!IsLenient() && (charClasses[ch] & 4) == 0) {
            throw new EdiException(204, "Invalid character " + ch.ToString() + " used as the Attribute Name");
          }
          break;
        }

        // After an attribute name and whitespace. Anything other than '=' stores the attribute
        // without a value; a name character then starts the next attribute, as in "<a b c=1>".
        case 5:
          if ((charClasses[ch] & 1) != 0) {
            break;
          }
          valueStart = position - 1;
          if (ch == '=') {
            parseState = 6;
            break;
          }
          if (ch == '>') {
            tokenEnd = position;
            valueEnd = position - 1;
            textStart = position;
            EndAttribute();
            if (InputBuffer[position - 2] == '/') {
              EmptyElement();
            } else {
              StartElement(false);
            }
            parseState = 8;
            break;
          }
          valueEnd = position - 1;
          EndAttribute();
          valueStart = position - 1;
          parseState = 4;
          break;

        // After '='. Quotes select the quoted-value states. '&' starts an unquoted value that
        // begins with an entity. A '>' right here gives an empty value, but it is an error when
        // elements are tracked.
        case 6:
          if ((charClasses[ch] & 1) != 0) {
            break;
          }
          switch (ch) {
          case '>':
            if (trackElements) {
              throw new EdiException(204, "Invalid XML markup.");
            }
            tokenEnd = position;
            valueEnd = position - 1;
            textStart = position;
            EndAttribute();
            if (InputBuffer[position - 2] == '/') {
              EmptyElement();
            } else {
              StartElement(false);
            }
            parseState = 8;
            break;
          case '\'':
            parseState = 11;
            valueStart = position;
            break;
          case '"':
            parseState = 12;
            valueStart = position;
            break;
          case '&':
            parseState = 15;
            entityStart = position;
            valueHasEntities = true;
            valueBuilder.g(0);
            break;
          default:
            valueStart = position - 1;
            parseState = 7;
            break;
          }
          break;

        // Unquoted value. It ends at whitespace or '>', and for "a=b/>" the '/' is left out of the
        // value.
        case 7: {
          bool isClose = ch == '>';
          if (ch == '&') {
            if (!valueHasEntities) {
              valueHasEntities = true;
              valueBuilder.g(0);
            }
            valueEnd = position - 1;
            parseState = 15;
            entityStart = position;
            break;
          }
          if ((charClasses[ch] & 1) != 0 || isClose) {
            valueEnd = position - 1;
            bool selfClosing = InputBuffer[position - 2] == '/';
            if (isClose && selfClosing) {
              valueEnd = position - 2;
            }
            tokenEnd = position;
            EndAttribute();
            if (isClose) {
              textStart = position;
              if (selfClosing) {
                EmptyElement();
              } else {
                StartElement(false);
              }
              parseState = 8;
              break;
            }
            parseState = 3;
          }
          break;
        }

        // After a tag. Whitespace is skipped. The first other character flushes the pending
        // whitespace as a whitespace event unless it is text and whitespace is preserved, then it
        // is read again as text in state 0.
        case 8:
          if ((charClasses[ch] & 1) != 0) {
            break;
          }
          if (ch == '<' || !preserveWhitespace) {
            tokenEnd = position - 1;
            textEnd = position - 1;
            valueStart = position - 1;
            FlushText(1);
          }
          parseState = 0;
          position--;
          break;

        // Single-quoted value. Entities go through state 16 unless treatEntityAsText is set. The
        // closing quote stores the attribute and returns to state 3.
        case 11:
          if (ch == '&') {
            if (!treatEntityAsText) {
              if (!valueHasEntities) {
                valueHasEntities = true;
                valueBuilder.g(0);
              }
              valueEnd = position - 1;
              entityStart = position;
              parseState = 16;
            }
          } else if (ch == '\'') {
            valueEnd = position - 1;
            EndAttribute();
            parseState = 3;
          }
          break;

        // Double-quoted value, handled like state 11 but through state 17 for entities.
        case 12:
          if (ch == '"') {
            valueEnd = position - 1;
            EndAttribute();
            parseState = 3;
          } else if (ch == '&' && !treatEntityAsText) {
            if (!valueHasEntities) {
              valueHasEntities = true;
              valueBuilder.g(0);
            }
            valueEnd = position - 1;
            entityStart = position;
            parseState = 17;
          }
          break;

        // End-tag name after "</". Name characters are skipped, and the first other character is
        // pushed back for state 29.
        case 13:
          // "</" followed by a non-name start char is not an end tag; textStart moves back to the
          // '<' and position steps back so it is scanned as text.
          if (InputBuffer[position - 2] == '/' && (charClasses[ch] & 2) == 0) {
            textStart = elementOffset;
            parseState = 0;
            position--;
            break;
          }
          if ((charClasses[ch] & 4) != 0) {
            break;
          }
          parseState = 29;
          valueEnd = position - 1;
          position--;
          break;

        // Entity in text. It ends at the first character that is neither a name character nor '#'.
        // The text before '&' is flushed, and then the resolved entity is sent.
        case 14:
          if ((charClasses[ch] & 4) == 0 && ch != '#') {
            tokenEnd = position;
            entityEnd = position - 1;
            FlushText(0);
            string text = ResolveEntity(ch);
            textEnd = position;
            EmitText(text);
            parseState = 0;
            // A terminator other than ';' was not part of the entity, so it is read again as text.
            // textStart also steps back to include it.
            if (ch != ';') {
              textStart--;
              position--;
            }
          }
          break;

        // Entity in an unquoted value. The literal run before it and the resolved entity are
        // appended to valueBuilder. A ';' is consumed, and any other terminator is read again in
        // state 7.
        case 15:
          if ((charClasses[ch] & 4) == 0 && ch != '#') {
            tokenEnd = position;
            entityEnd = position - 1;
            string text = ResolveEntity(ch);
            if (valueEnd > valueStart) {
              valueBuilder.Py(GetSubstring(valueStart, valueEnd));
            }
            valueBuilder.Py(text);
            parseState = 7;
            if (ch != ';') {
              position--;
              break;
            }
            valueStart = position;
          }
          break;

        // Entity in a single-quoted value. The value range restarts after the entity, so
        // GetValueText later adds only the tail.
        case 16:
          if ((charClasses[ch] & 4) == 0 && ch != '#') {
            tokenEnd = position;
            entityEnd = position - 1;
            string text = ResolveEntity(ch);
            valueBuilder.Py(GetSubstring(valueStart, valueEnd));
            valueBuilder.Py(text);
            valueEnd = entityEnd;
            valueStart = entityEnd;
            parseState = 11;
            if (ch != ';') {
              position--;
              break;
            }
            valueStart = position;
          }
          break;

        // Entity in a double-quoted value, handled the same way as state 16.
        case 17:
          if ((charClasses[ch] & 4) == 0 && ch != '#') {
            tokenEnd = position;
            entityEnd = position - 1;
            string text = ResolveEntity(ch);
            valueBuilder.Py(GetSubstring(valueStart, valueEnd));
            valueBuilder.Py(text);
            valueEnd = entityEnd;
            valueStart = entityEnd;
            parseState = 12;
            if (ch != ';') {
              position--;
              break;
            }
            valueStart = position;
          }
          break;

        // Extra characters after an end-tag name, as in "</a b>". They are skipped up to '>'
        // unless elements are tracked, in which case error 204 is thrown.
        case 18:
          if (trackElements) {
            throw new EdiException(204, "Invalid XML markup.");
          }
          if (ch == '>') {
            parseState = 0;
          }
          break;

        // After "<!-". A second '-' opens a comment whose text starts after it. Anything else is
        // handled as a declaration.
        case 19:
          if (ch == '-') {
            valueStart = position;
            parseState = 20;
          } else {
            parseState = 23;
          }
          break;

        case 20:
          if (ch == '-') {
            parseState = 30;
          }
          break;

        // Processing instruction. It ends only at a '>' that directly follows '?'.
        case 21:
          if (ch == '>' && InputBuffer[position - 2] == '?') {
            tokenEnd = position;
            valueEnd = position - 2;
            EndProcessingInstruction();
            parseState = 8;
          }
          break;

        // After "<!". The next character selects a comment, the empty declaration "<!>", a marked
        // section or a doctype.
        case 22:
          if (ch == '-') {
            parseState = 19;
          } else if (ch == '>') {
            textStart = position;
            parseState = 8;
          } else if (ch == '[') {
            valueStart = position;
            parseState = 25;
          } else {
            parseState = 23;
          }
          break;

        // Doctype. The '>' ends it only outside quotes and outside the '[' ... ']' subset, and
        // states 26 to 28 wait for the matching closer.
        case 23:
          switch (ch) {
          case '>':
            tokenEnd = position;
            valueEnd = position - 1;
            EndDoctype();
            parseState = 8;
            break;
          case '[':
            parseState = 28;
            break;
          case '"':
            parseState = 27;
            break;
          case '\'':
            parseState = 26;
            break;
          }
          break;

        // Marked-section text. It ends only at "]]>".
        case 24:
          if (ch == '>' && InputBuffer[position - 2] == ']' && InputBuffer[position - 3] == ']') {
            tokenEnd = position;
            textEnd = position - 3;
            EndMarkedSection();
            parseState = 0;
          }
          break;

        // Marked-section keyword. A '[' starts the text, and "]>" closes a section that has no
        // text.
        case 25:
          if (ch == '[') {
            parseState = 24;
            textStart = position;
            valueEnd = position - 1;
          } else if (ch == '>' && InputBuffer[position - 2] == ']') {
            tokenEnd = position;
            valueEnd = position - 2;
            EndMarkedSection();
            parseState = 0;
          }
          break;

        case 26:
          if (ch == '\'') {
            parseState = 23;
          }
          break;

        case 27:
          if (ch == '"') {
            parseState = 23;
          }
          break;

        case 28:
          if (ch == ']') {
            parseState = 23;
          }
          break;

        // After the end-tag name. Whitespace is skipped, and the element ends at the first other
        // character. That character is consumed here; a '>' leads to state 8 and anything else to
        // state 18.
        case 29:
          if ((charClasses[ch] & 1) != 0) {
            break;
          }
          tokenEnd = position;
          EndElement(false);
          parseState = ch != '>' ? 18 : 8;
          break;

        // Inside a comment after one '-'. A second '-' leads to state 31, and any other character
        // returns to the comment body.
        case 30:
          if (ch == '-') {
            parseState = 31;
          } else {
            parseState = 20;
          }
          break;

        case 31:
          // With HTMLComments, "--" followed by whitespace also ends the comment, and a third '-'
          // keeps the two-dash state. Otherwise XML requires '>' right after "--".
          if (htmlComments) {
            if (ch == '-') {
              parseState = 31;
              break;
            }
            if (char.IsWhiteSpace(ch)) {
              if (InputBuffer[position - 3] == '-' && InputBuffer[position - 2] == '-') {
                tokenEnd = position;
                valueEnd = position - 3;
                EndComment();
              }
              break;
            }
            // After "--" and whitespace the comment was reported already: a '>' closes the
            // declaration and any other char is rescanned as text.
            if (char.IsWhiteSpace(InputBuffer[position - 2])) {
              if (ch != '>') {
                position--;
              }
              textStart = position;
              parseState = 8;
              break;
            }
          }
          // After "--" only '>' is allowed, so "<!-- a -- b -->" is an error unless HTMLComments
          // is set.
          if (ch != '>') {
            throw new EdiException(204, "Invalid XML: extra characters in comment declaration.");
          }
          tokenEnd = position;
          valueEnd = position - 3;
          EndComment();
          textStart = position;
          parseState = 8;
          break;
        }
      }
    }

    /// <summary>
    /// Copy-on-write. The first per-instance change allocates a private array and fills it from
    /// CharClasses through ArrayUtil.C. Later changes reuse that array.
    /// </summary>
    private void EnsureOwnCharClasses() {
      if (charClasses == CharClasses) {
        charClasses = new byte[CharClasses.Length];
        ArrayUtil.C(CharClasses, 0, charClasses, 0, CharClasses.Length);
      }
    }

    /// <summary>
    /// Each On* hook forwards to the handler when one was given and is virtual, so subclasses can
    /// handle events directly.
    /// </summary>
    public virtual void OnText(string text) {
      if (this.handler != null) {
        this.handler.vL(text);
      }
    }

    public virtual void OnNamespaceDeclaration(string prefix, string uri) {
      if (this.handler != null) {
        this.handler.tt(prefix, uri);
      }
    }

    public virtual void OnNamespaceEnd(string uri) {
      if (this.handler != null) {
        this.handler.vs(uri);
      }
    }

    public virtual void OnWhitespace(string text) {
      if (this.handler != null) {
        this.handler.vj(text);
      }
    }

    /// <summary>
    /// The handler receives the resolved text in a one-element array. Whatever it leaves in that
    /// slot replaces the result, so it can substitute its own text for an entity.
    /// </summary>
    public virtual void OnEntity(string name, TextBuffer2 result) {
      if (this.handler != null) {
        string[] values = new string[]{result.S()};
        this.handler.tB(name, values);
        result.g(0);
        result.Py(values[0]);
      }
    }

    public virtual void OnStartElement(string uri, string localName, string qName, bool isEmpty) {
      if (this.handler != null) {
        this.handler.Xm(uri, localName, qName, isEmpty);
      }
    }

    public virtual void OnEndElement(string uri, string localName, string qName, bool isEmpty) {
      if (this.handler != null) {
        this.handler.XF(uri, localName, qName, isEmpty);
      }
    }

    /// <summary>
    /// Does nothing here. With SetEmitAttributeEvents(true), attributes are not collected into
    /// Attributes, so a subclass has to override this to see them.
    /// </summary>
    public virtual void OnAttributeParsed(string name, string value) {
    }

    public virtual void OnXmlDeclaration(string text) {
      if (this.handler != null) {
        this.handler.vG(text);
      }
    }

    public virtual void OnComment(string text) {
      if (this.handler != null) {
        this.handler.vI(text);
      }
    }

    public virtual void OnEvdeFenSection(string keyword, string text) {
      if (this.handler != null) {
        this.handler.tK(keyword, text);
      }
    }

    public virtual void OnDoctype(string text) {
      if (this.handler != null) {
        this.handler.vm(text);
      }
    }

    /// <summary>
    /// Used for prefix problems that the IgnoreBad*Prefixes settings turn from exceptions into
    /// reports. Without a handler they are dropped.
    /// </summary>
    public virtual void RaiseError(int code, string message) {
      if (this.handler != null) {
        this.handler.yv(code, message);
      }
    }

  }
}
