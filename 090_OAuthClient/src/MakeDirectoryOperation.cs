/*
 * Creates a remote directory in two steps. A SharePointRequest in callback mode is handed to
 * context.Call with a copy of the input item carrying the URL (op=MKDIRS, Permission, user.name)
 * and the request type "put". FireItem later receives the outcome. It reads the "boolean"
 * attribute through StringUtil2.kd with false as the fallback and pushes it as Success on the
 * context kept in the field.
 */
using System.Security.Cryptography;
using System.Xml.Serialization;
using System.Xml.Schema;
using MelmeTro;
using System.Security.Cryptography.X509Certificates;

namespace OAuthClient {
internal class MakeDirectoryOperation : MIRORELOperation, MIRORELCallback {
  MIRORELContext context;
  OperationParameters parameters = new OperationParameters () ;
  public void Exec (MIRORELContext a) {
    this .parameters .LoadFrom (a, OperationNames .OperationKind .MakeDirectories);
    string[] names = {"Permission", "user.name"};
    string[] values = {this .parameters .GetPermission (), this .parameters .GetUser ()};
    this .parameters .AddParameters (names, values);
    // FireItem writes through this field, so it must be set before Call runs.
    this .context = a;
    MIRORELItem item = a .CreateItem ();
    StringUtil2 .Ji (a .GetInputItem (), item, true);
    SharePointRequest request = new SharePointRequest (a, true);
    item .SetAttr ("url", this .parameters .BuildUrl ());
    item .SetAttr ("requesttype", "put");
    this .context .Call ((MIRORELOperation) request, item, (MIRORELCallback) this);
  }
  public string Info () {
    return "";
  }
  public void FireItem (MIRORELItem item) {
    bool success = StringUtil2 .kd (item .GetAttr ("boolean"), false);
    this .context .GetOutputItem () .SetKeyIndex (new HeaderCollection ());
    this .context .SetOutput ("Success", success .ToString ());
    this .context .PushItem ();
  }
}
}
