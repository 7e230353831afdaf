/*
 * Validation rule requiring every field chosen in a link's details to share one
 * TypeAvecAgregation; details with no field are ignored, and the constructor runs the check once
 * so the state is set from creation.
 */
#region

using System;
using System.Collections.Generic;
using System.Linq;
using MyBuilder.RUI.VueModele;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.Interface;
using MyKernel.RUI.VueModele;
using MyTranslation.FW;

#endregion

internal sealed class LiaisonChampsTypeRule : RegleBase
{
    #region Membres

    #region Prive

    private readonly LiaisonVM _LiaisonVM;

    #endregion

    #endregion

    #region Constructeur

    public LiaisonChampsTypeRule(LiaisonVM parent)
    {
        _LiaisonVM = parent;
        Verifier();
    }

    #endregion

    #region Methodes

    #region Prive

    protected override void InternalVerifier()
    {
        List<Champ> checkedChamps = _LiaisonVM.LiaisonDetails.Select(x => x.ObjetBinded.Champ).Where(x => x != null).ToList();

        // Each field is compared with the first. With types A, A, B the rule fails on B. An empty
        // list passes, because Any stops before checkedChamps[0] is read.
        if (checkedChamps.Any(x => x.TypeAvecAgregation != checkedChamps[0].TypeAvecAgregation))
        {
            IsRespected = false;
            Description = String.Format(Traduction.rs_LaisonChampsTypeDifferent);
            return;
        }

        IsRespected = true;
        Description = String.Empty;
    }

    #endregion

    #endregion
}
