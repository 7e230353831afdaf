/*
 * Deletes one Box file through BoxRequest and pushes a Success output only when the DELETE returns
 * 200 or 204; any other status pushes nothing.
 */
using OAuthClient;

namespace OAuthClient
{
internal class DeleteFileOperation : MelmeTro.MIRORELOperation{
  
  public void Exec(MelmeTro.MIRORELContext context){
    fileId = context.GetInput("FileID");
      
    BoxRequest request = new BoxRequest(context);
        
    request.SetMethod("DELETE");
    
    request.SetEndpoint("files/"+fileId);
    
    request.SetBody("");
    
    // The FileID check runs after the endpoint is set but before Send, so an empty FileID throws
    // before any request goes out.
    if(StringUtil2.Tk(fileId))
      throw ErrorMessages.CreateException("Box | DeleteResource",
      "Column {0} is required", "FileID");
    
    request.Send();
    
    statusCode = request.GetStatusCode();
    
    if(statusCode==200 || statusCode==204){
      context.GetOutputItem();        
      context.SetOutput("Success", "true");
      context.PushItem();
    }
  }
  
  public string Info(){
    return null;
  }
  
  private int statusCode;
  string fileId;
}
}
