/*
 * Loads a script, template, compiled class or stored resource named by a path and runs it in a
 * child request context. Each row it produces goes to the callback that was current when Execute
 * started. The constructor chooses the loader from the path's scheme prefix, its file extension
 * and what the request context can supply, and parses the path's query string into inputBuffer.
 * Execute resolves a redirect if needed and clones the context. Process then copies each row into
 * the saved output, pushes its data, forwards it, and collects copies for the resource cache.
 */
using System;using System.IO;using System.Text;using System.Text.RegularExpressions;using System.Threading;using System.Runtime.CompilerServices;using System.Runtime.InteropServices;using System.Collections;using System.Collections.Generic;using SqlFunctions;namespace SqlFunctions{
#line 16 "MIRORELLoad.jul"
 /// <summary>
 /// Not sealed: InputOperation overrides Execute and Process to run in the caller's own context.
 /// </summary>
 class ResourceOperation:ICallbackInvoker,IFeedBase{
#line hidden
#line 18 "MIRORELLoad.jul"
/// <summary>
/// Name returned by ParseQueryString for sourcePath; used for every loader lookup.
/// </summary>
string scriptPath;
#line 19 "MIRORELLoad.jul"
/// <summary>
/// This field and the four after it are filled from the calling context in Execute and read by
/// Process, so Process relies on Execute having started.
/// </summary>
IFeedBase callback;
#line 20 "MIRORELLoad.jul"
RequestContext context;
#line 21 "MIRORELLoad.jul"
AttributeItem input;
#line 22 "MIRORELLoad.jul"
AttributeItem data;
#line 24 "MIRORELLoad.jul"
AttributeItem output;
#line 27 "MIRORELLoad.jul"
/// <summary>
/// True while Process has a row's data item pushed on context.
/// </summary>
bool pushed;
#line 30 "MIRORELLoad.jul"
protected internal ContextLoader resource;
#line 33 "MIRORELLoad.jul"
/// <summary>
/// Path after the scheme prefix, still carrying its query string; SetSourceSuffix reparses it.
/// </summary>
string sourcePath="";
#line 36 "MIRORELLoad.jul"
/// <summary>
/// One header row plus row copies for the cache; reset on each Execute.
/// </summary>
protected internal ObjectList outputRows=new ObjectList();
#line 39 "MIRORELLoad.jul"
/// <summary>
/// Query string parameters from the path; becomes a parent of the child's "_input" item.
/// </summary>
protected internal AttributeItem inputBuffer=new AttributeItem();
#line 42 "MIRORELLoad.jul"
public ResourceOperation(RequestContext requestContext,string path,string root){
#line 43 "MIRORELLoad.jul"
bool isResource=false,isCompiled=false,isDatabase=false,isTemplate=false;
#line 45 "MIRORELLoad.jul"
if(path.StartsWith("resource://")){
#line 46 "MIRORELLoad.jul"
 sourcePath=StringHelper.Y(path,"resource://".Length);
#line 47 "MIRORELLoad.jul"
 isResource=true;
#line 48 "MIRORELLoad.jul"
}else if(path.StartsWith("jar://"))
#line 49 "MIRORELLoad.jul"
sourcePath=StringHelper.Y(path,"jar://".Length);
#line 50 "MIRORELLoad.jul"
else if(path.StartsWith("compiled://")){
#line 51 "MIRORELLoad.jul"
 sourcePath=StringHelper.Y(path,"compiled://".Length);
#line 52 "MIRORELLoad.jul"
 isCompiled=true;
#line 53 "MIRORELLoad.jul"
}else if(path.StartsWith("database://")){
#line 54 "MIRORELLoad.jul"
 sourcePath=StringHelper.Y(path,"database://".Length);
#line 55 "MIRORELLoad.jul"
 isDatabase=true;
#line 56 "MIRORELLoad.jul"
}else if(path.StartsWith("template://")){
#line 57 "MIRORELLoad.jul"
 sourcePath=StringHelper.Y(path,"template://".Length);
#line 58 "MIRORELLoad.jul"
 isTemplate=true;
#line 59 "MIRORELLoad.jul"
}else
#line 60 "MIRORELLoad.jul"
sourcePath=path;
#line 62 "MIRORELLoad.jul"
// ParseQueryString fills inputBuffer from sourcePath and returns scriptPath.
this.scriptPath=MirorelUtils.ParseQueryString(sourcePath,inputBuffer);
#line 64 "MIRORELLoad.jul"
if(!isTemplate&&this.scriptPath!=null){
#line 66 "MIRORELLoad.jul"
 if(this.scriptPath.EndsWith(".xlsx")||this.scriptPath.EndsWith(".xltx"))
#line 67 "MIRORELLoad.jul"
  isTemplate=true;
#line hidden
#line 68 "MIRORELLoad.jul"
}
#line 70 "MIRORELLoad.jul"
// A compiled path becomes a ResourceRedirect, which stays unresolved until EnsureResolved runs.
if(isCompiled){
#line 71 "MIRORELLoad.jul"
 resource=new ResourceRedirect(this.scriptPath,root);
#line 73 "MIRORELLoad.jul"
}else if(isDatabase){
#line 74 "MIRORELLoad.jul"
 // The database script is fetched with sourcePath, query string included, while scriptPath names
 // it.
 resource=new ScriptRunner((string)null);
#line 75 "MIRORELLoad.jul"
 ((ScriptRunner)resource).ParseScript(null,this.scriptPath,MirorelUtils.QueryDatabaseScript(requestContext,sourcePath),null,null);
#line 77 "MIRORELLoad.jul"
}else if(isTemplate){
#line 78 "MIRORELLoad.jul"
 // A template comes from the request's stream value when one exists; otherwise the RichTemplate is
 // built with root and Close is called on it.
 DataStream stream=requestContext==null?null:requestContext.GetStreamValue(this.scriptPath);
#line 79 "MIRORELLoad.jul"
 if(stream!=null){
#line 80 "MIRORELLoad.jul"
  resource=new RichTemplate(this.scriptPath,new FileEntry(this.scriptPath).GetDirectory());
#line 81 "MIRORELLoad.jul"
  ((RichTemplate)resource).Load(stream);
#line 82 "MIRORELLoad.jul"
 }else{
#line 84 "MIRORELLoad.jul"
  resource=new RichTemplate(this.scriptPath,root);
#line 85 "MIRORELLoad.jul"
  ((RichTemplate)resource).Close();
#line 86 "MIRORELLoad.jul"
 }
#line 88 "MIRORELLoad.jul"
}else if(!isResource){
#line 89 "MIRORELLoad.jul"
 // Plain path lookup order: a script string held by the request context, then an existing file,
 // then a compiled class registered under the path's namespace and class name with kind 5, and
 // otherwise a ScriptRunner on the path anyway.
 string script=requestContext==null?null:requestContext.GetStringValue(this.scriptPath);
#line 90 "MIRORELLoad.jul"
 if(script!=null){
#line 91 "MIRORELLoad.jul"
  string directory=new FileEntry(this.scriptPath).GetDirectory();
#line 92 "MIRORELLoad.jul"
  resource=new ScriptRunner((string)null);
#line 93 "MIRORELLoad.jul"
  ((ScriptRunner)resource).ParseScript(directory,this.scriptPath,script,null,null);
#line 94 "MIRORELLoad.jul"
 }else if(new FileEntry(this.scriptPath).Exists()){
#line 95 "MIRORELLoad.jul"
  resource=MirorelUtils.IsBlank(root)?new ScriptRunner(this.scriptPath):new ScriptRunner(this.scriptPath,root);
#line 96 "MIRORELLoad.jul"
  ((ScriptRunner)resource).Run();
#line 97 "MIRORELLoad.jul"
 }else{
#line 98 "MIRORELLoad.jul"
  string normalized=MirorelUtils.NormalizeUrlPath(this.scriptPath);
#line 99 "MIRORELLoad.jul"
  if(requestContext!=null&&requestContext.GetReporter().FindType(CodeBuilder.GetNamespaceName(normalized)+"."+CodeBuilder.GetClassName(normalized),5)!=null)
#line 100 "MIRORELLoad.jul"
   resource=new ResourceRedirect(normalized,root);
#line 101 "MIRORELLoad.jul"
  else{
#line 102 "MIRORELLoad.jul"
   resource=MirorelUtils.IsBlank(root)?new ScriptRunner(this.scriptPath):new ScriptRunner(this.scriptPath,root);
#line 103 "MIRORELLoad.jul"
   ((ScriptRunner)resource).Run();
#line 104 "MIRORELLoad.jul"
  }
#line 105 "MIRORELLoad.jul"
 }
#line 107 "MIRORELLoad.jul"
}else{
#line 109 "MIRORELLoad.jul"
 resource=new ScriptRunner((string)null);
#line 110 "MIRORELLoad.jul"
 ((ScriptRunner)resource).ParseScript(null,this.scriptPath,MirorelUtils.ResolveResourceText(this.scriptPath),null,null);
#line 111 "MIRORELLoad.jul"
}
#line hidden
#line 112 "MIRORELLoad.jul"
}
#line 114 "MIRORELLoad.jul"
public ResourceOperation(RequestContext requestContext,string path):this(requestContext,path,null){}
#line 117 "MIRORELLoad.jul"
public void SetSourceSuffix(string suffix){
#line 118 "MIRORELLoad.jul"
// A new item replaces inputBuffer, so the suffix must be set before Execute links inputBuffer into
// the child input. The parameters from the constructor are parsed again together with the suffix.
inputBuffer=new AttributeItem();
#line 119 "MIRORELLoad.jul"
MirorelUtils.ParseQueryString(sourcePath+suffix,inputBuffer);
#line hidden
#line 120 "MIRORELLoad.jul"
}
#line 124 "MIRORELLoad.jul"
public virtual void Execute(RequestContext requestContext,bool useStreams){
#line 125 "MIRORELLoad.jul"
// A redirect must be resolved before resource.GetResource() below, because an unresolved redirect
// has a null inner loader.
EnsureResolved(requestContext);
#line 126 "MIRORELLoad.jul"
DataStream inStream=null,outStream=null;
#line 128 "MIRORELLoad.jul"
output=requestContext.GetCurrentOutput();
#line 129 "MIRORELLoad.jul"
input=requestContext.GetCurrentInput();
#line 130 "MIRORELLoad.jul"
callback=requestContext.GetCurrentCallback();
#line 131 "MIRORELLoad.jul"
data=requestContext.GetCurrentData();
#line 132 "MIRORELLoad.jul"
context=requestContext;
#line 133 "MIRORELLoad.jul"
context.options.W.r(resource.GetResource());
#line 135 "MIRORELLoad.jul"
if(useStreams){
#line 136 "MIRORELLoad.jul"
 inStream=requestContext.inputStream;
#line 137 "MIRORELLoad.jul"
 outStream=requestContext.GetStoredStream();
#line hidden
#line 138 "MIRORELLoad.jul"
}
#line 140 "MIRORELLoad.jul"
// The child shares the parent's options object rather than a copy. It receives only the items
// whose keys options.V lists and that are non-null in the parent.
RequestContext child=context.CloneContext(this,inStream,outStream);
#line 141 "MIRORELLoad.jul"
child.options=context.options;
#line 143 "MIRORELLoad.jul"
for(int index=0;index<child.options.V.GetCount();index++)
#line 144 "MIRORELLoad.jul"
{
#line 145 "MIRORELLoad.jul"
 string key=(string)context.options.V.Fetch(index);
#line 146 "MIRORELLoad.jul"
 if(context.items.GetValue(key)!=null)
#line 147 "MIRORELLoad.jul"
  child.items.Put(key,context.items.GetValue(key));
#line hidden
#line 148 "MIRORELLoad.jul"
}
#line 150 "MIRORELLoad.jul"
AttributeItem childInput=child.GetOrCreateInput("_input");
#line 151 "MIRORELLoad.jul"
// inputBuffer is added as a parent before the caller's input.
childInput.AddParent(inputBuffer);
#line 152 "MIRORELLoad.jul"
childInput.AddParent(input);
#line 154 "MIRORELLoad.jul"
child.ProcessInputParameters();
#line 155 "MIRORELLoad.jul"
// The cancel flag is copied once, at the start.
child.isCancelled=requestContext.isCancelled;
#line 157 "MIRORELLoad.jul"
outputRows=new ObjectList();
#line 158 "MIRORELLoad.jul"
try{
#line 159 "MIRORELLoad.jul"
 resource.Apply(child);
#line 161 "MIRORELLoad.jul"
 // The cache is touched only when Process collected rows.
 if(outputRows!=null&&outputRows.GetCount()>0)
#line 162 "MIRORELLoad.jul"
  resource.GetResource().GetCache().TouchCacheFile(requestContext,outputRows);
#line hidden
#line 163 "MIRORELLoad.jul"
}finally{
#line 164 "MIRORELLoad.jul"
 // Process keeps at most one row's data pushed at a time; it is popped here.
 if(this.pushed)
#line 165 "MIRORELLoad.jul"
 {
#line 166 "MIRORELLoad.jul"
  context.PopData();
  this.pushed=false;
#line hidden
#line 167 "MIRORELLoad.jul"
 }
#line 169 "MIRORELLoad.jul"
 context.options.W.O();
#line 171 "MIRORELLoad.jul"
 if(useStreams)
#line 172 "MIRORELLoad.jul"
 {
#line 173 "MIRORELLoad.jul"
  // With streams, the child's input stream and stored stream are handed back to the request, even
  // when Apply throws.
  requestContext.inputStream=child.inputStream;
#line 174 "MIRORELLoad.jul"
  requestContext.SetRequestStream(child.GetStoredStream());
#line 175 "MIRORELLoad.jul"
 }
#line 176 "MIRORELLoad.jul"
}
#line hidden
#line 177 "MIRORELLoad.jul"
}
#line 180 "MIRORELLoad.jul"
public virtual void Process(RequestContext requestContext,AttributeItem item){
#line 181 "MIRORELLoad.jul"
// The shared output item is emptied before and after each row, so attributes of one row never
// carry into the next.
output.RemoveAttributes(null);
#line 182 "MIRORELLoad.jul"
output.MergeFrom(item,false);
#line 184 "MIRORELLoad.jul"
AttributeItem current=requestContext.GetDataAt();
#line 185 "MIRORELLoad.jul"
AttributeItem currentData=requestContext.GetCurrentData();
#line 186 "MIRORELLoad.jul"
if(current!=currentData)
#line 187 "MIRORELLoad.jul"
 current.AddParent(currentData);
#line hidden
#line 189 "MIRORELLoad.jul"
// The previous row's data is popped before this one is pushed.
if(this.pushed)
 context.PopData();
context.PushData(current);
#line 190 "MIRORELLoad.jul"
this.pushed=true;
#line 192 "MIRORELLoad.jul"
// Forwarded with the context saved in Execute, not the one passed in.
callback.Process(context,output);
#line 194 "MIRORELLoad.jul"
output.RemoveAttributes(null);
#line 197 "MIRORELLoad.jul"
if(resource.GetResource()!=null&&resource.GetResource().GetCache()!=null){
#line 198 "MIRORELLoad.jul"
 CacheElement cache=resource.GetResource().GetCache();
#line 200 "MIRORELLoad.jul"
 if(!cache.IsOutputWritten()&&cache.WriteOutput){
#line 202 "MIRORELLoad.jul"
  // The header row is the data item saved in Execute.
  if(outputRows.GetCount()==0)
#line 203 "MIRORELLoad.jul"
   outputRows.Add(AttributeItem.Clone(data,false));
#line 205 "MIRORELLoad.jul"
  outputRows.Add(AttributeItem.Clone(item,false));
#line 206 "MIRORELLoad.jul"
 }
#line 207 "MIRORELLoad.jul"
}
#line hidden
#line 208 "MIRORELLoad.jul"
}
#line 211 "MIRORELLoad.jul"
public CommandResult GetResult(RequestContext requestContext){
#line 212 "MIRORELLoad.jul"
EnsureResolved(requestContext);
#line 213 "MIRORELLoad.jul"
// The resource's info is the result; a redirect is resolved first.
return resource.GetResource().GetInfo();
#line hidden
#line 214 "MIRORELLoad.jul"
}
#line 216 "MIRORELLoad.jul"
private void EnsureResolved(RequestContext requestContext){
#line 217 "MIRORELLoad.jul"
// Only a ResourceRedirect needs this, and it is resolved once per instance.
if(resource is ResourceRedirect){
#line 218 "MIRORELLoad.jul"
 ResourceRedirect redirect=(ResourceRedirect)resource;
#line 219 "MIRORELLoad.jul"
 if(!redirect.IsResolved())
#line 220 "MIRORELLoad.jul"
  redirect.Resolve(requestContext);
#line 221 "MIRORELLoad.jul"
}
#line hidden
#line 222 "MIRORELLoad.jul"
}
#line hidden
}}
