using System;
using System.Collections.Generic;
using System.Linq;

namespace MyTranslation.FW.MyEnum;

public static partial class EnumLangueHelper {
    /// <summary>
    /// The languages of the interface (those with a label and a culture), whatever value it is called on.
    /// </summary>
    public static IEnumerable<EnumLangue> GetValues(this EnumLangue langue) =>
        new[] { EnumLangue.Francais, EnumLangue.Anglais };
}
