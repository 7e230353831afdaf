using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using GalroVik.RUI.VueModele.Interface;
using MyBuilder.BI.BI.Classe;
using MyBuilder.Engine.MyEnum;
using MyCore.FW.Helper;
using MyKernel.RUI.Vue.DragAndDropManager;
using MyKernel.RUI.VueModele;

namespace MyBuilder.RUI.VueModele;

/// <summary>
/// The sub-totals of one report field as its sub-total dialog edits them: the totals, reordered by drag and
/// drop, and their position. The dialog (ReportFieldSubTotalVM) writes them back to the field as one undo
/// step; in a pivot table a field keeps a single sub-total.
/// </summary>
public sealed class ProprieteSousTotalVM : ProprieteVueModeleIsValideBase, IConteneurDraggable<TotalVM>, IConteneurDroppable<TotalVM>
{
    private static readonly string PositionTotalName = ReflexionHelper<ProprieteSousTotalVM>.GetNomMembreAvecAjout(x => x.PositionTotal);

    private readonly SelecteurUnique<TotalVM> _selecteur;
    private readonly SingleTotalRule _regleTotalUnique;
    private EnumPositionElement _positionTotal;

    /// <summary>
    /// isGraphique tells a chart field apart; creerValeurs has each total offer only the grouping fields
    /// above this field, as TotalVM builds them.
    /// </summary>
    internal ProprieteSousTotalVM(ProprieteTotal sousTotal, ChampReport champ, bool isListing, ReportVM reportVM, bool isGraphique, bool creerValeurs)
    {
        IsGraphique = isGraphique;
        bool surLignes = champ.Fonction == EnumFonction.Ligne;
        _selecteur = new SelecteurUnique<TotalVM>();
        Totaux = new ObservableCollection<TotalVM>(sousTotal.Totaux.Select(total => new TotalVM(reportVM.ObjetBinded, champ, total, creerValeurs, isListing, surLignes, _selecteur)));
        _positionTotal = sousTotal.PositionTotal;

        _regleTotalUnique = new SingleTotalRule(this, reportVM.ObjetBinded.ProprieteGenerale.IsTcd && !isListing, surLignes);
        Regles.Add(_regleTotalUnique);
        _regleTotalUnique.Verifier();
        Totaux.CollectionChanged += (sender, e) => _regleTotalUnique.Verifier();
    }

    public ObservableCollection<TotalVM> Totaux { get; }

    public bool IsGraphique { get; }

    public EnumPositionElement PositionTotal
    {
        get => _positionTotal;
        set
        {
            _positionTotal = value;
            OnPropertyChanged(PositionTotalName);
        }
    }

    #region DragAndDrop

    public void FinaliserDrag() { }

    public bool IsAllowDrag(object objet) => objet is TotalVM;

    public ISelecteur<TotalVM> Selecteur => _selecteur;

    public DragDropEffects IsAllowDrop(object objet) => objet is TotalVM total ? IsAllowDrop(total) : DragDropEffects.None;

    public void Dropper(object objet, int index, IConteneurDraggable draggable)
    {
        if (objet is TotalVM total)
            Dropper(total, index, draggable);
    }

    public bool IsReceveurGroupe(object objet) => false;

    public DragDropEffects IsAllowDrop(TotalVM objetADropper) => Totaux.Contains(objetADropper) ? DragDropEffects.Move : DragDropEffects.None;

    /// <summary>
    /// Reorders within this list: the drop index counts the dragged total's old slot, so a move down lands one
    /// lower once it is taken out.
    /// </summary>
    public void Dropper(TotalVM objet, int index, IConteneurDraggable draggable)
    {
        int position = Totaux.IndexOf(objet);
        if (position < 0 || position == index)
            return;
        if (position < index)
            index--;
        Totaux.Move(position, index);
    }

    #endregion
}
