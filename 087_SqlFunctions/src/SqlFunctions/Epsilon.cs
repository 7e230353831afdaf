/*
 * Parses XML or loosely formed HTML one character at a time: WriteString and WriteChars feed
 * ProcessChar, which hands each character to HandleChar, a state machine keyed by the field state.
 * When a tag, attribute, text run, entity, comment, declaration or section is complete, an On*
 * callback forwards it to the event handler given to the constructor. With tree building on,
 * XmlNode objects are linked through currentNode. Namespace handling keeps a stack of per-element
 * declaration scopes and interns resolved names in nameTable. All progress lives in fields, so
 * characters must arrive in document order, and ResetParser clears them.
 */
#pragma warning disable 1591
namespace SqlFunctions {
using System;
using System.Text.RegularExpressions;
using System.Collections;
using System.Collections.Generic;
/// <summary>
/// The constructor's first argument is used as the event target only when it is an XmlEventHandler;
/// otherwise every callback is dropped.
/// </summary>
internal sealed class XmlTextParser : ProviderCore {
/// <summary>
/// Parser states: 0 is text, 8 follows a tag's '&gt;', 2 follows '&lt;', 1 reads a tag name, 3-7
/// and 11-12 read attributes, 13, 29 and 18 read end tags, 14-17 read entities, 21 reads '&lt;?',
/// 19, 20, 30 and 31 read comments, and 22-28 read other '&lt;!' forms.
/// </summary>
int state=0;
/// <summary>
/// lastChar and previousChar hold the two characters before the current one, so terminators such as
/// "/&gt;", "?&gt;", "--" and "]]&gt;" are recognised without lookahead.
/// </summary>
private char lastChar=' ';
private char previousChar=' ';
/// <summary>
/// text gathers character data between tags, and token holds the name or value being read.
/// </summary>
private TextBuilder text;
private TextBuilder entityName;
private TextBuilder token;
private TextBuilder entityValue;
private TextBuilder captureBuffer;
/// <summary>
/// When CacheContent is on, contentCache receives a copy of every character fed in.
/// </summary>
protected internal TextBuilder contentCache;
private string elementName="";
private string attributeName="";
private bool namespaceAware=false;
private bool buildTree=false;
private bool htmlComments=false;
protected internal ObjectList elementStack;
protected internal ObjectList namespaceScopes;
protected internal ObjectList namespaceDeclarations;
protected internal ObjectList attributeList;
protected internal XmlNode currentNode;
protected internal XmlNode contextNode;
private NamespaceDeclaration activeNamespace;
private bool inScript=false;
private bool preserveWhitespace=false;
private bool errorOnEmptyAttr=false;
/// <summary>
/// charPosition counts characters fed since the last reset, and tagStart is the zero-based index of
/// the current '&lt;'.
/// </summary>
internal int charPosition=0;
private int tagStart=0;
private NamespaceDeclaration emptyNamespace=new NamespaceDeclaration("","");
protected internal SynchronizedHashtable nameTable=new SynchronizedHashtable();
private bool trackNamespaceDeclarations=true;
private string statusText="";
private bool resolveXPathOnSet=true;
private string extraNameChars="";
private string extraWhitespaceChars="";
/// <summary>
/// Bit value 1 ignores unknown attribute prefixes and bit value 2 ignores unknown element prefixes.
/// The default 3 sets both, so bad prefixes are reported rather than thrown.
/// </summary>
private int prefixFlags=3;
private bool flushOnNewLine=true;
private bool checkPendingException=true;
internal int lineNumber=1;
internal string stringDataLabel="string-data";
internal string pendingPrefix="";
private TypedList<string> tagPrefixes=new TypedList<string>();
private XmlEventHandler handler;
public XmlTextParser (object eventHandler,object syncRoot): base(syncRoot) {
if(eventHandler is XmlEventHandler)  {
this.handler=(XmlEventHandler)eventHandler;
}
InitializeBuffers();
}
/// <summary>
/// A known option with no value returns its current setting as a string; with a value it is set and
/// "" is returned. Unknown names go to the base class, and HasXPath is handled here only when a
/// path is given.
/// </summary>
protected internal override string ApplyConfig(ConfigEntry entry) {
if(entry.NameEquals("IgnoreBadAttributePrefixes")) {
if(entry.HasNoValue()) {
return GetIgnoreBadAttributePrefixes().ToString() ?? "";
}
else {
SetIgnoreBadAttributePrefixes(entry.GetBoolValue());
}
}
else if(entry.NameEquals("IgnoreBadElementPrefixes")) {
if(entry.HasNoValue()) {
return GetIgnoreBadElementPrefixes().ToString() ?? "";
}
else {
SetIgnoreBadElementPrefixes(entry.GetBoolValue());
}
}
else if(entry.NameEquals("CacheContent")) {
if(entry.HasNoValue()) {
return IsCacheContent().ToString() ?? "";
}
else {
SetCacheContent(entry.GetBoolValue());
}
}
else if(entry.NameEquals("HTMLComments")) {
if(entry.HasNoValue()) {
return htmlComments.ToString() ?? "";
}
else {
htmlComments=entry.GetBoolValue();
}
}
else if(entry.NameEquals("ResolveXPathOnSet")) {
if(entry.HasNoValue()) {
return this.resolveXPathOnSet.ToString() ?? "";
}
else {
this.resolveXPathOnSet=entry.GetBoolValue();
}
}
else if(entry.NameEquals("CustomNamespace")) {
if(entry.HasNoValue()) {
return "";
}
else {
ApplyConfigString(entry.GetValue());
}
}
else if(entry.NameEquals("PreserveWhitespace")) {
if(entry.HasNoValue()) {
return preserveWhitespace.ToString() ?? "";
}
else {
preserveWhitespace=entry.GetBoolValue();
}
}
else if(entry.NameEquals("ErrorOnEmptyAttr")) {
if(entry.HasNoValue()) {
return errorOnEmptyAttr.ToString() ?? "";
}
else {
errorOnEmptyAttr=entry.GetBoolValue();
}
}
else if(entry.NameEquals("HasXPath") && !entry.HasNoValue()) {
return HasNodeAtPath(entry.GetValue()).ToString() ?? "";
}
else if(entry.NameEquals("CheckPendingException")) {
if(entry.HasNoValue()) {
return checkPendingException.ToString() ?? "";
}
else {
checkPendingException=entry.GetBoolValue();
}
}
else {
return base.ApplyConfig(entry);
}

return "";
}
/// <summary>
/// A value without a colon is ignored. When nameTable already holds names, the declaration only
/// fills in the URI of cached names that have this prefix and an empty URI. Otherwise it goes into
/// the innermost scope, and a scope is created when the stack is empty.
/// </summary>
public void ApplyConfigString(string value) {
int separator=value.IndexOf(":");
if(separator>-1) {
string prefix=StringHelper.e(value,0,separator);
string uri=StringHelper.Y(value,separator+1);
NamespaceDeclaration declaration=new NamespaceDeclaration(uri,prefix);
if(trackNamespaceDeclarations) {
this.namespaceDeclarations.Add(declaration);
}
if(SyncHelper.GetCount(this.nameTable)>0) {
System.Collections.IEnumerator keys=SyncHelper.GetDictionaryEnumerator(this.nameTable);
while(keys.MoveNext()) {
string key=(string)keys.Current;
QualifiedName name=(QualifiedName)SyncHelper.GetItem(this.nameTable,key);
if(name.Prefix.Equals(prefix) && name.NamespaceUri.Equals("")) {
name.NamespaceUri=uri;
}
}
}
else {
if(this.namespaceScopes.GetCount()==0) {
this.namespaceScopes.Add(null);
}
int last=this.namespaceScopes.GetCount()-1;
ObjectList scope=(ObjectList)this.namespaceScopes.Fetch(last);
if(scope==null) {
scope=new ObjectList();
this.namespaceScopes.SetAt(scope,last);
}
scope.Add(declaration);
}
}
}
public void SetIgnoreBadAttributePrefixes(bool enabled) {
// & -2 keeps every bit except the lowest, so 3 becomes 2.
prefixFlags=enabled ? prefixFlags | 1 : prefixFlags & -2;
}
public bool GetIgnoreBadAttributePrefixes() {
return ((prefixFlags & 1) != 0);
}
public void SetIgnoreBadElementPrefixes(bool enabled) {
// & -3 clears the bit worth 2, so 3 becomes 1.
prefixFlags=enabled ? prefixFlags | 2 : prefixFlags & -3;
}
public bool GetIgnoreBadElementPrefixes() {
return ((prefixFlags & 2) != 0);
}
public bool HasCaptureBuffer() {
return captureBuffer != null;
}
private void InitializeBuffers() {
text=new TextBuilder();
entityName=new TextBuilder(16);
token=new TextBuilder(16);
entityValue=new TextBuilder(16);
elementStack=new ObjectList();
namespaceScopes=new ObjectList();
attributeList=new ObjectList();
this.namespaceDeclarations=new ObjectList();
ResetState();
}
/// <summary>
/// Returns all parse fields to their starting values, including the element stack and namespace
/// scopes, and resets the charset to "utf-8".
/// </summary>
private void ResetState() {
state=0;
lastChar=' ';
previousChar=' ';
inScript=false;
text.n(0);
entityName.n(0);
token.n(0);
entityValue.n(0);
elementName="";
attributeName="";
charPosition=0;
tagStart=0;
elementStack.Clear();
namespaceScopes.Clear();
currentNode=null;
contextNode=null;
attributeList.Clear();
namespaceDeclarations.Clear();
activeNamespace=emptyNamespace;
if(contentCache!=null) {
contentCache.n(0);
}
if(captureBuffer!=null) {
captureBuffer.n(0);
}
SetCharset("utf-8");
}
internal int GetAttributeCount() {
return attributeList.GetCount();
}
internal string GetAttributeName(int index) {
// index counts the attributes collected for the tag being read; StartElement replaces this list.
return ((QualifiedAttribute)attributeList.GetAt(index)).GetLocalName();
}
internal string GetAttributeValue(int index) {
return ((QualifiedAttribute)attributeList.GetAt(index)).GetValue();
}
/// <summary>
/// Returns the first attribute whose local name matches, so prefixes are ignored and the earliest
/// duplicate wins. A missing name gives "", or error 107 when ErrorOnEmptyAttr is set.
/// </summary>
internal string GetAttributeValueByName(string name) {
for(int index=0;index<attributeList.GetCount();index++) {
QualifiedAttribute attribute=(QualifiedAttribute)attributeList.GetAt(index);
if(attribute.GetLocalName().Equals(name)) {
return attribute.GetValue();
}
}
if(errorOnEmptyAttr) {
throw new ProviderException2(107,"Attribute does not exist.");
}
else {
return "";
}
}
public void WriteString(string value) {
WriteChars(value);
}
public void Reset() {
ResetParser();
}
/// <summary>
/// Turning caching on allocates a fresh buffer and discards anything cached before.
/// </summary>
public void SetCacheContent(bool enabled) {
if(enabled) {
contentCache=new TextBuilder(0x10000);
}
else {
contentCache=null;
}
}
public bool IsCacheContent() {
return contentCache!=null;
}
internal void AddAttribute(string localName,string namespaceUri,string prefix,string value) {
attributeList.Add(new QualifiedAttribute(localName,namespaceUri,prefix,value));
}
public int GetNamespaceDeclarationCount() {
return this.namespaceDeclarations.GetCount();
}
public int GetCharsetMode() {
return charPosition;
}
public void WriteChars(string value) {
for(int length=value.Length,index=0;index<length;index++) {
ProcessChar(value[index]);
}
}
public void ResetParser() {
// Pending text is sent as an OnText event before ResetState discards it.
FlushText(0);
ResetState();
statusText="";
SetError(null);
}
public bool HasNodeAtPath(string path) {
// Empty paths and "." count as no match, and with no current node there is nothing to search.
if(path==null || path.Equals("") || path.Equals(".")) {
return false;
}
if(currentNode==null) {
return false;
}
return FindNode(path)!=null;
}
public XmlNode FindNode(string path) {
// A path with a leading '/' is absolute and starts at currentNode. A relative path starts at
// contextNode, or at currentNode when contextNode is unset. When there are no steps, as for "/",
// the start node itself is returned.
bool absolute=false;
if(path.StartsWith("/")) {
absolute=true;
path=StringHelper.Y(path,1);
}
XmlNode node=null;
if(absolute || contextNode==null) {
node=currentNode;
}
else {
node=contextNode;
}
DelimitedTokenizer steps=new DelimitedTokenizer(path,"/");
if(steps.HasNextToken() && node!=null) {
node=node.Select(steps,absolute);
}
return node;
}
/// <summary>
/// Form feed (12) counts as whitespace along with space, tab, LF and CR, and extraWhitespaceChars
/// extends the set.
/// </summary>
protected internal bool IsWhitespace(char ch) {
return ch==' ' || ch=='\t' || ch=='\n' || ch=='\r' || ch==12 || this.extraWhitespaceChars.IndexOf(ch)!=-1;
}
protected internal bool IsNameChar(char ch) {
return IsNameStartChar(ch) || ch=='-' || ch=='.' || (ch >= '0' && ch <= '9') || ch==183 || (ch >= 768 && ch <= 879) || (ch >= 8255 && ch <= 8256) || this.extraNameChars.IndexOf(ch)!=-1;
}
protected internal bool IsNameStartChar(char ch) {
// ':' counts as a name character, so "a:b" is read as one token; prefix resolution later splits
// it.
return ch==':' || (ch >= 'A' && ch <= 'Z') || ch=='_' || (ch >= 'a' && ch <= 'z') || (ch >= 192 && ch <= 214) || (ch >= 216 && ch <= 246) || (ch >= 248 && ch <= 767) || (ch >= 880 && ch <= 893) || (ch >= 895 && ch <= 8191) || (ch >= 8204 && ch <= 8205) || (ch >= 8304 && ch <= 8591) || (ch >= 11264 && ch <= 12271) || (ch >= 12289 && ch <= 55295) || (ch >= 63744 && ch <= 64975) || (ch >= 65008 && ch <= 65533);
}
/// <summary>
/// With no prefixes configured every tag is allowed. Otherwise the name must start with one of the
/// prefixes, and callers write a rejected tag back as text.
/// </summary>
private bool IsAllowedTag(TextBuilder name) {
if(tagPrefixes!=null && tagPrefixes.GetCount()>0) {
string tagName=name.ToString();
foreach (string tagPrefix in tagPrefixes) {
if(tagName.StartsWith(tagPrefix)) {
return true;
}
}
return false;
}
else {
return true;
}
}
private void AppendChar(char ch) {
text.oS(ch);
}
private void AppendString(string value) {
text.oS(value);
}
/// <summary>
/// Mode 0 sends the whole buffer to OnText, and mode 1 sends it to OnTextNode. Mode 2, used at
/// '&lt;', sends the text up to the last non-whitespace character to OnText and the trailing
/// whitespace to OnTextNode, but PreserveWhitespace keeps all of it as text. Mode 3, used at a
/// newline, sends the same leading part and keeps the trailing whitespace for the next flush.
/// </summary>
private void FlushText(int mode) {
if(text.P()==0) {
return;
}
string content;
int end;
switch(mode) {
case 0:
content=text.ToString();
OnText(content);
if(buildTree && currentNode!=null) {
currentNode.textBuffer.oS(content);
}
break;
case 1:
this.OnTextNode(text.ToString());
break;
case 2:
// end walks back from text.P() past whitespace. For "hi \n" it stops after 'i', so "hi" goes to
// OnText and " \n" goes to OnTextNode.
end=text.P();
while(end>0) {
if(!IsWhitespace(TextUtil.CharAt(text,end-=1))) {
end+=1;
break;
}
}
if(preserveWhitespace) {
end=text.P();
}
if(end>0) {
content=TextUtil.SubstringBuffer(text,0,end);
OnText(content);
if(buildTree && currentNode!=null) {
currentNode.textBuffer.oS(content);
}
}
if(end<text.P()) {
this.OnTextNode(TextUtil.SubstringBufferFrom(text,end));
}
break;
case 3:
end=text.P();
while(end>0) {
if(!IsWhitespace(TextUtil.CharAt(text,end-=1))) {
end+=1;
break;
}
}
if(end>0) {
content=TextUtil.SubstringBuffer(text,0,end);
OnText(content);
if(buildTree && currentNode!=null) {
currentNode.textBuffer.oS(content);
}
}
// The trailing whitespace becomes a new buffer, and the method returns before the final reset. For
// "abc  \n" only "abc" is sent, and "  \n" waits for the next flush.
text=new TextBuilder(TextUtil.SubstringBufferFrom(text,end));
return;
default:
break;
}
text.n(0);
}
/// <summary>
/// Pending text is flushed first so the entity event keeps document order. Only with tree building
/// are the five predefined names and the decimal or '#x' character references decoded, and a
/// reference that fails to parse is silently skipped. When nothing was decoded, the reference is
/// rebuilt from '&amp;' and the name, adding ';' only when that was the terminator, so "&amp;nbsp;"
/// passes through unchanged.
/// </summary>
private void ResolveEntity(char terminator) {
FlushText(0);
entityValue.n(0);
string name=this.entityName.ToString();
if(buildTree) {
if(name.Equals("lt")) {
entityValue.oS('<');
}
else if(name.Equals("gt")) {
entityValue.oS('>');
}
else if(name.Equals("amp")) {
entityValue.oS('&');
}
else if(name.Equals("apos")) {
entityValue.oS('\'');
}
else if(name.Equals("quot")) {
entityValue.oS('"');
}
else if(name.StartsWith("#")) {
try {
char decoded;
if(name.StartsWith("#x")) {
decoded=(char)TextUtil.ParseHex(TextUtil.SubstringFrom(name,2));
}
else {
decoded=(char)int.Parse(TextUtil.SubstringFrom(name,1));
}
entityValue.oS(decoded);
}
catch(Exception) {
}

}
}
if(entityValue.P()==0) {
entityValue.oS('&');
entityValue.oS(name);
if(terminator==';') {
entityValue.oS(terminator);
}
}
OnEntityText(name,entityValue);
entityName.n(0);
}
/// <summary>
/// A new namespace scope is pushed before the attributes are read, so xmlns attributes land in this
/// element's scope, and EndElement pops it.
/// </summary>
private void BeginElement() {
FlushText(0);
this.elementName=token.ToString();
token.n(0);
attributeName="";
PushNamespaceScope();
if(namespaceAware) {
elementStack.Append(elementName);
}
}
private void EndAttributeName() {
this.attributeName=token.ToString();
token.n(0);
}
/// <summary>
/// In namespace mode, an attribute whose name starts with "xmlns" is a declaration rather than an
/// attribute. With no colon its prefix stays "", which declares the default namespace. If resolving
/// another attribute's name throws, the raw name is kept without a namespace. An attribute written
/// without '=' gets an empty value.
/// </summary>
private void EndAttribute() {
if(namespaceAware && this.attributeName.StartsWith("xmlns")) {
string prefix="";
int separator=this.attributeName.IndexOf(':');
if(separator>0) {
prefix=StringHelper.Y(this.attributeName,separator+1);
}
string uri=token.ToString();
NamespaceDeclaration declaration=new NamespaceDeclaration(uri,prefix);
if(prefix.Equals("xmlns")) {
this.activeNamespace=declaration;
}
if(trackNamespaceDeclarations) {
this.namespaceDeclarations.Add(declaration);
}
this.AddNamespaceToScope(declaration);
OnNamespaceDeclaration(prefix,uri);
}
else {
QualifiedName name=null;
try {
name=ResolveAttributeName(this.attributeName);
}
catch(ProviderException2) {
name=new QualifiedName(this.attributeName);
}
AddAttribute(name.LocalName,name.NamespaceUri,name.Prefix,token.ToString());
}
this.attributeName="";
token.n(0);
}
/// <summary>
/// StartElement clears elementName and EndElement reads its name from token, so the name is copied
/// into token first.
/// </summary>
private void EmitEmptyElement() {
token.n(0);
token.oS(elementName);
StartElement(SelfClosing);
EndElement(SelfClosing);
}
/// <summary>
/// A six-letter name matching SCRIPT through StringHelper.n sets inScript. From then on
/// HandleTagNameChar writes start tags back as text, while end tags, comments and '&lt;?' still
/// parse. In tree mode the new node takes the current lists, and attributeList is then replaced so
/// the node keeps its own list.
/// </summary>
private void StartElement(bool isEmpty) {
QualifiedName name=null;
if(namespaceAware) {
name=ResolveElementName(elementName);
}
else {
name=new QualifiedName(elementName);
}
if(elementName.Length==6 && StringHelper.n(elementName,"SCRIPT")) {
inScript=true;
}
OnStartElement(name.NamespaceUri,name.LocalName,elementName,isEmpty);
if(buildTree) {
currentNode=new XmlNode(currentNode,name,attributeList,this.namespaceDeclarations,tagStart,charPosition,this,lineNumber);
}
attributeList=new ObjectList();
elementName="";
}
/// <summary>
/// In tree mode the node's childCount gets charPosition and its nodeCount gets tagStart, or
/// lastIndex for an empty element. The node is then added to its parent, which becomes current; a
/// root node stays current. In namespace mode the name must match the last open element, or error
/// 201 is thrown. Each declaration of the closing scope is reported before the scope is popped.
/// </summary>
private void EndElement(bool isEmpty) {
FlushText(0);
string qualifiedName=token.ToString();
QualifiedName name=null;
if(namespaceAware) {
name=ResolveElementName(qualifiedName);
}
else {
name=new QualifiedName(qualifiedName);
}
if(inScript && StringHelper.n(qualifiedName,"SCRIPT")) {
inScript=false;
}
OnEndElement(name.NamespaceUri,name.LocalName,qualifiedName,isEmpty);
if(buildTree && currentNode!=null) {
currentNode.childCount=charPosition;
if(isEmpty) {
currentNode.nodeCount=currentNode.lastIndex;
}
else {
currentNode.nodeCount=tagStart;
}
if(currentNode.GetParent()!=null) {
currentNode.GetParent().AddChild(currentNode);
currentNode=currentNode.GetParent();
}
}
if(namespaceAware) {
if(elementStack.IsEmpty() || !qualifiedName.Equals(elementStack.PeekLast())) {
throw new ProviderException2(201,"Unbalanced element tag: "+qualifiedName);
}
elementStack.Resize(elementStack.GetCount()-1);
GetNamespaceDeclarationCount();
ObjectList scope=(ObjectList)namespaceScopes.Fetch(namespaceScopes.GetCount()-1);
if(scope!=null) {
for(int index=0;index<scope.GetCount();index++) {
NamespaceDeclaration declaration=(NamespaceDeclaration)scope.Fetch(index);
this.OnEndElementNamespace(declaration.GetUri());
}
}
}
PopNamespaceScope();
activeNamespace=FindNamespace("");
token.n(0);
}
private void EmitComment() {
FlushText(0);
this.OnComment(token.ToString());
token.n(0);
}
/// <summary>
/// The attribute part of the declaration is scanned for name and value pairs, and an encoding pair
/// switches the charset. The pairs stay in attributeList only for the duration of the event.
/// </summary>
private void EmitXmlDeclaration() {
FlushText(0);
string declaration=token.ToString();
int space=declaration.IndexOf(' ');
if(space>-1) {
string attributes=StringHelper.Y(declaration,space+1);
MatchCursor match=AttributePattern.Match(attributes);
if(match.HasCurrentMatch()) {
do {
string name=match.GetGroupValue(1);
string value=match.GetGroupValue(3);
if(StringHelper.n(name,"encoding")) {
SetCharset(value);
}
attributeList.Add(new QualifiedAttribute(name,"","",value));
}
while(match.MoveNext());
}
}
OnXmlDeclaration(declaration);
attributeList.Clear();
token.n(0);
}
private void EmitDocType() {
FlushText(0);
this.OnDocType(token.ToString());
token.n(0);
}
/// <summary>
/// token holds the name read between "&lt;![" and the next '[', and text holds the body.
/// FlushText(0) already ran when '!' was read, so text contains only the section. One particular
/// name also copies the body into the current node.
/// </summary>
private void EmitSection() {
OnProcessingInstruction(token.ToString().Trim(),text.ToString());
if(buildTree && token.ToString().Equals("EVDEFEN")) {
if(currentNode!=null) {
currentNode.textBuffer.oS(text);
}
}
token.n(0);
text.n(0);
}
/// <summary>
/// A cached name is reused only while its prefix still maps to the same URI in the current scopes;
/// otherwise it is interned again. An element without a prefix takes the default namespace.
/// </summary>
private QualifiedName ResolveElementName(string qualifiedName) {
QualifiedName name=this.LookupName(qualifiedName);
if(name!=null) {
string uri=ResolveElementNamespace(name.Prefix);
if(uri==null || !uri.Equals(name.NamespaceUri)) {
name=InternName(qualifiedName,name.Prefix,name.LocalName,uri);
}
}
else {
string fullName=qualifiedName;
int separator=fullName.IndexOf(':');
string localName=StringHelper.Y(fullName,separator+1);
string prefix="";
if(separator>0) {
prefix=StringHelper.e(fullName,0,separator);
}
string namespaceUri=ResolveElementNamespace(prefix);
name=InternName(qualifiedName,prefix,localName,namespaceUri);
}
return name;
}
/// <summary>
/// An unbound prefix raises error 202, including "" when no default namespace is declared. With
/// IgnoreBadElementPrefixes the error is reported instead and the URI is "".
/// </summary>
private string ResolveElementNamespace(string prefix) {
NamespaceDeclaration declaration=FindNamespace(prefix);
if(declaration==null) {
ProviderException2 error=new ProviderException2(202,"Unknown element prefix (can't find namespace).");
if(!GetIgnoreBadElementPrefixes()) {
throw error;
}
else {
ReportError(error);
return "";
}
}
else {
return declaration.GetUri();
}
}
/// <summary>
/// An attribute without a prefix never takes the default namespace; its URI is "".
/// </summary>
private string ResolveAttributeNamespace(string prefix) {
if(prefix==null || prefix.Length==0) {
return "";
}
NamespaceDeclaration declaration=FindNamespace(prefix);
if(declaration==null) {
ProviderException2 error=new ProviderException2(203,"Unknown attribute prefix (can't find namespace).");
if(!GetIgnoreBadAttributePrefixes()) {
throw error;
}
else {
ReportError(error);
return "";
}
}
else {
return declaration.GetUri();
}
}
private QualifiedName LookupName(string qualifiedName) {
return (QualifiedName)SyncHelper.GetItem(nameTable,qualifiedName);
}
/// <summary>
/// A name is stored under its qualified name, or under "qname:uri" when the URI is non-empty. A new
/// namespaced entry is also stored under the plain name, replacing what was there, so "p:a" in
/// "urn:x" is stored under both "p:a:urn:x" and "p:a".
/// </summary>
internal QualifiedName InternName(string qualifiedName,string prefix,string localName,string namespaceUri) {
string key=qualifiedName;
if(namespaceUri!=null && namespaceUri.Length>0) {
key=key+":"+namespaceUri;
}
QualifiedName name=(QualifiedName)SyncHelper.GetItem(nameTable,key);
if(name==null) {
name=new QualifiedName(prefix,localName,namespaceUri,qualifiedName);
SyncHelper.SetItem(nameTable,key,name);
if(namespaceUri!=null && namespaceUri.Length>0) {
SyncHelper.SetItem(nameTable,qualifiedName,name);
}
}
return name;
}
private void PopNamespaceScope() {
if(namespaceScopes.GetCount()>0) {
this.namespaceScopes.Resize(namespaceScopes.GetCount()-1);
}
}
/// <summary>
/// A null placeholder is pushed for each element, and AddNamespaceToScope swaps in a list only when
/// the element declares something.
/// </summary>
private void PushNamespaceScope() {
this.namespaceScopes.Add(null);
}
private void AddNamespaceToScope(NamespaceDeclaration declaration) {
int last=namespaceScopes.GetCount()-1;
ObjectList scope=(ObjectList)namespaceScopes.Fetch(last);
if(scope==null) {
scope=new ObjectList();
namespaceScopes.SetAt(scope,last);
}
scope.Add(declaration);
}
/// <summary>
/// Scopes are searched from the innermost outwards, and each scope in declaration order, so a
/// nearer declaration shadows an outer one.
/// </summary>
private NamespaceDeclaration FindNamespace(string prefix) {
prefix=prefix==null ? "" : prefix;
for(int scopeIndex=namespaceScopes.GetCount()-1;scopeIndex>=0;scopeIndex--) {
ObjectList scope=(ObjectList)namespaceScopes.Fetch(scopeIndex);
if(scope!=null) {
for(int index=0;index<scope.GetCount();index++) {
NamespaceDeclaration declaration=(NamespaceDeclaration)scope.Fetch(index);
if(prefix.Equals(declaration.GetPrefix())) {
return declaration;
}
}
}
}
return null;
}
private QualifiedName ResolveAttributeName(string qualifiedName) {
QualifiedName name=this.LookupName(qualifiedName);
if(name!=null) {
string uri=ResolveAttributeNamespace(name.Prefix);
if(uri==null || !uri.Equals(name.NamespaceUri)) {
name=InternName(qualifiedName,name.Prefix,name.LocalName,uri);
}
}
else {
string localName=qualifiedName;
string namespaceUri="";
string prefix="";
int separator=qualifiedName.IndexOf(':');
if(separator>0) {
prefix=StringHelper.e(qualifiedName,0,separator);
if(prefix.Equals("xml")) {
namespaceUri="http://www.w3.org/XML/1998/namespace";
}
localName=StringHelper.Y(qualifiedName,separator+1);
}
namespaceUri=ResolveAttributeNamespace(prefix);
name=InternName(qualifiedName,prefix,localName,namespaceUri);
}
return name;
}
/// <summary>
/// The copy to the caches and the position counters happen before dispatch, so handlers see
/// positions that include the current character.
/// </summary>
protected internal void ProcessChar(char ch) {
if(contentCache!=null) {
contentCache.oS(ch);
}
if(captureBuffer!=null) {
captureBuffer.oS(ch);
}
if(ch=='\n') {
lineNumber++;
}
charPosition++;
this.HandleChar(ch);
}
/// <summary>
/// At '&lt;', tagStart is set to the index of the '&lt;' itself and text is flushed in mode 2. A
/// newline stays in the text and, with flushOnNewLine, triggers a mode 3 flush.
/// </summary>
private void HandleContentChar(char ch) {
switch(ch) {
case '&':
entityName.n(0);
state=14;
break;
case '<':
tagStart=charPosition-1;
FlushText(2);
token.n(0);
state=2;
break;
case '\n':
AppendChar(ch);
if(!flushOnNewLine) {
break;
}
FlushText(3);
break;
default:
AppendChar(ch);
break;
}
}
/// <summary>
/// Returns false after writing the tag back as text and re-dispatching the character; the caller
/// must then return so lastChar is not shifted a second time. '/' starts an end tag only directly
/// after '&lt;'. Any other non-name character ends the name, and '&gt;' closes the element at once.
/// </summary>
private bool HandleTagNameChar(char ch) {
if(IsNameChar(ch)) {
token.oS(ch);
}
else if(ch=='!') {
token.n(0);
FlushText(0);
state=22;
}
else if(ch=='?') {
token.n(0);
FlushText(0);
state=21;
}
else if(ch=='/' && lastChar=='<') {
state=13;
}
else if(inScript) {
AppendChar('<');
AppendString(token.ToString());
state=0;
this.HandleChar(ch);
return false;
}
else if(!IsAllowedTag(token)) {
AppendChar('<');
AppendString(token.ToString());
state=0;
this.HandleChar(ch);
return false;
}
else {
BeginElement();
if(ch=='>') {
if(lastChar=='/') {
EmitEmptyElement();
}
else {
StartElement(NotSelfClosing);
}
state=8;
}
else {
state=3;
}
}
return true;
}
/// <summary>
/// After each character, lastChar and previousChar shift and pending errors may be thrown. A case
/// that returns right after a nested HandleChar call skips this step, because the nested call
/// already did it.
/// </summary>
private void HandleChar(char ch) {
switch(state) {
case 0:
HandleContentChar(ch);
break;
case 8:
// Whitespace after a tag is held back. At the next non-whitespace character it is sent as a
// whitespace node, unless PreserveWhitespace is set and that character is not '<'; then it joins
// the following text.
if(IsWhitespace(ch)) {
AppendChar(ch);
}
else {
if(ch=='<' || !preserveWhitespace) {
FlushText(1);
}
state=0;
HandleContentChar(ch);
}
break;
case 2:
// Both the '<' and this character have already been counted, so tagStart is charPosition-2; for
// "<a" at the start of input it is 0. A character that cannot start markup, as in "a < b", turns
// the '<' back into text.
tagStart=charPosition-2;
if(!IsNameStartChar(ch) && ch!='/' && ch!='?' && ch!='!') {
AppendChar('<');
state=0;
this.HandleChar(ch);
return;
}
state=1;
if(!HandleTagNameChar(ch)) {
return;
}
break;
case 1:
if(!HandleTagNameChar(ch)) {
return;
}
break;
case 3:
// '/' between attributes is skipped, but it remains lastChar, so a following '>' makes the element
// empty.
if(IsWhitespace(ch) || ch=='/') {
;
}
else if(ch=='>') {
if(lastChar=='/') {
EmitEmptyElement();
}
else {
StartElement(NotSelfClosing);
}
state=8;
}
else {
token.oS(ch);
state=4;
}
break;
case 4:
// An attribute name that ends at '/' or '>' is completed with an empty value. After whitespace,
// state 5 waits to see whether '=' follows.
if(IsWhitespace(ch) || ch=='>' || ch=='=' || ch=='/') {
EndAttributeName();
if(IsWhitespace(ch)) {
state=5;
}
else if(ch=='=') {
;
}
else {
EndAttribute();
}
if(ch=='>') {
if(lastChar=='/') {
EmitEmptyElement();
}
else {
StartElement(NotSelfClosing);
}
state=8;
}
else if(ch=='=') {
state=6;
}
else {
state=5;
}
}
else {
token.oS(ch);
}
break;
case 5:
// Any other character here means the previous attribute had no '='. That attribute is completed
// with an empty value, and the character starts the next name.
if(IsWhitespace(ch)) {
;
}
else if(ch=='=') {
state=6;
}
else if(ch=='>') {
EndAttribute();
if(lastChar=='/') {
EmitEmptyElement();
}
else {
StartElement(NotSelfClosing);
}
state=8;
}
else {
EndAttribute();
token.oS(ch);
state=4;
}
break;
case 6:
// '>' straight after '=' gives an empty value, which namespace mode rejects with error 204.
if(IsWhitespace(ch)) {
;
}
else if(ch=='>') {
if(namespaceAware) {
throw new ProviderException2(204,"Invalid XML markup.");
}
EndAttribute();
if(lastChar=='/') {
EmitEmptyElement();
}
else {
StartElement(NotSelfClosing);
}
state=8;
}
else if(ch=='&') {
entityName.n(0);
state=15;
}
else if(ch=='\'') {
state=11;
}
else if(ch=='"') {
state=12;
}
else {
token.oS(ch);
state=7;
}
break;
case 7:
if(ch=='&') {
entityName.n(0);
state=15;
}
else if(IsWhitespace(ch) || ch=='>') {
// In "x=y/>" the '/' was read into the value, so token is shortened by one before the attribute
// ends.
if(ch=='>' && lastChar=='/') {
token.n(token.P()-1);
}
EndAttribute();
if(ch=='>') {
if(lastChar=='/') {
EmitEmptyElement();
}
else {
StartElement(NotSelfClosing);
}
state=8;
}
else {
state=3;
}
}
else {
token.oS(ch);
}
break;
// A quoted value keeps whitespace and '>' literally and ends only at the matching quote.
case 11:
if(ch=='&') {
entityName.n(0);
state=16;
}
else if(ch=='\'') {
EndAttribute();
state=3;
}
else {
token.oS(ch);
}
break;
case 12:
if(ch=='"') {
EndAttribute();
state=3;
}
else if(ch=='&') {
entityName.n(0);
state=17;
}
else {
token.oS(ch);
}
break;
case 13:
// "</" followed by a character that cannot start a name is treated as text. A non-name character
// after the name is re-dispatched in state 29.
if(lastChar=='/' && !IsNameStartChar(ch)) {
AppendString("</");
state=0;
this.HandleChar(ch);
break;
}
else if(IsNameChar(ch)) {
token.oS(ch);
}
else {
state=29;
this.HandleChar(ch);
}
break;
case 29:
// After EndElement, any character other than '>' moves to state 18, which skips ahead to '>'.
if(IsWhitespace(ch)) {
;
}
else if(!IsAllowedTag(token)) {
AppendString("</");
AppendString(token.ToString());
state=0;
this.HandleChar(ch);
return;
}
else {
EndElement(NotSelfClosing);
state=ch != '>' ? 18 : 8;
}
break;
case 18:
if(namespaceAware) {
throw new ProviderException2(204,"Invalid XML markup.");
}
if(ch=='>') {
state=0;
}
break;
case 14:
// With a capture buffer the reference is not resolved; its name and terminator go into text as
// read.
if(IsNameChar(ch) || ch=='#') {
entityName.oS(ch);
}
else {
if(!HasCaptureBuffer()) {
ResolveEntity(ch);
AppendString(entityValue.ToString());
}
else {
AppendString(entityName.ToString());
AppendChar(ch);
entityName.n(0);
}
state=0;
// A ';' is consumed by the entity. Any other terminator also belongs to what follows, so it is
// re-dispatched in the state returned to. "&amp<" still opens a tag.
if(ch!=';') {
this.HandleChar(ch);
return;
}
}
break;
case 15:
if(IsNameChar(ch) || ch=='#') {
entityName.oS(ch);
}
else {
ResolveEntity(ch);
token.oS(entityValue.ToString());
state=7;
if(ch!=';') {
this.HandleChar(ch);
return;
}
}
break;
case 16:
if(IsNameChar(ch) || ch=='#') {
entityName.oS(ch);
}
else {
// With a capture buffer, a reference inside a single-quoted value is copied as '&', the name and
// the terminator.
if(!HasCaptureBuffer()) {
ResolveEntity(ch);
token.oS(entityValue.ToString());
}
else {
token.oS('&');
token.oS(entityName.ToString());
token.oS(ch);
entityName.n(0);
}
state=11;
if(ch!=';') {
this.HandleChar(ch);
return;
}
}
break;
case 17:
if(IsNameChar(ch) || ch=='#') {
entityName.oS(ch);
}
else {
ResolveEntity(ch);
token.oS(entityValue.ToString());
state=12;
if(ch!=';') {
this.HandleChar(ch);
return;
}
}
break;
case 21:
// The '?' of "?>" is already in token and is removed. EmitXmlDeclaration then receives every
// "<?...?>" construct, whatever its target name.
if(ch=='>' && lastChar=='?') {
if(token.P()>0) {
token.n(token.P()-1);
}
EmitXmlDeclaration();
state=8;
}
else {
token.oS(ch);
}
break;
case 19:
// "<!-" opens a comment only when another '-' follows. Otherwise the input is read as a
// declaration, with the '-' kept.
if(ch=='-') {
token.n(0);
state=20;
}
else {
state=23;
token.oS(ch);
}
break;
case 20:
if(ch=='-') {
state=30;
}
else {
token.oS(ch);
}
break;
case 30:
// A single '-' followed by another character is ordinary comment text, so both characters go back
// into token.
if(ch=='-') {
if(!HasCaptureBuffer()) {
EmitComment();
}
state=31;
}
else {
token.oS(lastChar);
token.oS(ch);
state=20;
}
break;
case 31:
// Only '>' may follow "--". With HTMLComments set, whitespace is skipped and a '-' may start
// another comment. With a capture buffer, the comment is emitted here rather than at "--".
if(htmlComments && ch=='-') {
state=19;
}
else if(htmlComments && char.IsWhiteSpace(ch)) {
;
}
else if(ch!='>') {
throw new ProviderException2(204,"Invalid XML: extra characters in comment declaration.");
}
else {
if(HasCaptureBuffer()) {
EmitComment();
}
state=8;
}
break;
case 25:
// "<![name]>" with no body emits the section with empty text, after the ']' is removed from token.
if(ch=='[') {
state=24;
}
else if(ch=='>' && lastChar==']') {
token.n(token.P()-1);
EmitSection();
state=0;
}
else {
token.oS(ch);
}
break;
case 24:
// Both ']' of "]]>" reached text before the '>' was seen, so text is shortened by two.
if(ch=='>' && lastChar==']' && previousChar==']') {
text.n(text.P()-2);
EmitSection();
state=0;
}
else {
text.oS(ch);
}
break;
case 22:
// After "<!", '[' starts a section, '-' starts a comment, '>' closes "<!>" without an event, and
// any other character starts a declaration.
if(ch=='[') {
state=25;
}
else if(ch=='-') {
token.oS(ch);
state=19;
}
else if(ch=='>') {
state=8;
}
else {
state=23;
token.oS(ch);
}
break;
case 23:
// '>' ends the declaration only outside quotes and outside a '[' ... ']' block, which states 26 to
// 28 track.
if(ch=='>') {
state=8;
EmitDocType();
}
else {
if(ch=='[') {
state=28;
}
else if(ch=='"') {
state=27;
}
else if(ch=='\'') {
state=26;
}
token.oS(ch);
}
break;
case 28:
if(ch==']') {
state=23;
}
token.oS(ch);
break;
case 26:
if(ch=='\'') {
state=23;
}
token.oS(ch);
break;
case 27:
if(ch=='"') {
state=23;
}
token.oS(ch);
break;
default:
break;
}
previousChar=lastChar;
lastChar=ch;
if(checkPendingException) {
ThrowPendingErrors();
}
}
/// <summary>
/// Each On* method forwards its event only when a handler was supplied.
/// </summary>
public void OnText(string value) {
if(handler!=null) {
handler.qF(value);
}
}
public void OnNamespaceDeclaration(string prefix,string uri) {
if(handler!=null) {
handler.xK(prefix,uri);
}
}
public void OnEndElementNamespace(string uri) {
if(handler!=null) {
handler.qU(uri);
}
}
public void OnTextNode(string value) {
if(handler!=null) {
handler.qB(value);
}
}
public void OnEntityText(string name,TextBuilder value) {
if(handler!=null) {
// The value is passed in a one-element array so the handler can replace it. result[0] is then
// written back into value, which the caller appends.
string[] result=new string[]{value.ToString()};
handler.xM(name,result);
value.n(0);
value.oS(result[0]);
}
}
public void OnStartElement(string namespaceUri,string localName,string qualifiedName,bool isEmpty) {
if(handler!=null) {
handler.yq(namespaceUri,localName,qualifiedName,isEmpty);
}
}
public void OnEndElement(string namespaceUri,string localName,string qualifiedName,bool isEmpty) {
if(handler!=null) {
handler.yI(namespaceUri,localName,qualifiedName,isEmpty);
}
}
public void OnXmlDeclaration(string declaration) {
if(handler!=null) {
handler.qI(declaration);
}
}
public void OnComment(string comment) {
if(handler!=null) {
handler.qN(comment);
}
}
public void OnProcessingInstruction(string name,string data) {
if(handler!=null) {
handler.xx(name,data);
}
}
public void OnDocType(string docType) {
if(handler!=null) {
handler.qg(docType);
}
}
public override void OnError(int code,string message) {
if(handler!=null) {
handler.xp(code,message);
}
}
private static bool SelfClosing=true;
private static bool NotSelfClosing=false;
/// <summary>
/// Group 1 is the name, group 2 an optional opening quote, and group 3 the value up to the same
/// quote (chosen by lookbehind) or a run of word characters. \2? consumes the closing quote.
/// </summary>
private static RegexPattern AttributePattern=new RegexPattern("(\\w*)=(\"|')?((?:(?<=')[^']*)|(?:(?<=\")[^\"]*)|[\\w]*)\\2?");
}
/// <summary>
/// Instances are shared through nameTable, so changing NamespaceUri, as ApplyConfigString does,
/// affects every holder of that instance.
/// </summary>
internal sealed class QualifiedName {
public string LocalName;
public string Prefix;
public string NamespaceUri;
public string FullName;
public QualifiedName () {
LocalName="";
Prefix="";
NamespaceUri="";
FullName="";
}
public QualifiedName (string name) {
LocalName=name;
Prefix="";
NamespaceUri="";
FullName=name;
}
public QualifiedName (string prefix,string localName,string namespaceUri,string fullName) {
LocalName=localName;
Prefix=prefix;
NamespaceUri=namespaceUri;
FullName=fullName;
}
/// <summary>
/// The URI and local name are joined with '/' unless the URI is empty or already ends in '/'.
/// "urn:x" and "a" give "urn:x/a", while "" and "a" give "a".
/// </summary>
public string BuildQualifiedPath() {
string path=LocalName;
if(NamespaceUri.Length>0 && !NamespaceUri.EndsWith("/")) {
path='/'+path;
}
path=NamespaceUri+path;
return path;
}
/// <summary>
/// Returns true when StringHelper.n accepts name against the full name, the local name or the
/// URI-qualified path.
/// </summary>
public bool MatchesName(string name) {
return StringHelper.n(FullName,name) || StringHelper.n(LocalName,name) || StringHelper.n(name,BuildQualifiedPath());
}
}
}
#pragma warning restore 1591
