using System;
using System.Collections.Generic;
using MyKernel.BI.BI.Helper;
using MyKernel.RUI.VueModele;
using MyTranslation.FW;

/// <summary>
/// Rule of the field properties dialog: the typed name is none of the names already taken in the field's owner.
/// </summary>
internal sealed class NomUniqueDansOwnerPourProprietesChamp : RegleBase
{
    private readonly Func<string> _getNom;
    private readonly Func<IEnumerable<string>> _getInterdits;

    public NomUniqueDansOwnerPourProprietesChamp(Func<string> getNom, Func<IEnumerable<string>> getInterdits)
    {
        _getNom = getNom;
        _getInterdits = getInterdits;
    }

    protected override void InternalVerifier()
    {
        IsRespected = !_getInterdits().HasByNom(_getNom(), n => n);
        Description = IsRespected ? string.Empty : Traduction.rs_NomDoiventEtreUniques;
    }
}
