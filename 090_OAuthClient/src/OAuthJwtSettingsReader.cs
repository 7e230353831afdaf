/*
 * Loads Box JWT app settings from a JSON certificate and returns six named values. The certificate
 * is given either as the JSON text itself or as something StringUtil2.Z reads content from.
 * ReadSettings picks the mode from the is_blob input. LoadCertificate then parses the content and
 * checks that all six JSON paths exist before ReadSettings reads them, so reading never starts on
 * an incomplete certificate.
 */
using OAuthClient;

namespace OAuthClient
{
using System;

internal class OAuthJwtSettingsReader{
  
  private MelmeTro.MIRORELContext context;
  private string certificate;
  public OAuthJwtSettingsReader(MelmeTro.MIRORELContext context, string certificate){
    this.context = context;
    this.certificate = certificate; 
    
  }
  
  public VariableDictionary<string,string> ReadSettings(){  
      // is_blob falls back to false through StringUtil2.kd, so by default the certificate string
      // is handed to StringUtil2.Z.
      bool isBlob = StringUtil2.kd(this.context.GetInput("is_blob"),false);
      
      FormattedFileParser parser = LoadCertificate(certificate, isBlob); 
      
      VariableDictionary<string, string> settings = new VariableDictionary<string, string>();

      parser.OU("/json/boxAppSettings/clientID");
      // Each value is read by positioning the parser with OU on a path and passing dp() through
      // StringUtil2.LV. The keys are clientId, clientSecret, publicKeyId, privateKey, passphrase
      // and enterpriseId.
      String clientId = StringUtil2.LV(parser.dp(), true);
      settings.S("clientId", clientId);
      
      parser.OU("/json/boxAppSettings/clientSecret");
      String clientSecret = StringUtil2.LV(parser.dp(), true);
      settings.S("clientSecret", clientSecret);
      
      parser.OU("/json/boxAppSettings/appAuth/publicKeyID");
      String publicKeyId = StringUtil2.LV(parser.dp(), true);
      settings.S("publicKeyId", publicKeyId);
      
      parser.OU("/json/boxAppSettings/appAuth/privateKey");
      String privateKey = StringUtil2.LV(parser.dp(), true);
      settings.S("privateKey", privateKey);
      
      parser.OU("/json/boxAppSettings/appAuth/passphrase");
      String passphrase = StringUtil2.LV(parser.dp(), true);
      settings.S("passphrase", passphrase);
      
      parser.OU("/json/enterpriseID");
      String enterpriseId = StringUtil2.LV(parser.dp(), true);
      settings.S("enterpriseId", enterpriseId);
      
      return settings;                        
  }
  
  private static FormattedFileParser LoadCertificate(string certificate, bool isBlob){
    // An empty certificate setting fails first, before any content is loaded.
    if(StringUtil2.Tk(certificate))
      throw ErrorMessages.CreateException("GetOAuthAccessTokenException",
        "The OAuthJWTCert must be specified.");
    
      string content;
      FormattedFileParser parser;
      if(isBlob)
        content = certificate;
      else{
        try{
          // A failure here is rethrown with the original as cause and its StringUtil2.wZ text in
          // the message.
          content = StringUtil2.Z(certificate);
        }catch(Exception openError){throw ErrorMessages.CreateExceptionWithCause(openError,
          "GetOAuthAccessTokenException",
          "Could not open JWT certificate file: {0}", StringUtil2.wZ(openError));}
      }
      
      parser = new FormattedFileParser();
      parser.u(true);
      parser.E(content);
      // Parse errors from x() are wrapped the same way, but reported as a read failure rather than
      // an open failure.
      try{parser.x();}catch(Exception readError){throw ErrorMessages.CreateExceptionWithCause(readError,
        "GetOAuthAccessTokenException",
        "Could not read JWT certificate file: {0}", StringUtil2.wZ(readError));}

      // The checks run in the order the settings are read, so only the first missing path is
      // named; a certificate without appAuth, for example, reports publicKeyID.
      if(!parser.OT("/json/boxAppSettings/clientID"))
        throw ErrorMessages.CreateException("GetOAuthAccessTokenException",
          "The JWT certificate is missing a field: {0}.", "clientID");

      if(!parser.OT("/json/boxAppSettings/clientSecret"))
        throw ErrorMessages.CreateException("GetOAuthAccessTokenException",
          "The JWT certificate is missing a field: {0}.", "clientSecret");

      if(!parser.OT("/json/boxAppSettings/appAuth/publicKeyID"))
        throw ErrorMessages.CreateException("GetOAuthAccessTokenException",
          "The JWT certificate is missing a field: {0}.", "publicKeyID");

      if(!parser.OT("/json/boxAppSettings/appAuth/privateKey"))
        throw ErrorMessages.CreateException("GetOAuthAccessTokenException",
          "The JWT certificate is missing a field: {0}.", "privateKey");

      if(!parser.OT("/json/boxAppSettings/appAuth/passphrase"))
        throw ErrorMessages.CreateException("GetOAuthAccessTokenException",
          "The JWT certificate is missing a field: {0}.", "passphrase");

      if(!parser.OT("/json/enterpriseID"))
        throw ErrorMessages.CreateException("GetOAuthAccessTokenException",
          "The JWT certificate is missing a field: {0}.", "enterpriseID");

      return parser; 
  }
  
}

}
