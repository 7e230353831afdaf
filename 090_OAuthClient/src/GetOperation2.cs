/*
 * Runs one GET for the operation kind chosen at construction, with op from GetOperationName and
 * user.name in the query. It sets no output and pushes no item.
 */
using System.Security.Cryptography;
using System.Xml.Serialization;
using System.Xml.Schema;
using MelmeTro;
using System.Security.Cryptography.X509Certificates;

namespace OAuthClient {
internal class GetOperation2 : MIRORELOperation {
  OperationNames.OperationKind kind ;
  bool clearPath = false;
  OperationParameters parameters = new OperationParameters () ;
  public GetOperation2 (OperationNames.OperationKind operation) : base () {
    this .kind = operation;
  }
  public void Exec (MIRORELContext context) {
    this .parameters .LoadFrom (context, this .kind);
    string[] names = {"user.name"};
    string[] values = {this .parameters .GetUser ()};
    this .parameters .AddParameters (names, values);
    // When clearPath is true, the path is set to null, so BuildPath puts only the query after
    // baseurl.
    if (this .clearPath) this .parameters .SetPath ((string) null);
    SharePointRequest request = new SharePointRequest (context);
    request .H ("", this .parameters .BuildUrl ());
    request .j ("get");
  }
  public string Info () {
    return "";
  }
}
}
