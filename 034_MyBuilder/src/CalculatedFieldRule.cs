using MyBuilder.BI.BI.Classe;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.Execution.Formule;
using MyKernel.RUI.VueModele;
using MyTranslation.FW;
using System;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Règle sur les requêtes utilisées par un champ calculé
/// </summary>
internal sealed partial class CalculatedFieldRule : RegleBase
{
    /// <summary>
    /// Le rapport concerné par la règle
    /// </summary>
    private readonly ReportExecutableBase _rapport;

    /// <summary>
    /// Le champ concerné par la règle
    /// </summary>
    private readonly Func<ChampReport> _champ;

    /// <summary>
    /// Le modèle du champ
    /// </summary>
    private readonly MyKernel.BI.BI.Classe.Modele? _modele;

    /// <summary>
    /// Constructeur
    /// </summary>
    /// <param name="rapport">Le rapport concerné par la règle</param>
    /// <param name="champ">Le champ concerné par la règle</param>
    /// <param name="modele">Le modèle du champ</param>
    internal CalculatedFieldRule(ReportExecutableBase rapport, Func<ChampReport> champ, MyKernel.BI.BI.Classe.Modele? modele)
    {
        _rapport = rapport;
        _champ = champ;
        _modele = modele;

        Verifier();
    }

    /// <summary>
    /// Constructeur
    /// </summary>
    /// <param name="rapport">Le rapport concerné par la règle</param>
    /// <param name="champ">Le champ concerné par la règle</param>
    /// <param name="modele">Le modèle du champ</param>
    internal CalculatedFieldRule(ReportExecutableBase rapport, ChampReport champ, MyKernel.BI.BI.Classe.Modele? modele)
    {
        _rapport = rapport;
        // The fixed field is wrapped in a lambda so both constructors share one lookup path.
        _champ = () => champ;
        _modele = modele;

        Verifier();
    }

    /// <inheritdoc />
    protected override void InternalVerifier()
    {
        // The field is read again on each check, so the lambda form always sees the current field.
        var champ = _champ();

        //Si c'est un champ standard alors ok
        if (champ.ChampSource != null || champ.IsActif == false)
        {
            IsRespected = true;
            Description = string.Empty;

            return;
        }

        // The rule applies only when the model draws from several queries.
        if (_modele == null || _modele.IsSourceMultiRequete == false)
        {
            IsRespected = true;
            Description = string.Empty;

            return;
        }

        var formules = new List<FormuleBase>();
        var retour = InternalGetBaseFormulesAll(champ, formules);

        // If the formulas cannot be resolved the rule passes rather than report a query mismatch
        // it cannot prove.
        if (retour.IsOperationReussie == false)
        {
            IsRespected = true;
            Description = string.Empty;

            return;
        }

        // Only the first field reference is examined; a field owned by the report itself needs no
        // chaining check.
        FormuleChamp? form = formules.FirstOrDefault(a => a is FormuleChamp) as FormuleChamp;

        //Il faut vérifier que la formule appartient à la bonne requête
        if (form is null || form.Champ.Owner == _rapport)
        {
            IsRespected = true;
            Description = string.Empty;

            return;
        }

        //Déterminons les chainages
        IReadOnlyList<Chainage> chainages = ChainageHelper.GetChainages(_modele.Requetes, _modele.LiensVirtuels);

        //Déterminons les champs
        List<FormuleChamp> formuleChamps = formules.Where(a => a is FormuleChamp).OfType<FormuleChamp>().ToList();

        //Déterminons si tous les champs tombent bien sur la même requête
        //Déterminons si tous les champs tombent sur la même requête
        if (Controle(formuleChamps, chainages) == false)
        {
            // The message is formatted with the field name, so the translated text must keep one
            // placeholder.
            IsRespected = false;
            Description = string.Format(Traduction.rs_ChampCalculedRequetesDifferentes, champ.Nom);

            return;
        }

        IsRespected = true;
        Description = string.Empty;
    }
}
