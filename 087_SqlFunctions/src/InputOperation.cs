/*
 * Runs a loaded resource inside the caller's own context rather than a cloned child, and acts as
 * the current callback while it runs. Each row the resource produces passes through Process.
 * Process forwards the row to the callback that was current before and collects copies for the
 * resource cache while that cache still wants output.
 */
using System;using System.IO;using System.Text;using System.Text.RegularExpressions;using System.Threading;using System.Runtime.CompilerServices;using System.Runtime.InteropServices;using System.Collections;using System.Collections.Generic;using SqlFunctions;namespace SqlFunctions{sealed class InputOperation:ResourceOperation{
#line hidden
#line 346 "MIROREL.jul"
int processedCount;
#line 347 "MIROREL.jul"
IFeedBase parentCallback;
#line 349 "MIROREL.jul"
public InputOperation(RequestContext context,string path,string root):base(context,path,root){}
#line 350 "MIROREL.jul"
public InputOperation(RequestContext context,string path):base(context,path){}
#line 353 "MIROREL.jul"
public override void Execute(RequestContext context,bool useStreams){
#line 354 "MIROREL.jul"
// Paired with options.W.O() in the finally block, so the pairing holds even when Apply throws.
context.options.W.r(resource.GetResource());
#line 356 "MIROREL.jul"
context.GetOrCreateInput("_input").AddParent(inputBuffer);
#line 357 "MIROREL.jul"
outputRows=new ObjectList();
#line 358 "MIROREL.jul"
try{
#line 359 "MIROREL.jul"
 // Captured before PushCallback, so this is the outer callback and not this object.
 parentCallback=context.GetCurrentCallback();
#line 360 "MIROREL.jul"
 context.PushCallback(this);
#line 362 "MIROREL.jul"
 // An "@info" input sets options.e to "info"; OperationCall.ExecuteWith then only calls result.b
 // and returns without running its operation.
 if(context.GetCurrentInput()!=null&&context.GetCurrentInput().GetValue("@info")!=null)
#line 363 "MIROREL.jul"
  context.options.e="info";
#line 365 "MIROREL.jul"
 resource.Apply(context);
#line 367 "MIROREL.jul"
 if(outputRows!=null&&outputRows.GetCount()>0)
#line 368 "MIROREL.jul"
  resource.GetResource().GetCache().TouchCacheFile(context,outputRows);
#line hidden
#line 369 "MIROREL.jul"
}finally{
#line 370 "MIROREL.jul"
 context.PopCallback();
#line 371 "MIROREL.jul"
 context.options.W.O();
#line 372 "MIROREL.jul"
}
#line hidden
#line 373 "MIROREL.jul"
}
#line 377 "MIROREL.jul"
public override void Process(RequestContext context,AttributeItem item){
#line 378 "MIROREL.jul"
// Counted for every row, even when there is no parent callback.
processedCount++;
#line 380 "MIROREL.jul"
if(parentCallback!=null)
#line 381 "MIROREL.jul"
parentCallback.Process(context,item);
#line 383 "MIROREL.jul"
if(resource.GetResource()!=null&&resource.GetResource().GetCache()!=null){
#line 384 "MIROREL.jul"
 CacheElement cache=resource.GetResource().GetCache();
#line 386 "MIROREL.jul"
 if(!cache.IsOutputWritten()&&cache.WriteOutput)
#line 387 "MIROREL.jul"
 {
#line 389 "MIROREL.jul"
  // The first collected row is a copy of the current data, followed by one copy for each item.
  if(outputRows.GetCount()==0)
#line 390 "MIROREL.jul"
   outputRows.Add(AttributeItem.Clone(context.GetCurrentData(),false));
#line 392 "MIROREL.jul"
  outputRows.Add(AttributeItem.Clone(item,false));
#line 393 "MIROREL.jul"
 }
#line 394 "MIROREL.jul"
}
#line hidden
#line 395 "MIROREL.jul"
}
#line hidden
}}
