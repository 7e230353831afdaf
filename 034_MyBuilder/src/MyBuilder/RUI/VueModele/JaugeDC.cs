/*
 * View model for an ordered list of gauge bands (Tranche values with a colour), bounded by Minimum
 * and Maximum, with commands to add and delete bands. The constructor wraps the model list in a
 * TrancheCollectionVM that shares one single-selection selector with each TrancheVM. It then takes
 * the bounds from the first and last band and selects the middle one. Add and delete run through
 * the UndoRedoManager, and afterwards the selection moves so the commands still have a band to act
 * on.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Linq.Expressions;
using System.Windows.Input;
using MyBuilder.BI.BI.Classe;
using MyCore.FW.Helper;
using GalroVik.RUI.VueModele;
using MyKernel.RUI.UndoRedo;
using MyKernel.RUI.VueModele;
using MyTranslation.FW;

namespace MyBuilder.RUI.VueModele;

public sealed class JaugeDC : VueModeleBase
{
    private readonly UndoRedoManager _undoRedoManager;
    private readonly TrancheCollectionVM _listeTranches;
    private readonly SelecteurUnique<TrancheVM> _selecteurListeTranches;
    private int _minimum;
    internal static readonly string MinimumPropertyName = ReflexionHelper<JaugeDC>.GetNomMembreAvecAjout(c => c.Minimum);
    private int _maximum;
    internal static readonly string MaximumPropertyName = ReflexionHelper<JaugeDC>.GetNomMembreAvecAjout(c => c.Maximum);
    private ICommand _ajouterCommand;
    private ICommand _supprimerCommand;

    /// <summary>
    /// tranches must be non-empty, since First and Last throw on an empty list. The bounds come
    /// from the end bands, so the list is expected in ascending Valeur order. The middle band is
    /// chosen by integer division: with 5 bands, and also with 4, index 2 is selected.
    /// </summary>
    internal JaugeDC(List<Tranche> tranches, UndoRedoManager undoRedoManager)
    {
        _undoRedoManager = undoRedoManager;
        _selecteurListeTranches = new SelecteurUnique<TrancheVM>(string.Empty);
        _listeTranches = new TrancheCollectionVM(tranches, undoRedoManager, _selecteurListeTranches);
        Maximum = tranches.Last().Valeur;
        Minimum = tranches.First().Valeur;
        GetItems()[_listeTranches.Count / 2].IsSelected = true;
    }

    internal TrancheCollectionVM GetItems() => _listeTranches;

    internal TrancheVM GetSelectedItem() => _selecteurListeTranches.SelectedItem;

    #region Propriétés

    public int Minimum
    {
        get { return _minimum; }
        set
        {
            _minimum = value;
            OnPropertyChanged(MinimumPropertyName);
        }
    }

    public int Maximum
    {
        get { return _maximum; }
        set
        {
            _maximum = value;
            OnPropertyChanged(MaximumPropertyName);
        }
    }

    public ICommand AjouterCommand => _ajouterCommand ??= new DelegateCommand(Ajouter, CanAjouter);

    /// <summary>
    /// A band can be added after the selected band only if an integer fits strictly between it and
    /// the next band, meaning a gap greater than 1. After the last band, the gap is measured up to Maximum.
    /// </summary>
    private bool CanAjouter()
    {
        if (GetSelectedItem() == null) return false;
        int index = _listeTranches.IndexOf(GetSelectedItem());
        // Example: if the selected band is 10 and the next is 12, the gap of 2 allows an add (11
        // would be inserted); if the next is 11, the gap of 1 refuses it.
        int suivante = index == _listeTranches.Count - 1 ? Maximum : _listeTranches[index + 1].Valeur;
        return suivante - _listeTranches[index].Valeur > 1;
    }

    private void Ajouter()
    {
        // Caps the gauge at eleven bands; at the cap the call returns silently.
        if (_listeTranches.Count >= 11)
            return;
        if (GetSelectedItem() == null)
            return;
        TrancheVM tranchePlusGrande = _listeTranches.FirstOrDefault(c => c.Valeur > GetSelectedItem().Valeur);
        int max = tranchePlusGrande?.Valeur ?? Maximum;
        int min = GetSelectedItem().Valeur;
        // The new band's colour is the per-channel integer average of its two neighbours, at full
        // opacity. Past the last band there is no upper neighbour, so DarkGray is used.
        var couleur = tranchePlusGrande != null
            ? Color.FromArgb(255, (GetSelectedItem().Couleur.R + tranchePlusGrande.Couleur.R) / 2,
                (GetSelectedItem().Couleur.G + tranchePlusGrande.Couleur.G) / 2,
                (GetSelectedItem().Couleur.B + tranchePlusGrande.Couleur.B) / 2)
            : Color.DarkGray;
        // Midpoint with integer division rounding down: between 10 and 15 the new band gets 12.
        int valeurTranche = (max - min) / 2 + min;
        var nouvelleTrancheDc = new TrancheVM(new Tranche(valeurTranche, couleur), _undoRedoManager, _selecteurListeTranches);
        // The insertion point is the first band above the new value, which keeps the list
        // ascending.
        var index = _listeTranches.IndexOf(_listeTranches.FirstOrDefault(c => c.Valeur > valeurTranche));
        AjouterElement<TrancheVM> undoRedo = new (_listeTranches, nouvelleTrancheDc, Traduction.rs_AjoutDUneTranche, index);
        _undoRedoManager.AjouterEtDo(undoRedo);
        nouvelleTrancheDc.IsSelected = true;
    }

    public ICommand SupprimerCommand => _supprimerCommand ??= new DelegateCommand(Supprimer, CanSupprimer);

    private bool CanSupprimer()
    {
        // At least four bands are needed, so deletion never leaves fewer than three.
        return GetSelectedItem() != null && _listeTranches.Count > 3;
    }

    private void Supprimer()
    {
        if (GetSelectedItem() == null)
            return;
        // The index is read before removal. Afterwards, if the first band was removed, the band
        // now at index 0 is selected; otherwise the band before the removed one is. Example:
        // deleting index 0 of 4 selects the former second band.
        int index = _listeTranches.IndexOf(GetSelectedItem());
        SupprimerElement<TrancheVM> undoRedo = new (_listeTranches, GetSelectedItem(), Traduction.rs_SuppressionDUneTranche);
        _undoRedoManager.AjouterEtDo(undoRedo);
        if (index == 0)
        {
            _listeTranches[index].IsSelected = true;
        }
        else
        {
            _listeTranches[index - 1].IsSelected = true;
        }
    }

    #endregion
}
