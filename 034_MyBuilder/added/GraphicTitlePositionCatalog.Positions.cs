using MyTableur.FW.FW.MyEnum;
using System.Collections.Generic;

internal static partial class GraphicTitlePositionCatalog
{
    /// <summary>
    /// Every title position, filled by the static constructor.
    /// </summary>
    internal static List<EnumPositionTitreGraphique> GetPositions() => _positions;
}
