/*
 * Hooks the row, column and indicator field lists of a crosstab report up to drag-and-drop helpers
 * that are bound to the ReportVM held in DataContext. It also scrolls each list's selected field
 * into view and focuses it. The helpers are built on the first DataContext that is a ReportVM, and
 * later changes point them at the new view model.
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
/// Logique d'interaction pour UserControlTableauCroise.xaml
/// </summary>
public sealed partial class UserControlTableauCroise : UserControl
{

    /// <summary>
    /// Drop targets, one per list, each tied to a function (row, column or indicator) and to the
    /// matching field collection of the view model.
    /// </summary>
    private DropOnListe m_dropOnListe_Lignes;
    private DropOnListe m_dropOnListe_Colonnes;
    private DropOnListe m_dropOnListe_Indicateurs;
    // =========================================
    private DragManager<ChampReportVM> m_Drag_Lignes;
    private DragManager<ChampReportVM> m_Drag_Colonnes;
    private DragManager<ChampReportVM> m_Drag_Indicateurs;

    public UserControlTableauCroise()
    {
        InitializeComponent();


        // Both handlers share one name, and the delegate type of each event picks the matching
        // overload.
        this.DataContextChanged += MUserControl_DataContextChanged;
        rowsList.SelectionChanged += MUserControl_DataContextChanged;
        columnsList.SelectionChanged += MUserControl_DataContextChanged;
        valuesList.SelectionChanged += MUserControl_DataContextChanged;
    }

    private void MUserControl_DataContextChanged(object sender, SelectionChangedEventArgs e)
    {
        EnumTypeReportVM? type = VM?.SelectedTypeReportVM;
        // With no ReportVM the type is null and matches neither value, so the handler returns here
        // too.
        if (type is not (EnumTypeReportVM.TableauCroise or EnumTypeReportVM.TableauCroiseTcd))
        {
            return;
        }

        ListView l1 = (ListView)sender;
        l1.ScrollIntoView(l1.SelectedItem);

        // Focusing is skipped when the ListView has no generated container for the selected item.
        FrameworkElement? item = l1.ItemContainerGenerator.ContainerFromItem(l1.SelectedItem) as FrameworkElement;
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
    private void MUserControl_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
    {
        if (VM == null)
        {
            return;
        }

        // The first drop target serves as the marker that all six helpers exist, because they are
        // always created together.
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
            // Existing helpers are repointed at the new view model and its three collections, so
            // no second set is built on the same lists.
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
        // Clears the whole selection of the view model for any mouse down routed to this handler.
        VM.DeselectionnerTout(true);

    }
}
