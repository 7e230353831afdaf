/*
 * Sends an AWS STS AssumeRoleWithWebIdentity POST after settling the token, role ARN and session
 * name. Each of these comes from the input item or, in its place, from an environment variable.
 * The token comes from the AWSWebIdentityToken attribute or from the AWS_WEB_IDENTITY_TOKEN_FILE
 * variable, and the role ARN from RoleARN or AWS_ROLE_ARN. A missing fallback variable raises a
 * localized exception naming it. Each lookup step first passes a message to conn.bU, and Prepare
 * is called only after all lookups, just before the name/value list is built and sent.
 */
namespace OAuthClient {
    using MelmeTro;
    
    internal class AssumeRoleWithWebIdentityProvider : CredentialRequestBase {
        public override void ExecuteRequest(IConnection conn, MelmeTro.MIRORELItem input) {
            this.SetRootName("AssumeRoleWithWebIdentity");
            string webIdToken = input.GetAttr("AWSWebIdentityToken");
            string roleArn = input.GetAttr("RoleARN");
            // When StringUtil2.Tk reports true for the attribute, the variable's value is passed
            // to StringUtil2.Z and the result becomes the token; an absent variable throws before
            // that happens.
            if (StringUtil2.Tk(webIdToken)) {
                conn.bU("Attempting to read the AWS_WEB_IDENTITY_TOKEN_FILE environment variable.", 1);
                string strTokenFile = ProviderUtilities.GetEnvironmentVariable("AWS_WEB_IDENTITY_TOKEN_FILE", null, conn.GetLogger());
                if (StringUtil2.Tk(strTokenFile)) {
                    throw LocalizedMessages.CreateException("", "A value for {0} could not be found in the environment variables.", new 
                            object[] {"AWS_WEB_IDENTITY_TOKEN_FILE"});
                }
                conn.bU("Attempting to read the file specified in the AWS_WEB_IDENTITY_TOKEN_FILE environment " +
                        "variable.", 1);
                conn.D(OperationKinds.DiskIoKeyword, "STSAssumeRoleWithWebIdentity");
                webIdToken = StringUtil2.Z(strTokenFile);
            }
            else {
                // An attribute value for which StringUtil2.cG reports true is also replaced by the
                // result of StringUtil2.Z; otherwise it is used as given.
                if (StringUtil2.cG(webIdToken)) {
                    webIdToken = StringUtil2.Z(webIdToken);
                }
            }
            // The AWS_ROLE_ARN variable is consulted only when the RoleARN attribute is judged
            // empty by StringUtil2.Tk.
            if (StringUtil2.Tk(roleArn)) {
                conn.bU("Attempting to read the AWS_ROLE_ARN environment variable.", 1);
                roleArn = ProviderUtilities.GetEnvironmentVariable("AWS_ROLE_ARN", null, conn.GetLogger());
                if (StringUtil2.Tk(roleArn)) {
                    throw LocalizedMessages.CreateException("", "A value for {0} could not be found in the environment variables.", new 
                            object[] {"AWS_ROLE_ARN"});
                }
            }
            conn.bU("Attempting to read the AWS_ROLE_SESSION_NAME_ENV_VAR environment variable.", 1);
            // The session-name variable is read on every call, and StringUtil2.kq combines it with
            // GetRoleSessionName(input) as second argument.
            string roleSessionName = ProviderUtilities.GetEnvironmentVariable("AWS_ROLE_SESSION_NAME_ENV_VAR", null, conn.GetLogger());
            roleSessionName = StringUtil2.kq(roleSessionName, GetRoleSessionName(input));
            // Because Prepare comes after the lookups, a missing token file variable or role ARN
            // variable throws before any request setup.
            this.Prepare(conn, input);
            string duration = StringUtil2.kq(input.GetAttr("Duration"), "3600");
            ItemList<string> arrParams = new ItemList<string>();
            // Dont' sort
            arrParams.Add("Action");
            arrParams.Add("AssumeRoleWithWebIdentity");
            arrParams.Add("DurationSeconds");
            arrParams.Add(duration);
            arrParams.Add("RoleArn");
            arrParams.Add(roleArn);
            arrParams.Add("RoleSessionName");
            arrParams.Add(roleSessionName);
            arrParams.Add("Version");
            arrParams.Add("2011-06-15");
            arrParams.Add("WebIdentityToken");
            arrParams.Add(webIdToken);
            conn.bU("Calling AssumeRoleWithWebIdentity.", 1);
            this.SendQuery(Request, "POST", null, arrParams, true);
        }
    }
}
