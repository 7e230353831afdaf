/*
 * Lists the EnumLangue values, Francais then Anglais, as a lazily evaluated iterator sequence.
 */
using System.Collections.Generic;

namespace MyTranslation.FW.MyEnum
{
    public static partial class EnumLangueHelper
    {
        public static IEnumerable<EnumLangue> AllEnumLangue()
        {
            // Yield order sets the order callers see.
            yield return EnumLangue.Francais;
            yield return EnumLangue.Anglais;
        }
    }
}
