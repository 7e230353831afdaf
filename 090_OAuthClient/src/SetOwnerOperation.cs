/*
 * Sends one PUT with op=SETOWNER, Owner, Group and user.name to the URL from baseurl and Path.
 * Empty values are dropped by AddQuery's check. After the call returns, Success is set to "True"
 * with no check of the reply.
 */
using System.Security.Cryptography;
using System.Text.RegularExpressions;
using System.Xml.Serialization;
using System.Xml.Schema;
using MelmeTro;
using System.Security.Cryptography.X509Certificates;

namespace OAuthClient {
internal class SetOwnerOperation : MIRORELOperation {
  OperationParameters parameters = new OperationParameters () ;
  public void Exec (MIRORELContext context) {
    this .parameters .LoadFrom (context, OperationNames .OperationKind .SetOwner);
    string[] names = {"Owner", "Group", "user.name"};
    string[] values = {this .parameters .GetOwner (), this .parameters .GetGroup (), this .parameters .GetUser ()};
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
