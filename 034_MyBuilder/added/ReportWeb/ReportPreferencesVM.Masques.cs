using GalroVik.FW.Classe;
using GalroVik.FW.MyEnum;
using MyKernel.RUI.VueModele;
using MyTranslation.FW;

internal sealed partial class ReportPreferencesVM
{
    /// <summary>
    /// The selected mask goes one place up or down in the list, which sets the order the masks are offered in.
    /// </summary>
    private void MonterMasqueAction() => DeplacerMasque(-1);

    private void DescendreMasqueAction() => DeplacerMasque(1);

    private bool CanMonterMasque() => _SelecteurMasque.SelectedItem != null && _MasquesAffichage.IndexOf(_SelecteurMasque.SelectedItem) > 0;

    private bool CanDescendreMasque()
    {
        int index = _SelecteurMasque.SelectedItem == null ? -1 : _MasquesAffichage.IndexOf(_SelecteurMasque.SelectedItem);
        return index >= 0 && index < _MasquesAffichage.Count - 1;
    }

    private void DeplacerMasque(int decalage)
    {
        int index = _MasquesAffichage.IndexOf(_SelecteurMasque.SelectedItem);
        _MasquesAffichage.Move(index, index + decalage);
    }

    /// <summary>
    /// Every mask can be put elsewhere in the list.
    /// </summary>
    private bool IsAllowDragMasque(MasqueAffichageVM masque) => true;

    /// <summary>
    /// Only a mask that the user made can be taken out, once he confirms.
    /// </summary>
    private bool CanSupprimerMasque(MasqueAffichageVM masque) => masque != null && masque.IsMasquePersonnalised;

    private void SupprimerMasqueConfirmation(MasqueAffichageVM masque)
    {
        if (Prompt.ShowQuestion(Traduction.rs_VoulezVousSupprimerEltsSelected) == EnumDialogResult.Yes)
            _MasquesAffichage.Remove(masque);
    }
}
