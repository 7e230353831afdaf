/*
 * Rule that rejects a field name starting and ending with square brackets. The name is read
 * through a getter at each check.
 */
using System;
using MyCore.FW.Helper;
using MyException.FW.Classe;
using MyException.FW.Interface;
using MyTranslation.FW;
using MyKernel.RUI.VueModele;

namespace MyKernel.RUI.Commun.Regle;

public sealed class RegleNomChampValide : RegleBase
{
    #region Fields

    private readonly Func<string> _getNomChamp;

    #endregion

    #region Constructors

    public RegleNomChampValide(Func<string> nomChamp)
    {
        _getNomChamp = nomChamp;
    }

    #endregion

    #region Methods

    protected override void InternalVerifier()
    {
        var retour = AUtiliserLeServeur();
        IsRespected = retour.IsOperationReussie;
        Description = retour.MessageErreur;
    }

    private RetourAvecErreur AUtiliserLeServeur()
    {
        // Only the bracket test is made here; any other name passes.
        if (StringHelper.DebuteEtFiniParCrochet(_getNomChamp()))
        {
            return new RetourAvecErreur(false, Traduction.rs_NomChampInvalide, null, false);
        }

        return RetourAvecErreur.OperationReussie;
    }

    #endregion
}
