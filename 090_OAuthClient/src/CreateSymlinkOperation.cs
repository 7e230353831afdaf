/*
 * Issues one PUT with op=CREATESYMLINK plus Destination, CreateParent and user.name, each passed
 * through AddQuery's value check. After the call returns, the output item is cleared and Success
 * is set to "True" without reading the reply.
 */
using System.Security.Cryptography;
using System.Xml.Serialization;
using System.Xml.Schema;
using MelmeTro;
using System.Security.Cryptography.X509Certificates;

namespace OAuthClient {
internal class CreateSymlinkOperation : MIRORELOperation {
  OperationParameters parameters = new OperationParameters () ;
  public void Exec (MIRORELContext context) {
    parameters .LoadFrom (context, OperationNames .OperationKind .CreateSymlink);
    string[] names = {"Destination", "CreateParent", "user.name"};
    string[] values = {parameters .GetDestination (), parameters .GetCreateParent (), parameters .GetUser ()};
    parameters .AddParameters (names, values);
    SharePointRequest request = new SharePointRequest (context);
    request .H ("", parameters .BuildUrl ());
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
