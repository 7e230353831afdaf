/*
 * Connects the row, column and indicator lists of a waterfall report to drag-and-drop helpers
 * bound to the ReportVM in DataContext, and brings each list's selected field into view with
 * focus. A single DataContextChanged handler creates the helpers on the first ReportVM and
 * afterwards only rebinds them, while SelectionChanged on each list acts only for the Waterfall
 * type.
 */
using MyBuilder.RUI.VueModele;
using MyBuilder.RUI.VueModele.DragAndDrop;
using MyBuilder.RUI.VueModele.MyEnum;
using GalroVik.RUI.Helper;
using MyKernel.RUI.Vue.DragAndDropManager;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace MyBuilder.RUI.Vue.UserControls;


/// <summary>
/// Logique d'interaction pour UserControlWaterfall.xaml
/// </summary>
public sealed partial class UserControlWaterfall : UserControl
{
    /// <summary>
    /// Drop targets per list, each carrying its function and the field collection that a dropped
    /// field joins.
    /// </summary>
    private DropOnListe m_dropOnListe_Lignes;
    private DropOnListe m_dropOnListe_Colonnes;
    private DropOnListe m_dropOnListe_Indicateurs;
    // =========================================
    private DragManager<ChampReportVM> m_Drag_Lignes;
    private DragManager<ChampReportVM> m_Drag_Colonnes;
    private DragManager<ChampReportVM> m_Drag_Indicateurs;

    public UserControlWaterfall()
    {
        InitializeComponent();


        // One DataContextChanged overload and one SelectionChanged overload share this name, and
        // each event resolves to the overload matching its delegate.
        this.DataContextChanged += Unit_DataContextChanged;
        rowsList.SelectionChanged += Unit_DataContextChanged;
        valuesList.SelectionChanged += Unit_DataContextChanged;
        columnsList.SelectionChanged += Unit_DataContextChanged;
    }

    private void Unit_DataContextChanged(object sender, SelectionChangedEventArgs e)
    {
        // A missing view model yields null, which is not Waterfall, so nothing happens without a
        // ReportVM.
        if (VM?.SelectedTypeReportVM is not EnumTypeReportVM.Waterfall)
        {
            return;
        }

        ListView l1 = (ListView)sender;
        // Scrolling first gives the ListView a chance to produce the container looked up next.
        l1.ScrollIntoView(l1.SelectedItem);

        FrameworkElement? item = l1.ItemContainerGenerator.ContainerFromItem(l1.SelectedItem) as FrameworkElement;
        // No container exists for the selected item, so there is nothing to focus.
        if (item == null)
        {
            return;
        }

        FocusHelper.MyFocus(item);
    }

    private ReportVM? VM
    {
        get { return DataContext as ReportVM; }
    }
    private void Unit_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
    {
        if (VM == null)
        {
            return;
        }

        // Creation happens only once, and the null check on one field covers all six helpers built
        // in this block.
        if (m_dropOnListe_Lignes == null)
        {
            m_dropOnListe_Lignes = new(VM, MyBuilder.Engine.MyEnum.EnumFonction.Ligne, VM.ListeChampsLignes);
            m_dropOnListe_Colonnes = new(VM, MyBuilder.Engine.MyEnum.EnumFonction.Colonne, VM.ListeChampsColonnes);
            m_dropOnListe_Indicateurs = new(VM, MyBuilder.Engine.MyEnum.EnumFonction.Indicateur, VM.ListeChampsIndicateurs);

            DropItemsControlManager<ListViewItem> _DropManager_Lignes = new(rowsList, m_dropOnListe_Lignes);
            DropItemsControlManager<ListViewItem> _DropManager_Colonnes = new(columnsList, m_dropOnListe_Colonnes);
            DropItemsControlManager<ListViewItem> _DropManager_Indicateurs = new(valuesList, m_dropOnListe_Indicateurs);
            // ========================================================
            m_Drag_Lignes = FabriqueDragManager.Create<ChampReportVM>(rowsList, VM, EnumComposant.CP_EnteteLigne);
            m_Drag_Colonnes = FabriqueDragManager.Create<ChampReportVM>(columnsList, VM, EnumComposant.CP_EnteteLigne);
            m_Drag_Indicateurs = FabriqueDragManager.Create<ChampReportVM>(valuesList, VM, EnumComposant.CP_EnteteLigne);
        }
        else
        {
            // A later ReportVM updates the existing drop targets and drag sources in place instead
            // of creating new ones for the same lists.
            m_dropOnListe_Lignes.SetReport(VM);
            m_dropOnListe_Lignes.SetListeChamps(VM.ListeChampsLignes);
            m_dropOnListe_Colonnes.SetReport(VM);
            m_dropOnListe_Colonnes.SetListeChamps(VM.ListeChampsColonnes);
            m_dropOnListe_Indicateurs.SetReport(VM);
            m_dropOnListe_Indicateurs.SetListeChamps(VM.ListeChampsIndicateurs);
            m_Drag_Lignes.Draggable = VM;
            m_Drag_Colonnes.Draggable = VM;
            m_Drag_Indicateurs.Draggable = VM;
        }
    }

    private void unit_MouseDown(object sender, MouseButtonEventArgs e)
    {
        // Deselects everything in the view model when the mouse goes down on the element wired to
        // this handler.
        VM.DeselectionnerTout(true);
    }
}
