using MelmeTro;

namespace OAuthClient
{
    // A copy of the class ErrorMessageProvider of src/OAuthClient.zz.cs, which is out (its request handlers override
    // RequestBase's virtuals under short names and name types no part holds: Qyr, QyZ, Qhu): for src/StorageEndpoints.cs; to delete when that file builds.
    internal class ErrorMessageProvider : ITextMatcher {

        private ErrorMessageProvider() : base() {
            messages = new VariableDictionary<string, string>();
            messages.S("Column {0} is required", "");
            messages.S("Operator {0} not supported", "");
        }

        public static MelmeTro.MIRORELException Create(string a, string b, params object[] d) {
            return Messages.CreateException(Instance, a, b, d);
        }

        public string MatchText(string a, string b) {
            string d = b;
            if (a.Equals(Messages.AlternateCulture)) {
                string e = messages.N(b);
                if (!StringUtil2.Tk(e)) {
                    d = e;
                }
            }

            return d;
        }

        private VariableDictionary<string, string> messages;

        public static ErrorMessageProvider Instance = new ErrorMessageProvider();
    }
}
