/*
 * Deletes a remote path in two steps. A SharePointRequest in callback mode is handed to
 * context.Call with a copy of the input item, and that copy carries the URL (op=DELETE, Recursive,
 * user.name) and the request type "delete" as attributes. The result comes back later in FireItem,
 * which reads the item's "boolean" attribute through StringUtil2.kd with false as the fallback and
 * pushes it as Success.
 */
using System.Security.Cryptography;
using System.Xml.Serialization;
using System.Xml.Schema;
using MelmeTro;
using System.Security.Cryptography.X509Certificates;

namespace OAuthClient {
internal class DeleteOperation : MIRORELOperation, MIRORELCallback {
  MIRORELContext context;
  OperationParameters parameters = new OperationParameters () ;
  public void Exec (MIRORELContext a) {
    this .parameters .LoadFrom (a, OperationNames .OperationKind .Delete);
    string[] names = {"Recursive", "user.name"};
    string[] values = {this .parameters .GetRecursive (), this .parameters .GetUser ()};
    this .parameters .AddParameters (names, values);
    MIRORELItem item = a .CreateItem ();
    StringUtil2 .Ji (a .GetInputItem (), item, true);
    // FireItem writes through this field, so it is assigned before Call hands control to the
    // request.
    this .context = a;
    SharePointRequest request = new SharePointRequest (a, true);
    item .SetAttr ("url", this .parameters .BuildUrl ());
    item .SetAttr ("requesttype", "delete");
    this .context .Call ((MIRORELOperation) request, item, (MIRORELCallback) this);
  }
  public string Info () {
    return "";
  }
  public void FireItem (MIRORELItem item) {
    bool success = StringUtil2 .kd (item .GetAttr ("boolean"), false);
    this .context .GetOutputItem ().SetKeyIndex (new HeaderCollection ());
    this .context .SetOutput ("Success", success .ToString ());
    this .context .PushItem ();
  }
}
}
