/*
 * Undoable removal of a set of joins and virtual links from a model. Both the construction model's
 * view collections and the bound Modele are kept in step. Do removes items from the view
 * collections, calls the BI-side deletion for each one, then takes them out of the model. Undo
 * adds them back to the model first, then appends them to the collections. Both directions mark
 * the model item as modified and refresh the joins when either list has entries.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using MyCore.FW.Helper;
using MyData.RUI.VueModele;
using MyKernel.BI.BI.Classe;
using MyKernel.RUI.UndoRedo;
using MyKernel.RUI.VueModele;
using MyTranslation.FW;

/// <summary>
/// Action de suppression de jointures et de liens virtuels d'un modele
/// </summary>
internal sealed class SupprimerJointuresAction : UndoRedoBase
{
    #region Attributs prives

    private readonly ConstructionModeleVM _constructionModeleVM;
    private readonly ObservableCollection<JointureVM> _jointures;
    private readonly ObservableCollection<JointureVM> _liensVirtuels;
    private readonly Modele _modele;

    /// <summary>
    /// Lists received from the caller and held by reference; undo re-adds exactly what they
    /// contain.
    /// </summary>
    private readonly List<JointureVM> _jointuresAEnlever, _liensVirtuelsAEnlever;
    #endregion
    #region Constructeurs

    public SupprimerJointuresAction(ConstructionModeleVM constructionModeleVM, List<JointureVM> jointuresAEnlever, List<JointureVM> liensVirtuelsAEnlever)
    {
        this._constructionModeleVM = constructionModeleVM;
        this._jointures = constructionModeleVM.Jointures;
        this._liensVirtuels = constructionModeleVM.LiensVirtuels;
        this._modele = constructionModeleVM.ObjetBinded;
        this._jointuresAEnlever = jointuresAEnlever;
        this._liensVirtuelsAEnlever = liensVirtuelsAEnlever;
    }

    #endregion
    #region Methodes abstraites

    protected override void InternalDo()
    {
        // Marked as modified even when both lists are empty.
        this._constructionModeleVM.ItemModeleDataVM.IsModified = true;

        ObservableCollectionHelper.Remove(_jointures, _jointuresAEnlever);
        _jointuresAEnlever.ForEach(jointureAEnlever => _constructionModeleVM.SupprimerJointureDansBi(jointureAEnlever));

        ObservableCollectionHelper.Remove(_liensVirtuels, _liensVirtuelsAEnlever);
        // The view collection is changed before the BI deletion for each link, in the same order
        // as for joins.
        _liensVirtuelsAEnlever.ForEach(lienVirtuelAEnlever => _constructionModeleVM.SupprimerLienVirtuelDansBi(lienVirtuelAEnlever));

        foreach (var jointureAEnlever in this._jointuresAEnlever)
            this._modele.RetirerJointure(jointureAEnlever.ObjetBinded);

        foreach (var lienVirtuelAEnlever in this._liensVirtuelsAEnlever)
            this._modele.RetirerLienVirtuel(lienVirtuelAEnlever.ObjetBinded);

        // The refresh is skipped when nothing was listed for removal.
        if (this._jointuresAEnlever.Any() || this._liensVirtuelsAEnlever.Any())
            this._constructionModeleVM.ActualiserJointures();
    }

    protected override void InternalUnDo()
    {
        this._constructionModeleVM.ItemModeleDataVM.IsModified = true;

        foreach (var jointureAEnlever in this._jointuresAEnlever)
            this._modele.AjouterJointure(jointureAEnlever.ObjetBinded);

        foreach (var lienVirtuelAEnlever in this._liensVirtuelsAEnlever)
            this._modele.AjouterLienVirtuel(lienVirtuelAEnlever.ObjetBinded);

        // AddRange appends at the end, so restored items do not regain their old positions. For
        // example, [J1, J2, J3] with J2 removed becomes [J1, J3, J2] after undo.
        this._jointures.AddRange(this._jointuresAEnlever);
        this._liensVirtuels.AddRange(this._liensVirtuelsAEnlever);

        if (this._jointuresAEnlever.Any() || this._liensVirtuelsAEnlever.Any())
            this._constructionModeleVM.ActualiserJointures();
    }

    /// <summary>
    /// An action with nothing to remove reports itself as not useful.
    /// </summary>
    protected override bool InternalIsUtile()
    {
        return this._jointuresAEnlever.Any() || this._liensVirtuelsAEnlever.Any();
    }

    public override string GetLibelle()
    {
        // Joins take priority for the label: when any are removed, the label speaks of joins only,
        // even if links are removed too.
        if (_jointuresAEnlever.Any())
        {
            // After Any, a count of at most 1 means exactly one join, named by its two fields.
            if (_jointuresAEnlever.Count <= 1)
                return string.Format(Traduction.rs_SuppressionJointureEntreXEtY, _jointuresAEnlever.First().Champ1.Nom, _jointuresAEnlever.First().Champ2.Nom);
            return Traduction.rs_SuppressionDesJointures;
        }
        else
        {
            // Only reached when no join is removed; a single link is named by its two fields, and
            // several get the plural label.
            if (_liensVirtuelsAEnlever.Count <= 1)
                return string.Format(Traduction.rs_SuppressionLienVirtuelEntreXEtY, _liensVirtuelsAEnlever.First().Champ1.Nom, _liensVirtuelsAEnlever.First().Champ2.Nom);
            return Traduction.rs_SuppressionDesLiensVirtuels;
        }
    }
    #endregion
}
