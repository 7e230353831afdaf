/*
 * Supplies PKCE values from OAuthSettings. The verifier joins five random tokens, skipping any
 * that throws ConnectorException, or is a fixed constant on request. The challenge is the
 * base64url SHA-256 of the verifier when the method code is 1, and the verifier itself otherwise.
 */
namespace ODataProvider {

internal class PkceHelper {
public static string GenerateVerifier(bool useFixed) {
if (useFixed) {
return "xxxxxxxxxxxxxxxxxxxxxxxxxxxxxxxxxxxxxxxxxxxxxxxxxx";
}
SqlStringBuilder builder = new SqlStringBuilder();
for (int i = 0; i < 5; i++) {
try {
builder.Append(StringUtil.RandomToken());
} catch (ConnectorException) {
}
} 
return builder.ToString(); 
}
public static string Method(OAuthSettings settings) {
if (settings.CodeChallengeMethod() == 1) {
return "S256";
}
return "plain"; 
}
public static string ComputeChallenge(OAuthSettings settings) {
string verifier = settings.CodeVerifier(); 
string challenge; 
if (settings.CodeChallengeMethod() == 1) {
byte[] bytes = StringUtil.GetBytes(verifier);
challenge = StringUtil.Base64UrlEncode(CryptoUtil.ComputeHash("SHA-256", bytes)); 
} else {
challenge = verifier;
}
return challenge; 
}
}
}
