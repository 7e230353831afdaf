/*
 * Runs a named or given operation with inputs parsed from a path's query string, passing each
 * produced row to the callback that was current when the operation ran. An instance resolves its
 * operation lazily through the request context and builds a CommandResult once. ExecuteWith links
 * its inputs to the caller's, wraps the input, output and data items into an OperationContext, and
 * invokes the operation either directly or by replaying rows registered with RequestHost. Errors
 * other than script and abort errors come out as ProviderExceptions tagged with the operation's
 * qualified name.
 */
using System;using System.IO;using System.Text;using System.Text.RegularExpressions;using System.Threading;using System.Runtime.CompilerServices;using System.Runtime.InteropServices;using System.Collections;using System.Collections.Generic;using SqlFunctions;namespace SqlFunctions{
#line 746 "MIROREL.jul"
 /// <summary>
 /// Acts both as the invoker and as the feed that receives rows from the operation it runs.
 /// </summary>
 sealed class OperationCall:ICallbackInvoker,IFeedBase{
#line hidden
#line 748 "MIROREL.jul"
string resultName;
#line 749 "MIROREL.jul"
string operationName;
#line 750 "MIROREL.jul"
OperationBase operation;
#line 751 "MIROREL.jul"
CommandResult result;
#line 752 "MIROREL.jul"
IFeedBase callback;
#line 758 "MIROREL.jul"
/// <summary>
/// Path given to the constructor; it stays empty for a call built from an OperationBase, which
/// stops Execute from reparsing.
/// </summary>
string source="";
#line 759 "MIROREL.jul"
string suffix="";
#line 760 "MIROREL.jul"
/// <summary>
/// This call's own inputs from the query string; replaced on every Execute.
/// </summary>
AttributeItem inputs=new AttributeItem();
#line 763 "MIROREL.jul"
public OperationCall(string path){
#line 764 "MIROREL.jul"
source=path;
#line 765 "MIROREL.jul"
// ParseQueryString returns the operation name and fills inputs; the same name also names the
// result.
this.operationName=MirorelUtils.ParseQueryString(path,this.inputs);
#line 766 "MIROREL.jul"
this.resultName=this.operationName;
#line hidden
#line 767 "MIROREL.jul"
}
#line 770 "MIROREL.jul"
public OperationCall(OperationBase target){
#line 771 "MIROREL.jul"
operation=target;
#line 772 "MIROREL.jul"
this.operationName=MirorelUtils.GetTypeName(target);
#line 773 "MIROREL.jul"
// Calls built from an OperationBase all share this fixed result name instead of the type name.
this.resultName="MIRORELOperation";
#line hidden
#line 774 "MIROREL.jul"
}
#line 777 "MIROREL.jul"
public CommandResult GetResult(RequestContext context){
#line 778 "MIROREL.jul"
if(operation==null)
#line 779 "MIROREL.jul"
operation=context.ResolveCallback(this.operationName);
#line 780 "MIROREL.jul"
// Built once per instance; ExecuteWith builds it the same way if GetResult has not.
if(result==null)
#line 781 "MIROREL.jul"
{
#line 782 "MIROREL.jul"
result=new CommandResult(null,this.resultName);
#line 783 "MIROREL.jul"
string description=operation.gt();
#line 784 "MIROREL.jul"
if(description!=null)
#line 785 "MIROREL.jul"
result.u(new string[]{description});
#line hidden
#line 786 "MIROREL.jul"
}
#line 787 "MIROREL.jul"
return result;
#line hidden
#line 788 "MIROREL.jul"
}
#line 791 "MIROREL.jul"
public void SetSuffix(string value){
#line 792 "MIROREL.jul"
// Takes effect on the next Execute, where it is appended to source before parsing.
suffix=value;
#line hidden
#line 793 "MIROREL.jul"
}
#line 796 "MIROREL.jul"
/// <summary>
/// Inputs are reset on every call. They are parsed again from the source plus suffix only for a
/// call built from a path, so an operation passed in directly gets empty own inputs.
/// </summary>
public void Execute(RequestContext context,bool useStreams){
#line 797 "MIROREL.jul"
this.inputs=new AttributeItem();
#line 798 "MIROREL.jul"
if(operation==null){
#line 800 "MIROREL.jul"
operation=context.ResolveCallback(this.operationName);
#line hidden
#line 802 "MIROREL.jul"
}
#line 801 "MIROREL.jul"
if(source.Length>0)
MirorelUtils.ParseQueryString(source+suffix,this.inputs);
#line 804 "MIROREL.jul"
ExecuteWith(operation,context);
#line hidden
#line 805 "MIROREL.jul"
}
#line hidden
#line 808 "MIROREL.jul"
private void InvokeOperation(OperationBase target,OperationContext scope){
#line 809 "MIROREL.jul"
// A type registered with RequestHost is not invoked. Instead, the scope's record attributes go
// into a new adapter added as a handler, and each handler row at that index is copied into
// scope.Bg(), with scope.BW() called once per row.
int index=RequestHost.IndexOfType(target);
#line 810 "MIROREL.jul"
if(index!=-1){
#line 811 "MIROREL.jul"
 RequestHost.AddHandler(new MirorelItemAdapter(((MirorelItemAdapter)scope.BB()).GetRecord().SelectAttributes("*",true)),index);
#line 812 "MIROREL.jul"
 DataRow2[] handlers=RequestHost.GetHandlers(index);
#line 813 "MIROREL.jul"
 for(int i=0;i<handlers.Length;i++){
#line 814 "MIROREL.jul"
  scope.Bg().CopyFrom(handlers[i]);
#line 815 "MIROREL.jul"
  scope.BW();
#line 816 "MIROREL.jul"
 }
#line 817 "MIROREL.jul"
 return;
#line 818 "MIROREL.jul"
}
#line 819 "MIROREL.jul"
target.UZ(scope);
#line hidden
#line 820 "MIROREL.jul"
}
#line 824 "MIROREL.jul"
public void ExecuteWith(OperationBase target,RequestContext context){
#line 825 "MIROREL.jul"
if(result==null){
#line 826 "MIROREL.jul"
 result=new CommandResult(null,this.resultName);
#line 827 "MIROREL.jul"
 string description=target.gt();
#line 828 "MIROREL.jul"
 if(description!=null)
#line 829 "MIROREL.jul"
 result.u(new string[]{description});
#line hidden
#line 830 "MIROREL.jul"
}
#line 832 "MIROREL.jul"
// In info mode only result.b runs: inputs are not linked, the callback is not captured and the
// operation does not run.
if(context.options.e!=null&&context.options.e.Equals("info")){
#line 833 "MIROREL.jul"
 result.b(context);
#line 834 "MIROREL.jul"
 return;
#line 835 "MIROREL.jul"
}
#line 836 "MIROREL.jul"
// Lookup chain: this call's inputs get the caller's current input as parent, and the item from
// result.r also gets them as parent unless result.B is set.
this.inputs.AddParent(context.GetCurrentInput());
#line 837 "MIROREL.jul"
AttributeItem input=result.r(this.inputs,context);
#line 838 "MIROREL.jul"
if(!result.B)
#line 839 "MIROREL.jul"
input.AddParent(this.inputs);
#line 841 "MIROREL.jul"
MirorelItemAdapter inputItem=new MirorelItemAdapter(input);
#line 842 "MIROREL.jul"
MirorelItemAdapter outputItem=new MirorelItemAdapter(context.GetCurrentOutput());
#line 843 "MIROREL.jul"
MirorelItemAdapter dataItem=new MirorelItemAdapter(context.GetCurrentData());
#line 844 "MIROREL.jul"
AttributeItem data=context.GetCurrentData();
#line 845 "MIROREL.jul"
string resultContext=result.f();
#line 846 "MIROREL.jul"
// Stored for Process, which forwards rows only after this line has run.
callback=context.GetCurrentCallback();
#line 849 "MIROREL.jul"
if(!MirorelUtils.IsBlank(resultContext))
#line 850 "MIROREL.jul"
outputItem.SetContext(resultContext);
#line hidden
#line 852 "MIROREL.jul"
try{
#line 853 "MIROREL.jul"
 // "_path" holds the value from hostCallbacks.H() only while the operation runs; the finally block
 // clears it on error and after the return inside try.
 data.ReplaceAttribute("_path",(string)context.hostCallbacks.H());
#line 854 "MIROREL.jul"
 OperationContext scope=new OperationContext(context,inputItem,outputItem,dataItem,this);
#line 855 "MIROREL.jul"
 InvokeOperation(target,scope);
#line 856 "MIROREL.jul"
 return;
#line 857 "MIROREL.jul"
}catch(System.Exception ex){
#line 858 "MIROREL.jul"
 if(ex is ScriptException)
#line 859 "MIROREL.jul"
  throw;
#line 860 "MIROREL.jul"
 if(ex is MirorelAbortException)
#line 861 "MIROREL.jul"
  throw;
#line 862 "MIROREL.jul"
 if(ex is ProviderException){
#line 863 "MIROREL.jul"
  // A provider error whose G() is null or empty is rewrapped under this operation's qualified
  // name, keeping P() and the caught exception as inner. One with text passes through unchanged.
  if(((ProviderException)ex).G()==null||((ProviderException)ex).G().Length==0)
#line 864 "MIROREL.jul"
   throw new ProviderException(MirorelUtils.ToQualifiedName(this.operationName),((ProviderException)ex).P(),ex);
#line 865 "MIROREL.jul"
  throw;
#line 866 "MIROREL.jul"
 }
#line 867 "MIROREL.jul"
 // Any other exception becomes a ProviderException carrying its message.
 throw new ProviderException(MirorelUtils.ToQualifiedName(this.operationName),ex.Message,ex);
#line 868 "MIROREL.jul"
}finally{
#line 869 "MIROREL.jul"
 data.ReplaceAttributeValues("_path",null);
#line 870 "MIROREL.jul"
}
#line hidden
#line 871 "MIROREL.jul"
}
#line 878 "MIROREL.jul"
public void Process(RequestContext context,AttributeItem item){
#line 879 "MIROREL.jul"
if(callback!=null){
#line 880 "MIROREL.jul"
 AttributeItem current=context.GetDataAt();
#line 881 "MIROREL.jul"
 AttributeItem data=context.GetCurrentData();
#line 882 "MIROREL.jul"
 // The row's data item is linked to the current data before forwarding, unless it is that same
 // item.
 if(current!=data)
#line 883 "MIROREL.jul"
 current.AddParent(data);
#line 884 "MIROREL.jul"
 callback.Process(context,item);
#line 885 "MIROREL.jul"
}
#line hidden
#line 886 "MIROREL.jul"
}
#line hidden
}}
