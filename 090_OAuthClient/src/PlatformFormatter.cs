/*
 * Reports the runtime platform. Both branches return '.net', so neither the attribute value nor
 * any parameter changes the output.
 */
using MelmeTro;

namespace OAuthClient
{
    class PlatformFormatter : SingleValueFormatterBase, MIRORELFormatter
    {
        public string Info()
        {
            return "<mirorel:info title='platform([detail])' desc='Returns various aspects of the current runtime.'><input name='detail' desc='The optional information sought about the platform. If detail is not specified, Java or .NET is returned. The allowed values are osname, osversion, version, username.' values='osname, osversion, version, username'/><output desc='The platform information.'/></mirorel:info>";
        }

        public override string Format(string dValA, string[] lObjB)
        {
            // The detail values listed in Info, such as osname, get the same '.net' result as
            // giving no parameter.
            if (lObjB.Length < 1)
            {
                return ".net";
            }

            return ".net";
        }
    }
}
