/*
 * Builds and sends an AWS STS GetSessionToken request as a signed GET with the input's access and
 * secret keys. The query string carries DurationSeconds, built by StringUtil2.kq with 3600 as its
 * second argument, the optional MFA serial number and token code, and Version. It is signed
 * through AwsSigner and then set on the request before SendQuery.
 */
namespace OAuthClient {
    using MelmeTro;
    
    internal class GetSessionTokenProvider : CredentialRequestBase {
        public override void ExecuteRequest(IConnection conn, MelmeTro.MIRORELItem input) {
            this.SetRootName("GetSessionToken");
            this.Prepare(conn, input);
            string duration = StringUtil2.kq(input.GetAttr("Duration"), "3600");
            // OPTIONAL
            string serialNumber = input.GetAttr("MfaSerial");
            // OPTIONAL
            string tokenCode = input.GetAttr("MfaToken");
            // Names stay in alphabetical order with Version last, the same layout the AssumeRole
            // provider uses, and the signature below covers this exact string.
            string strPath = Request.qI() + "?Action=GetSessionToken&DurationSeconds=" + StringUtil2.Lu(duration, true) + (StringUtil2.Tk(
                    serialNumber) ? "" : "&SerialNumber=" + StringUtil2.Lu(serialNumber, true)) + (StringUtil2.Tk(tokenCode) ? "" : "&TokenCode=" + 
                    StringUtil2.Lu(tokenCode, true)) + "&Version=2011-06-15";
            
            string strHeaders = AwsSigner.BuildAuthorizationHeader("sts", input.GetAttr("AccessKey"), input.GetAttr("SecretKey"), 
                    Timestamp, PayloadHash, "GET", strPath, "", Request.Vq());
            Request.rj(strHeaders);
            Request.Tl(strPath);
            this.SendQuery(Request, "GET", null, null, true);
        }
    }
}
