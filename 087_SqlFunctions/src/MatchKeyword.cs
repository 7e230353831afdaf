/*
 * Implements the match keyword, a condition that compares an evaluated value with an evaluated
 * pattern. On success it runs its child keywords; otherwise it runs an attached else branch. The
 * constructor reads the pattern, type and value attributes and turns type into a numeric match
 * mode. IsMatch evaluates both templates on each call and applies exact, glob or regular
 * expression matching. Code generation writes an if statement around the children, with an
 * optional else block.
 */
using System;using System.IO;using System.Text;using System.Text.RegularExpressions;using System.Threading;using System.Runtime.CompilerServices;using System.Runtime.InteropServices;using System.Collections;using System.Collections.Generic;using SqlFunctions;namespace SqlFunctions{sealed class MatchKeyword:BaseTag,ICondition2{ void BaseTag.WN(RequestContext context) { this.Run(context); } void BaseTag.WU(CodeBuilder builder) { this.EmitCode(builder); }
#line hidden
#line 20 "MIRORELMatchKeyWord.jul"
string keywordName;
#line 21 "MIRORELMatchKeyWord.jul"
/// <summary>
/// 0 for exact, 1 for glob, 2 for regex; the number is also passed to the generated constructor.
/// </summary>
int matchType=0;
#line 23 "MIRORELMatchKeyWord.jul"
FormatTemplate patternTemplate;
#line 24 "MIRORELMatchKeyWord.jul"
FormatTemplate valueTemplate;
#line 26 "MIRORELMatchKeyWord.jul"
ElementNode node;
#line 28 "MIRORELMatchKeyWord.jul"
/// <summary>
/// Set only through AttachElse; while it is null, a failed match runs nothing.
/// </summary>
BaseTag elseBranch;
#line 30 "MIRORELMatchKeyWord.jul"
/// <summary>
/// Compiled pattern kept between runs in the regex mode.
/// </summary>
System.Text.RegularExpressions.Regex regex;
#line 33 "MIRORELMatchKeyWord.jul"
public MatchKeyword(ElementNode element){
#line 34 "MIRORELMatchKeyWord.jul"
node=element;
#line 35 "MIRORELMatchKeyWord.jul"
keywordName=Definition.GetKeyFor(element);
#line 36 "MIRORELMatchKeyWord.jul"
elseBranch=null;
#line 39 "MIRORELMatchKeyWord.jul"
int count=0;
#line 41 "MIRORELMatchKeyWord.jul"
// Without a type attribute the match is exact.
string type="exact";
#line 44 "MIRORELMatchKeyWord.jul"
ItemEnumerator attributes=node.ecv.CreateReader();
#line 45 "MIRORELMatchKeyWord.jul"
while(attributes.lA()){
#line 46 "MIRORELMatchKeyWord.jul"
 ConfigAttribute attribute=(ConfigAttribute)attributes.lV();
#line 48 "MIRORELMatchKeyWord.jul"
 string name=attribute.f(),value=attribute.k();
#line 49 "MIRORELMatchKeyWord.jul"
 if(StringHelper.n(name,"pattern"))
#line 50 "MIRORELMatchKeyWord.jul"
  patternTemplate=new FormatTemplate(value,node);
#line 51 "MIRORELMatchKeyWord.jul"
 else if(StringHelper.n(name,"type"))
#line 52 "MIRORELMatchKeyWord.jul"
  type=value;
#line 53 "MIRORELMatchKeyWord.jul"
 else if(StringHelper.n(name,"value"))
#line 54 "MIRORELMatchKeyWord.jul"
  valueTemplate=new FormatTemplate(value,node);
#line 55 "MIRORELMatchKeyWord.jul"
 else 
#line 56 "MIRORELMatchKeyWord.jul"
throw new ScriptException(this.GetKeyword(),"Unknown attribute "+name+".",node);
#line 58 "MIRORELMatchKeyWord.jul"
 count++;
#line 59 "MIRORELMatchKeyWord.jul"
}
#line 62 "MIRORELMatchKeyWord.jul"
// value and pattern are required; type is optional.
if(this.valueTemplate==null||patternTemplate==null)
#line 63 "MIRORELMatchKeyWord.jul"
 throw new ScriptException(this.GetKeyword(),"The attribute 'value' & 'pattern' must be specified for a "+this.GetKeyword()+".",node);
#line 65 "MIRORELMatchKeyWord.jul"
// The comparison is case-sensitive, so "Glob" or "REGEX" is rejected here.
if(type.Equals("exact"))
#line 66 "MIRORELMatchKeyWord.jul"
 matchType=0;
#line 67 "MIRORELMatchKeyWord.jul"
else if(type.Equals("glob"))
#line 68 "MIRORELMatchKeyWord.jul"
 matchType=1;
#line 69 "MIRORELMatchKeyWord.jul"
else if(type.Equals("regex"))
#line 70 "MIRORELMatchKeyWord.jul"
 matchType=2;
#line 71 "MIRORELMatchKeyWord.jul"
else
#line 72 "MIRORELMatchKeyWord.jul"
 throw new ScriptException(this.GetKeyword(),"The attribute 'type' can only be 'exact', 'glob' or 'regex'.",node);
#line hidden
#line 76 "MIRORELMatchKeyWord.jul"
}
#line 80 "MIRORELMatchKeyWord.jul"
public void Run(RequestContext context){
#line 81 "MIRORELMatchKeyWord.jul"
context.SetStage(node.p);
#line 82 "MIRORELMatchKeyWord.jul"
context.NotifyEnter(this);
#line 84 "MIRORELMatchKeyWord.jul"
try{
#line 85 "MIRORELMatchKeyWord.jul"
 // Children run only on a match; on a miss only the else branch runs, if one is attached.
 if(IsMatch(this,context))
#line 86 "MIRORELMatchKeyWord.jul"
 {
#line 87 "MIRORELMatchKeyWord.jul"
  ItemEnumerator children=node.w().CreateReader();
#line 88 "MIRORELMatchKeyWord.jul"
  while(children.lA()){
#line 89 "MIRORELMatchKeyWord.jul"
   BaseTag child=(BaseTag)((ElementNode)children.lV()).eda;
#line 90 "MIRORELMatchKeyWord.jul"
   if(child!=null)
#line 91 "MIRORELMatchKeyWord.jul"
    child.Run(context);
#line 92 "MIRORELMatchKeyWord.jul"
  }
#line 93 "MIRORELMatchKeyWord.jul"
 }
#line 94 "MIRORELMatchKeyWord.jul"
 else if(elseBranch!=null)
#line 95 "MIRORELMatchKeyWord.jul"
  elseBranch.Run(context);
#line hidden
#line 97 "MIRORELMatchKeyWord.jul"
}catch(ProviderException ex){
#line 98 "MIRORELMatchKeyWord.jul"
 context.NotifyError(this,ex);
#line 99 "MIRORELMatchKeyWord.jul"
 throw;
#line 100 "MIRORELMatchKeyWord.jul"
}finally{
#line 101 "MIRORELMatchKeyWord.jul"
 context.NotifyExit(this);
#line 102 "MIRORELMatchKeyWord.jul"
}
#line hidden
#line 103 "MIRORELMatchKeyWord.jul"
}
#line 106 "MIRORELMatchKeyWord.jul"
public static bool IsMatch(MatchKeyword keyword,RequestContext context){
#line 107 "MIRORELMatchKeyWord.jul"
bool matched=false;
#line 108 "MIRORELMatchKeyWord.jul"
// Both templates are evaluated on every call, even when the compiled regex is reused.
string value=keyword.valueTemplate.Evaluate(context),pattern=keyword.patternTemplate.Evaluate(context);
#line 110 "MIRORELMatchKeyWord.jul"
switch(keyword.matchType)
#line 111 "MIRORELMatchKeyWord.jul"
{
#line 112 "MIRORELMatchKeyWord.jul"
case 0:
#line 113 "MIRORELMatchKeyWord.jul"
// String.Equals is ordinal and case-sensitive, so "Abc" does not match "abc".
if(pattern.Equals(value))
#line 114 "MIRORELMatchKeyWord.jul"
 matched=true;
#line 115 "MIRORELMatchKeyWord.jul"
break;
#line 116 "MIRORELMatchKeyWord.jul"
case 1:
#line 117 "MIRORELMatchKeyWord.jul"
// GlobMatcher.d receives the value first and the pattern second.
if(GlobMatcher.d(value,pattern))
#line 118 "MIRORELMatchKeyWord.jul"
 matched=true;
#line 119 "MIRORELMatchKeyWord.jul"
break;
#line 120 "MIRORELMatchKeyWord.jul"
case 2:
#line 121 "MIRORELMatchKeyWord.jul"
// The Regex is built on the first run, and again on every run when the pattern template has
// formatters, since its text can change. A pattern without formatters is compiled once.
if(keyword.regex==null||keyword.patternTemplate.HasFormatters())
#line 122 "MIRORELMatchKeyWord.jul"
 keyword.regex=new System.Text.RegularExpressions.Regex(pattern);
#line 123 "MIRORELMatchKeyWord.jul"
// Match succeeds on a hit anywhere in the value: pattern "b+" matches "abbc", which the exact mode
// would not. A whole-value match needs ^ and $ anchors.
if(keyword.regex.Match(value).Success)
#line 124 "MIRORELMatchKeyWord.jul"
 matched=true;
#line 125 "MIRORELMatchKeyWord.jul"
break;
#line 126 "MIRORELMatchKeyWord.jul"
}
#line 128 "MIRORELMatchKeyWord.jul"
return matched;
#line hidden
#line 129 "MIRORELMatchKeyWord.jul"
}
#line 133 "MIRORELMatchKeyWord.jul"
public void AttachElse(ElementNode child){
#line 134 "MIRORELMatchKeyWord.jul"
// Only a ChildElement is accepted; any other element is ignored and leaves the previous else
// branch in place.
if(child.eda is ChildElement){
#line 135 "MIRORELMatchKeyWord.jul"
 node.i(child);
#line 136 "MIRORELMatchKeyWord.jul"
 elseBranch=(ChildElement)child.eda;
#line 137 "MIRORELMatchKeyWord.jul"
}
#line hidden
#line 138 "MIRORELMatchKeyWord.jul"
}
#line 141 "MIRORELMatchKeyWord.jul"
public string GetKeyword(){
#line 142 "MIRORELMatchKeyWord.jul"
return keywordName;
#line hidden
#line 143 "MIRORELMatchKeyWord.jul"
}
#line 147 "MIRORELMatchKeyWord.jul"
public void EmitCode(CodeBuilder builder){
#line 148 "MIRORELMatchKeyWord.jul"
if(builder is DefaultCodeBuilder){
#line 149 "MIRORELMatchKeyWord.jul"
 EmitDefaultCode((DefaultCodeBuilder)builder);
#line 150 "MIRORELMatchKeyWord.jul"
 return;
#line 151 "MIRORELMatchKeyWord.jul"
 }
#line hidden
#line 152 "MIRORELMatchKeyWord.jul"
builder.Unsupported(this.GetKeyword());
#line hidden
#line 153 "MIRORELMatchKeyWord.jul"
}
#line 156 "MIRORELMatchKeyWord.jul"
private void EmitDefaultCode(DefaultCodeBuilder builder){
#line 157 "MIRORELMatchKeyWord.jul"
if(node!=null)
#line 158 "MIRORELMatchKeyWord.jul"
 builder.WriteCommentRef(node).NewLine();
#line 160 "MIRORELMatchKeyWord.jul"
// Generated shape: "if (MIRORELMatchKeyWord.Exec(<constructor>, <context>)) {", then the children
// indented, an optional "} else {" block, and a closing "}".
builder.Write("if (MIRORELMatchKeyWord.Exec(");
#line 161 "MIRORELMatchKeyWord.jul"
builder.WriteConstructor("MIRORELMatchKeyWord",this.GetKeyword(),patternTemplate,matchType,this.valueTemplate).Write(", ");
#line 163 "MIRORELMatchKeyWord.jul"
builder.WriteContext().Write(")) {").NewLine().Indent();
#line 165 "MIRORELMatchKeyWord.jul"
ItemEnumerator children=node.w().CreateReader();
#line 166 "MIRORELMatchKeyWord.jul"
while(children.lA()){
#line 167 "MIRORELMatchKeyWord.jul"
 BaseTag child=(BaseTag)((ElementNode)children.lV()).eda;
#line 168 "MIRORELMatchKeyWord.jul"
 if(child!=null)
#line 169 "MIRORELMatchKeyWord.jul"
  child.EmitCode(builder);
#line 170 "MIRORELMatchKeyWord.jul"
}
#line 172 "MIRORELMatchKeyWord.jul"
if(elseBranch!=null){
#line 174 "MIRORELMatchKeyWord.jul"
 // The Outdent closes the children's indent before the else block opens its own.
 builder.Outdent().Write("} else {").NewLine().Indent();
#line 175 "MIRORELMatchKeyWord.jul"
 elseBranch.EmitCode(builder);
#line 176 "MIRORELMatchKeyWord.jul"
}
#line 178 "MIRORELMatchKeyWord.jul"
builder.Outdent().Write("}").NewLine();
#line hidden
#line 179 "MIRORELMatchKeyWord.jul"
}
#line 12 "MIRORELMatchKeyWordLibrary.jul"
/// <summary>
/// Registered under "match" with no aliases.
/// </summary>
internal static KeywordDescriptor Definition=new KeywordDescriptor("match","mirorel:match","api:match","arc:match");
#line hidden
}}
