/*
 * Produces a URL string for an object key in a bucket and returns it as the url output and as a
 * pushed item. A ConnectionBase client is configured from the context and given the bucket and
 * S3RequestConfigurator settings. Response-header override inputs are passed to it as name=value
 * strings through dd. The string client.g returns for the object key and the Expires input,
 * converted to an integer, becomes the result. Failures while configuring the client are reported
 * under S3GetObjectUrl.
 */
namespace OAuthClient {
    using System;
    using System.Security.Cryptography.X509Certificates;
    using MelmeTro;
    
    internal class GetObjectUrlOperation : S3OperationBase, MelmeTro.MIRORELOperation {
        public string Info() {
            return "";
        }
        
        public void Exec(MelmeTro.MIRORELContext context) {
            string bucket = context.GetInput("Bucket");
            string key = context.GetInput("Object");
            string expires = context.GetInput("Expires");
            ConnectionBase client = new ConnectionBase();
            if (StringUtil2.V()) {
                StringUtil2.Eh(context, null);
                client.dd("UsePlatformHTTPClient=true");
            }
            try {
                ConfigureClient(context, client);
            }
            catch (Exception e) {
                throw new MIRORELException("S3GetObjectUrl", StringUtil2.wZ(e));
            }
            client.N((IDriverLogSink)this);
            client.o(bucket);
            S3RequestConfigurator.Configure(context, client);
            // Each setting name is looked up among the inputs in lower-case form, so
            // ResponseContentType is read from responsecontenttype, and it is passed on only when
            // StringUtil2.Tk reports false for its value.
            string[] paramNames = new string[] {"ResponseContentType", "ResponseContentLanguage", "ResponseExpires", "ResponseCacheControl", "ResponseContentDisposition", "ResponseContentEncoding"};
            foreach (string paramName in paramNames) {
                string paramValue = context.GetInput(paramName.ToLower());
                if (!StringUtil2.Tk(paramValue)) {
                    client.dd(paramName + "=" + paramValue);
                }
            }
            string dis = context.GetInput("responsecontentdisposition");
            if (!(StringUtil2.Tk(dis))) {
                client.dd("ResponseContentDisposition=" + dis);
            }
            string url = client.g(key, MelmeTro.MIRORELUtils.GetAsInt(expires));
            context.SetOutput("url", url);
            context.PushItem(url, null);
        }
    }
}
