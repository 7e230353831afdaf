/*
 * Implements the "last" keyword. It is accepted only when the element returned by node.a() holds a
 * CallKeyword or EnumerateKeyword, and it takes no attributes. Running it sets the stage, reports
 * entry and exit to the context, and runs each child keyword in order. Code generation writes a
 * comment naming the keyword, followed by the children's code.
 */
using System;using System.IO;using System.Text;using System.Text.RegularExpressions;using System.Threading;using System.Runtime.CompilerServices;using System.Runtime.InteropServices;using System.Collections;using System.Collections.Generic;using SqlFunctions;namespace SqlFunctions{sealed class LastKeyword : BaseTag{ void BaseTag.WN(RequestContext context) { this.Run(context); } void BaseTag.WU(CodeBuilder builder) { this.EmitCode(builder); }
#line hidden
#line 19 "MIRORELLastKeyWord.jul"
string keywordName;
#line 20 "MIRORELLastKeyWord.jul"
ElementNode node;
#line 23 "MIRORELLastKeyWord.jul"
public LastKeyword(ElementNode element){
#line 24 "MIRORELLastKeyWord.jul"
this.node=element;
#line 26 "MIRORELLastKeyWord.jul"
// Key for this element's scheme, used in every error message and in the generated comment.
this.keywordName=Definition.GetKeyFor(element);
#line 28 "MIRORELLastKeyWord.jul"
// CreateKeyword runs on node.a() before its eda is type-tested below.
KeywordFactory.CreateKeyword(this.node.a());
#line 29 "MIRORELLastKeyWord.jul"
// Example of the message for an "api:last" element: "api:last can only be within api:call or
// api:enum."
if(!(this.node.a().eda is CallKeyword)&&!(this.node.a().eda is EnumerateKeyword))
#line 30 "MIRORELLastKeyWord.jul"
  throw new ScriptException(this.GetKeyword(),this.GetKeyword()+" can only be within "+KeywordDescriptor.QualifyKey(this.GetKeyword(),"call")+" or "+KeywordDescriptor.QualifyKey(this.GetKeyword(),"enum")+".",this.node);
#line hidden
#line 34 "MIRORELLastKeyWord.jul"
// Any attribute fails construction, and a null attribute list counts as none.
if(element.ecv!=null&&element.ecv.GetCount()!=0)
#line 35 "MIRORELLastKeyWord.jul"
 throw new ScriptException(this.GetKeyword(),this.GetKeyword()+" should not have any attributes.",this.node);
#line hidden
#line 40 "MIRORELLastKeyWord.jul"
}
#line 44 "MIRORELLastKeyWord.jul"
public void Run(RequestContext context){
#line 45 "MIRORELLastKeyWord.jul"
context.SetStage(this.node.p);
#line 46 "MIRORELLastKeyWord.jul"
context.NotifyEnter(this);
#line 48 "MIRORELLastKeyWord.jul"
try{
#line 49 "MIRORELLastKeyWord.jul"
ItemEnumerator children=this.node.w().CreateReader();
#line 50 "MIRORELLastKeyWord.jul"
while(children.lA()){
#line 51 "MIRORELLastKeyWord.jul"
 // Children whose eda is null are skipped, both here and in EmitDefaultCode.
 BaseTag child=(BaseTag)((ElementNode)children.lV()).eda;
#line 52 "MIRORELLastKeyWord.jul"
 if(child!=null)
#line 53 "MIRORELLastKeyWord.jul"
child.Run(context);
#line hidden
#line 54 "MIRORELLastKeyWord.jul"
}
#line hidden
#line 55 "MIRORELLastKeyWord.jul"
}catch(ProviderException ex){
#line 56 "MIRORELLastKeyWord.jul"
// Provider errors are reported here and rethrown; NotifyExit in finally runs for every outcome.
context.NotifyError(this,ex);
#line 57 "MIRORELLastKeyWord.jul"
throw;
#line 58 "MIRORELLastKeyWord.jul"
}finally{
#line 59 "MIRORELLastKeyWord.jul"
context.NotifyExit(this);
#line 60 "MIRORELLastKeyWord.jul"
}
#line hidden
#line 61 "MIRORELLastKeyWord.jul"
}
#line 63 "MIRORELLastKeyWord.jul"
public string GetKeyword(){
#line 64 "MIRORELLastKeyWord.jul"
return this.keywordName;
#line hidden
#line 65 "MIRORELLastKeyWord.jul"
}
#line 69 "MIRORELLastKeyWord.jul"
public void EmitCode(CodeBuilder builder){
#line 70 "MIRORELLastKeyWord.jul"
// Only DefaultCodeBuilder output exists; any other builder gets Unsupported with this element's
// key.
if(builder is DefaultCodeBuilder){
#line 71 "MIRORELLastKeyWord.jul"
 EmitDefaultCode((DefaultCodeBuilder)builder);
#line 72 "MIRORELLastKeyWord.jul"
 return;
#line 73 "MIRORELLastKeyWord.jul"
 }
#line hidden
#line 74 "MIRORELLastKeyWord.jul"
builder.Unsupported(this.GetKeyword());
#line hidden
#line 75 "MIRORELLastKeyWord.jul"
}
#line 78 "MIRORELLastKeyWord.jul"
private void EmitDefaultCode(DefaultCodeBuilder builder){
#line 79 "MIRORELLastKeyWord.jul"
// The keyword itself produces no statement, only this comment line ahead of the children's code.
builder.WriteComment(this.GetKeyword()).NewLine();
#line 81 "MIRORELLastKeyWord.jul"
ItemEnumerator children=this.node.w().CreateReader();
#line 82 "MIRORELLastKeyWord.jul"
while(children.lA()){
#line 83 "MIRORELLastKeyWord.jul"
 BaseTag child=(BaseTag)((ElementNode)children.lV()).eda;
#line 84 "MIRORELLastKeyWord.jul"
 if(child!=null)
#line 85 "MIRORELLastKeyWord.jul"
child.EmitCode(builder);
#line hidden
#line 86 "MIRORELLastKeyWord.jul"
}
#line hidden
#line 87 "MIRORELLastKeyWord.jul"
}
#line hidden
/// <summary>
/// No aliases are given, so Matches compares only against "last".
/// </summary>
internal static KeywordDescriptor Definition=new KeywordDescriptor("last","mirorel:last","api:last","arc:last");
#line hidden
}}
