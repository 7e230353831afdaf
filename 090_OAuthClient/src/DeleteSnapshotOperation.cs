/*
 * Sends one DELETE with op=DELETESNAPSHOT, SnapshotName and user.name to the URL from baseurl and
 * Path. Once the call returns, the output attributes are cleared and Success is set to "True" with
 * no check of the reply.
 */
using System.Security.Cryptography;
using System.Xml.Serialization;
using System.Xml.Schema;
using MelmeTro;
using System.Security.Cryptography.X509Certificates;

namespace OAuthClient {
internal class DeleteSnapshotOperation : MIRORELOperation {
  OperationParameters parameters = new OperationParameters () ;
  public void Exec (MIRORELContext context) {
    this .parameters .LoadFrom (context, OperationNames .OperationKind .DeleteSnapshot);
    string[] names = {"SnapshotName", "user.name"};
    string[] values = {this .parameters .GetSnapshotName (), this .parameters .GetUser ()};
    this .parameters .AddParameters (names, values);
    SharePointRequest request = new SharePointRequest (context);
    request .H ("", this .parameters .BuildUrl ());
    request .j ("delete");
    context .GetOutputItem () .ClearAttrs ("*");
    context .SetOutput ("Success", "True");
    context .PushItem ();
  }
  public string Info () {
    return "";
  }
}
}
