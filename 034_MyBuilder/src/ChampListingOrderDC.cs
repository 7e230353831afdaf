/*
 * Edits the sort order of a report's listing fields, shown in a reorderable list. The constructor
 * wraps the eligible fields, ordered by their sort index, in items that share one selector, and
 * checks the cumulative reference rule once. Drag and drop accepts only these items, moves them
 * within the list, renumbers them and re-checks the rule. Building the modification step turns the
 * final order into an order undo action, and adds the rule's correction when the rule is broken
 * and confirmation succeeds.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using System.Windows.Input;
using App.Views;
using MyBuilder.RUI.VueModele;
using MyBuilder.RUI.VueModele.Regles;
using GalroVik.RUI.VueModele;
using GalroVik.RUI.VueModele.Interface;
using MyKernel.RUI.Vue.DragAndDropManager;
using MyKernel.RUI.UndoRedo;
using MyKernel.RUI.VueModele;
using MyException.FW.Classe;

internal sealed partial class ChampListingOrderDC : ProprieteVueModeleDCBase, IConteneurDraggable<SortOrderItemVM>, IConteneurDroppable<SortOrderItemVM>
{
    #region Fields
    
    private readonly ReportVM _ReportVM;
    #region Services.
    /// <summary>
    /// One selector instance is shared by every item and exposed as Selecteur for drag handling.
    /// </summary>
    private readonly SelecteurUnique<SortOrderItemVM> _SelecteurChampListingUnique;
    #endregion

	#region .Calculated.
    private readonly ICollectionView _ChampsListSortedView;
    private readonly ReglesOperationsListingBase _ReglesOperationsListingListing;
    private readonly MyObservableCollectionSimple<SortOrderItemVM> _ChampListingListOrdonneList;
    #endregion
    
    #region .Commands.
    private ICommand _UpChampCommand;
    private ICommand _DownChampCommand;
	#endregion

    #endregion

    #region Properties

    public ReglesOperationsListingBase ReglesOperationsListing => _ReglesOperationsListingListing;

    #region Calculated
    public MyObservableCollectionSimple<SortOrderItemVM> ChampListingListOrdonne => _ChampListingListOrdonneList;

    #region .Commands.

    /// <summary>
    /// Created on first access and reused after that.
    /// </summary>
    public ICommand UpChampCommand => _UpChampCommand ?? (_UpChampCommand = new DelegateCommand(UpChamp, UpChampInclus));

    public ICommand DownChampCommand => _DownChampCommand ?? (_DownChampCommand = new DelegateCommand(DownChamp, DownChampInclus));

    #endregion
    #endregion

    #endregion

    #region Constructors

    internal ChampListingOrderDC(UndoRedoManager pUndoRedoManager, ReportVM pReportVM) : base(false, pUndoRedoManager, true)
    {
        _ReportVM = pReportVM;

        _SelecteurChampListingUnique = new SelecteurUnique<SortOrderItemVM>();
        //CHAMP LISTING ORDONNES
        IOrderedEnumerable<ChampReportVM> champsListingOrdonne = pReportVM.ListeChampsListing.Where(pChampListingVM => pChampListingVM.ChampsPourBarreDOperation).OrderBy(pChampReportVM => pChampReportVM.ObjetBinded.IndexTri);

        // Only fields flagged for the operation bar are kept, ordered by IndexTri, so the list
        // starts in the stored sort order.
        _ChampListingListOrdonneList = new MyObservableCollectionSimple<SortOrderItemVM>(champsListingOrdonne.Select(pChampReportVM => new SortOrderItemVM(pChampReportVM, _SelecteurChampListingUnique)));
        _ChampsListSortedView = CollectionViewSource.GetDefaultView(ChampListingListOrdonne); 
        
        #region Reglè

        _ReglesOperationsListingListing = new CumulReferenceRule(pReportVM, ChampListingListOrdonne, pReportVM.GetPreferenceBuilder());
        // Checked right away, so IsRespected reflects the starting order before any drop.
        _ReglesOperationsListingListing.Verifier();

        #endregion

    }
    #endregion

    #region Methods

    #region Methods Services

    #region Methods Drag & Drop
    public bool IsAllowDrag(object pDragSource)
    {
        // Anything that is not a sort item is refused without consulting AllowDragChampListing.
        return pDragSource is SortOrderItemVM champListingVM ? AllowDragChampListing(champListingVM) : false;
    }

    public ISelecteur<SortOrderItemVM> Selecteur => _SelecteurChampListingUnique;

    public void FinaliserDrag()
    {
    }

    // ReSharper disable once Mvc.TemplateNotResolved
    public DragDropEffects IsAllowDrop(object pDragSource)
    {
        if (pDragSource is SortOrderItemVM champListingVM) return IsAllowDrop(champListingVM);
        return DragDropEffects.None;
    }

    // ReSharper disable once Mvc.TemplateNotResolved
    public DragDropEffects IsAllowDrop(SortOrderItemVM pChampListingVM)
    {
        // Any sort item may be moved anywhere in this list.
        return DragDropEffects.Move;
    }

    public void Dropper(object pDragSource, int pDragTargetIndex, IConteneurDraggable? pConteneurDraggable)
    {
        if (pDragSource is SortOrderItemVM champListingVM) this.Dropper(champListingVM, pDragTargetIndex, pConteneurDraggable);
    }

    public bool IsReceveurGroupe(object pDragSource)
    {
        // Items never act as groups, so a drop only reorders.
        return false;
    }

    public void Dropper(SortOrderItemVM pDragSourceTargetChampListingVM, int pDragTargetIndex, IConteneurDraggable? pConteneurDraggable)
    {
        // This is the source's current index; the incoming target index is counted with the source
        // still in the list.
        int DragTargetIndex = ChampListingListOrdonne.IndexOf(pDragSourceTargetChampListingVM);
        // When moving down, later positions shift up by one once the source leaves, so the target
        // is lowered by one; for example, source 1 and target 4 gives Move(1, 3).
        if (DragTargetIndex < pDragTargetIndex)
        {
            pDragTargetIndex--;
        }
        else if (DragTargetIndex == pDragTargetIndex)
        {
            // Dropping an item on its own position changes nothing, so renumbering and the rule
            // check are skipped.
            return;
        }
        ChampListingListOrdonne.Move(DragTargetIndex, pDragTargetIndex);

        // Renumbering comes first, so the rule check then sees the new order.
        RenumeroterChampsListing();

        _ReglesOperationsListingListing.Verifier();
    }

    #endregion



    #endregion



    #region Methods Calculated

    public override UndoRedoBase CreerUndoRedoPourCreation()
    {
        // This context only reorders existing fields and never creates one.
        throw new NotSupportedException();
    }

    public override UndoRedoBase CreerUndoRedoPourModification()
    {
        // Clears the selection before the order is captured.
        if (_SelecteurChampListingUnique.SelectedItem is not null) _SelecteurChampListingUnique.SelectedItem.IsSelected = false;
        UndoRedoBase undoRedoMove = new ChampOrderUndoAction(ChampListingListOrdonne.Select(pChampListingVM => pChampListingVM.Valeur).ToList(), _ReportVM);

        // A broken rule asks for confirmation. Its undo step is attached only when confirmation
        // succeeds; otherwise the order change is returned alone.
        if (!_ReglesOperationsListingListing.IsRespected)
        {
            RetourAvecErreur<UndoRedoBase> retourAvecErreurListing = _ReglesOperationsListingListing.Confirmer();
            if (retourAvecErreurListing.IsOperationReussie) undoRedoMove.AddSousAction(retourAvecErreurListing.Retour);
        }

        return undoRedoMove;
    }

    #endregion

    #region Methods Interface
    #endregion

    #region Methods Static
    #endregion

    #endregion
}
