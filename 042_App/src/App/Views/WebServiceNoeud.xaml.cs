/*
 * Window over a parent TriChampVM. It binds that view model each time it is activated. When the
 * sort is a custom one, it attaches drag-and-drop handling to ItemsList on every selection change.
 */
using System;
using System.Windows.Controls;
using GalroVik.RUI.Vue.Fenetres;

namespace App.Views;

internal sealed partial class FixerValeursTrisWindow : MyWindow
{
    private readonly TriChampVM _vmParent;

    public FixerValeursTrisWindow(TriChampVM vmParent)
    {
        _vmParent = vmParent;
        InitializeComponent();
    }


    /// <summary>
    /// Constant key returned for the MyWindow base's NomUniquePourSizeForm.
    /// </summary>
    public override string NomUniquePourSizeForm => "PageRechercheRibbon";


    protected override void OnActivated(EventArgs e)
    {
        // lors de la construction le ainsi que le DataTemplate ne sont pas présents d'où la lecture et affectation ici et onActivated
        base.OnActivated(e);
        // This runs on every activation, so the same view model is reassigned each time the window
        // regains focus.
        DataContext = _vmParent;
    }

    private void OnChampSelectionChanged(object sender, SelectionChangedEventArgs _)
    {
        // Nothing is attached for sorts that are not custom.
        if (_vmParent.IsTriPersonnalised)
        {
            // If TriDC is not a TriPersonnaliseDC, the `as` cast passes null here and on the next
            // line. Each selection change creates new managers.
            MyKernel.RUI.Vue.DragAndDropManager.FabriqueDragManager.Create(ItemsList, _vmParent.TriDC as MyKernel.RUI.VueModele.TriPersonnaliseDC, MyKernel.RUI.Vue.DragAndDropManager.EnumComposant.ListBox);

            new MyKernel.RUI.Vue.DragAndDropManager.DropItemsControlManager<ListBoxItem>(ItemsList, _vmParent.TriDC as MyKernel.RUI.VueModele.TriPersonnaliseDC);
        }
    }
}
