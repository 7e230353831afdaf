/*
 * Runs another operation on a copy of the input item after rewriting Google JSON key store types.
 * GOOGLEJSON becomes PEMKEY_FILE and GOOGLEJSONBLOB becomes PEMKEY_BLOB, both compared through
 * StringUtil2.kC, and either case sets "use_google_json_key" to "true". Any other store type
 * passes through unchanged. The three static strings hold XML definitions for a namespace and the
 * email and password inputs.
 */
using MelmeTro;

namespace OAuthClient {
internal class GoogleJwtOperation : CertificateValidator {
  public static void CallWithJsonKey (MIRORELContext context, MIRORELOperation operation) {
    MIRORELItem item = context .CreateItem ();
    StringUtil2 .Ji (context .GetInputItem (), item, false);
    string storeType = item .GetAttr ("jwt_cert_store_type");
    if (StringUtil2 .kC (storeType, "GOOGLEJSON")) {
      item .SetAttr ("jwt_cert_store_type", "PEMKEY_FILE");
      item .SetAttr ("use_google_json_key", "true");
    } else if (StringUtil2 .kC (storeType, "GOOGLEJSONBLOB")) {
      item .SetAttr ("jwt_cert_store_type", "PEMKEY_BLOB");
      item .SetAttr ("use_google_json_key", "true");
    }
    // Runs on the copy, so the caller's input item keeps its original store type.
    context .Call (operation, item);
  }
  public static string NamespaceDeclaration = "<ns prefix='ggl' name='http://www.melmetro.com/ns?GoogleauthOps/v1/' />" ;
  public static string EmailInputDefinition = "<input name=email            desc='The email adress used to authenticate with Google. " + "ClientLogin required parameter.' />" ;
  public static string PasswordInputDefinition = "<input name=password         desc='The password used to authenticate with Google. ClientLogin required parameter.' />" ;
}
}
