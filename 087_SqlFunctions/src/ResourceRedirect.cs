/*
 * Stands in for a compiled script that is looked up by class name only when first needed. The
 * constructor derives the class name from the script path. Resolve asks the request context for
 * that loader and points its resource at the script's directory and path, after which GetResource
 * and Apply delegate to it. Resolve must run before either of them, since both call through the
 * inner loader.
 */
using System;using System.IO;using System.Text;using System.Text.RegularExpressions;using System.Threading;using System.Runtime.CompilerServices;using System.Runtime.InteropServices;using System.Collections;using System.Collections.Generic;using SqlFunctions;namespace SqlFunctions{sealed class ResourceRedirect:ContextLoader{
#line hidden
#line 227 "MIRORELLoad.jul"
string className;
#line 228 "MIRORELLoad.jul"
string path;
#line 229 "MIRORELLoad.jul"
string rootPath;
#line 230 "MIRORELLoad.jul"
ContextLoader inner;
#line 232 "MIRORELLoad.jul"
public ResourceRedirect(string scriptPath,string root){
#line 233 "MIRORELLoad.jul"
path=scriptPath;
#line 234 "MIRORELLoad.jul"
rootPath=root;
#line 236 "MIRORELLoad.jul"
// Same name formula that ResourceOperation uses for its compiled-class lookup.
this.className=CodeBuilder.GetNamespaceName(scriptPath)+"."+CodeBuilder.GetClassName(scriptPath);
#line hidden
#line 237 "MIRORELLoad.jul"
}
#line 239 "MIRORELLoad.jul"
public bool IsResolved(){
#line 240 "MIRORELLoad.jul"
return inner!=null;
#line hidden
#line 241 "MIRORELLoad.jul"
}
#line 246 "MIRORELLoad.jul"
public void Resolve(RequestContext context){
#line 247 "MIRORELLoad.jul"
// Every call resolves again and replaces inner.
inner=context.ResolveContext(this.className);
#line 250 "MIRORELLoad.jul"
ApplyRedirect(context,inner,rootPath,path);
#line hidden
#line 251 "MIRORELLoad.jul"
}
#line 253 "MIRORELLoad.jul"
public ScriptBlock GetResource(){
#line 254 "MIRORELLoad.jul"
return inner.GetResource();
#line hidden
#line 255 "MIRORELLoad.jul"
}
#line 259 "MIRORELLoad.jul"
public void Apply(RequestContext context){
#line 260 "MIRORELLoad.jul"
inner.Apply(context);
#line hidden
#line 261 "MIRORELLoad.jul"
}
#line 264 "MIRORELLoad.jul"
public static void ApplyRedirect(RequestContext context,ContextLoader loader,string directory,string scriptPath){
#line 265 "MIRORELLoad.jul"
// Any failure leaves directory and scriptPath at whatever they held when it happened, and the
// resource is still updated below.
try{
#line 266 "MIRORELLoad.jul"
 scriptPath=MirorelUtils.ToForwardSlashes(MirorelUtils.ResolveRelativePath(context,directory,scriptPath));
#line 268 "MIRORELLoad.jul"
 int index=scriptPath.LastIndexOf('/');
#line 269 "MIRORELLoad.jul"
 // With no slash past index 0 the directory becomes empty; otherwise StringHelper.e is given the
 // path and the last slash position.
 if(index>0)
#line 270 "MIRORELLoad.jul"
  directory=StringHelper.e(scriptPath,0,index);
#line 271 "MIRORELLoad.jul"
 else
#line 272 "MIRORELLoad.jul"
  directory="";
#line 273 "MIRORELLoad.jul"
}catch(System.Exception){
#line 274 "MIRORELLoad.jul"
}
#line 276 "MIRORELLoad.jul"
loader.GetResource().SetResourceName(directory);
#line 277 "MIRORELLoad.jul"
loader.GetResource().SetScriptPath(scriptPath);
#line hidden
#line 278 "MIRORELLoad.jul"
}
#line hidden
}}
