/*
 * Treats two zones as equal when Nom, IsZoneFeuille, Reference and Commentaire all match by ==. It
 * hashes the same four values, so equal zones give equal hash codes.
 */
using System.Collections.Generic;
using MyTableur.FW.FW.Struct;

internal sealed class ZoneEqualityComparer : global::System.Collections.Generic.EqualityComparer<Zone>
{
    public ZoneEqualityComparer()
    {
    }

    public override bool Equals(Zone _x, Zone _y)
    {
        return _x.Nom == _y.Nom && _x.IsZoneFeuille == _y.IsZoneFeuille && _x.Reference == _y.Reference && _x.Commentaire == _y.Commentaire;
    }

    public override int GetHashCode(Zone _z)
    {
        return MyCore.FW.Helper.HashCodeHelper.GetHashCode(new object[] { _z.Nom, _z.IsZoneFeuille, _z.Reference, _z.Commentaire });
    }
}
