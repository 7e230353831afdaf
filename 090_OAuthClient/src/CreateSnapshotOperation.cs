/*
 * Sends one PUT with op=CREATESNAPSHOT, SnapshotName and user.name to the URL from baseurl and
 * Path. Unlike most operations here, it sets no Success output and pushes no item.
 */
using System.Security.Cryptography;
using System.Xml.Serialization;
using System.Xml.Schema;
using MelmeTro;
using System.Security.Cryptography.X509Certificates;

namespace OAuthClient {
internal class CreateSnapshotOperation : MIRORELOperation {
  OperationParameters parameters = new OperationParameters () ;
  public void Exec (MIRORELContext context) {
    this .parameters .LoadFrom (context, OperationNames .OperationKind .CreateSnapshot);
    string[] names = {"SnapshotName", "user.name"};
    string[] values = {this .parameters .GetSnapshotName (), this .parameters .GetUser ()};
    this .parameters .AddParameters (names, values);
    SharePointRequest request = new SharePointRequest (context);
    request .H ("", this .parameters .BuildUrl ());
    request .j ("put");
  }
  public string Info () {
    return "";
  }
}
}
