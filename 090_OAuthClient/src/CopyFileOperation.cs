/*
 * Copies a Box file into a destination folder and returns the new file's attributes. Exec copies
 * the input item into a new item, registers this class's error and status JSON paths on it, and
 * builds the request settings from it. It requires FileID and DestinationFolderId, adds the
 * optional FileVersionID and NewName to the JSON body, and sends it to the file's copy URL. The
 * response is parsed at /json with this object set as the parser's item sink, after which Exec
 * marks Success and pushes the item.
 */
using OAuthClient;

namespace OAuthClient
{
using System;


internal class CopyFileOperation : MelmeTro.MIRORELOperation, IItemReceiver{
public static String[] ErrorPaths = {
    "/json/message",
    "/json/context_info/errors/*/message"
  };
  public static String[] StatusPaths = {
    "/json/status",
  }; 
  
  public void Exec(MelmeTro.MIRORELContext context){
    MelmeTro.MIRORELItem item = context.CreateItem();
    StringUtil2.Ji(context.GetInputItem(), item, false);
    StringUtil2.EB(item, CopyFileOperation.ErrorPaths, CopyFileOperation.StatusPaths);
   
    JsonItemParser parser = new JsonItemParser(context);
    parser.SetItemSink(this);
    
    HttpRequestSettings settings = new HttpRequestSettings(item, ProviderUtilities.GetLogger(context));
    settings.SetAuthorization("Bearer " + item.GetAttr("accesstoken"));
    settings.SetAccept("*/*");
    settings.SetHeader("Expect" , "100-Continue");
    settings.SetHeader("Proxy-Connection" , "Keep-Alive");
    
    string asUser = context.GetInput("AsUserId");
    if(!StringUtil2.Tk(asUser))
      settings.SetHeader("As-User", asUser);
    
    // Inputs are read from the context's output item rather than from the copied item, and a
    // missing FileID throws before any body is built.
    string fileId = context.GetOutputItem().GetAttr("FileID"); 
    if(StringUtil2.Tk(fileId))
      throw new MelmeTro.MIRORELException("500", "FileID input is required.");
    
    string destinationFolderId = context.GetOutputItem().GetAttr("DestinationFolderId");
    string fileVersionId = context.GetOutputItem().GetAttr("FileVersionID");
    string newName = context.GetOutputItem().GetAttr("NewName");
    
    XPathTreeBuilder body = new XPathTreeBuilder();
    // The destination goes under /json/parent/id; FileVersionID and NewName are added only when
    // present.
    if(!StringUtil2.Tk(destinationFolderId))
      body.AddPath("/json/parent/id", destinationFolderId, JsonValueType.v);
    else
      throw new MelmeTro.MIRORELException("500", "DestinationFolderId input is required.");
    
    if(!StringUtil2.Tk(fileVersionId))
      body.AddPath("/json/version", fileVersionId, JsonValueType.v);
    
    if(!StringUtil2.Tk(newName))
      body.AddPath("/json/name", newName, JsonValueType.v);
    
    
    string url = "https://api.box.com/2.0/files/" + fileId + "/copy";
    settings.SetUrl(url);

    ReceiverAdapter receiver = new ReceiverAdapter();
    HttpRequestProcessor processor = new HttpRequestProcessor(settings);
    processor.B((IOutputStream)receiver);
    processor.P(body.ToString()); 
  
    try {processor.a();}
    finally {processor.Y();} 

    parser.ParseAtPath(receiver.H(), "/json");

    context.SetOutput("Success", "True");
    context.PushItem();
  } 

  public string Info(){ 
    return null;
  }

  public void SinkContext (MelmeTro.MIRORELContext context){
    // Clears each output attribute for which StringUtil2.kC against "id" returns false, keeping
    // the rest.
    string[] attrs = context.GetOutputItem().ListAttrs();
    for(int index = 0; index < attrs.Length; ++index){
        if(!StringUtil2.kC(attrs[index], "id"))
            context.GetOutputItem().ClearAttrs(attrs[index]);
    }
  }

  public void SinkItems(ItemList<MelmeTro.MIRORELItem> items){

  }
}
}
