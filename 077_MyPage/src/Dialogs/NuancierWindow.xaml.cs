/*
 * Window for editing palette swatches, where the list can be reordered by drag and drop. The view
 * model acts as both drag source and drop target. It becomes the DataContext on first activation,
 * the window stays centred on its old position when its size changes, and the mouse wheel scrolls
 * the swatch list by the wheel delta.
 */
using DevExpress.Mvvm.Native;
using DevExpress.Mvvm.UI;
using DevExpress.Xpf.Core;
using DevExpress.Xpf.Core.Native;
using VelmeRex.BI.Classe;
using VelmeRex.BI.Interface;
using VelmeRex.BI.Services.Outils;
using VelmeRex.BI.Services.Outils.Dashboards;
using VelmeRex.BI.Services.Outils.Decorateurs;
using VelmeRex.BI.Services.Outils.Dossiers;
using VelmeRex.BI.Services.Outils.Informations;
using GalroVik.FW.Services.Outils.Things;
using GalroVik.RUI.Helper;
using GalroVik.RUI.Vue.ExtMenu;
using GalroVik.RUI.Vue.Fenetres;
using GalroVik.RUI.VueModele;
using GalroVik.RUI.VueModele.Interface;
using MyKernel.RUI.Vue.DragAndDropManager;
using MyKernel.RUI.VueModele;
using MyPage.RUI.VueModele;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using GalroVik.RUI.Helper.HelperService;
using System.IO;

namespace Dialogs
{
    /// <summary>
    /// Logique d'interaction pour NuancierWindow.xaml
    /// </summary>
    internal sealed partial class NuancierWindow : MyLightWindow
    {
        private readonly ThemePaletteEditorVM _vm;

        internal NuancierWindow(ThemePaletteEditorVM vm)
        {
            _vm = vm;
            this.InitializeComponent();
            // The managers are created after InitializeComponent because swatchList must already
            // exist; neither one is kept in a field.
            FabriqueDragManager.Create<NuancierVM>(this.swatchList, _vm, EnumComposant.ListBox);
            new DropItemsControlManager<ListBoxItem>(this.swatchList, _vm);
        }

        public override string NomUniquePourSizeForm { get { return "CreerNuancierFenetre"; } }

        protected override void OnActivated(EventArgs e)
        {
            base.OnActivated(e);
            // The DataContext is set only while it is null, so a value assigned elsewhere is kept.
            if (this.DataContext == null) this.DataContext = _vm;
        }

        protected override void OnRenderSizeChanged(SizeChangedInfo e)
        {
            base.OnRenderSizeChanged(e);
            // The window shifts by half the size change so its centre stays fixed: growing from
            // 400 to 500 pixels high moves Top up by 50.
            if (e.HeightChanged) this.Top += (e.PreviousSize.Height - e.NewSize.Height) / 2;
            if (e.WidthChanged) this.Left += (e.PreviousSize.Width - e.NewSize.Width) / 2;
        }

        private void ScrollViewer_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            ScrollViewer scv = sender as ScrollViewer;
            if (scv == null) return;
            // One notch with a Delta of 120 scrolls the view up by 120. Marking the event handled
            // keeps the default wheel handling from scrolling a second time.
            scv.ScrollToVerticalOffset(scv.VerticalOffset - e.Delta); e.Handled = true;
        }
    }
}
