/*
 * Sends one PUT with op=RENAMESNAPSHOT, SnapshotName, OldSnapshotName and user.name, each added
 * only if it passes AddQuery's value check. Once the call returns, the output attributes are
 * cleared and Success is set to "True" without reading the reply.
 */
using System.Security.Cryptography;
using System.Xml.Serialization;
using System.Xml.Schema;
using MelmeTro;
using System.Security.Cryptography.X509Certificates;

namespace OAuthClient {
internal class RenameSnapshotOperation : MIRORELOperation {
  OperationParameters parameters = new OperationParameters () ;
  public void Exec (MIRORELContext context) {
    this .parameters .LoadFrom (context, OperationNames .OperationKind .RenameSnapshot);
    string[] names = {"SnapshotName", "OldSnapshotName", "user.name"};
    string[] values = {this .parameters .GetSnapshotName (), this .parameters .GetOldSnapshotName (), this .parameters .GetUser ()};
    this .parameters .AddParameters (names, values);
    SharePointRequest request = new SharePointRequest (context);
    request .H ("", this .parameters .BuildUrl ());
    request .j ("put");
    context .GetOutputItem () .ClearAttrs ("*");
    context .SetOutput ("Success", "True");
    context .PushItem ();
  }
  public string Info () {
    return "";
  }
}
}
