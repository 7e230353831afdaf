/*
 * Edits a filter that compares against two fields, one per threshold. InitialiserChamps builds a
 * field tree for each threshold from the parent report's complement and preselects the fields
 * passed in. The two trees are exposed as Champs1 and Champs2, with labels that depend on whether
 * the parent uses a two-operand operator. DisableChamp applies the same handling to both trees and
 * notifies the view.
 */
using System.Windows.Input;
using MyBuilder.BI.BI.Classe;
using MyBuilder.BI.BI.Interface;
using MyBuilder.Engine.Interface;
using MyBuilder.RUI.VueModele;
using MyBuilder.RUI.VueModele.Helper;
using MyBuilder.RUI.VueModele.Navigateur;
using MyCore.FW.Helper;
using GalroVik.FW.Interface;
using GalroVik.RUI.VueModele;
using MyKernel.BI.BI.Classe;
using MyKernel.RUI.UndoRedo;
using MyKernel.RUI.VueModele;
using MyKernel.RUI.VueModele.Interface;
using MyTranslation.FW;

#region FiltreDeuxChampsVM

/// <summary>
/// Classe représentant un filtre sur une valeur
/// </summary>
internal sealed partial class FiltreDeuxChampsVM : FiltreChampBaseVM
{
    internal FiltreDeuxChampsVM(FiltreReportVM2 parent, UndoRedoManager undoRedoManager) : base(parent, undoRedoManager)
    {
    }

    public override void InitialiserChamps(Champ? centre, Champ? rayon)
    {
        // A null field yields an empty id, and an empty id skips the preselection below.
        var idCentre = centre != null ? centre.Identifiant : string.Empty;
        var idRayon = rayon != null ? rayon.Identifiant : string.Empty;
        // The parent is cast through object to reach ComplementModele; the cast throws if the
        // parent is not a FiltreReportVM2.
        var complement = ((FiltreReportVM2)(object)Parent).ComplementModele;
        // Each tree is bound to its own selector, so choosing a field in one list does not change
        // the other.
        _Champs1 = new ComplementModeleVM(null, complement.ObjetBinded, SelecteurChamp1, null, _UndoRedoManager, null, null);
        _Champs2 = new ComplementModeleVM(null, complement.ObjetBinded, SelecteurChamp2, null, _UndoRedoManager, null,
            null);
        if (!string.IsNullOrEmpty(idCentre))
        {
            // First throws if no field in the tree has this id, so the field passed in has to
            // appear in the complement's tree.
            Champs1.ChampsDestinations.EnumererArbreChamp().First(o => o.Identifiant == idCentre).IsSelected = true;
        }
        if (!string.IsNullOrEmpty(idRayon))
        {
            Champs2.ChampsDestinations.EnumererArbreChamp().First(o => o.Identifiant == idRayon).IsSelected = true;
        }
    }

    public override void UpdateLibelleListesChamps()
    {
        // Only the labels are notified; callers use this when the parent's operator changes what
        // LibelleListeChamps1 shows.
        OnPropertyChanged(_NomLibelleListeChamps1);
        OnPropertyChanged(_NomLibelleListeChamps2);
    }

    #region Propriétés

    public ComplementModeleVM Champs1 => _Champs1;

    public ComplementModeleVM Champs2 => _Champs2;

    /// <summary>
    /// The low-threshold suffix is added only for a two-operand operator; otherwise the label is
    /// just the fields text.
    /// </summary>
    public string LibelleListeChamps1 => Traduction.rs_Champs + (Parent.IsOperateur2Operandes ? " - " + (Traduction.rs_SeuilBas) : string.Empty);

    public string LibelleListeChamps2 => Traduction.rs_Champs + " - " + (Traduction.rs_SeuilHaut);
    #endregion

    #region Méthodes

    public override void DisableChamp(IIdentifiable element)
    {
        // The same element is handled in each tree, then both tree properties are notified so the
        // view reloads them.
        Dossier1_SelectedCommand(element, Champs1);
        Dossier1_SelectedCommand(element, Champs2);
        OnPropertyChanged(_NomListeChamps1);
        OnPropertyChanged(_NomListeChamps2);
    }
    #endregion

    #region Commandes

    /// <summary>
    /// Wraps DossierValeurShow1 in a DelegateCommand.
    /// </summary>
    public ICommand Dossier1SelectedCommand => _Dossier1SelectedCommand ?? new DelegateCommand(DossierValeurShow1);

    /// <summary>
    /// Wraps DossierValeurShow2 in a DelegateCommand.
    /// </summary>
    public ICommand Dossier2SelectedCommand => _Dossier2SelectedCommand ?? new DelegateCommand(DossierValeurShow2);
    #endregion

    #region Champs privés
    /// <summary>
    /// Set in InitialiserChamps and null until it has run, so Champs1 and Champs2 are unusable
    /// before then.
    /// </summary>
    private MyBuilder.RUI.VueModele.ComplementModeleVM _Champs1;
    private MyBuilder.RUI.VueModele.ComplementModeleVM _Champs2;
    private static readonly string _NomListeChamps1 = ReflexionHelper<FiltreDeuxChampsVM>.GetNomMembreAvecAjout(o => o.Champs1);
    private static readonly string _NomListeChamps2 = ReflexionHelper<FiltreDeuxChampsVM>.GetNomMembreAvecAjout(o => o.Champs2);
    private static readonly string _NomLibelleListeChamps1 = ReflexionHelper<FiltreDeuxChampsVM>.GetNomMembreAvecAjout(o => o.LibelleListeChamps1);
    private static readonly string _NomLibelleListeChamps2 = ReflexionHelper<FiltreDeuxChampsVM>.GetNomMembreAvecAjout(o => o.LibelleListeChamps2);
    private readonly ICommand _Dossier1SelectedCommand;
    private readonly ICommand _Dossier2SelectedCommand;
    #endregion
}
#endregion
