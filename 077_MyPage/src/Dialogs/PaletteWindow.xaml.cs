/*
 * Window listing a palette's items, which can be reordered by drag and drop unless the palette is
 * flagged IsPaletteTelbeZa. The view model is set as DataContext on every activation, and the
 * window keeps its centre in place when its size changes.
 */
using DevExpress.Xpf.Core;
using DevExpress.Xpf.Core.Native;
using VelmeRex.BI.Classe;
using GalroVik.FW.Services.Outils;
using GalroVik.RUI.Helper;
using GalroVik.RUI.VueModele;
using MyKernel.RUI.Vue.DragAndDropManager;
using MyPage.RUI.VueModele;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using GalroVik.FW.Core.Globalisation;
using MyPage.RUI.Vue.Fenetres;
using GalroVik.RUI.Vue.Fenetres;
using GalroVik.FW.Core;
using DevExpress.Mvvm.UI;
using DevExpress.Mvvm.Native;
using GalroVik.FW.Services.Outils.Things;
using VelmeRex.BI.Services.Outils.Centres;

namespace Dialogs
{
    /// <summary>
    /// Logique d'interaction pour PaletteWindow.xaml
    /// </summary>
    internal sealed partial class PaletteWindow : MyLightWindow
    {
        private readonly PaletteViewModel _vm;

        public PaletteWindow(PaletteViewModel vm)
        {
            _vm = vm;
            this.InitializeComponent();
            // A palette flagged IsPaletteTelbeZa gets no drag or drop handlers, so its entries
            // cannot be reordered from this list.
            if (_vm.IsPaletteTelbeZa) return;
            // The managers are attached only after InitializeComponent has created paletteList,
            // and they are not kept in fields.
            FabriqueDragManager.Create<ItemPaletteVM>(this.paletteList, _vm, EnumComposant.ListBox);
            new DropItemsControlManager<ListBoxItem>(this.paletteList, _vm);
        }

        public override string NomUniquePourSizeForm { get { return "CreerItemPaletteFenetre"; } }

        protected override void OnActivated(EventArgs e)
        {
            base.OnActivated(e);
            // The DataContext is reassigned on every activation, which replaces any other value
            // set in the meantime.
            this.DataContext = _vm;
        }

        protected override void OnRenderSizeChanged(SizeChangedInfo e)
        {
            base.OnRenderSizeChanged(e);
            if (e.HeightChanged) this.Top += (e.PreviousSize.Height - e.NewSize.Height) / 2;
            // Width is centred the same way as height: a width going from 600 to 500 moves Left
            // right by 50.
            if (e.WidthChanged) this.Left += (e.PreviousSize.Width - e.NewSize.Width) / 2;
        }
    }
}
