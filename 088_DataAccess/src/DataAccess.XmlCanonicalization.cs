/*
 * Builds a chain of XML canonicalization processors and turns parsed XML nodes into canonical
 * text. TransformPipeline creates one CanonicalizationProcessor per configured method, feeds input
 * to the first one, and uses ForwardOutput to pass each processor's output to the next or, for the
 * last one, into its own output buffer. Each processor receives nodes through ProcessNode, builds
 * sorted, filtered namespace and attribute lists per element, normalizes text and processing
 * instructions, and writes them through WriteOutput. In the exclusive modes (2 and 3) each
 * processor runs twice: the first pass only records which prefixes each element uses, and the
 * second pass writes output based on those records.
 */
namespace DataAccess
{
internal sealed class CanonicalizationProcessor: XmlTransformBase{
    /// <summary>
    /// Mode number taken from TransformPipeline.ParseMethod: 0 to 5, where 2 and 3 are the
    /// exclusive, two-pass modes.
    /// </summary>
    private int processingMode;
    /// <summary>
    /// Set after a top-level node of type 5 or 3 is written, so that the next non-empty output
    /// starts on a new line.
    /// </summary>
    private bool afterTopLevelNode;
    private bool hasOutput;
    private bool includeComments;
    private bool normalizeNewlines;
    private bool suppressEvdefen;
    /// <summary>
    /// 0 while the exclusive first pass is collecting prefix usage, 1 while the second pass writes
    /// output; ResetOutput switches between them.
    /// </summary>
    private int pass;
    /// <summary>
    /// Counts start elements in the current pass and is reset to 0 before each pass, so the nth
    /// element of the second pass finds the ElementScope recorded for the nth element of the first
    /// pass.
    /// </summary>
    private int elementCount;
    /// <summary>
    /// Inclusive prefix list split on spaces; entries that FilterNamespaces has already matched are
    /// removed, so each one is added at most once.
    /// </summary>
    private StringList inclusiveNamespaces =new StringList();
    /// <summary>
    /// ElementScope records from the first pass, in document order, each tagged with its element
    /// number.
    /// </summary>
    private ObjectList3 scopes =new ObjectList3();
    public CanonicalizationProcessor(object owner,object state):base(owner,state) {
        Initialize();
    }
    public void SetProcessingMode(int mode) {
        // Only modes 2 and 3 set the keep-input flag, which matches the re-run that ResetOutput
        // starts for those modes.
        processingMode=mode;
        SetKeepInput(this.IsExclusive());
    }
    public void SetPrefixes(string prefixes) {
        ApplyPrefixes(prefixes);
    }
    public void SetInclusiveNamespaces(string namespaces) {
        inclusiveNamespaces.Clear();
        // A null or empty list leaves inclusiveNamespaces empty, which turns off every
        // inclusive-prefix branch.
        if (namespaces==null||TextLength(namespaces)==0) {return;}
        this.Split(namespaces," ",inclusiveNamespaces);
    }
    public void SetIncludeComments(bool include) {
        includeComments=include;
    }
    public void SetNormalizeNewlines(bool normalize) {
        normalizeNewlines=normalize;
    }
    public void SetSuppressEvdefen(bool suppress) {
        this.suppressEvdefen=suppress;
    }
    private void Initialize() {
        // Newline normalization is on by default, and comments, exclusive passes and the suppress
        // flag are off.
        processingMode=0;afterTopLevelNode=false;hasOutput=false;pass=0;this.elementCount=0;scopes.Clear();includeComments=false;normalizeNewlines=true;
        this.suppressEvdefen=false;
    }
    /// <summary>
    /// Converts text in three steps: CRLF and lone CR become LF when normalizeNewlines is set,
    /// character references are decoded, and at depth 0 leading whitespace is removed. For example,
    /// "\r\n  a" at depth 0 becomes "\n  a", then "a". Top-level text that is only whitespace
    /// returns "", and WriteOutput then emits nothing for it and does not set hasOutput.
    /// </summary>
    private string NormalizeText(string text) {
        ByteBuffer2 normalized=new ByteBuffer2();int length;ByteBuffer2 decoded,result;if(normalizeNewlines) {
    length=TextLength(text);for(int i=0;i<length;i++) {
    // A CR followed by LF is skipped, so the LF that follows stands for both characters.
    char ch=text[i];if (ch=='\r') {;if (i+1<length&&text[i+1]=='\n') {continue;}ch='\n';}normalized.AppendChar(ch);}text=normalized.GetText();}decoded=new ByteBuffer2();
    this.DecodeReferences(text,decoded);text=decoded.GetText();if (GetDepth()==0) {int start=0;length=TextLength(text);start=0;for(;start<length;start++) {
    if(!IsWhitespace(text[start])) {break;}}if (start<length) {
    text=StringUtil2.SubstringFrom(text,start);}else {return "";}}result=new ByteBuffer2();length=TextLength(text);
    for (int k=0;k<length;k++) {
    char current=text[k];if(current=='\r') {
    result.Append("");}else {result.AppendChar(current);}}base.resultBuffer.SetText(result.GetText());return base.resultBuffer.GetText();
    }
    /// <summary>
    /// Normalizes a processing instruction with a small state machine. Characters before "&lt;?"
    /// are dropped, and whitespace right after "&lt;?" is skipped. Runs of whitespace inside the
    /// target or data become one space, and whitespace just before "?&gt;" is dropped. Once a
    /// newline has been seen, the rest is copied as it is up to '?', and everything after "?&gt;"
    /// is ignored. For example, "&lt;?pi   a  b ?&gt;" becomes "&lt;?pi a b?&gt;".
    /// </summary>
    private string NormalizeProcessingInstruction(string text) {
        ByteBuffer2 result=new ByteBuffer2();int state=0;for (int length=TextLength(text),i=0;i<length;i++) {
    char ch=text[i];switch(state) {case 7: continue; case 0: if (ch!='<') {
    continue;}result.AppendChar(ch);state=1;continue; case 1: if (ch!='?') {
    continue;}result.AppendChar(ch);state=2;continue; case 2: if (IsWhitespace(ch)) {
    continue;}result.AppendChar(ch);if (ch=='?') {
    // In state 3 a newline ends whitespace folding: CRLF becomes LF, or stays CRLF when
    // normalization is off, and state 4 then copies the text as it is.
    state=6;continue;}state=3;continue; case 3: if (ch=='\r') {;if (length>i+1&&text[i+1]=='\n') {;if(normalizeNewlines) {result.AppendChar('\n');}else {
    result.Append("\r\n");
    }i++;}else {;result.AppendChar(normalizeNewlines?'\n':ch);}state=4;continue;}if (ch=='\n') {result.AppendChar(ch);state=4;continue;}if (IsWhitespace(ch)) {
    state=5;continue;}result.AppendChar(ch);continue; case 4: result.AppendChar(ch);if (ch!='?') {continue;}state=6;continue; case 6: result.AppendChar(ch);
    if (ch=='>') {state=7;continue;}state=3;continue; case 5: break;default: continue;}
    // Reached only from state 5, which means whitespace is pending. A non-whitespace character
    // writes one space and returns to state 3, while '?' writes no space, so the trailing
    // whitespace before "?>" is lost.
    if (!IsWhitespace(ch)) {if (ch=='?') {;result.AppendChar(ch);state=6;}else {;result.AppendChar(' ');result.AppendChar(ch);state=3;}}}base.resultBuffer.SetText(result.GetText());
    return base.resultBuffer.GetText();}private string FormatCharacterData(string kind,string value,string raw) {
    // For kind "EVDEFEN", unless suppressEvdefen is set, escapes the value. '&' is replaced first
    // so that the '&' in the "&lt;" and "&gt;" added later is not escaped again. Any other kind
    // returns the raw text unchanged.
    ByteBuffer2 result=new ByteBuffer2();result.SetText(value);if(IsSame(kind,"EVDEFEN")&&!this.suppressEvdefen) {result.Replace("&","&amp;");
    result.Replace("<","&lt;");result.Replace(">","&gt;");}else {result.SetText(raw);}base.resultBuffer.SetText(result.GetText());return base.resultBuffer.GetText();}private void CollectAttributes(StringList namespaces,StringList attributes,StringList namespaceValues,StringList attributeValues) {
    // Fills four index-aligned lists: namespace names with their escaped values, and attribute
    // names with their escaped values. Namespace entries that FilterNamespaces has blanked get an
    // empty value, and WriteStartTag skips them.
    ByteBuffer2 escaped=new ByteBuffer2();PrefixMap map=CurrentPrefixMap();map.CollectPrimary(namespaces);map.CollectAlternateKeys(attributes);FilterNamespaces(namespaces);SortNamespaces(namespaces);SortAttributes(attributes);
    for (int i=0;i<namespaces.Size();i++) {if(IsSame(namespaces.Get(i),"")) {namespaceValues.Add("");}else 
    {this.EscapeAttributeValue(this.GetNamespaceValue(namespaces.Get(i),true),escaped);namespaceValues.Add(escaped.GetText());}}for (int k=0;k<attributes.Size();k++) {this.EscapeAttributeValue(this.GetAttributeValue(attributes.Get(k)),escaped);
    attributeValues.Add(escaped.GetText());}}private void WriteEndTag(string name,ByteBuffer2 output) {output.Append("</");output.Append(name);output.Append(">");}private void SortNamespaces(StringList namespaces) {ByteBuffer2 current=new ByteBuffer2();
    // Bubble sort in ascending ordinal order using ByteBuffer2.Compare. Blanked "" entries sort to
    // the front, and WriteStartTag then skips them.
    ByteBuffer2 next=new ByteBuffer2();for (int i = 0;i<namespaces.Size()-1;i++) {for (int k = 0;k<namespaces.Size()-i-1;k++) {current.SetText(namespaces.Get(k));
    next.SetText(namespaces.Get(k+1));if(ByteBuffer2.Compare(current.GetText(),next.GetText())>0) {namespaces.Set(k,next.GetText());
    namespaces.Set(k+1,current.GetText());}}}}private void SortAttributes(StringList attributes) {ByteBuffer2 prefix1=new ByteBuffer2();ByteBuffer2 local1=new ByteBuffer2();ByteBuffer2 prefix2=new ByteBuffer2();ByteBuffer2 local2=new ByteBuffer2();ByteBuffer2 current=new ByteBuffer2();
    ByteBuffer2 next=new ByteBuffer2();for (int i = 0;i<attributes.Size()-1;i++) {for (int k = 0;k<attributes.Size()-i-1;k++) {current.SetText(attributes.Get(k));
    // Bubble sort with C14N attribute order. Unprefixed attributes come before prefixed ones and
    // are ordered by local name. Prefixed attributes are ordered by the namespace URI resolved
    // from "xmlns:"+prefix, then by local name. Two prefixes that map to the same URI therefore
    // fall back to comparing local names.
    next.SetText(attributes.Get(k+1));SplitQName(current.GetText(),prefix1,local1);SplitQName(next.GetText(),prefix2,local2);if(!prefix1.IsEqual("")&&prefix2.IsEqual("")||prefix1.IsEqual("")&&prefix2.IsEqual("")&&ByteBuffer2.Compare(local1.GetText(),local2.GetText())>0) {attributes.Set(k,next.GetText());attributes.Set(k+1,current.GetText());}if(!prefix1.IsEqual("")&&!prefix2.IsEqual("")) {prefix1.SetText(this.GetNamespaceValue(Concat("xmlns:",prefix1.GetText()),true));prefix2.SetText(this.GetNamespaceValue(Concat("xmlns:",prefix2.GetText()),true));;if(ByteBuffer2.Compare(prefix1.GetText(),prefix2.GetText())>0||ByteBuffer2.Compare(prefix1.GetText(),prefix2.GetText())==0&&ByteBuffer2.Compare(local1.GetText(),local2.GetText())>0) {attributes.Set(k,next.GetText());attributes.Set(k+1,current.GetText());}}}}}
private void EscapeAttributeValue(string value,ByteBuffer2 output) {ByteBuffer2 source=new ByteBuffer2();ByteBuffer2 decoded=new ByteBuffer2();
    // Decodes references first and then escapes only '"' as &quot; and control characters as hex
    // references. For example, a tab becomes "&#x9;".
    output.Clear();source.SetText(value);this.DecodeReferences(source.GetText(),decoded);value=decoded.GetText();for (int length=TextLength(value),i=0;i<length;i++) {
    char ch=value[i];if(ch=='"') {output.Append("&quot;");}else {if(IsControlChar(ch)) {AppendHexReference(output,ch);}else 
    {output.AppendChar(ch);}}}}private void FilterNamespaces(StringList namespaces) {PrefixMap map=CurrentPrefixMap();if(this.IsExclusive()) {
        // In the exclusive modes, the candidate namespaces are replaced by the prefixes the first
        // pass marked as used for this element. If no scope is recorded, the list is cleared.
        ElementScope scope=FindScope(this.elementCount);
    if(scope==null) {namespaces.Clear();}else {scope.CollectUsed(namespaces);}if(inclusiveNamespaces.Size()>0) {ByteBuffer2 value=new ByteBuffer2();ByteBuffer2 key=new ByteBuffer2();StringList declared=new StringList();CollectDeclaredPrefixes(declared);
    // Each inclusive entry is looked up in the current prefix map, with "xmlns:#default" mapped to
    // the empty key. If the map has no value, the namespace value is used when the element
    // declares that prefix. A match is added once, marked used, and removed from redundant later
    // scopes.
    StringList matched=new StringList();for (int i=0;i<inclusiveNamespaces.Size();i++) {key.SetText("");key.Append(inclusiveNamespaces.Get(i));value.Clear();if(key.IsEqual("xmlns:#default")) {
    key.SetText("");}map.TryGetValue(key.GetText(),value);if(value.Length()<=0&&declared.IndexOf(key.GetText())!=-1) {value.SetText(this.GetNamespaceValue(key.GetText(),false));}if(value.Length()>0) {;if(namespaces.IndexOf(key.GetText())<0) {
    // Matched entries are removed from inclusiveNamespaces by index, so a prefix that was written
    // on this element is not added again on later elements.
    namespaces.Add(key.GetText());}matched.AddInt(i);if(this.IsExclusive()) {scope.MarkUsed(key.GetText());RemoveRedundantScopes(key.GetText(),value.GetText());}}}if(matched.Size()>0) {StringList remaining=new StringList();for (int k=0;k<inclusiveNamespaces.Size();k++) {
    bool found=false;for (int m=0;m<matched.Size();m++) {if(matched.GetInt(m)==k) {;found=true;break;}}if(!found) {
    remaining.Add(inclusiveNamespaces.Get(k));}}inclusiveNamespaces.Clear();for (int n=0;n<remaining.Size();n++) {
    inclusiveNamespaces.Add(remaining.Get(n));}return;}}}else {ByteBuffer2 value;if(map.IsEnabled()) {StringList declared=new StringList();CollectDeclaredPrefixes(declared);
    // In the non-exclusive modes, when the current map is enabled, every prefix declared on the
    // element that the map lacks is added to the map and to the list.
    for (int i=0;i<declared.Size();i++) {string prefix=declared.Get(i);ByteBuffer2 existing=new ByteBuffer2();if(!map.TryGetValue(prefix,existing)) {map.AddPrimary(prefix,this.GetNamespaceValue(prefix,false));
    // Entries with no value in the map, or already declared by an ancestor with the same value,
    // are blanked to "" rather than removed, which keeps the list positions stable.
    namespaces.Add(prefix);}}}value=new ByteBuffer2();for (int i=0;i<namespaces.Size();i++) {string prefix=namespaces.Get(i);if(!map.TryGetValue(prefix,value)||IsAlreadyDeclared(prefix,value.GetText())) {namespaces.Set(i,"");}}}}private int DecodeReference(string text,int start,ByteBuffer2 decoded) {
    // Decodes one reference at start into decoded and returns the index just past it, or -1. It
    // handles &apos;, &quot;, hex "&#x..;" up to 255 and decimal "&#..;" up to 65535. For example,
    // "&#x41;" gives 'A' and start+6. Any other reference, such as &amp;, returns -1.
    if(start+5<TextLength(text)&&DigestNameResolver.StringEquals(this.Substring(text,start,start+6),"&apos;")) {decoded.SetText("'");return start+6;}if(start+5<TextLength(text)&&DigestNameResolver.StringEquals(this.Substring(text,start,start+6),"&quot;")) 
    {decoded.SetText("\"");return start+6;}if(start+3>=TextLength(text)) {return -1;}
    if(DigestNameResolver.StringEquals(this.Substring(text,start,start+3),"&#x")) {
    int end=this.IndexOf(text,";",start+3);if(end<0) {return -1;}int code=0;
    for (int i=start+3;i<end;i++) {
    // Accumulates hex digits in either case. Any other character before ';' rejects the whole
    // reference.
    char ch=text[i];if(ch>='0'&&ch<='9') {code=code*16+(ch-'0');}else {if(ch>='a'&&ch<='f') {code=code*16+(ch-'a'+10);}else 
    {if(ch>='A'&&ch<='F') {
    code=code*16+(ch-'A'+10);}else {return -1;}}}}if(code>255) {
    return -1;}decoded.Clear();decoded.AppendChar((char)code);return end+1;}if(DigestNameResolver.StringEquals(this.Substring(text,start,start+2),"&#")) {int decimalEnd=this.IndexOf(text,";",start+2);if(decimalEnd<0) {return -1;}
    int decimalCode=0;for (int k=start+2;k<decimalEnd;k++) {char digit=text[k];if(digit>='0'&&digit<='9') {decimalCode=decimalCode*10+(digit-'0');}else {return -1;}}if(decimalCode>65535) {return -1;}
    decoded.Clear();decoded.AppendChar((char)decimalCode);return decimalEnd+1;}return -1;}private void DecodeReferences(string text,ByteBuffer2 output) {
        // Copies text up to each '&' and decodes the reference there. A failed decode writes the
        // '&' literally and resumes just after it, so "&amp;" stays "&amp;". Each iteration
        // removes the processed text, which ends the loop.
        ByteBuffer2 decoded=new ByteBuffer2();
    while (true) {int ampersand=this.IndexOf(text,"&",0);if(ampersand<0) {output.Append(text);return;}output.Append(this.Substring(text,0,ampersand));int next=DecodeReference(text,ampersand,decoded);
    if(next<0) {output.Append("&");text=this.Substring(text,ampersand+1);}else {output.Append(decoded.GetText());text=this.Substring(text,next);}}}private void AppendHexReference(ByteBuffer2 output,char ch) {
    output.Append("&#x");StringList digits=new StringList();string[] hexDigits={"0","1","2","3","4","5","6","7","8","9","A","B","C","D","E","F"};
    // Uses only the low byte and collects hex digits least significant first; the loop below
    // writes them in reverse. For example, 0x1F gives "&#x1F;" and 127 gives "&#x7F;".
    int value=ch&255;while (value>0) {int digit=value%16;value=value/16;digits.Add(hexDigits[digit]);}
    for (int i=digits.Size()-1;i>=0;i--) {output.Append(digits.Get(i));}output.Append(";");}private void WriteStartTag(string name,StringList namespaces,StringList attributes,StringList namespaceValues,StringList attributeValues,ByteBuffer2 output) {output.Append("<");output.Append(name);
    // Writes non-blank namespace entries before attributes, each with a double-quoted value, for
    // example <a xmlns:p="u" b="1">. The entry name is written as it is, so it must be the full
    // attribute name.
    for (int i=0;i<namespaces.Size();i++) {if(!DigestNameResolver.StringEquals(namespaces.Get(i),"")) {output.Append(" ");output.Append(namespaces.Get(i));output.Append("=\"");output.Append(namespaceValues.Get(i));output.Append("\"");}}for (int k=0;k<attributes.Size();k++) {output.Append(" ");output.Append(attributes.Get(k));
    output.Append("=\"");output.Append(attributeValues.Get(k));output.Append("\"");}output.Append(">");}private bool IsControlChar(char ch) {int code=ch;return code==127||code>=0&&!(code>31);}private bool IsAlreadyDeclared(string prefix,string value) {
    // Walks ancestor maps from the parent (depth-2) toward the root and stops after the first
    // enabled map. The nearest ancestor that binds the prefix decides: the prefix counts as
    // declared only if the values are equal. An enabled current map always returns false. An
    // unbound prefix counts as declared only when its value is empty.
    if(CurrentPrefixMap().IsEnabled()) {return false;}ByteBuffer2 found=new ByteBuffer2();int last=GetDepth()-2;bool stop=false;
    for (int i=last;i>=0;i--) {if(stop) {break;}PrefixMap map=this.GetPrefixMap(i);if(map.IsEnabled()) {
    stop=true;}if(map.TryGetValue(prefix,found)) {return found.IsEqual(value);}}if(TextLength(value)==0) {
    // Modes 2 and 3 are exclusive.
    return true;}return false;}private bool IsExclusive() {return processingMode==3||processingMode==2;}
    /// <summary>
    /// Searches from the end because the newest scopes are appended last, and returns null when no
    /// scope has that element number.
    /// </summary>
    private ElementScope FindScope(int elementId) {for(int i=scopes.Count-1;i>=0;i--) {ElementScope scope=(ElementScope)scopes[i];
    if(scope.GetElementId()==elementId) {return scope;}}return null;}
    /// <summary>
    /// After the first scope that uses the prefix, later scopes that do not resolve it, or that
    /// resolve it to the same value, drop it. Scopes left with no used prefix are then removed,
    /// iterating backward so that RemoveAt does not skip entries.
    /// </summary>
    private void RemoveRedundantScopes(string prefix,string value) {bool declared=false;for(int i=0;i<scopes.Count;i++) {
    ElementScope scope=(ElementScope)scopes[i];if(!declared) {;if(scope.IsUsed(prefix)) {declared=true;}}else 
    {ByteBuffer2 resolved=new ByteBuffer2();scope.TryResolve(prefix,resolved);
    if(resolved.Length()<=0||resolved.IsEqual(value)) {scope.UnmarkUsed(prefix);}}}for (int k=scopes.Count-1;k>=0;k--) {;if (((ElementScope)scopes[k]).CountUsed()==0) {
    scopes.RemoveAt(k);}}}
    private void RemoveScope(ElementScope scope) {for (int i=scopes.Count-1;i>=0;i--) {if ((ElementScope)scopes[i]==scope) {
    scopes.RemoveAt(i);return;}}}private void CollectUsage(int nodeType) {if (nodeType==1) {
    // First-pass bookkeeping. A start element (type 1) appends a scope tagged with the element
    // number, tags the prefix map with the same number, and marks the prefixes it uses that are
    // not inherited. It also marks map keys listed as inclusive. An end element (type 2) removes
    // its scope if nothing in it was marked.
    StringList prefixes=new StringList();ElementScope created=new ElementScope();scopes.Add(created);ElementScope scope=(ElementScope)CollectionHelper.Last(scopes);PrefixMap map=CurrentPrefixMap();
    map.SetIndex(this.elementCount);scope.SetElementId(this.elementCount);this.CollectUsedPrefixes(map,prefixes);for (int i = 0;i < prefixes.Size();i++) {if(!IsPrefixInherited(prefixes.Get(i))) {scope.MarkUsed(prefixes.Get(i));}}if(inclusiveNamespaces.Size()>0) {
    StringList keys=new StringList();map.CollectPrimary(keys);for (int k=0;k<keys.Size();k++) {ByteBuffer2 key=new ByteBuffer2();key.SetText(keys.Get(k));
    if(key.StartsWith("")) {key.SetText(this.Substring(key.GetText(),5));if(key.StartsWith(":")) {key.SetText(this.Substring(key.GetText(),1));}}if(inclusiveNamespaces.IndexOf(key.GetText())!=-1) {scope.MarkUsed(keys.Get(k));}}}scope.CopyNamespacesTo(map);
    return;}if(nodeType==2) {PrefixMap map=CurrentPrefixMap();ElementScope closing=FindScope(map.GetIndex());
    if(closing.CountUsed()==0) {RemoveScope(closing);}}}private void CollectUsedPrefixes(PrefixMap map,StringList prefixes) {ByteBuffer2 name=new ByteBuffer2();ByteBuffer2 prefix=new ByteBuffer2();StringList keys=new StringList();
    // Produces prefixes in ":p" form from attribute names that have a colon after the first
    // character. The element label adds its own ":p", or "" for an unprefixed label, so the
    // default namespace is counted only through the element name. For example, "p:item" gives
    // ":p".
    prefixes.Clear();int colon=-1;map.CollectAlternateKeys(keys);for (int i=0;i<keys.Size();i++) {prefix.SetText("");
    name.SetText(keys.Get(i));colon=name.IndexOf(":");if(colon>0) {name.KeepRange(0,colon);prefix.Append(":");prefix.Append(name.GetText());;if(prefixes.IndexOf(prefix.GetText())<0) {
    prefixes.Add(prefix.GetText());}}}
    prefix.SetText("");
    name.SetText(map.GetLabel());colon=name.IndexOf(":");if(colon>0) {;name.KeepRange(0,colon);prefix.Append(":");
    prefix.Append(name.GetText());}if(prefixes.IndexOf(prefix.GetText())<0) {
    prefixes.Add(prefix.GetText());}}private bool IsPrefixInherited(string prefix) {for (int i=GetDepth()-2;i>=0;i--) {
    // Checks ancestors from the parent upward. At the first ancestor whose scope uses the prefix,
    // the prefix is inherited when the value there equals the current value. With no such
    // ancestor, only an empty current value counts as inherited.
    PrefixMap map=this.GetPrefixMap(i);ElementScope scope=this.FindScope(map.GetIndex());if(scope!=null&&scope.IsUsed(prefix)) {
    ByteBuffer2 value=new ByteBuffer2();value.SetText(this.ResolveNamespaceAt(prefix,i));return value.IsEqual(this.GetNamespaceValue(prefix,true));
    }}if(IsSame("",this.GetNamespaceValue(prefix,true))) {return true;}return false;}
    /// <summary>
    /// The element number is incremented before the pass check, so both passes count elements the
    /// same way. During the exclusive first pass nothing is written.
    /// </summary>
    protected internal override void ProcessNode(int nodeType,string text,string kind,string name,string closingName) {if(nodeType==1) {this.elementCount++;}if(this.IsExclusive()&&pass==0) {
    CollectUsage(nodeType);return;}if(nodeType==1) {
    StringList namespaces=new StringList();StringList attributes=new StringList();StringList namespaceValues=new StringList();StringList attributeValues=new StringList();ByteBuffer2 tag=new ByteBuffer2();this.CollectAttributes(namespaces,attributes,namespaceValues,attributeValues);this.WriteStartTag(name,namespaces,attributes,namespaceValues,attributeValues,tag);
    this.WriteOutput(nodeType,tag.GetText());return;}else 
    {if(nodeType==2) {ByteBuffer2 endTag=new ByteBuffer2();WriteEndTag(closingName,endTag);this.WriteOutput(nodeType,endTag.GetText());
    // Processing instructions are normalized first. One containing "xml version" is dropped, as is
    // one that normalizes to nothing.
    return;}else {if(nodeType==5) {ByteBuffer2 instruction=new ByteBuffer2();;instruction.SetText(this.NormalizeProcessingInstruction(text));if(instruction.Contains("xml version")) {return;}if(instruction.Length()==0) {return;}this.WriteOutput(nodeType,instruction.GetText());
    return;}else {if(nodeType==3) {
    // Type 3 nodes are written unchanged, but only in the modes parsed from the *_COMMENTS method
    // names (1, 3, 5). In the other modes they are dropped.
    if(processingMode==1||processingMode==3||processingMode==5) {this.WriteOutput(nodeType,text);return;}}else {
    // Types 0 and 4 go through NormalizeText, and type 4 only when includeComments is set. Type 6
    // goes through FormatCharacterData, and any other type is ignored.
    if(nodeType==0) {this.WriteOutput(nodeType,this.NormalizeText(text));return;}else 
    {if(nodeType==6) {this.WriteOutput(nodeType,this.FormatCharacterData(kind,name,text));return;}else {if(nodeType==4&&includeComments) {
    this.WriteOutput(nodeType,this.NormalizeText(text));
    }}}}}}}}
    /// <summary>
    /// In the exclusive modes, the first call ends pass 0: it resets the element count and state
    /// and re-runs the input as pass 1. The second call restores pass 0, clears the scopes and lets
    /// the base reset the output. The other modes reset directly.
    /// </summary>
    protected internal override void ResetOutput() {if(this.IsExclusive()) {;if(pass==0) {pass=1;this.elementCount=0;ResetState();
    base.Run();}else {pass=0;this.elementCount=0;scopes.Clear();base.ResetOutput();}}else {base.ResetOutput();}}
    /// <summary>
    /// A type 5 or 3 node at depth 0 is preceded by a newline if anything has already been written,
    /// and it requests a newline before the next non-empty output. For example, a processing
    /// instruction before the root gives "&lt;?pi?&gt;\n&lt;r&gt;".
    /// </summary>
    protected internal override void WriteOutput(int nodeType,string text) {if((nodeType==5||nodeType==3)&&GetDepth()==0) 
    {;if(hasOutput) {Emit("\n");}Emit(text);afterTopLevelNode=true;}else {if(afterTopLevelNode&&TextLength(text)>0) {Emit("\n");
    afterTopLevelNode=false;};Emit(text);}if(!hasOutput&&TextLength(text)>0) {
    hasOutput=true;}}

}
/// <summary>
/// Holds the processors in order and collects the last processor's output. Processors must be added
/// before input is given, because FeedInput and ProcessInput hand input only to processor 0.
/// </summary>
internal sealed class TransformPipeline: DigestNameResolver,ITransform{
    protected internal ObjectList3 processors =new ObjectList3();
    protected internal ByteBuffer2 outputBuilder =new ByteBuffer2();
    internal TransformPipeline() {Setup();}
    public int ProcessorCount() {return processors.Count;}
    public void AddProcessor(string method,string prefixes,bool includeComments,bool normalizeNewlines,string inclusiveNamespaces) {AddConfiguredProcessor(method,prefixes,includeComments,normalizeNewlines,inclusiveNamespaces,false);}
    /// <summary>
    /// The processor's index is its position in the list, which ForwardOutput and SignalEndOfStream
    /// use to find the next stage. The method name is parsed after the processor is added, and an
    /// unknown name throws.
    /// </summary>
    public void AddConfiguredProcessor(string method,string prefixes,bool includeComments,bool normalizeNewlines,string inclusiveNamespaces,bool suppressEvdefen) {
    CanonicalizationProcessor created=new CanonicalizationProcessor(this,new object());processors.Add(created);CanonicalizationProcessor processor=(CanonicalizationProcessor)processors[processors.Count-1];processor.SetOwner(this);processor.SetLogger(this.GetLogger());processor.SetProcessorIndex(processors.Count-1);
    processor.SetValidation(false);processor.SetPrefixes(prefixes);processor.SetProcessingMode(this.ParseMethod(method));processor.SetIncludeComments(includeComments);processor.SetNormalizeNewlines(normalizeNewlines);processor.SetInclusiveNamespaces(inclusiveNamespaces);processor.SetSuppressEvdefen(suppressEvdefen);
    // When a logger is present, input is kept so that WriteDiagnostics can log each processor's
    // input.
    if (processor.GetLogger()!=null) {processor.SetKeepInput(true);}}
    public override void Reset() {processors.Clear();outputBuilder.Clear();}
    /// <summary>
    /// Streams a chunk into the first processor, and the final chunk (end true) also writes
    /// diagnostics.
    /// </summary>
    public void FeedInput(string text,bool end) {
    if(processors.Count>0) {((XmlTransformBase)processors[0]).Feed(text,end);}
    if(end) {WriteDiagnostics();}}
    public void ProcessInput(string input) {
    // The output is cleared first, so each call returns only the result for this input.
    outputBuilder.Clear();if(processors.Count>0) {
    XmlTransformBase first=(XmlTransformBase)processors[0];first.SetInput(input);first.Run();}this.WriteDiagnostics();}
    public string GetOutput() {return outputBuilder.GetText();}
    public void ForwardOutput(int index,string text) {
    // Called by the processor at index: its text is fed to the next processor, or appended to the
    // pipeline output when it is the last one.
    if(index<ProcessorCount()-1) {((XmlTransformBase)processors[index+1]).Feed(text,false);}else {
    outputBuilder.Append(text);}}
    public void SignalEndOfStream(int index) {
    // Passes the end of the stream to the next stage as an empty final chunk. Nothing happens
    // after the last processor.
    if(index<ProcessorCount()-1) {((XmlTransformBase)processors[index+1]).Feed("",true);}}private int ParseMethod(string method) {int mode=-1;
    // Matches method names case-insensitively: EXC_C14N=2, EXC_C14N_COMMENTS=3, C14N=0,
    // C14N_COMMENTS=1, C14N11=4 and C14N11_COMMENTS=5. Any other name throws EdiException 602 with
    // the name in the message.
    ByteBuffer2 name=new ByteBuffer2();name.SetText(method);if(name.EqualsIgnoreCase("EXC_C14N")) {mode=2;}else {if(name.EqualsIgnoreCase("EXC_C14N_COMMENTS")) {
    mode=3;}else {if(name.EqualsIgnoreCase("C14N")) {mode=0;}else {if(name.EqualsIgnoreCase("C14N_COMMENTS")) {
    mode=1;}else {if(name.EqualsIgnoreCase("C14N11")) {mode=4;}else {if(name.EqualsIgnoreCase("C14N11_COMMENTS")) {mode=5;}else {ByteBuffer2 message=new ByteBuffer2();
    message.SetText("The transform method '{0}' is not supported.");message.Replace("{0}",method);
    throw new EdiException(602,message.GetText());}}}}}}return mode;}
    /// <summary>
    /// Does nothing without a logger. Otherwise it logs the processor count, each processor's input
    /// and then the final output, and it clears each processor's input text after logging it.
    /// </summary>
    protected internal void WriteDiagnostics() {if(this.GetLogger()==null) {return;}Log(Format("The pipe contains {0} XML processors.",processors.Count));
    for (int i=0;i<processors.Count;i++) {
    XmlTransformBase processor=(XmlTransformBase)processors[i];Log(Format("Input for processor {0}:",i));Log(processor.GetInput());processor.SetInputText("");}Log("Output for the last processor:");Log(outputBuilder.GetText());}
}
/// <summary>
/// Scratch buffers and flags for one processor's state.
/// </summary>
internal sealed class ProcessorState: DigestNameResolver{
    public bool isPending;public ByteBuffer2 TextBuffer=new ByteBuffer2();
    public ByteBuffer2 TagBuffer=new ByteBuffer2();public ByteBuffer2 NameBuffer=new ByteBuffer2();
    public ByteBuffer2 ValueBuffer=new ByteBuffer2();public ByteBuffer2 PrefixBuffer=new ByteBuffer2();
    public ByteBuffer2 ScratchBuffer=new ByteBuffer2();public ByteBuffer2 HexBuffer=new ByteBuffer2();
    public ByteBuffer2 PendingBuffer=new ByteBuffer2();public ByteBuffer2 MainBuffer=new ByteBuffer2();public StringList SeenNamespaces=new StringList();
    /// <summary>
    /// Reset clears every buffer except MainBuffer, empties SeenNamespaces and sets isPending to
    /// false; the constructor calls Reset too.
    /// </summary>
    public ProcessorState() {Reset();}public override void Reset() {this.TextBuffer.Clear();TagBuffer.Clear();this.NameBuffer.Clear();ValueBuffer.Clear();
    this.PrefixBuffer.Clear();this.ScratchBuffer.Clear();this.HexBuffer.Clear();PendingBuffer.Clear();SeenNamespaces.Clear();isPending=false;}
}
internal class AesKeyInfo: DigestNameResolver{
    protected internal ByteBuffer2 AlgorithmName=new ByteBuffer2();
    public AesKeyInfo(object owner,object state):base(owner,state) {}
    /// <summary>
    /// True for the three plain AES names, and also for any GCM name through IsAesGcm.
    /// </summary>
    protected internal bool IsAes() {return StringEquals(this.AlgorithmName.GetText(),"AES128")||StringEquals(this.AlgorithmName.GetText(),"AES192")||StringEquals(this.AlgorithmName.GetText(),"AES256")||this.IsAesGcm();}
    /// <summary>
    /// True only for the 128, 192 and 256 GCM names.
    /// </summary>
    protected internal bool IsAesGcm() {return StringEquals(this.AlgorithmName.GetText(),"AES128GCM")||StringEquals(this.AlgorithmName.GetText(),"AES192GCM")||StringEquals(this.AlgorithmName.GetText(),"AES256GCM");}
}
}
