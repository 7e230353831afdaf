/*
 * Sends an AWS STS AssumeRoleWithSAML request as a POST whose parameters form a flat name/value
 * list. Role ARN, principal ARN, SAML assertion and duration come from the input item; the
 * duration passes through StringUtil2.kq with 3600 as its second argument. No query string or
 * authorization header is built here; the list goes straight to SendQuery.
 */
namespace OAuthClient {
    using MelmeTro;
    
    internal class AssumeRoleWithSamlProvider : CredentialRequestBase {
        public override void ExecuteRequest(IConnection conn, MelmeTro.MIRORELItem input) {
            this.SetRootName("AssumeRoleWithSAML");
            this.Prepare(conn, input);
            string samlAssertion = input.GetAttr("SamlAssertion");
            string roleArn = input.GetAttr("RoleARN");
            string principalArn = input.GetAttr("PrincipalARN");
            string duration = StringUtil2.kq(input.GetAttr("Duration"), "3600");
            // The policy is read from the connection's properties rather than from the input item,
            // and it is added to the list whatever its value.
            string policy = conn.GetConnectionProperty("Policy");
            // Entries alternate between name and value, so each value must come straight after its
            // own name and the list length stays even.
            ItemList<string> arrParams = new ItemList<string>();
            // Dont' Sort
            arrParams.Add("Action");
            arrParams.Add("AssumeRoleWithSAML");
            arrParams.Add("DurationSeconds");
            arrParams.Add(duration);
            arrParams.Add("Version");
            arrParams.Add("2011-06-15");
            arrParams.Add("RoleArn");
            arrParams.Add(roleArn);
            arrParams.Add("PrincipalArn");
            arrParams.Add(principalArn);
            arrParams.Add("SAMLAssertion");
            arrParams.Add(samlAssertion);
            arrParams.Add("Policy");
            arrParams.Add(policy);
            
            this.SendQuery(Request, "POST", null, arrParams, true);
        }
    }
}
