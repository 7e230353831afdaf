using System;
using System.Collections.Generic;
using System.Linq;

namespace MyTranslation.FW.MyEnum;

public static partial class EnumLangueHelper {
    /// <summary>
    /// Every distinct value of the enum, whatever value it is called on.
    /// </summary>
    public static IEnumerable<EnumLangue> GetValues(this EnumLangue langue) =>
        Enum.GetValues<EnumLangue>().Distinct();
}
