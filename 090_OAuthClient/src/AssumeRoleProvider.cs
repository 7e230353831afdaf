/*
 * Builds and sends an AWS STS AssumeRole request as a signed GET. The duration goes through
 * StringUtil2.kq with 3600 as its second argument. External id, role ARN, session name and the MFA
 * serial and token come from the input item, and each optional one joins the query string only
 * when StringUtil2.Tk reports false for it. Prepare runs before Request, Timestamp and PayloadHash
 * are read, and the finished query string is signed through AwsSigner before SendQuery.
 */
namespace OAuthClient {
    using MelmeTro;
    
    internal class AssumeRoleProvider : CredentialRequestBase {
        public override void ExecuteRequest(IConnection conn, MelmeTro.MIRORELItem input) {
            this.SetRootName("AssumeRole");
            this.Prepare(conn, input);
            string phrase = input.GetAttr("AwsExternalId");
            string roleSessionName = GetRoleSessionName(input);
            string duration = StringUtil2.kq(input.GetAttr("Duration"), "3600");
            // OPTIONAL
            string serialNumber = input.GetAttr("MfaSerial");
            // OPTIONAL
            string tokenCode = input.GetAttr("MfaToken");
            // Parameter names stay in alphabetical order with Version last, and each value passes
            // through StringUtil2.Lu with true first. This one string is both signed below and
            // handed to Request.Tl.
            string strPath = Request.qI() + "?Action=AssumeRole&DurationSeconds=" + StringUtil2.Lu(duration, true) + (StringUtil2.Tk(phrase) ? "" : 
                    "&ExternalId=" + StringUtil2.Lu(phrase, true)) + "&RoleArn=" + StringUtil2.Lu(input.GetAttr("RoleARN"), true) + "&RoleSessionName" +
                    "=" + StringUtil2.Lu(roleSessionName, true) + (StringUtil2.Tk(serialNumber) ? "" : "&SerialNumber=" + StringUtil2.Lu(serialNumber, 
                    true)) + (StringUtil2.Tk(tokenCode) ? "" : "&TokenCode=" + StringUtil2.Lu(tokenCode, true)) + "&Version=2011-06-15";
            
            // The header is computed over this exact strPath, so the path must be complete before
            // this call and must not change before Request.Tl receives it.
            string strHeaders = AwsSigner.BuildAuthorizationHeader("sts", input.GetAttr("AccessKey"), input.GetAttr("SecretKey"), 
                    Timestamp, PayloadHash, "GET", strPath, "", Request.Vq());
            Request.rj(strHeaders);
            Request.Tl(strPath);
            // A session token in the input is sent as the x-amz-security-token header, and only
            // when StringUtil2.Tk reports false for it.
            if (!(StringUtil2.Tk(input.GetAttr("SecurityToken")))) {
                Request.a("x-amz-security-token", input.GetAttr("SecurityToken"));
            }
            this.SendQuery(Request, "GET", null, null, true);
        }
    }
}
