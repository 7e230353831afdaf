using MyTableur.FW.FW.Struct;

namespace MyKernel.RUI.VueModele
{
    /// <summary>
    /// Two zones of a workbook are the same when they have the same name and refer to the same
    /// cells: a list of sheets and zones is rebuilt only when the workbook's zones change.
    /// </summary>
    public sealed class ZoneComparer : IEqualityComparer<Zone>
    {
        public bool Equals(Zone x, Zone y) => string.Equals(x.Nom, y.Nom, StringComparison.Ordinal) && string.Equals(x.Reference, y.Reference, StringComparison.Ordinal);

        public int GetHashCode(Zone zone) => HashCode.Combine(zone.Nom, zone.Reference);
    }
}
