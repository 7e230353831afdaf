using GalroVik.RUI.Vue;
using MyException.FW.Classe;
using MyException.FW.Interface;
using MyKernel.BI.BI.Classe;
using MyTranslation.FW;

/// <summary>
/// The substitution of a deleted field: the field chosen to replace it (the deleted field itself until one is chosen),
/// the information rule asking for a choice, and the removal without substitution, which closes the dialog with no
/// field kept.
/// </summary>
internal sealed partial class SubstitutionChampVM
{
    private Champ TraitementSubstitution(Champ pChampSubstitution = null)
    {
        if (pChampSubstitution is not null && pChampSubstitution != _ChampSubstitution)
        {
            _ChampSubstitution = pChampSubstitution;
            OnPropertyChanged(nameof(HasChampSubtitution));
        }
        return _ChampSubstitution;
    }

    private IRetourAvecErreur VerifierChampsSubstitution()
        => _ChampSubstitutionSelecteur.SelectedItem is not null
            ? RetourAvecErreur.OperationReussie
            : new RetourAvecErreur(false, Traduction.rs_VeuillezSelectionnerChampSubstitution, null, false, null);

    private void Supprimer()
    {
        _ChampSubstitution = null;
        OnPropertyChanged(nameof(HasChampSubtitution));
        WindowManager.CloseWindow(this, true, true);
    }
}
