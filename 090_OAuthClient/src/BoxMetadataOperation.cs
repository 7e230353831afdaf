/*
 * Writes metadata template values for one Box file. Exec reads the connection's Files column types
 * with custom fields switched on. It turns the item's Templatevalues attribute, a ";"-separated
 * list of name=value pairs, into a typed JSON body and sends it to the file's metadata URL for
 * Scope and TemplateKey. Once the processor calls return, it pushes an output item with Success
 * set to True.
 */
using OAuthClient;

namespace OAuthClient
{
using System;

internal class BoxMetadataOperation : MelmeTro.MIRORELOperation {
  
  public void Exec(MelmeTro.MIRORELContext context){
    MelmeTro.MIRORELItem item = context.GetInputItem();
    IConnection connection = (IConnection)(System.Object)context.GetObject("connection");
    ColumnInfoCollection columns;
    try {
      // The finally block clears the flag again even when the column lookup throws, so it stays
      // set only for this one lookup.
      connection.SetConnectionProperty("__IncludeCustomFields","True");
      columns = ProviderUtilities.GetConnectionColumnSet((EvdeFen.Sql.IDataConnection)connection,"Files");
    }
    finally {
      connection.SetConnectionProperty("__IncludeCustomFields","");
    }
    string scope = item.GetAttr("Scope");
    string templateKey = item.GetAttr("TemplateKey");
    string url = "https://api.box.com/2.0/files/" + item.GetAttr("FileId") + "/metadata/" + scope + "/" + templateKey;
    JsonPathWriter writer = new JsonPathWriter();
    if(!StringUtil2.Tk(item.GetAttr("Templatevalues"))){
      foreach(string pair in StringUtil2.LN(item.GetAttr("Templatevalues"),";")){
        string[] parts = StringUtil2.LN(pair,"=");
        string fieldName = parts[0];
        string fieldValue = parts[1];
        // Columns are found by the lowercased scope, template key and field name joined with
        // underscores: scope "enterprise", template "invoice" and field "DueDate" give
        // "enterprise_invoice_duedate".
        string columnKey = (scope+"_"+templateKey+"_"+fieldName).ToLower();
        int dataType = columns.GetDataTypeOf(columnKey);
        if(dataType==5){
          fieldValue = DateParser.E(fieldValue,false,true).ToString();
        }
        writer.AddPathWithType("/json/"+fieldName,fieldValue,dataType==-99?JsonNodeKind<EmptyMarker>.iai:ProviderUtilities.MapTypeCode(dataType,JsonNodeKind<EmptyMarker>.F));
      }
    }
    
    HttpRequestSettings settings = new HttpRequestSettings(item, ProviderUtilities.GetLogger(context));
    settings.SetAuthorization("Bearer " + item.GetAttr("accesstoken"));
    settings.SetContentType("application/json");
    settings.SetAccept("*/*");
    settings.SetHeader("Expect", "100-Continue");
    settings.SetHeader("Proxy-Connection", "Keep-Alive");
    string asUser = context.GetInput("AsUserId");
    if(!StringUtil2.Tk(asUser))
      settings.SetHeader("As-User", asUser);
    
    settings.SetUrl(url); 
    ReceiverAdapter receiver = new ReceiverAdapter();
    HttpRequestProcessor processor = new HttpRequestProcessor(settings);
    processor.B((IOutputStream)receiver);
    // With no pairs the writer is empty, and "{}" is sent instead of an empty body.
    processor.P(StringUtil2.Tk(writer.ToString())?"{}":writer.ToString()); 
    try { processor.a(); }
    finally { processor.Y(); }

    context.SetOutput("Success", "True");
    context.PushItem();
  }
  
  public string Info(){
    return "";
  }
}
}
