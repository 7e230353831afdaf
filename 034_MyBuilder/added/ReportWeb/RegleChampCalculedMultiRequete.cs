using System.Linq;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.Execution;
using MyKernel.RUI.VueModele;
using MyTranslation.FW;

/// <summary>
/// The fields that a calculated field's formula names all fall on one of its model's queries.
/// </summary>
internal sealed class RegleChampCalculedMultiRequete : RegleBase
{
    private readonly Champ _champ;
    private readonly Modele? _modele;

    internal RegleChampCalculedMultiRequete(Champ champ, Modele? modele)
    {
        _champ = champ;
        _modele = modele;
        Verifier();
    }

    /// <summary>
    /// A formula that does not read is left to the formula's own rule.
    /// </summary>
    protected override void InternalVerifier()
    {
        var formule = _modele != null && _modele.IsSourceMultiRequete ? Interpreteur.Interpreter(_champ.TexteFormule, false, new ContainerGenerateurIdentifiantChamp(_champ.Owner), _champ.Owner, null, null, null) : null;
        IsRespected = formule == null || !formule.IsOperationReussie || !_modele!.IsChampsRequetesDifferentes(formule.Retour.EnumererFormulesChamp().Select(f => f.Champ));
        Description = IsRespected ? string.Empty : string.Format(Traduction.rs_ChampCalculedRequetesDifferentes, _champ.Nom);
    }
}
