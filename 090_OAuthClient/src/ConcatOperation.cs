/*
 * Sends one POST with op=CONCAT, the Sources input and user.name to the URL built from baseurl and
 * Path. Success is written as "True" once the POST call returns, without looking at the reply.
 */
using System.Security.Cryptography;
using System.Xml.Serialization;
using System.Xml.Schema;
using MelmeTro;
using System.Security.Cryptography.X509Certificates;

namespace OAuthClient {
internal class ConcatOperation : MIRORELOperation {
  OperationParameters parameters = new OperationParameters () ;
  public void Exec (MIRORELContext context) {
    this .parameters .LoadFrom (context, OperationNames .OperationKind .Concat);
    string[] names = {"Sources", "user.name"};
    string[] values = {this .parameters .GetSources (), this .parameters .GetUser ()};
    this .parameters .AddParameters (names, values);
    SharePointRequest request = new SharePointRequest (context);
    request .H ("", this .parameters .BuildUrl ());
    request .j ("post");
    context .GetOutputItem () .ClearAttrs ("*");
    context .SetOutput ("Success", "True");
    context .PushItem ();
  }
  public string Info () {
    return "";
  }
}
}
