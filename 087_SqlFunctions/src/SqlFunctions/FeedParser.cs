/*
 * Turns a streamed channel- or feed-style document into attribute items as a tree-building
 * MarkupParser2 raises events. The first start element fixes feedType, itemName, rootName and
 * NamePrefix. At the end of each element whose nodeName equals itemName, its children are
 * flattened by AddElement into the context's output item, the callback runs, and the output is
 * cleared. Some other elements go into the data item instead, with info elements expanded by
 * AddInfo. Item handling stops after maxItems items, after a BreakException from the callback, or
 * once an error code is set; GetErrorCode and GetErrorMessage report it.
 */
namespace SqlFunctions {
internal sealed partial class FeedParser : IMarkupEventSink {
 private string rootName=null;
 private RequestContext context;
 private bool stopped=false;
 private string errorCode;
 private string errorMessage;
 private string itemName;
 /// <summary>
 /// Counts items handed to the callback and is compared with maxItems.
 /// </summary>
 private long itemCount=0;
 private MarkupParser2 parser;
 /// <summary>
 /// Collects EVDEFEN attribute values keyed by node and is cleared at each item end.
 /// </summary>
 private SynchronizedHashtable evdefenValues= new SynchronizedHashtable();
 public string NamePrefix="rss:";
 /// <summary>
 /// Stays -1 until the first start element; 1 after a channel root, 2 after a feed or entry root.
 /// </summary>
 private int feedType=-1;
 private long maxItems=-1;
 public bool Enabled=true;
 private XmlNamespaceDeclaration namespaceDeclaration= new XmlNamespaceDeclaration();

 internal FeedParser(): base() {
  context=null;
  parser= new MarkupParser2(this,this);
  parser.SetBuildTree(true);
 }

 internal FeedParser(RequestContext requestContext): base() {
  context=requestContext;
  parser= new MarkupParser2(this,this);
  parser.SetBuildTree(true);
 }

 public void Parse(string text) {
  try {
   // Once stopped, in error or at the item cap, further text is ignored.
   if ((maxItems!=-1&&itemCount>=maxItems)||(errorCode!=null||stopped)) 
return; 
   parser.WriteString(text);
  }  catch (ExceptionFormatter ex) {
   errorCode="mirorel:parse";
   errorMessage=("Could not parse the incoming feed, error on line :"+parser.LineNumber+" Error: "+ExceptionFormatter.H(ex));
  } 
 }

 private void AddElement(string prefix,AttributeItem item,ElementNode node) {
 
  try {
   bool addValue=true;
   string childPrefix="";
   bool addAttributes=true;
   bool addChildren=true;
   string name="";
   // With no prefix, a name without a colon gets NamePrefix added; a name with a colon is kept as
   // is, and a namespace derived from it is added to the item.
   int colon=node.T().IndexOf(':');
   if (prefix.Equals("")) 
{
    if (colon==-1) 
name=(NamePrefix+node.n()); 
else
 
{
     name=node.T();
     string nsPrefix=StringHelper.e(name,0,colon);
     item.AddNamespace(nsPrefix,node.Y());
    }
 
}
else
name=(prefix+node.n());
   string value=node.S.ToString();

   // Children take the parent name plus '_' as their prefix, so a child with n() value url under
   // rss:image becomes rss:image_url.
   childPrefix=(name+"_");
   // Atom content_properties contributes only its children, and they get no prefix at all.
   if ((feedType==2)&&name.Equals("atom:content_properties")) 
{
    addValue=false;
    addAttributes=false;
    childPrefix="";
   }
;
   // This first pass only decides whether the element's own value and attributes are kept; Atom
   // content typed application/xml, and Atom attributes that pass the StringHelper.n checks
   // against null and true, drop both.
   for (int u=0;u<node.ecv.GetCount();u++) 
{
    ConfigAttribute attribute=(ConfigAttribute)node.ecv.Fetch(u);
    string attrName=attribute.G;
    string attrValue=attribute.ebq;
    if ((feedType==2)&&name.Equals("atom:content")&&attrName.Equals("type")&&attrValue.Equals("application/xml")) 
{
     addValue=false;
     addAttributes=false;
    }
 else if ((feedType==2)&&StringHelper.n(attrName,"null")&&StringHelper.n(attrValue,"true")) 
{
     addValue=false;
     addAttributes=false;
    }
   }
;

   for (int y=0;addAttributes&&y<node.ecv.GetCount();y++) 
{
    ConfigAttribute attribute=(ConfigAttribute)node.ecv.Fetch(y);
    string attrName=attribute.G;
    string attrValue=attribute.ebq;
    // Attributes become name@attr entries, such as rss:enclosure@url; pairs with a null name or
    // value are skipped.
    if (attrName!=null&&attrValue!=null) 
item.SetAttribute((name+"@"+attrName),attrValue);
   }
;

   ObjectList children=node.w();
   if (children.GetCount()>0&addChildren) 
{
    for (int ac=0;ac<children.GetCount();ac++) 
{
     ElementNode child=((ElementNode)children.GetAt(ac));
     AddElement(childPrefix,item,child);
    }
   }
;
   // The element's own value is set after its children, so child entries are written first.
   if (addValue) 
item.SetAttribute(name,value);
  }  catch (ProviderException) {
  } 
 }

 public void OnComment(string text) {
 }

 public void OnDoctype(string text) {
 }

 public void OnEndElement(string uri,string localName,string qualifiedName,bool isEmpty) {
  ElementNode node=parser.CurrentNode;
  AttributeItem item=context.GetCurrentOutput();
  string nodeName=node.n();
  string nodeNamespace=node.Y();
  // The atom namespace is registered on the output item at every end element, whatever the feed
  // type.
  item.AddNamespace("atom","http://www.w3.org/2005/Atom");
  if (nodeName.Equals(this.itemName)) 
{
   // The same guard as Parse, so no item is emitted past the cap, after a break or after an error.
   if ((maxItems!=-1&&itemCount>=maxItems)||(errorCode!=null||stopped)) 
return; 
   itemCount=(itemCount+1);
   ObjectList children=node.w();
   for (int p=0;p<children.GetCount();p++) 
{
    ElementNode child=((ElementNode)children.GetAt(p));
    AddElement("",item,child);
   }
;
   evdefenValues.Clear();
   try {
    context.InvokeCallback(item);
   }  catch (BreakException) {
    // A break from the callback ends item handling without recording an error.
    stopped=true;
   }  catch (ProviderException ex) {
    // Callback failures are kept as error code and message rather than rethrown, which also stops
    // later items.
    errorCode=ex.G();
    errorMessage=ex.P();
   } 
   try {
    // Clearing the output gives the next item an empty record; failures here are ignored.
    item.RemoveAttributes("*");
   }  catch (ProviderException) {
   } 
  }
 else {
   // The ecode and emessage checks against the operations namespace fill errorCode and
   // errorMessage from node.S.
   if (StringHelper.n(nodeName,"ecode")&&StringHelper.n(nodeNamespace,"http://www.melmetro.com/ns?MirorelOps/v2/")) 
errorCode=node.S.ToString();
  else if (StringHelper.n(nodeName,"emessage")&&StringHelper.n(nodeNamespace,"http://www.melmetro.com/ns?MirorelOps/v2/")) 
errorMessage=node.S.ToString();
  else if ((node.a()!=null)&&node.a().n().Equals(rootName)&&true) 
{
    AttributeItem data=context.GetCurrentData();
    // Only an element matching rootName through node.a() reaches here; an info element is
    // expanded, anything else is flattened into the data item.
    if (node.T().Equals("info")) 
{
     AddInfo(data,node);
    }
 else 
AddElement("",data,node);
   }
  }
 }

 /// <summary>
 /// Each info attribute replaces info:operation@name on the data item, then input, output and attr
 /// children are summarized.
 /// </summary>
 private void AddInfo(AttributeItem data,ElementNode node) {
  for (int i=0;i<node.ecv.GetCount();i++) 
{
   ConfigAttribute attribute=((ConfigAttribute)node.ecv.Fetch(i));
   string attrName=attribute.G;
   string attrValue=attribute.ebq;
   data.ReplaceAttribute("info:operation@"+attrName,attrValue);
  }
;
  ObjectList children=node.w();
  for (int l=0;l<children.GetCount();l++) 
{
   ElementNode child=((ElementNode)children.GetAt(l));
   if ((child.n().Equals("input")||child.n().Equals("output"))||child.n().Equals("attr")) 
{
    SynchronizedHashtable values= new SynchronizedHashtable();
    string prefix=("info:"+child.n());
    // All five keys are always written, with "", "string" or "false" as defaults; an input child
    // with no xs:type gives info:input@xs:type = string.
    AddInfoAttribute("name",child.ecv,"",values,prefix);
    AddInfoAttribute("description",child.ecv,"",values,prefix);
    AddInfoAttribute("default",child.ecv,"",values,prefix);
    AddInfoAttribute("xs:type",child.ecv,"string",values,prefix);
    AddInfoAttribute("key",child.ecv,"false",values,prefix);
    ItemEnumerator keys=values.GetKeyReader();
    while (keys.lA()) 
{
     string key=((string)keys.lV());
     string value=((string)values.GetValue((object)key));
     data.SetHashAttribute(key,value);
    }
   }
  }
;
 }

 private void AddInfoAttribute(string name,ObjectList attributes,string defaultValue,SynchronizedHashtable values,string prefix) {
  int k=0;
  for (k=0;k<attributes.GetCount();k++) 
{
   ConfigAttribute attribute=((ConfigAttribute)attributes.GetAt(k));
   if (attribute.f().Equals(name)) 
{
    values.Put((prefix+"@"+name),attribute.k());
    break;
   }
  }
;
  // k reaches the count only when no attribute matched and the loop did not break, which selects
  // the default.
  if (k>=attributes.GetCount()) 
values.Put((prefix+"@"+name),defaultValue);
 }

 public void OnIgnorableWhitespace(string text) {
 }

 public void OnUnparsedDeclaration(int type,string text) {
 }

 public void OnAttributeList(string name,string[] attributes) {
 }

 public void OnSkippedText(string text) {
 }

 public void OnXmlDeclaration(string text) {
 }

 public void OnWhitespace(string text) {
 }

 public void OnAttributeValue(string type,string value) {
  // Values are keyed by the current node, so a later value for the same key replaces the earlier
  // one.
  if (type.Equals("EVDEFEN")) 
evdefenValues.Put(parser.CurrentNode.n(),value);
 }

 public void OnStartElement(string uri,string localName,string qualifiedName,bool isEmpty) {
  // Only the first start element sets the type; later start elements change nothing.
  if (feedType==-1) 
{
   if (localName.Equals("channel")) 
{
    feedType=1;
    itemName="item";
    rootName="channel";
   }
 else if (localName.Equals("feed")) 
{
    feedType=2;
    itemName="entry";
    rootName="feed";
    NamePrefix="atom:";
   }
 else if (localName.Equals("entry")) 
{
    feedType=2;
    itemName="entry";
    // A bare entry root leaves rootName empty, so only the item path and the error elements apply.
    rootName="";
    NamePrefix="atom:";
   }
  }
 }

 public void OnProcessingInstruction(string target,string data) {
 }

 public string GetErrorCode() {
 return errorCode;
 }

 public string GetErrorMessage() {
 return errorMessage;
 }


}
}
