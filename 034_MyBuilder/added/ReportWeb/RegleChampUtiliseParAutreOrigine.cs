using System;
using System.Collections.Generic;
using System.Linq;
using MyKernel.RUI.VueModele;
using MyTranslation.FW;

namespace MyBuilder.RUI.VueModele;

/// <summary>
/// Obsolescence rule of a report field that comes from other fields (its origins): it fails when the
/// obsolescence rule of one of its origins fails. The origins' rules are read again at each check.
/// </summary>
public sealed class RegleChampUtiliseParAutreOrigine : RegleBase
{
    private readonly ChampReportVM _champ;
    private readonly IEnumerable<RegleBase> _reglesOrigines;

    internal RegleChampUtiliseParAutreOrigine(ChampReportVM champ, IEnumerable<RegleBase> reglesOrigines)
    {
        _champ = champ;
        _reglesOrigines = reglesOrigines;
    }

    protected override void InternalVerifier()
    {
        var enErreur = new List<RegleBase>();
        foreach (var regle in _reglesOrigines)
        {
            regle.Verifier();
            if (!regle.IsRespected)
                enErreur.Add(regle);
        }

        IsRespected = enErreur.Count == 0;
        Description = IsRespected ? string.Empty : string.Format(Traduction.rs_Champ0UtiliseUnOuPlusieursChampsObsoletes, _champ.Nom);
        Detail = IsRespected ? string.Empty : string.Join(Environment.NewLine, enErreur.Select(r => r.Description).Where(d => !string.IsNullOrEmpty(d)).Distinct());
    }
}
