using MelmeTro;

namespace OAuthClient
{
    class S3LinkFormatter : SingleValueFormatterBase, MIRORELFormatter
    {
        public string Info()
        {
            return "<mirorel:info title='[ rss:attr | s3link(sharedkey, accesskey, bucket, path) ]' desc='Retrieves the link required for S3.'><ns prefix=Miscellaneous    name=http://www.melmetro.com/formatters/misc /><input name=sharedkey   desc='The shared key used to access Amazon.' required=true /><input name=accesskey   desc='The access key used to access Amazon.' required=true /><input name=bucket      desc='The bucket used to access Amazon.' required=true /><input name=path        desc='The path within the bucket for your Amazon account.' required=true /><output desc='The link required for S3.'/></mirorel:info>";
        }

        public override string Format(string dValA, string[] lObjA)
        {
            if (lObjA.Length < 4)
            {
                throw new MIRORELException("missingparameters", "You must provide at least a sharedkey, accesskey, bucket, and path in order to retrieve a link");
            }

            // The parameters are concatenated without any URL escaping, in the order bucket, path,
            // shared key, access key.
            return "s3://" + lObjA[2] + ".s3.amazonaws.com/" + lObjA[3] + "?SharedKey=" + lObjA[0] + "&AccessKey=" + lObjA[1];
        }
    }
}
