/*
 * Formats exceptions into log entries and hands them to an EventQueue as attribute items. LogError
 * forwards to LogErrorDetails with an empty script. LogErrorDetails writes one "error" entry with
 * the formatted message, then one "debug" entry holding the stack traces of the exception and of
 * each inner exception, both through WriteLog. WriteLog roots the script path with "~" and
 * enqueues the entry only when a queue was given to the constructor and the StringUtil2.ge check
 * on RequestHost.legacyMode fails.
 */
using System;using System.IO;using System.Text;using System.Text.RegularExpressions;using System.Threading;using System.Runtime.CompilerServices;using System.Runtime.InteropServices;using System.Collections;using System.Collections.Generic;using SqlFunctions;namespace SqlFunctions{sealed class ErrorLogger{
#line 285 "MIRORELTrace.jul"
 /// <summary>
 /// Receives every entry; when it is null, WriteLog drops entries without any error.
 /// </summary>
 EventQueue queue;
#line 286 "MIRORELTrace.jul"
internal ErrorLogger(EventQueue eventQueue){
#line 287 "MIRORELTrace.jul"
queue=eventQueue;
#line hidden
#line 288 "MIRORELTrace.jul"
}
#line 290 "MIRORELTrace.jul"
public void LogError(string message,System.Exception ex){
#line 291 "MIRORELTrace.jul"
LogErrorDetails("",message,ex);
#line hidden
#line 292 "MIRORELTrace.jul"
}
#line 305 "MIRORELTrace.jul"
public void LogErrorDetails(string script,string message,System.Exception ex){
#line 306 "MIRORELTrace.jul"
string text="";
#line 307 "MIRORELTrace.jul"
if(message!=null)
#line 308 "MIRORELTrace.jul"
text=text+message+" \n";
#line 310 "MIRORELTrace.jul"
// A MirorelSilentException logs nothing at all: neither the message line nor the debug entry with
// the stack trace.
if(ex is MirorelSilentException){
#line 311 "MIRORELTrace.jul"
 return;
#line 312 "MIRORELTrace.jul"
}else if(ex is ScriptException){
#line 313 "MIRORELTrace.jul"
 ScriptException scriptEx=(ScriptException)ex;
#line 314 "MIRORELTrace.jul"
 // Script errors add a third part after a line break, while provider errors stop after the first
 // two parts.
 text=text+scriptEx.G()+": "+scriptEx.P()+" \n"+scriptEx.Q();
#line 315 "MIRORELTrace.jul"
}else if(ex is ProviderException){
#line 316 "MIRORELTrace.jul"
 ProviderException providerEx=(ProviderException)ex;
#line 317 "MIRORELTrace.jul"
 text=text+providerEx.G()+": "+providerEx.P();
#line 318 "MIRORELTrace.jul"
}else
#line 319 "MIRORELTrace.jul"
 text+=ExceptionFormatter.H(ex);
#line 320 "MIRORELTrace.jul"
WriteLog(script,"error",text);
#line 322 "MIRORELTrace.jul"
// For each inner exception the chain walk adds a line break, an "InnerException: " header with its
// message, and its own stack trace. Two nested causes therefore give three trace blocks in one
// debug entry.
string trace=MirorelUtils.GetStackTrace(ex);
#line 325 "MIRORELTrace.jul"
System.Exception inner=ex;
#line 326 "MIRORELTrace.jul"
while(inner.InnerException!=null){
#line 328 "MIRORELTrace.jul"
 inner=inner.InnerException;
#line 329 "MIRORELTrace.jul"
 trace+=System.Environment.NewLine;
#line 330 "MIRORELTrace.jul"
 trace=trace+"InnerException: "+inner.Message+System.Environment.NewLine;
#line 331 "MIRORELTrace.jul"
 trace+=MirorelUtils.GetStackTrace(inner);
#line 332 "MIRORELTrace.jul"
}
#line 335 "MIRORELTrace.jul"
WriteLog(script,"debug","StackTrace: "+trace);
#line hidden
#line 336 "MIRORELTrace.jul"
}
#line 346 "MIRORELTrace.jul"
public void WriteLog(string script,string type,string message){
#line 347 "MIRORELTrace.jul"
// A null or empty message produces no entry, and the script path is then not normalized either.
if(message!=null&&message.Length>0)
#line 348 "MIRORELTrace.jul"
{
#line 351 "MIRORELTrace.jul"
 script=MirorelUtils.NormalizeUrlPath(script);
#line 352 "MIRORELTrace.jul"
 script=script.Replace("\\","/");
#line 353 "MIRORELTrace.jul"
 // After backslashes become forward slashes the path is rooted with "~": "/a/x" becomes "~/a/x",
 // "a/x" becomes "~/a/x", and "~/a/x" stays as it is.
 if(script.StartsWith("/"))
#line 354 "MIRORELTrace.jul"
  script="~"+script;
#line 355 "MIRORELTrace.jul"
 if(!script.StartsWith("~"))
#line 356 "MIRORELTrace.jul"
  script="~/"+script;
#line hidden
#line 358 "MIRORELTrace.jul"
 if(queue!=null&&!StringUtil2.ge(RequestHost.legacyMode))
#line 359 "MIRORELTrace.jul"
 {
#line 360 "MIRORELTrace.jul"
  AttributeItem entry=new AttributeItem();
#line 361 "MIRORELTrace.jul"
  entry.ReplaceAttribute("script",script);
#line 362 "MIRORELTrace.jul"
  entry.ReplaceAttribute("type",type);
#line 363 "MIRORELTrace.jul"
  entry.ReplaceAttribute("message",message);
#line 364 "MIRORELTrace.jul"
  entry.ReplaceAttribute("timestamp",Timestamp());
#line 365 "MIRORELTrace.jul"
  // Entries built here always carry skipjul set to "true".
  entry.ReplaceAttribute("skipjul","true");
#line 366 "MIRORELTrace.jul"
  if(queue!=null)
#line 367 "MIRORELTrace.jul"
   queue.Enqueue(RequestHost.legacyMode,entry,null);
#line hidden
#line 368 "MIRORELTrace.jul"
 }
#line hidden
#line 370 "MIRORELTrace.jul"
}
#line hidden
#line 371 "MIRORELTrace.jul"
}
#line 380 "MIRORELTrace.jul"
public static string Timestamp(){
#line 381 "MIRORELTrace.jul"
// The pattern gives the date, a literal T, then hours, minutes, seconds and three fraction digits.
return new DateValue().Format("yyyy-MM-dd'T'HH:mm:ss.fff");
#line hidden
#line 382 "MIRORELTrace.jul"
}
#line 291 "MIRORELTrace.jul"
public static string LogTag=AppConstants.R;
#line hidden
}}
