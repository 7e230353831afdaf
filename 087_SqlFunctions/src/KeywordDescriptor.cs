/*
 * Describes one script keyword: its bare name, its fully qualified key for each of the mirorel,
 * api and arc schemes, and optional alias names. Keyword classes build their display key from the
 * element they wrap through GetKeyFor. The static helpers split a scheme off a qualified name,
 * test for the three known schemes, qualify another keyword with the same scheme, and register the
 * scheme prefixes with a MarkupParser2.
 */
using System;using System.IO;using System.Text;using System.Text.RegularExpressions;using System.Threading;using System.Runtime.CompilerServices;using System.Runtime.InteropServices;using System.Collections;using System.Collections.Generic;using SqlFunctions;namespace SqlFunctions{sealed class KeywordDescriptor{
#line hidden
#line 18 "MIRORELKeyWord.jul"
/// <summary>
/// Bare keyword name, used after an unknown scheme and by Matches.
/// </summary>
string name;
#line 19 "MIRORELKeyWord.jul"
string mirorelKey;
#line 20 "MIRORELKeyWord.jul"
string apiKey;
#line 21 "MIRORELKeyWord.jul"
string arcKey;
#line 22 "MIRORELKeyWord.jul"
/// <summary>
/// With no extra constructor arguments this is an empty array, so Matches then checks only name.
/// </summary>
string[] aliases;
#line 24 "MIRORELKeyWord.jul"
public KeywordDescriptor(string keywordName, string mirorelName, string apiName, string arcName, params string[] otherNames){
#line 25 "MIRORELKeyWord.jul"
name=keywordName;
#line 26 "MIRORELKeyWord.jul"
mirorelKey=mirorelName;
#line 27 "MIRORELKeyWord.jul"
apiKey=apiName;
#line 28 "MIRORELKeyWord.jul"
arcKey=arcName;
#line 29 "MIRORELKeyWord.jul"
aliases=otherNames;
#line hidden
#line 30 "MIRORELKeyWord.jul"
}
#line 37 "MIRORELKeyWord.jul"
/// <summary>
/// Returns the qualified key for the node's scheme; a null node or a blank scheme counts as mirorel.
/// For an unknown scheme "foo" the key is "foo:" plus the bare name. If the chosen scheme key is
/// blank, the key is rebuilt from the node's own name.
/// </summary>
public string GetKeyFor(ElementNode node){
#line 38 "MIRORELKeyWord.jul"
string scheme="mirorel";if(node!=null&&!StringUtil2.ge(node.e()))
#line 39 "MIRORELKeyWord.jul"
scheme=node.e();
#line 41 "MIRORELKeyWord.jul"
string key=null;
#line 42 "MIRORELKeyWord.jul"
// Example with the "last" descriptor: an element with scheme "api" gets "api:last", and one with
// scheme "x" gets "x:last".
if("mirorel".Equals(scheme))
#line 43 "MIRORELKeyWord.jul"
key=mirorelKey;
#line 44 "MIRORELKeyWord.jul"
else if("api".Equals(scheme))
#line 45 "MIRORELKeyWord.jul"
key=apiKey;
#line 46 "MIRORELKeyWord.jul"
else if("arc".Equals(scheme))
#line 47 "MIRORELKeyWord.jul"
key=arcKey;
#line 48 "MIRORELKeyWord.jul"
else
#line 49 "MIRORELKeyWord.jul"
key=scheme+":"+name;
#line 52 "MIRORELKeyWord.jul"
if(StringUtil2.ge(key))
#line 53 "MIRORELKeyWord.jul"
key=scheme+":"+(node==null?name:node.n());
#line 55 "MIRORELKeyWord.jul"
return key;
#line hidden
#line 56 "MIRORELKeyWord.jul"
}
#line 65 "MIRORELKeyWord.jul"
public string GetKeyForName(string qualifiedName){
#line 66 "MIRORELKeyWord.jul"
string scheme=GetScheme(qualifiedName);
#line 68 "MIRORELKeyWord.jul"
// Unlike GetKeyFor there is no rebuild step, so a null scheme key makes this return null. After an
// unknown scheme comes the descriptor's own name, not the local part of qualifiedName: "x:foo"
// gives "x:" plus name.
string key=null;
#line 69 "MIRORELKeyWord.jul"
if("mirorel".Equals(scheme))
#line 70 "MIRORELKeyWord.jul"
key=mirorelKey;
#line 71 "MIRORELKeyWord.jul"
else if("api".Equals(scheme))
#line 72 "MIRORELKeyWord.jul"
key=apiKey;
#line 73 "MIRORELKeyWord.jul"
else if("arc".Equals(scheme))
#line 74 "MIRORELKeyWord.jul"
key=arcKey;
#line 75 "MIRORELKeyWord.jul"
else
#line 76 "MIRORELKeyWord.jul"
key=scheme+":"+name;
#line 78 "MIRORELKeyWord.jul"
return key;
#line hidden
#line 79 "MIRORELKeyWord.jul"
}
#line 87 "MIRORELKeyWord.jul"
public bool Matches(string qualifiedName){
#line 88 "MIRORELKeyWord.jul"
if(qualifiedName==null)
#line 89 "MIRORELKeyWord.jul"
return false;
#line 92 "MIRORELKeyWord.jul"
if(StringUtil2.cF(qualifiedName,name))
#line 93 "MIRORELKeyWord.jul"
return true;
#line 95 "MIRORELKeyWord.jul"
if(this.aliases!=null)
#line 96 "MIRORELKeyWord.jul"
for(int index=0;index<this.aliases.Length;index++)
#line 97 "MIRORELKeyWord.jul"
if(StringUtil2.cF(qualifiedName,this.aliases[index]))
#line 98 "MIRORELKeyWord.jul"
return true;
#line 100 "MIRORELKeyWord.jul"
return false;
#line hidden
#line 101 "MIRORELKeyWord.jul"
}
#line 108 "MIRORELKeyWord.jul"
/// <summary>
/// Takes the text before the first colon. The default is mirorel when the name is blank or the colon is
/// at index 0 or missing, so ":x" counts as mirorel.
/// </summary>
public static string GetScheme(string qualifiedName){
#line 109 "MIRORELKeyWord.jul"
string scheme="mirorel";if(!StringUtil2.ge(qualifiedName)){
#line 111 "MIRORELKeyWord.jul"
int index=qualifiedName.IndexOf(':');
#line 113 "MIRORELKeyWord.jul"
if(index>0)
#line 114 "MIRORELKeyWord.jul"
scheme=StringHelper.e(qualifiedName,0,index);
#line hidden
#line 115 "MIRORELKeyWord.jul"
}
#line 117 "MIRORELKeyWord.jul"
return scheme;
#line hidden
#line 118 "MIRORELKeyWord.jul"
}
#line 125 "MIRORELKeyWord.jul"
public static bool HasKnownScheme(string qualifiedName){
#line 126 "MIRORELKeyWord.jul"
// StartsWith here is case-sensitive, so "API:x" is not a known scheme. Unlike GetScheme, there is
// no mirorel default.
return qualifiedName!=null&&(qualifiedName.StartsWith("mirorel:")||qualifiedName.StartsWith("api:")||qualifiedName.StartsWith("arc:"));
#line hidden
#line 127 "MIRORELKeyWord.jul"
}
#line 135 "MIRORELKeyWord.jul"
public static string QualifyKey(string qualifiedName,string key){
#line 136 "MIRORELKeyWord.jul"
// When StringUtil2.ge(key) holds, key comes back without any scheme.
if(StringUtil2.ge(key))
#line 137 "MIRORELKeyWord.jul"
return key;
#line 139 "MIRORELKeyWord.jul"
// Example: ("api:last","call") gives "api:call", and a name with no colon gives "mirorel:call"
// through GetScheme's default.
return GetScheme(qualifiedName)+":"+key;
#line hidden
#line 140 "MIRORELKeyWord.jul"
}
#line 144 "MIRORELKeyWord.jul"
public static void RegisterSchemes(MarkupParser2 parser){
#line 145 "MIRORELKeyWord.jul"
// A null parser is ignored.
if(parser==null)
#line 146 "MIRORELKeyWord.jul"
return;
#line 148 "MIRORELKeyWord.jul"
// All three scheme prefixes are registered, whatever scheme a given script uses.
parser.AddRawTextTag("mirorel:");
#line 149 "MIRORELKeyWord.jul"
parser.AddRawTextTag("api:");
#line 150 "MIRORELKeyWord.jul"
parser.AddRawTextTag("arc:");
#line hidden
#line 151 "MIRORELKeyWord.jul"
}
#line hidden
}}
