using IniParser.Model;
using System.Collections.Generic;

namespace GalroVik.FW.Helper
{
    public static class KeyDataHelper
    {
        public static KeyValuePair<string, string> ToKeyValue(this KeyData cle)
        {
            return new KeyValuePair<string, string>(cle.KeyName, cle.Value);
        }
    }
}
