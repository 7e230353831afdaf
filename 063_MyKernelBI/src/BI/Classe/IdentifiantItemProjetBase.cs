/*
 * Immutable struct identifier wrapping an optional string, equal only to another
 * IdentifiantItemProjetBase whose strings match by ordinal comparison, with null equal to null.
 */
using GalroVik.FW.Interface;

namespace MyKernel.BI.BI.Classe;

public readonly struct IdentifiantItemProjetBase(string? id) : IIdentifiant
{
    public string? Id { get; } = id;

    public bool Equals(IdentifiantItemProjetBase other) => Id == other.Id;

    public bool Equals(IIdentifiant? obj)
    {
        if (obj is IdentifiantItemProjetBase id)
        {
            return Equals(id);
        }

        return false;
    }

    public override bool Equals(object? obj)
    {
        if (obj is IdentifiantItemProjetBase id)
        {
            return Equals(id);
        }

        return false;
    }

    public override int GetHashCode()
    {
        // A null Id hashes to 0, keeping two null identifiers, which compare equal, in one bucket.
        return Id == null ? 0 : Id.GetHashCode();
    }
}
