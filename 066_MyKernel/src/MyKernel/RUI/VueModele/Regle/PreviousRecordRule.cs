/*
 * Checks a filter's formula and sets IsRespected and Description. The check fails when a dynamic
 * formula has no selected field, when the interpreter reports an error, or when the result is not
 * boolean. It also fails when the product check holds and the filter has neither a label nor a
 * display value. Otherwise it passes with an empty description.
 */
using System;

namespace MyKernel.RUI.VueModele.Regle;

internal sealed class PreviousRecordRule: RegleFiltreBase
{
    private readonly bool _optionInterpreteur;

    internal PreviousRecordRule(ProprieteFiltreBaseVM parent, bool optionInterpreteur)
        : base(parent)
    {
        _optionInterpreteur = optionInterpreteur;
    }

    protected override void InternalVerifier()
    {
        if (_Parent.IsFormuleDynamique && _Parent.SelectedChamp == null)
        {
            IsRespected = false;
            Description = MyTranslation.FW.Traduction.rs_AucunChampSelectionned;
            return;
        }
        var text = string.Empty;
        // If translating names to identifiers throws, the exception is only logged and text stays
        // empty, so the interpreter's result on the empty text decides the outcome.
        try
        {
            text = MyKernel.BI.Moteur.MoteurTraductionChampFormule.TraduireIdentifiantEtNom(new MyKernel.BI.BI.Classe.TexteFormule(_Parent.GetTexteFormule(), _Parent.Langue), _Parent.GenerateurIdentifiant, MyKernel.BI.Moteur.EnumSensTraductionChamp.NomVersIdentifiant, (_Parent.GetModele() as MyKernel.BI.BI.Classe.Modele)?.GetProjet());
        }
        catch (Exception ex)
        {
            GalroVik.FW.Helper.Journal.EcrireException(ex);

        }

        // For a HAVING filter, the aggregation's value is passed as the last argument; otherwise
        // null is passed.
        var retour = MyKernel.BI.Execution.Interpreteur.Interpreter(text, _Parent.Langue, _optionInterpreteur, _Parent.GenerateurIdentifiant, null, null, null, null, _Parent.IsFiltreHaving ? _Parent.AgregationNommable?.Valeur : null);
        if (!retour.IsOperationReussie)
        {
            IsRespected = false;
            Description = retour.MessageErreur;
            return;
        }

        if (retour.Retour.TypeRetour != MyKernel.BI.BI.MyEnum.EnumChamp.Booleen)
        {
            IsRespected = false;
            Description = MyTranslation.FW.Traduction.rs_FormuleDoitRenvoyerBooleen;
            return;
        }
        // Concatenating the two texts makes this fail only when both are null or empty.
        if (MyIdentity.BI.MyEditeur.MyEnum.EnumProduitHelper.GetIsBuilderAndCo(Commun.EditeurRUI.Produit) && string.IsNullOrEmpty(_Parent.Libelle + _Parent.ValeurAffichage))
        {
            IsRespected = false;
            Description = MyTranslation.FW.Traduction.rs_LaFormuleDoitAvoirLibelle;
            return;
        }
        IsRespected = true;
        Description = string.Empty;
    }
}
