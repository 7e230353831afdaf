/*
 * Copies a Box folder into another folder and returns the new folder's attributes. Exec follows
 * the same sequence as the file copy: it copies the input item, registers error and status paths,
 * and sets bearer and optional As-User headers. It then requires FolderID and DestinationFolderId,
 * adds an optional NewName, and sends the body to the folder's copy URL. Finally it parses the
 * response at /json with this object as the item sink before setting Success and pushing the item.
 */
using OAuthClient;

namespace OAuthClient
{
using System;


internal class CopyFolderOperation : MelmeTro.MIRORELOperation, IItemReceiver{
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
    StringUtil2.EB(item, CopyFolderOperation.ErrorPaths, CopyFolderOperation.StatusPaths);
   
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
    
    // FolderID and the other inputs come from the context's output item. An empty FolderID throws
    // before the body exists, and an empty DestinationFolderId throws while the body is being
    // built.
    string folderId = context.GetOutputItem().GetAttr("FolderID"); 
    if(StringUtil2.Tk(folderId))
      throw new MelmeTro.MIRORELException("500", "folderID input is required.");
    
    string destinationFolderId = context.GetOutputItem().GetAttr("DestinationFolderId");
    string newName = context.GetOutputItem().GetAttr("NewName");
    
    XPathTreeBuilder body = new XPathTreeBuilder();
    if(!StringUtil2.Tk(destinationFolderId))
      body.AddPath("/json/parent/id", destinationFolderId, JsonValueType.v);
    else
      throw new MelmeTro.MIRORELException("500", "DestinationFolderId input is required.");
    
    if(!StringUtil2.Tk(newName))
      body.AddPath("/json/name", newName, JsonValueType.v);
    
    
    string url = "https://api.box.com/2.0/folders/" + folderId + "/copy";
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
    // Only attributes for which StringUtil2.kC against "id" is true survive; SinkItems does
    // nothing with its items.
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
