/*
 * Implements the map keyword, which copies attributes from one item in the request context to
 * another according to a list of name pairs. The constructor reads the from, to and map attributes
 * into templates. Map evaluates them, finds the source item, and creates or reuses the target. It
 * then parses the map string into pairs cached on the instance and copies each source attribute's
 * values under the paired destination name. A pair whose source holds "*" maps every matching
 * attribute. Code generation writes a single Exec call carrying the same three templates.
 */
using System;using System.IO;using System.Text;using System.Text.RegularExpressions;using System.Threading;using System.Runtime.CompilerServices;using System.Runtime.InteropServices;using System.Collections;using System.Collections.Generic;using SqlFunctions;namespace SqlFunctions{sealed class MapKeyword : BaseTag{ void BaseTag.WN(RequestContext context) { this.Run(context); } void BaseTag.WU(CodeBuilder builder) { this.EmitCode(builder); }
#line hidden
#line 19 "MIRORELMapKeyWord.jul"
string keywordName;
#line 20 "MIRORELMapKeyWord.jul"
FormatTemplate inputTemplate;
#line 21 "MIRORELMapKeyWord.jul"
FormatTemplate outputTemplate;
#line 22 "MIRORELMapKeyWord.jul"
FormatTemplate mapTemplate;
#line 24 "MIRORELMapKeyWord.jul"
/// <summary>
/// Parsed pairs from destination name to source name; kept across runs and rebuilt only when
/// mapString is rebuilt.
/// </summary>
internal SynchronizedHashtable mappings;
#line 25 "MIRORELMapKeyWord.jul"
/// <summary>
/// Last evaluated map text; null until the first Map call.
/// </summary>
internal string mapString;
#line 27 "MIRORELMapKeyWord.jul"
ElementNode node;
#line 30 "MIRORELMapKeyWord.jul"
public MapKeyword(ElementNode element):base(){
#line 31 "MIRORELMapKeyWord.jul"
node=element;
#line 32 "MIRORELMapKeyWord.jul"
keywordName=Definition.GetKeyFor(element);
#line 34 "MIRORELMapKeyWord.jul"
int count=0;
#line 37 "MIRORELMapKeyWord.jul"
ItemEnumerator attributes=node.ecv.CreateReader();
#line 38 "MIRORELMapKeyWord.jul"
while(attributes.lA()){
#line 39 "MIRORELMapKeyWord.jul"
 ConfigAttribute attribute=(ConfigAttribute)attributes.lV();
#line 41 "MIRORELMapKeyWord.jul"
 string name=attribute.f(),value=attribute.k();
#line 42 "MIRORELMapKeyWord.jul"
 // Any attribute whose name starts with "in" or "out" counts, so "input" and "output" work as well
 // as from and to. A repeated attribute replaces the earlier template.
 if(name.Equals("from")||name.StartsWith("in"))
#line 43 "MIRORELMapKeyWord.jul"
  inputTemplate=new FormatTemplate(value,node);
#line 44 "MIRORELMapKeyWord.jul"
 else if(name.Equals("to")||name.StartsWith("out"))
#line 45 "MIRORELMapKeyWord.jul"
  outputTemplate=new FormatTemplate(value,node);
#line 46 "MIRORELMapKeyWord.jul"
 else if(name.Equals("map"))
#line 47 "MIRORELMapKeyWord.jul"
  mapTemplate=new FormatTemplate(value,node);
#line 48 "MIRORELMapKeyWord.jul"
 else 
#line 49 "MIRORELMapKeyWord.jul"
throw new ScriptException(this.GetKeyword(),"Unknown attribute \""+name+"\".",node);
#line 52 "MIRORELMapKeyWord.jul"
 count++;
#line 53 "MIRORELMapKeyWord.jul"
}
#line 56 "MIRORELMapKeyWord.jul"
// All three attributes are required; an element with only from and to fails here, not at run time.
if(inputTemplate==null||outputTemplate==null||mapTemplate==null)
#line 57 "MIRORELMapKeyWord.jul"
 throw new ScriptException(this.GetKeyword(),"The \"from\", \"to\" and \"map\" attributes must be specified.",node);
#line hidden
#line 62 "MIRORELMapKeyWord.jul"
}
#line 131 "MIRORELMapKeyWord.jul"
private static void CopyValues(string sourceName,string destName,AttributeItem source,AttributeItem target){
#line 133 "MIRORELMapKeyWord.jul"
// Values are numbered from 1: if FindValues returns "a" and "b" for "in:tag" mapped to "out:tag",
// they are added as "out:tag#1"="a" and "out:tag#2"="b". A null result copies nothing.
ObjectList values=source.FindValues(sourceName,true);
#line 134 "MIRORELMapKeyWord.jul"
if(values==null)
#line 135 "MIRORELMapKeyWord.jul"
return;
#line 137 "MIRORELMapKeyWord.jul"
for(int i=0;i<values.GetCount();i++)
#line 138 "MIRORELMapKeyWord.jul"
 target.AddAttribute(destName+"#"+(i+1),(string)values.GetAt(i));
#line hidden
#line 139 "MIRORELMapKeyWord.jul"
}
#line hidden
#line 142 "MIRORELMapKeyWord.jul"

#line hidden
#line 123 "MIRORELMapKeyWord.jul"
public void Run(RequestContext context){
#line 124 "MIRORELMapKeyWord.jul"
context.SetStage(node.p);
#line 125 "MIRORELMapKeyWord.jul"
context.NotifyEnter(this);
#line 127 "MIRORELMapKeyWord.jul"
try{
#line 128 "MIRORELMapKeyWord.jul"
 Map(this,context);
#line hidden
#line 129 "MIRORELMapKeyWord.jul"
}catch(ProviderException ex){
#line 130 "MIRORELMapKeyWord.jul"
 context.NotifyError(this,ex);
#line 131 "MIRORELMapKeyWord.jul"
 throw;
#line 132 "MIRORELMapKeyWord.jul"
}finally{
#line 133 "MIRORELMapKeyWord.jul"
 context.NotifyExit(this);
#line 134 "MIRORELMapKeyWord.jul"
}
#line hidden
#line 135 "MIRORELMapKeyWord.jul"
}
#line 138 "MIRORELMapKeyWord.jul"
public static void Map(MapKeyword keyword,RequestContext context){
#line 139 "MIRORELMapKeyWord.jul"
// The input template is evaluated again for the error text, so its formatters run twice on
// failure.
AttributeItem source=context.GetItemOrNull(keyword.inputTemplate.Evaluate(context));
#line 140 "MIRORELMapKeyWord.jul"
if(source==null)
#line 141 "MIRORELMapKeyWord.jul"
throw new ScriptException(keyword.GetKeyword(),"The input item "+keyword.inputTemplate.Evaluate(context)+" could not be found.",keyword.node);
#line 142 "MIRORELMapKeyWord.jul"
// Unlike the source, a missing target item is created rather than reported.
AttributeItem target=context.GetOrCreateItem(keyword.outputTemplate.Evaluate(context));
#line 145 "MIRORELMapKeyWord.jul"
// A template with formatters can evaluate differently on each request, so its map text is reparsed
// on every run. A template without formatters is parsed on the first run only.
if(keyword.mapString==null||keyword.mapTemplate.HasFormatters()){
#line 147 "MIRORELMapKeyWord.jul"
 keyword.mapString=keyword.mapTemplate.Evaluate(context);
#line 149 "MIRORELMapKeyWord.jul"
 keyword.mappings=new SynchronizedHashtable();
#line 151 "MIRORELMapKeyWord.jul"
 string key=null,token="";
#line 152 "MIRORELMapKeyWord.jul"
 int expectKey=1,expectValue=2,state=1;
#line 155 "MIRORELMapKeyWord.jul"
 for(int index=0;index<keyword.mapString.Length;index++){
#line 162 "MIRORELMapKeyWord.jul"
  char ch=keyword.mapString[index];
#line 164 "MIRORELMapKeyWord.jul"
   // Token characters are letters, digits, ':', '@', '#', '_', '*', and a '-' followed by anything
   // but '>'. Every other character, including spaces, commas and the "->" arrow, only ends the
   // current token. A '-' as the last character counts as a separator.
   if(((ch>='A')&&(ch<='Z'))||((ch>='a')&&(ch<='z'))||((ch>='0')&&(ch<='9'))||(ch==':')||(ch=='@')||(ch=='#')||(ch=='_')||(ch=='*')||((ch=='-')&&((index+1)<keyword.mapString.Length)&&(keyword.mapString[index+1]!='>')))
#line 166 "MIRORELMapKeyWord.jul"
  {
#line 167 "MIRORELMapKeyWord.jul"
   token+=ch.ToString();
#line 168 "MIRORELMapKeyWord.jul"
   continue;
#line 169 "MIRORELMapKeyWord.jul"
  }
#line 171 "MIRORELMapKeyWord.jul"
  if(!token.Equals(""))
#line 172 "MIRORELMapKeyWord.jul"
  {
#line 174 "MIRORELMapKeyWord.jul"
   // Tokens alternate between key and value. Trace of "out:a -> in:a": "out:a" ends at the space
   // and becomes the key, the arrow is skipped, and "in:a" is stored at the end of the string
   // below.
   if(state==expectKey)
#line 175 "MIRORELMapKeyWord.jul"
   {
#line 177 "MIRORELMapKeyWord.jul"
    state=expectValue;
#line 178 "MIRORELMapKeyWord.jul"
    key=token.ToString();
#line 179 "MIRORELMapKeyWord.jul"
    token="";
#line 180 "MIRORELMapKeyWord.jul"
   }else
#line 181 "MIRORELMapKeyWord.jul"
   {
#line 183 "MIRORELMapKeyWord.jul"
    state=expectKey;
#line 184 "MIRORELMapKeyWord.jul"
    keyword.mappings.Put(key,token);
#line 185 "MIRORELMapKeyWord.jul"
    token="";
#line 186 "MIRORELMapKeyWord.jul"
   }
#line 187 "MIRORELMapKeyWord.jul"
  }
#line 188 "MIRORELMapKeyWord.jul"
 }
#line 190 "MIRORELMapKeyWord.jul"
 if(!token.Equals("")){
#line 192 "MIRORELMapKeyWord.jul"
  // An odd number of tokens leaves a key without a value: "a -> b c" fails here, and "a -> b c ->"
  // fails in the branch below.
  if(state!=expectValue)
#line 193 "MIRORELMapKeyWord.jul"
   throw new ScriptException(keyword.GetKeyword(),"Invalid map string.",keyword.node);
#line 195 "MIRORELMapKeyWord.jul"
  keyword.mappings.Put(key,token);
#line 196 "MIRORELMapKeyWord.jul"
 }else if(state==expectValue){
#line 197 "MIRORELMapKeyWord.jul"
  throw new ScriptException(keyword.GetKeyword(),"Invalid map string.",keyword.node);
#line 198 "MIRORELMapKeyWord.jul"
 }
#line 199 "MIRORELMapKeyWord.jul"
}
#line 205 "MIRORELMapKeyWord.jul"
// The left name of a pair is the destination and the right one the source. A source with "*" is
// an aggregate map and must be the only mapping: with "out:* -> in:*", "in:x" maps to "out:x".
bool aggregate=false;
#line 207 "MIRORELMapKeyWord.jul"
ItemEnumerator keys=keyword.mappings.GetKeyReader();
#line 208 "MIRORELMapKeyWord.jul"
while(keys.lA()){
#line 209 "MIRORELMapKeyWord.jul"
 if(aggregate)
#line 210 "MIRORELMapKeyWord.jul"
  throw new ScriptException(keyword.GetKeyword(),"The map can have only one mapping if an aggregate map (foo:* -> bar:*) is used.",keyword.node);
#line 213 "MIRORELMapKeyWord.jul"
 string destName=(string)keys.lV(),sourceName=(string)keyword.mappings.GetValue(destName);
#line 214 "MIRORELMapKeyWord.jul"
 // Star positions are taken for each pattern separately; whenever the source has a star, the
 // destination must have one too.
 int destStar=destName.IndexOf('*'),sourceStar=sourceName.IndexOf('*');
#line 216 "MIRORELMapKeyWord.jul"
 if(sourceStar!=-1){
#line 217 "MIRORELMapKeyWord.jul"
  aggregate=true;
#line 220 "MIRORELMapKeyWord.jul"
  if(destStar==-1)
#line 221 "MIRORELMapKeyWord.jul"
   throw new ScriptException(keyword.GetKeyword(),"If the source maps to more than one attribute, the destination cannot be a single attribute.",keyword.node);
#line 224 "MIRORELMapKeyWord.jul"
  // Each entry returned by SelectValues is used as a source attribute name and gets its own
  // destination name.
  ObjectList matches=source.SelectValues(sourceName);
#line 225 "MIRORELMapKeyWord.jul"
  for(int m=0;m<matches.GetCount();m++){
#line 227 "MIRORELMapKeyWord.jul"
   string dest="";
#line 228 "MIRORELMapKeyWord.jul"
   dest+=StringHelper.e(destName,0,destStar);
#line 229 "MIRORELMapKeyWord.jul"
   string attribute=(string)matches.GetAt(m);
#line 230 "MIRORELMapKeyWord.jul"
   dest+=StringHelper.Y(attribute,sourceStar);
#line 232 "MIRORELMapKeyWord.jul"
   // Values are copied per matched attribute, numbered from 1 under each destination name.
   CopyValues(attribute,dest,source,target);
#line 233 "MIRORELMapKeyWord.jul"
  }
#line 234 "MIRORELMapKeyWord.jul"
 }else 
#line 235 "MIRORELMapKeyWord.jul"
CopyValues(sourceName,destName,source,target);
#line 236 "MIRORELMapKeyWord.jul"
}
#line hidden
#line 237 "MIRORELMapKeyWord.jul"
}
#line 239 "MIRORELMapKeyWord.jul"
public string GetKeyword(){
#line 240 "MIRORELMapKeyWord.jul"
return keywordName;
#line hidden
#line 241 "MIRORELMapKeyWord.jul"
}
#line 245 "MIRORELMapKeyWord.jul"
public void EmitCode(CodeBuilder builder){
#line 246 "MIRORELMapKeyWord.jul"
if(builder is DefaultCodeBuilder){
#line 247 "MIRORELMapKeyWord.jul"
 EmitDefaultCode((DefaultCodeBuilder)builder);
#line 248 "MIRORELMapKeyWord.jul"
 return;
#line 249 "MIRORELMapKeyWord.jul"
 }
#line hidden
#line 250 "MIRORELMapKeyWord.jul"
builder.Unsupported(this.GetKeyword());
#line hidden
#line 251 "MIRORELMapKeyWord.jul"
}
#line 254 "MIRORELMapKeyWord.jul"
private void EmitDefaultCode(DefaultCodeBuilder builder){
#line 255 "MIRORELMapKeyWord.jul"
if(node!=null)
#line 256 "MIRORELMapKeyWord.jul"
builder.WriteCommentRef(node).NewLine();
#line 258 "MIRORELMapKeyWord.jul"
builder.Write("MIRORELMapKeyWord.Exec(");
#line 259 "MIRORELMapKeyWord.jul"
// The generated text has the shape "MIRORELMapKeyWord.Exec(<constructor>, <context>);", with the
// key and all three templates passed to the constructor.
builder.WriteConstructor("MIRORELMapKeyWord",this.GetKeyword(),inputTemplate,outputTemplate,mapTemplate).Write(", ");
#line 260 "MIRORELMapKeyWord.jul"
builder.WriteContext().Write(")").EndStatement();
#line hidden
#line 261 "MIRORELMapKeyWord.jul"
}
#line hidden
#line 12 "MIRORELMapKeyWordLibrary.jul"
/// <summary>
/// Registered under "map" with no aliases.
/// </summary>
internal static KeywordDescriptor Definition=new KeywordDescriptor("map","mirorel:map","api:map","arc:map");
#line hidden
}}
